// Stand-in for the game's drawing layer: cameras, sprite leasers, palettes, graphics modules, body parts, meshes
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

/// <summary>
/// Simplified drawing and effect classes. A RoomCamera creates its named layer containers when it
/// is built. On MoveCamera it makes a SpriteLeaser for each drawable in the new room, and each
/// leaser runs InitiateSprites before ApplyPalette. On each Update the camera draws the leasers
/// from last to first and drops any flagged deleteMeNextFrame. GraphicsModule and CosmeticSprite
/// set that flag once their owner is slated for deletion or leaves the camera's room. Timed effects
/// drift and destroy themselves when their lifeTime runs out. Explosion acts only on its first
/// frame, and SharedPhysics does coarse segment tests against body chunks and tiles.
/// </summary>
public class RoomPalette
{
    public Color blackColor = new Color(0.01f, 0.01f, 0.01f);
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites;
        public IDrawable drawableObject;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, rCam.currentPalette);
        }

        /// <summary>Moves every sprite into the container.</summary>
        public void AddSpritesToContainer(FContainer container)
        {
            for (int i = 0; i < sprites.Length; i++) if (sprites[i] != null) { sprites[i].RemoveFromContainer(); container.AddChild(sprites[i]); }
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            for (int i = 0; i < sprites.Length; i++) sprites[i]?.RemoveFromContainer();
        }
    }

    public RainWorldGame game;
    public int cameraNumber;
    public Room room;
    public Vector2 pos;
    public RoomPalette currentPalette = new RoomPalette();
    public HUD.HUD hud;
    public List<SpriteLeaser> spriteLeasers = new List<SpriteLeaser>();
    public Dictionary<string, FContainer> SpriteLayers = new Dictionary<string, FContainer>();

    public RoomCamera(RainWorldGame game, int cameraNumber)
    {
        this.game = game; this.cameraNumber = cameraNumber;
        foreach (string n in new[] { "Shadows", "BackgroundShortcuts", "Background", "Midground", "Items", "Foreground", "ForegroundLights", "Shortcuts", "Water", "GrabShaders", "Bloom", "HUD", "HUD2" })
        {
            FContainer c = new FContainer();
            SpriteLayers[n] = c;
            Futile.stage.AddChild(c);
        }
    }

    public FContainer ReturnFContainer(string layerName) => SpriteLayers[layerName];

    public void MoveCamera(Room newRoom)
    {
        room = newRoom;
        spriteLeasers.Clear();
        for (int i = 0; i < newRoom.drawableObjects.Count; i++) NewObjectInRoom(newRoom.drawableObjects[i]);
    }

    public void NewObjectInRoom(IDrawable obj) => spriteLeasers.Add(new SpriteLeaser(obj, this));

    public void Update()
    {
        if (room == null) return;
        for (int i = spriteLeasers.Count - 1; i >= 0; i--)
        {
            SpriteLeaser s = spriteLeasers[i];
            s.drawableObject.DrawSprites(s, this, 1f, pos);
            if (s.deleteMeNextFrame) spriteLeasers.RemoveAt(i);
        }
        hud?.Update();
    }
}

public abstract class GraphicsModule : IDrawable
{
    public PhysicalObject owner;
    public bool culled;
    public List<BodyPart> bodyParts = new List<BodyPart>();

    protected GraphicsModule(PhysicalObject ow, bool internalContainers) { owner = ow; }

    public virtual void Update()
    {
        for (int i = 0; i < bodyParts.Count; i++) bodyParts[i].Update();
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { sLeaser.sprites ??= new FSprite[0]; }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (owner.slatedForDeletetion || owner.room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Midground"));
    }
}

public abstract class BodyPart
{
    public GraphicsModule owner;
    public Vector2 pos, lastPos, vel;
    public float rad, surfaceFric, airFriction;

    protected BodyPart(GraphicsModule owner) { this.owner = owner; owner.bodyParts.Add(this); }

    public virtual void Update() { lastPos = pos; pos += vel; vel *= airFriction; }

    public void ConnectToPoint(Vector2 pnt, float connectionRad, bool push, float elasticMovement, Vector2 hostVel, float adaptVel, float exaggerateVel) => HookEndpoint<On.BodyPart.orig_ConnectToPoint>.Chain(this, pnt, connectionRad, push, elasticMovement, hostVel, adaptVel, exaggerateVel);
    private void orig_ConnectToPoint(Vector2 pnt, float connectionRad, bool push, float elasticMovement, Vector2 hostVel, float adaptVel, float exaggerateVel)
    {
        vel = Vector2.Lerp(vel, hostVel, adaptVel);
        float d = Vector2.Distance(pos, pnt);
        if (d > connectionRad || (push && d < connectionRad)) pos = pnt + Custom.DirVec(pnt, pos) * connectionRad;
    }
}

public class GenericBodyPart : BodyPart
{
    public BodyChunk connection;

    public GenericBodyPart(GraphicsModule owner, float rad, float surfaceFric, float airFriction, BodyChunk connection) : base(owner)
    {
        this.rad = rad; this.surfaceFric = surfaceFric; this.airFriction = airFriction; this.connection = connection;
        pos = lastPos = connection.pos;
    }
}

public class TriangleMesh : FSprite
{
    public struct Triangle
    {
        public int a, b, c;
        public Triangle(int a, int b, int c) { this.a = a; this.b = b; this.c = c; }
    }

    public Triangle[] triangles;
    public Vector2[] vertices, UVvertices;
    public Color[] verticeColors;
    public bool customColor;

    public TriangleMesh(string elementName, Triangle[] triangles, bool customColor, bool atlasedImage = false) : base(elementName)
    {
        this.triangles = triangles; this.customColor = customColor;
        int n = 0;
        for (int i = 0; i < triangles.Length; i++) n = Math.Max(n, Math.Max(triangles[i].a, Math.Max(triangles[i].b, triangles[i].c)) + 1);
        vertices = new Vector2[n];
        UVvertices = new Vector2[n];
        verticeColors = new Color[n];
    }

    public void MoveVertice(int ind, Vector2 pos) => vertices[ind] = pos;

    public static TriangleMesh MakeLongMesh(int segments, bool pointyTip, bool customColor)
    {
        Triangle[] tris = new Triangle[(segments - 1) * 4 + (pointyTip ? 1 : 2)];
        for (int i = 0; i < tris.Length; i++) tris[i] = new Triangle(i, i + 1, i + 2);
        return new TriangleMesh("Futile_White", tris, customColor);
    }
}

public class CustomFSprite : FSprite
{
    public Vector2[] vertices = new Vector2[4];
    public Color[] verticeColors = new Color[4];
    public CustomFSprite(string elementName) : base(elementName) { }
    public void MoveVertice(int ind, Vector2 pos) => vertices[ind] = pos;
}

public abstract class CosmeticSprite : UpdatableAndDeletable, IDrawable
{
    public Vector2 pos, lastPos, vel;

    public override void Update(bool eu) { lastPos = pos; pos += vel; }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { sLeaser.sprites ??= new FSprite[0]; }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Foreground"));
    }
}

/// <summary>A short-lived visual effect: it lives for a number of ticks and then removes itself.</summary>
public class TimedEffect : CosmeticSprite
{
    public int lifeTime;
    public Color color = Color.white;
    public TimedEffect(Vector2 pos, Vector2 vel, int lifeTime) { this.pos = lastPos = pos; this.vel = vel; this.lifeTime = lifeTime; }
    public override void Update(bool eu) { base.Update(eu); if (--lifeTime < 0) Destroy(); }
}

public class ShockWave : TimedEffect
{
    public float size, intensity;
    public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer = false) : base(pos, Vector2.zero, lifeTime) { this.size = size; this.intensity = intensity; }
}

public class ExplosionSpikes : TimedEffect
{
    public ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color) : base(pos, Vector2.zero, (int)lifeTime) { this.color = color; }
}

public class Spark : TimedEffect
{
    public Spark(Vector2 pos, Vector2 vel, Color color, LizardGraphics lizard, int standardLifeTime, int exceptionalLifeTime) : base(pos, vel, standardLifeTime) { this.color = color; }
}

public class Bubble : TimedEffect
{
    public Bubble(Vector2 pos, Vector2 vel, bool bottomBubble, bool fakeWaterBubble) : base(pos, vel, 40) { }
}

public class Explosion : UpdatableAndDeletable
{
    public class ExplosionLight : TimedEffect
    {
        public float rad, alpha;
        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color lightColor) : base(pos, Vector2.zero, lifeTime) { this.rad = rad; this.alpha = alpha; color = lightColor; }
    }

    public class FlashingSmoke : TimedEffect
    {
        public FlashingSmoke(Vector2 pos, Vector2 vel, float size, Color litColor, Color smokeColor, int lifeTime) : base(pos, vel, lifeTime) { color = litColor; }
    }

    public PhysicalObject sourceObject;
    public Creature killTagHolder;
    public Vector2 pos;
    public int lifeTime, frame;
    public float rad, force, damage, stun, deafen, killTagHolderDmgFactor, minStun, backgroundNoise;

    public Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float stun, float deafen, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise)
    {
        this.room = room; this.sourceObject = sourceObject; this.pos = pos; this.lifeTime = lifeTime; this.rad = rad; this.force = force;
        this.damage = damage; this.stun = stun; this.deafen = deafen; this.killTagHolder = killTagHolder;
        this.killTagHolderDmgFactor = killTagHolderDmgFactor; this.minStun = minStun; this.backgroundNoise = backgroundNoise;
    }

    /// <summary>On its first frame it pushes, hurts and stuns everything in reach but its source.</summary>
    public override void Update(bool eu) => HookEndpoint<On.Explosion.orig_Update>.Chain(this, eu);
    private void orig_Update(bool eu)
    {
        frame++;
        if (frame > lifeTime) Destroy();
        if (frame != 1) return;
        for (int j = 0; j < room.physicalObjects.Length; j++)
        {
            for (int k = 0; k < room.physicalObjects[j].Count; k++)
            {
                if (sourceObject != room.physicalObjects[j][k])
                {
                    PhysicalObject obj = room.physicalObjects[j][k];
                    for (int c = 0; c < obj.bodyChunks.Length; c++)
                    {
                        BodyChunk chunk = obj.bodyChunks[c];
                        float d = Vector2.Distance(chunk.pos, pos);
                        if (d < rad + chunk.rad)
                        {
                            float f = Mathf.InverseLerp(rad + chunk.rad, 0f, d);
                            chunk.vel += Custom.DirVec(pos, chunk.pos) * force * f * 10f / Mathf.Max(chunk.mass, 0.1f);
                            if (obj is Creature crit)
                            {
                                crit.Violence(null, null, chunk, null, Creature.DamageType.Explosion, damage * f, Mathf.Max(stun * f, minStun));
                                crit.Deafen((int)(deafen * 100f * f));
                            }
                        }
                    }
                }
            }
        }
    }
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public Appendage.Pos onAppendagePos;
        public bool hitSomething;
        public Vector2 collisionPoint;
        public CollisionResult(PhysicalObject obj, BodyChunk chunk, Appendage.Pos onAppendagePos, bool hitSomething, Vector2 collisionPoint)
        {
            this.obj = obj; this.chunk = chunk; this.onAppendagePos = onAppendagePos; this.hitSomething = hitSomething; this.collisionPoint = collisionPoint;
        }
    }

    /// <summary>The nearest body chunk on the collision layer that the segment from pos to goalPos passes through, outside the exempt object.</summary>
    public static CollisionResult TraceProjectileAgainstBodyChunks(object projTracer, Room room, Vector2 pos, ref Vector2 goalPos, float rad, int collisionLayer, PhysicalObject exemptObject, bool hitAppendages)
    {
        CollisionResult best = default;
        float bestDist = float.MaxValue;
        foreach (PhysicalObject obj in room.physicalObjects[collisionLayer])
        {
            if (obj == exemptObject || obj == projTracer) continue;
            foreach (BodyChunk c in obj.bodyChunks)
            {
                Vector2 seg = goalPos - pos;
                float t = seg.sqrMagnitude < 0.0001f ? 0f : Mathf.Clamp01(Vector2.Dot(c.pos - pos, seg) / seg.sqrMagnitude);
                Vector2 closest = pos + seg * t;
                if (Vector2.Distance(closest, c.pos) < c.rad + rad && Vector2.Distance(pos, closest) < bestDist)
                {
                    bestDist = Vector2.Distance(pos, closest);
                    best = new CollisionResult(obj, c, null, true, closest);
                }
            }
        }
        if (best.hitSomething) goalPos = best.collisionPoint;
        return best;
    }

    /// <summary>The first solid tile on the segment, as that tile's rect.</summary>
    public static FloatRect? ExactTerrainRayTrace(Room room, Vector2 from, Vector2 to)
    {
        int steps = Mathf.CeilToInt(Vector2.Distance(from, to) / 5f);
        for (int i = 1; i <= steps; i++)
        {
            IntVector2 t = room.GetTilePosition(Vector2.Lerp(from, to, i / (float)steps));
            if (room.GetTile(t).Solid) return new FloatRect(t.x * 20f, t.y * 20f, t.x * 20f + 20f, t.y * 20f + 20f);
        }
        return null;
    }
}
