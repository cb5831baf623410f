// Stand-in for Fisobs.Properties: per-object answers to the player's and scavengers' questions about an item
using System.Collections.Generic;
using Fisobs.Core;

namespace Fisobs.Properties
{
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable) { }
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
        public virtual void ScavCollectScore(Scavenger scavenger, ref int score) { }
        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
        public virtual void LethalWeapon(Scavenger scav, ref bool isLethal) { }
    }

    public interface IPropertyHandler
    {
        PhysobType Type { get; }
        ItemProperties Properties(PhysicalObject forObject);
    }

    /// <summary>Hooks the game's questions about an object and lets its handler's properties change the answer.</summary>
    public sealed class PropertyRegistry : Registry
    {
        public static PropertyRegistry Instance { get; } = new PropertyRegistry();
        readonly Dictionary<AbstractPhysicalObject.AbstractObjectType, IPropertyHandler> handlers = new Dictionary<AbstractPhysicalObject.AbstractObjectType, IPropertyHandler>();

        protected override void Process(IContent entry)
        {
            // Only types with an ObjectType are recorded, so a creature handler changes nothing in
            // this stub, whereas Fisobs also applies creature properties.
            if (entry is IPropertyHandler h && h.Type.ObjectType != null) handlers[h.Type.ObjectType] = h;
        }

        ItemProperties Of(PhysicalObject o) => o != null && handlers.TryGetValue(o.abstractPhysicalObject.type, out IPropertyHandler h) ? h.Properties(o) : null;

        protected override void Initialize()
        {
            On.Player.Grabability += (orig, self, obj) => { Player.ObjectGrabability r = orig(self, obj); Of(obj)?.Grabability(self, ref r); return r; };
            On.Player.IsObjectThrowable += (orig, self, obj) => { bool r = orig(self, obj); Of(obj)?.Throwable(self, ref r); return r; };
            On.ScavengerAI.CollectScore += (orig, self, obj, weaponFiltered) => { int r = orig(self, obj, weaponFiltered); Of(obj)?.ScavCollectScore(self.creature.realizedCreature as Scavenger, ref r); return r; };
            On.ScavengerAI.WeaponScore += (orig, self, obj, pickup) =>
            {
                int r = orig(self, obj, pickup);
                ItemProperties p = Of(obj);
                if (pickup) p?.ScavWeaponPickupScore(self.creature.realizedCreature as Scavenger, ref r);
                else p?.ScavWeaponUseScore(self.creature.realizedCreature as Scavenger, ref r);
                return r;
            };
            On.ScavengerAI.RealWeapon += (orig, self, obj) => { bool r = orig(self, obj); Of(obj)?.LethalWeapon(self.creature.realizedCreature as Scavenger, ref r); return r; };
        }
    }
}
