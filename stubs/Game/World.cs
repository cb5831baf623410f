// Stand-in for the game's world: rooms, coordinates, entity IDs, the game and the rain cycle
using System;
using System.Collections.Generic;
using System.Globalization;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public struct EntityID
{
    public int spawner;
    public int number;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
    public int RandomSeed => spawner * 1000 + number;
    public override string ToString() => "ID." + spawner + "." + number;
    public static EntityID FromString(string s)
    {
        string[] a = s.Split('.');
        return new EntityID(int.Parse(a[1], CultureInfo.InvariantCulture), int.Parse(a[2], CultureInfo.InvariantCulture));
    }
    public static bool operator ==(EntityID a, EntityID b) => a.spawner == b.spawner && a.number == b.number;
    public static bool operator !=(EntityID a, EntityID b) => !(a == b);
    public override bool Equals(object obj) => obj is EntityID o && o == this;
    public override int GetHashCode() => RandomSeed;
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public IntVector2 Tile => new IntVector2(x, y);
    public bool NodeDefined => abstractNode > -1;
    public override string ToString() => string.Join(".", room, x, y, abstractNode);
    public static WorldCoordinate FromString(string s)
    {
        string[] a = s.Split('.');
        return new WorldCoordinate(int.Parse(a[0], CultureInfo.InvariantCulture), int.Parse(a[1], CultureInfo.InvariantCulture), int.Parse(a[2], CultureInfo.InvariantCulture), int.Parse(a[3], CultureInfo.InvariantCulture));
    }
    public static bool operator ==(WorldCoordinate a, WorldCoordinate b) => a.room == b.room && a.x == b.x && a.y == b.y && a.abstractNode == b.abstractNode;
    public static bool operator !=(WorldCoordinate a, WorldCoordinate b) => !(a == b);
    public override bool Equals(object obj) => obj is WorldCoordinate o && o == this;
    public override int GetHashCode() => room * 7919 + x * 131 + y;
}

public class RainCycle
{
    public int timer;
    public int cycleLength = 24000;
}

public class World
{
    public RainWorldGame game;
    public bool singleRoomWorld;
    public RainCycle rainCycle = new RainCycle();
    public List<AbstractRoom> abstractRooms = new List<AbstractRoom>();
    public string name = "SA";

    public World(RainWorldGame game, bool singleRoomWorld) { this.game = game; this.singleRoomWorld = singleRoomWorld; }

    /// <summary>
    /// Room numbers index abstractRooms directly, and any number outside the list gives null; the
    /// game subtracts the region's first room index before looking a room up.
    /// </summary>
    public AbstractRoom GetAbstractRoom(int room) => room >= 0 && room < abstractRooms.Count ? abstractRooms[room] : null;
    public AbstractRoom GetAbstractRoom(WorldCoordinate pos) => GetAbstractRoom(pos.room);
}

public class AbstractRoom
{
    public string name;
    public int index;
    public World world;
    public Room realizedRoom;
    public bool shelter;
    public bool firstTimeRealized = true;
    public List<AbstractWorldEntity> entities = new List<AbstractWorldEntity>();
    public List<AbstractCreature> creatures = new List<AbstractCreature>();

    public AbstractRoom(string name, int index, World world) { this.name = name; this.index = index; this.world = world; }

    public void AddEntity(AbstractWorldEntity ent)
    {
        if (ent is AbstractCreature c) creatures.Add(c); else entities.Add(ent);
        if (realizedRoom != null && ent is AbstractPhysicalObject o && o.realizedObject == null) o.RealizeInRoom();
    }

    public void RemoveEntity(AbstractWorldEntity ent) { entities.Remove(ent); if (ent is AbstractCreature c) creatures.Remove(c); }
}
