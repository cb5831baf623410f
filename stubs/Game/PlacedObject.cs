// Stand-in for the game's placed objects (the room editor's objects) and their save data
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class PlacedObject
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }
        public static readonly Type None = new Type("None", true);
        public static readonly Type LightSource = new Type("LightSource", true);
        public static readonly Type DataPearl = new Type("DataPearl", true);
        public static readonly Type MultiplayerItem = new Type("MultiplayerItem", true);
        public static readonly Type DangleFruit = new Type("DangleFruit", true);
    }

    public abstract class Data
    {
        public PlacedObject owner;
        public string[] unrecognizedAttributes;
        protected Data(PlacedObject owner) { this.owner = owner; }
        public virtual void FromString(string s) { }
        public override string ToString() => "";
    }

    public class ResizableObjectData : Data
    {
        public Vector2 handlePos = new Vector2(40f, 40f);
        public ResizableObjectData(PlacedObject owner) : base(owner) { }
        public float Rad => handlePos.magnitude;
        protected string BaseSaveString() => string.Format(CultureInfo.InvariantCulture, "{0}~{1}", handlePos.x, handlePos.y);
        public override void FromString(string s)
        {
            string[] a = Regex.Split(s, "~");
            float.TryParse(a[0], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.x);
            float.TryParse(a[1], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.y);
            unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(a, 2);
        }
        public override string ToString() => SaveUtils.AppendUnrecognizedStringAttrs(BaseSaveString(), "~", unrecognizedAttributes);
    }

    public class GridRectObjectData : ResizableObjectData
    {
        public GridRectObjectData(PlacedObject owner) : base(owner) { }
        public IntRect Rect
        {
            get
            {
                IntVector2 a = new IntVector2(Mathf.FloorToInt(owner.pos.x / 20f), Mathf.FloorToInt(owner.pos.y / 20f));
                IntVector2 b = new IntVector2(Mathf.FloorToInt((owner.pos.x + handlePos.x) / 20f), Mathf.FloorToInt((owner.pos.y + handlePos.y) / 20f));
                return new IntRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
            }
        }
    }

    public class ConsumableObjectData : Data
    {
        public int minRegen = 2, maxRegen = 3;
        public ConsumableObjectData(PlacedObject owner) : base(owner) { }
        public override void FromString(string s)
        {
            string[] a = Regex.Split(s, "~");
            int.TryParse(a[0], NumberStyles.Any, CultureInfo.InvariantCulture, out minRegen);
            int.TryParse(a[1], NumberStyles.Any, CultureInfo.InvariantCulture, out maxRegen);
            unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(a, 2);
        }
        public override string ToString() => SaveUtils.AppendUnrecognizedStringAttrs(minRegen + "~" + maxRegen, "~", unrecognizedAttributes);
    }

    /// <summary>
    /// This stub saves and loads only the two regen counts for a pearl, through
    /// ConsumableObjectData; the game's DataPearlData also writes and reads its pearl type.
    /// </summary>
    public class DataPearlData : ConsumableObjectData
    {
        public DataPearl.AbstractDataPearl.DataPearlType pearlType = DataPearl.AbstractDataPearl.DataPearlType.Misc;
        public DataPearlData(PlacedObject owner) : base(owner) { }
    }

    /// <summary>
    /// With no FromString or ToString overrides, type and chance are neither saved nor loaded in
    /// this stub, unlike the game, which writes both.
    /// </summary>
    public class MultiplayerItemData : Data
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type Rock = new Type("Rock", true);
            public static readonly Type Spear = new Type("Spear", true);
        }
        public Type type = Type.Rock;
        public float chance = 1f;
        public MultiplayerItemData(PlacedObject owner) : base(owner) { }
    }

    public Type type;
    public Data data;
    public Vector2 pos;
    public bool active = true;

    public PlacedObject(Type type, Data data)
    {
        this.type = type;
        this.data = data;
        if (data == null) GenerateEmptyData();
    }

    public void GenerateEmptyData() => HookEndpoint<On.PlacedObject.orig_GenerateEmptyData>.Chain(this);
    private void orig_GenerateEmptyData()
    {
        // Types not named here, LightSource among them, get null data in this stub; the game
        // creates data for many more types, such as LightSourceData for a light source.
        if (type == Type.DataPearl) data = new DataPearlData(this);
        else if (type == Type.MultiplayerItem) data = new MultiplayerItemData(this);
        else if (type == Type.DangleFruit) data = new ConsumableObjectData(this);
        else data = null;
    }
}
