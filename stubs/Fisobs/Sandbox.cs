// Stand-in for Fisobs.Sandbox: sandbox unlocks, and spawning registered objects in the sandbox
using System;
using System.Collections.Generic;
using Fisobs.Core;
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace Fisobs.Sandbox
{
    public struct KillScore
    {
        public int Value;
        public bool IsConfigurable;
        public static KillScore Configurable(int defaultScore) => new KillScore { Value = defaultScore, IsConfigurable = true };
    }

    public sealed class SandboxUnlock
    {
        public MultiplayerUnlocks.SandboxUnlockID Type;
        public MultiplayerUnlocks.SandboxUnlockID Parent;
        public int Data;
        public KillScore KillScore;
        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data, KillScore killScore = default)
        {
            Type = type; Parent = parent; Data = data; KillScore = killScore;
        }
    }

    public sealed class EntitySaveData
    {
        public PhysobType Type;
        public string CustomData;
        public WorldCoordinate Pos;
        public EntityID ID;
        public EntitySaveData(PhysobType type, EntityID id, WorldCoordinate pos, string customData) { Type = type; ID = id; Pos = pos; CustomData = customData; }
    }

    public interface ISandboxHandler
    {
        PhysobType Type { get; }
        IList<SandboxUnlock> SandboxUnlocks { get; }
        AbstractWorldEntity ParseFromSandbox(World world, EntitySaveData data, SandboxUnlock unlock);
    }

    public static class Hooks { }

    /// <summary>Adds each handler's unlocks to the game's creature or item list and spawns its entities when a sandbox places them.</summary>
    public sealed class SandboxRegistry : Registry
    {
        public static SandboxRegistry Instance { get; } = new SandboxRegistry();
        readonly List<ISandboxHandler> handlers = new List<ISandboxHandler>();

        protected override void Process(IContent entry)
        {
            if (!(entry is ISandboxHandler h)) return;
            handlers.Add(h);
            List<MultiplayerUnlocks.SandboxUnlockID> list = h.Type.CritType != null ? MultiplayerUnlocks.CreatureUnlockList : MultiplayerUnlocks.ItemUnlockList;
            foreach (SandboxUnlock u in h.SandboxUnlocks)
                if (!list.Contains(u.Type)) list.Add(u.Type);
        }

        protected override void Initialize() => On.SandboxGameSession.SpawnEntity += SpawnEntity;

        public void SpawnEntity(On.SandboxGameSession.orig_SpawnEntity orig, SandboxGameSession session, ArenaBehaviors.SandboxEditor.PlacedIconData p) =>
            HookEndpoint<On.Fisobs.Sandbox.SandboxRegistry.orig_SpawnEntity>.Chain(this, orig, session, p);
        private void orig_SpawnEntity(On.SandboxGameSession.orig_SpawnEntity orig, SandboxGameSession session, ArenaBehaviors.SandboxEditor.PlacedIconData p)
        {
            foreach (ISandboxHandler h in handlers)
            {
                if (!h.Type.Is(p.data)) continue;
                SandboxUnlock unlock = null;
                foreach (SandboxUnlock u in h.SandboxUnlocks) if (u.Data == p.data.intData) unlock = u;
                if (unlock == null) break;
                World world = session.game.world;
                WorldCoordinate pos = new WorldCoordinate(0, Mathf.FloorToInt(p.pos.x / 20f), Mathf.FloorToInt(p.pos.y / 20f), -1);
                EntitySaveData data = new EntitySaveData(h.Type, p.ID, pos, "");
                AbstractWorldEntity entity = h.ParseFromSandbox(world, data, unlock);
                if (entity == null) break;
                world.GetAbstractRoom(0).AddEntity(entity);
                return;
            }
            orig(session, p);
        }
    }
}
