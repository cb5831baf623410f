// Stand-in for the game's physical layer: updatables, bodies made of chunks, creatures with grasps, weapons
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public interface INotifyWhenRoomIsReady
{
    void ShortcutsReady();
    void AIMapReady();
}

public interface IPlayerEdible
{
    int BitesLeft { get; }
    int FoodPoints { get; }
    bool Edible { get; }
    bool AutomaticPickUp { get; }
    void BitByPlayer(Creature.Grasp grasp, bool eu);
    void ThrowByPlayer();
}

public abstract class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;

    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
    public void RemoveFromRoom() => room?.RemoveObject(this);
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, lastLastPos, vel;
    public float rad, mass, loudness, submersion;
    public IntVector2 ContactPoint;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner; this.index = index; this.pos = lastPos = lastLastPos = pos; this.rad = rad; this.mass = mass;
    }

    public Vector2 Rotation => owner.bodyChunks.Length > 1 ? Custom.DirVec(owner.bodyChunks[Math.Min(index + 1, owner.bodyChunks.Length - 1)].pos, pos) : Vector2.up;

    public void HardSetPosition(Vector2 p) { pos = lastPos = lastLastPos = p; vel = Vector2.zero; }
    public void MoveFromOutsideMyUpdate(bool eu, Vector2 p) { lastPos = pos; pos = p; }
    public void MoveWithOtherObject(bool eu, BodyChunk other, Vector2 offset) { lastPos = pos; pos = other.pos + offset; }

    public void Update()
    {
        lastLastPos = lastPos;
        lastPos = pos;
        submersion = owner.room != null && owner.room.waterLevel > pos.y ? 1f : 0f;
        vel.y -= owner.gravity * (1f - submersion * owner.buoyancy);
        vel *= submersion > 0 ? owner.waterFriction : owner.airFriction;
        Room room = owner.room;
        Vector2 next = pos + vel;
        IntVector2 lastContact = ContactPoint;
        ContactPoint = new IntVector2(0, 0);
        // Vertical then horizontal: a chunk that would enter a solid tile stops at its face and bounces.
        if (room != null && vel.y != 0f && room.GetTile(new Vector2(pos.x, next.y + Mathf.Sign(vel.y) * rad)).Solid)
        {
            int dir = vel.y < 0f ? -1 : 1;
            float tileY = Mathf.Floor((next.y + dir * rad) / 20f) * 20f;
            next.y = dir < 0 ? tileY + 20f + rad : tileY - rad;
            ContactPoint.y = dir;
            float speed = Mathf.Abs(vel.y);
            vel.y = -vel.y * owner.bounce;
            vel.x *= owner.surfaceFriction;
            owner.TerrainImpact(index, new IntVector2(0, dir), speed, lastContact.y != dir);
        }
        if (room != null && vel.x != 0f && room.GetTile(new Vector2(next.x + Mathf.Sign(vel.x) * rad, next.y)).Solid)
        {
            int dir = vel.x < 0f ? -1 : 1;
            float tileX = Mathf.Floor((next.x + dir * rad) / 20f) * 20f;
            next.x = dir < 0 ? tileX + 20f + rad : tileX - rad;
            ContactPoint.x = dir;
            float speed = Mathf.Abs(vel.x);
            vel.x = -vel.x * owner.bounce;
            owner.TerrainImpact(index, new IntVector2(dir, 0), speed, lastContact.x != dir);
        }
        pos = next;
    }
}

public class BodyChunkConnection
{
    public enum Type { Normal, Pull, Push }
    public BodyChunk chunk1, chunk2;
    public float distance, elasticity, weightSymmetry;
    public Type type;

    public BodyChunkConnection(BodyChunk chunk1, BodyChunk chunk2, float distance, Type type, float elasticity, float weightSymmetry)
    {
        this.chunk1 = chunk1; this.chunk2 = chunk2; this.distance = distance; this.type = type; this.elasticity = elasticity; this.weightSymmetry = weightSymmetry;
    }

    public void Update()
    {
        float d = Vector2.Distance(chunk1.pos, chunk2.pos);
        if (d < 0.001f || (type == Type.Pull && d < distance) || (type == Type.Push && d > distance)) return;
        Vector2 dir = (chunk1.pos - chunk2.pos) / d;
        Vector2 fix = dir * (distance - d) * elasticity;
        chunk1.pos += fix * weightSymmetry;
        chunk2.pos -= fix * (1f - weightSymmetry);
    }
}

public abstract class PhysicalObject : UpdatableAndDeletable
{
    public interface IHaveAppendages
    {
        void ApplyForceOnAppendage(Appendage.Pos pos, Vector2 momentum);
    }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections = new BodyChunkConnection[0];
    public GraphicsModule graphicsModule;
    public List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();
    public float airFriction = 0.999f, gravity = 0.9f, bounce = 0.1f, surfaceFriction = 0.5f, waterFriction = 0.9f, buoyancy = 0.5f;
    public int collisionLayer;
    public bool GoThroughFloors;

    protected PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) { this.abstractPhysicalObject = abstractPhysicalObject; }

    public BodyChunk firstChunk => bodyChunks[0];
    public float Submersion { get { float s = 0f; for (int i = 0; i < bodyChunks.Length; i++) s += bodyChunks[i].submersion; return s / bodyChunks.Length; } }
    public int CollisionLayer => collisionLayer;

    public virtual void PlaceInRoom(Room placeRoom)
    {
        placeRoom.AddObject(this);
        for (int i = 0; i < bodyChunks.Length; i++) bodyChunks[i].HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
        NewRoom(placeRoom);
    }

    public virtual void NewRoom(Room newRoom) { }
    public virtual void InitiateGraphicsModule() { }

    public void ChangeCollisionLayer(int layer)
    {
        if (room != null && layer != collisionLayer) { room.physicalObjects[collisionLayer].Remove(this); room.physicalObjects[layer].Add(this); }
        collisionLayer = layer;
    }

    public override void Update(bool eu)
    {
        if (graphicsModule == null && room?.game != null) { InitiateGraphicsModule(); if (graphicsModule != null) room.AddDrawable(graphicsModule); }
        graphicsModule?.Update();
    }

    /// <summary>The room moves every body after its update: chunks fall, hit tiles and keep their connections.</summary>
    public void TerrainMovement()
    {
        if (grabbedBy.Count > 0) return;
        for (int i = 0; i < bodyChunks.Length; i++) bodyChunks[i].Update();
        for (int i = 0; i < bodyChunkConnections.Length; i++) bodyChunkConnections[i].Update();
    }

    public virtual void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) { }
    public virtual void Collide(PhysicalObject otherObject, int myChunk, int otherChunk) { }
    public virtual void Grabbed(Creature.Grasp grasp) => grabbedBy.Add(grasp);

    public override void Destroy()
    {
        base.Destroy();
        for (int i = grabbedBy.Count - 1; i >= 0; i--) grabbedBy[i].Release();
    }

    public void AllGraspsLetGoOfThisObject(bool evenMe)
    {
        // evenMe is ignored and every grasp is released; the game keeps grasps held by this object
        // itself unless evenMe is true.
        for (int i = grabbedBy.Count - 1; i >= 0; i--) grabbedBy[i].Release();
    }
}
