// Stand-in for the game's data pearls and the item and creature symbols used by menus and the HUD
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

/// <summary>
/// Simplified pearls and symbols. A DataPearl has one body chunk and three pixel sprites drawn at
/// its interpolated position, and it glimmers and chimes at random. The item symbol helpers give a
/// sprite name only for rocks, so SymbolDataFromItem returns null for every other item type. Item
/// and creature colours are one fixed grey.
/// </summary>
public class DataPearl : PhysicalObject, IDrawable
{
    public class AbstractDataPearl : AbstractConsumable
    {
        public class DataPearlType : ExtEnum<DataPearlType>
        {
            public DataPearlType(string value, bool register = false) : base(value, register) { }
            public static readonly DataPearlType Misc = new DataPearlType("Misc", true);
            public static readonly DataPearlType Misc2 = new DataPearlType("Misc2", true);
        }

        public DataPearlType dataPearlType;
        public bool hidden;

        public AbstractDataPearl(World world, AbstractObjectType objType, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject.ConsumableObjectData consumableData, DataPearlType dataPearlType)
            : base(world, objType, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData) { this.dataPearlType = dataPearlType; }

        public override string ToString() => SaveUtils.AppendUnrecognizedStringAttrs(string.Join("<oA>", ID, type, pos, originRoom, placedObjectIndex, dataPearlType), "<oA>", unrecognizedAttributes);
    }

    public Color color = Color.white;
    public Color? highlightColor;
    public float glimmer, lastGlimmer, darkness;

    public DataPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.05f) };
        collisionLayer = 2;
        bounce = 0.3f;
    }

    public AbstractDataPearl AbstractPearl => abstractPhysicalObject as AbstractDataPearl;

    /// <summary>Now and then the pearl glimmers with a chime.</summary>
    public override void Update(bool eu) => HookEndpoint<On.DataPearl.orig_Update>.Chain(this, eu);
    private void orig_Update(bool eu)
    {
        base.Update(eu);
        lastGlimmer = glimmer;
        glimmer = Mathf.Max(0f, glimmer - 0.05f);
        if (room != null && UnityEngine.Random.value < 0.01f)
        {
            glimmer = 1f;
            room.PlaySound(SoundID.SS_AI_Marble_Hit_Floor, firstChunk, false, 0.3f, 1.5f);
        }
    }

    /// <summary>A pearl hitting the ground clicks, louder the faster it falls.</summary>
    public override void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) => HookEndpoint<On.DataPearl.orig_TerrainImpact>.Chain(this, chunk, direction, speed, firstContact);
    private void orig_TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact)
    {
        if (firstContact && speed > 2f)
        {
            room.PlaySound(SoundID.SS_AI_Marble_Hit_Floor, firstChunk, false, Custom.LerpMap(speed, 0f, 8f, 0.2f, 1f), 1f);
        }
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new[] { new FSprite("pixel"), new FSprite("pixel"), new FSprite("pixel") };
        AddToContainer(sLeaser, rCam, null);
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 p = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
        for (int i = 0; i < sLeaser.sprites.Length; i++) { sLeaser.sprites[i].x = p.x - camPos.x; sLeaser.sprites[i].y = p.y - camPos.y; sLeaser.sprites[i].scale = 1f; }
        if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Items"));
    }
}

public class IconSymbol
{
    public struct IconSymbolData
    {
        public CreatureTemplate.Type critType;
        public AbstractPhysicalObject.AbstractObjectType itemType;
        public int intData;
        public IconSymbolData(CreatureTemplate.Type critType, AbstractPhysicalObject.AbstractObjectType itemType, int intData) { this.critType = critType; this.itemType = itemType; this.intData = intData; }
    }
}

public static class ItemSymbol
{
    public static string SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => HookEndpoint<On.ItemSymbol.orig_SpriteNameForItem>.Chain(itemType, intData);
    private static string orig_SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => itemType == AbstractPhysicalObject.AbstractObjectType.Rock ? "Symbol_Rock" : null;

    public static Color ColorForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => HookEndpoint<On.ItemSymbol.orig_ColorForItem>.Chain(itemType, intData);
    private static Color orig_ColorForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => new Color(0.66f, 0.66f, 0.66f);

    public static IconSymbol.IconSymbolData? SymbolDataFromItem(AbstractPhysicalObject item) => HookEndpoint<On.ItemSymbol.orig_SymbolDataFromItem>.Chain(item);
    private static IconSymbol.IconSymbolData? orig_SymbolDataFromItem(AbstractPhysicalObject item) =>
        orig_SpriteNameForItem(item.type, 0) == null ? (IconSymbol.IconSymbolData?)null : new IconSymbol.IconSymbolData(CreatureTemplate.Type.StandardGroundCreature, item.type, 0);
}

public static class CreatureSymbol
{
    public static Color ColorOfCreature(IconSymbol.IconSymbolData iconData) => HookEndpoint<On.CreatureSymbol.orig_ColorOfCreature>.Chain(iconData);
    private static Color orig_ColorOfCreature(IconSymbol.IconSymbolData iconData) => new Color(0.66f, 0.66f, 0.66f);

    public static IconSymbol.IconSymbolData SymbolDataFromCreature(AbstractCreature creature) => HookEndpoint<On.CreatureSymbol.orig_SymbolDataFromCreature>.Chain(creature);
    private static IconSymbol.IconSymbolData orig_SymbolDataFromCreature(AbstractCreature creature) => new IconSymbol.IconSymbolData(creature.creatureTemplate.type, AbstractPhysicalObject.AbstractObjectType.Creature, 0);
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
        public static readonly SandboxUnlockID Slugcat = new SandboxUnlockID("Slugcat", true);
        public static readonly SandboxUnlockID Rock = new SandboxUnlockID("Rock", true);
    }

    public static List<SandboxUnlockID> CreatureUnlockList = new List<SandboxUnlockID> { SandboxUnlockID.Slugcat };
    public static List<SandboxUnlockID> ItemUnlockList = new List<SandboxUnlockID> { SandboxUnlockID.Rock };
    public HashSet<string> unlockedItems = new HashSet<string>();
    public float ExoticItems;

    public bool SandboxItemUnlocked(SandboxUnlockID unlockID) => unlockedItems.Contains(unlockID.value);
}

namespace ArenaBehaviors
{
    public class SandboxEditor
    {
        public class PlacedIconData
        {
            public IconSymbol.IconSymbolData data;
            public EntityID ID;
            public Vector2 pos;
            public PlacedIconData(Vector2 pos, IconSymbol.IconSymbolData data, EntityID ID) { this.pos = pos; this.data = data; this.ID = ID; }
        }
    }
}
