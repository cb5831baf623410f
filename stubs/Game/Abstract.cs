// Stand-in for the game's abstract layer: world entities, abstract objects and creatures, sticks between them
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public abstract class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public bool slatedForDeletion;

    protected AbstractWorldEntity(World world, WorldCoordinate pos, EntityID ID) { this.world = world; this.pos = pos; this.ID = ID; }

    public AbstractRoom Room => world?.GetAbstractRoom(pos);

    public virtual void Destroy()
    {
        slatedForDeletion = true;
        Room?.RemoveEntity(this);
    }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
        public static readonly AbstractObjectType Creature = new AbstractObjectType("Creature", true);
        public static readonly AbstractObjectType Rock = new AbstractObjectType("Rock", true);
        public static readonly AbstractObjectType Spear = new AbstractObjectType("Spear", true);
        public static readonly AbstractObjectType DataPearl = new AbstractObjectType("DataPearl", true);
        public static readonly AbstractObjectType DangleFruit = new AbstractObjectType("DangleFruit", true);
    }

    public abstract class AbstractObjectStick
    {
        public AbstractPhysicalObject A, B;
        protected AbstractObjectStick(AbstractPhysicalObject A, AbstractPhysicalObject B)
        {
            this.A = A; this.B = B;
            A.stuckObjects.Add(this);
            B.stuckObjects.Add(this);
        }
        public void Deactivate()
        {
            A.stuckObjects.Remove(this);
            B.stuckObjects.Remove(this);
        }
    }

    public class CreatureGripStick : AbstractObjectStick
    {
        public int grasp;
        public bool carry;
        public CreatureGripStick(AbstractCreature A, AbstractPhysicalObject B, int grasp, bool carry) : base(A, B) { this.grasp = grasp; this.carry = carry; }
    }

    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public List<AbstractObjectStick> stuckObjects = new List<AbstractObjectStick>();
    public string[] unrecognizedAttributes;
    public bool InDen;

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
    {
        this.type = type;
        this.realizedObject = realizedObject;
    }

    public void Realize() => HookEndpoint<On.AbstractPhysicalObject.orig_Realize>.Chain(this);
    private void orig_Realize()
    {
        if (realizedObject != null) return;
        // In this stub, rocks and spears get a bare Weapon, pearls a DataPearl, and other types
        // stay unrealized, whereas the game builds each type's own class, such as Rock or Spear.
        if (type == AbstractObjectType.Rock || type == AbstractObjectType.Spear) realizedObject = new Weapon(this, world);
        else if (type == AbstractObjectType.DataPearl && this is DataPearl.AbstractDataPearl) realizedObject = new DataPearl(this, world);
    }

    public virtual void RealizeInRoom()
    {
        Room room = Room?.realizedRoom;
        Realize();
        if (realizedObject == null || room == null) return;
        realizedObject.PlaceInRoom(room);
    }

    public override void Destroy()
    {
        base.Destroy();
        for (int i = stuckObjects.Count - 1; i >= 0; i--) stuckObjects[i].Deactivate();
    }

    public override string ToString() => string.Join("<oA>", ID, type, pos, "", "");
}

public class AbstractConsumable : AbstractPhysicalObject
{
    public int originRoom;
    public int placedObjectIndex;
    public bool isConsumed;
    public PlacedObject.ConsumableObjectData consumableData;

    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject.ConsumableObjectData consumableData) : base(world, type, realizedObject, pos, ID)
    {
        this.originRoom = originRoom; this.placedObjectIndex = placedObjectIndex; this.consumableData = consumableData;
    }

    public void Consume()
    {
        if (isConsumed) return;
        isConsumed = true;
        // This stub gives the save state a bare "room.index" string, while the game's version
        // reports the item through the save state with a wait before it regrows.
        if (world?.game?.session is StoryGameSession s && originRoom > -1 && placedObjectIndex > -1)
            s.saveState.consumedItems.Add(originRoom + "." + placedObjectIndex);
    }

    public static bool IsTypeConsumable(AbstractObjectType type) => HookEndpoint<On.AbstractConsumable.orig_IsTypeConsumable>.Chain(type);
    /// <summary>
    /// Only these two types count in this stub, while the game's list holds many more.
    /// </summary>
    private static bool orig_IsTypeConsumable(AbstractObjectType type) => type == AbstractObjectType.DangleFruit || type == AbstractObjectType.DataPearl;
}

public class AbstractSpear : AbstractPhysicalObject
{
    public bool explosive;
    public AbstractSpear(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, bool explosive) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID) { this.explosive = explosive; }
}
