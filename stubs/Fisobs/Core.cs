// Stand-in for Fisobs.Core: content registration, registries, object type handles and icons
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fisobs.Core
{
    public interface IContent
    {
        IEnumerable<Registry> Registries();
    }

    /// <summary>A registry is initialised the first time content reaches it, then processes each entry.</summary>
    public abstract class Registry
    {
        bool initialized;
        protected abstract void Process(IContent entry);
        protected abstract void Initialize();

        internal void Add(IContent entry)
        {
            if (!initialized) { initialized = true; Initialize(); }
            Process(entry);
        }
    }

    public static class Content
    {
        public static void Register(params IContent[] content)
        {
            foreach (IContent c in content)
                foreach (Registry r in c.Registries()) r.Add(c);
        }
    }

    public struct PhysobType
    {
        public AbstractPhysicalObject.AbstractObjectType ObjectType;
        public CreatureTemplate.Type CritType;
        public static implicit operator PhysobType(AbstractPhysicalObject.AbstractObjectType t) => new PhysobType { ObjectType = t };
        public static implicit operator PhysobType(CreatureTemplate.Type t) => new PhysobType { CritType = t };
        public bool Is(IconSymbol.IconSymbolData d) => CritType != null ? d.critType == CritType && d.itemType == AbstractPhysicalObject.AbstractObjectType.Creature : d.itemType == ObjectType;
    }

    public abstract class Icon
    {
        public abstract int Data(AbstractPhysicalObject apo);
        public abstract Color SpriteColor(int data);
        public abstract string SpriteName(int data);
    }

    public class SimpleIcon : Icon
    {
        readonly string spriteName;
        readonly Color spriteColor;
        public SimpleIcon(string spriteName, Color spriteColor) { this.spriteName = spriteName; this.spriteColor = spriteColor; }
        public override int Data(AbstractPhysicalObject apo) => 0;
        public override Color SpriteColor(int data) => spriteColor;
        public override string SpriteName(int data) => spriteName;
    }

    public class DefaultIcon : SimpleIcon
    {
        public DefaultIcon() : base("Futile_White", Color.white) { }
    }

    public struct SandboxPerformanceCost
    {
        public float Linear, Exponential;
        public SandboxPerformanceCost(float linear, float exponential) { Linear = linear; Exponential = exponential; }
    }
}
