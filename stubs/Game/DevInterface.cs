// Stand-in for the game's DevInterface: the room editor's node tree, panels, sliders, buttons and object representations
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace DevInterface
{
    public class DevUISignalType : ExtEnum<DevUISignalType>
    {
        public DevUISignalType(string value, bool register = false) : base(value, register) { }
        public static readonly DevUISignalType ButtonClick = new DevUISignalType("ButtonClick", true);
    }

    public interface IDevUISignals
    {
        void Signal(DevUISignalType type, DevUINode sender, string message);
    }

    public class DevUI
    {
        public Room room;
        public Vector2 mousePos;
        public FContainer placedObjectsContainer = new FContainer();
        public DevUI(Room room) { this.room = room; }
    }

    public class DevUINode
    {
        public DevUI owner;
        public string IDstring;
        public DevUINode parentNode;
        public List<DevUINode> subNodes = new List<DevUINode>();
        public List<FSprite> fSprites = new List<FSprite>();

        public DevUINode(DevUI owner, string IDstring, DevUINode parentNode) { this.owner = owner; this.IDstring = IDstring; this.parentNode = parentNode; }

        public virtual void Refresh() { for (int i = 0; i < subNodes.Count; i++) subNodes[i].Refresh(); }
        public void MoveSprite(int index, Vector2 pos) { fSprites[index].x = pos.x; fSprites[index].y = pos.y; }
    }

    public class PositionedDevUINode : DevUINode
    {
        public Vector2 pos;
        public PositionedDevUINode(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos) : base(owner, IDstring, parentNode) { this.pos = pos; }
        public Vector2 absPos => parentNode is PositionedDevUINode p ? p.absPos + pos : pos;
    }

    public class Handle : PositionedDevUINode
    {
        public Handle(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos) : base(owner, IDstring, parentNode, pos) { }
    }

    public class Panel : PositionedDevUINode
    {
        public Vector2 size;
        public string title;
        public Panel(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos, Vector2 size, string title) : base(owner, IDstring, parentNode, pos) { this.size = size; this.title = title; }
    }

    public class Button : PositionedDevUINode
    {
        public string Text;
        public float width;
        public Button(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos, float width, string text) : base(owner, IDstring, parentNode, pos) { this.width = width; Text = text; }

        /// <summary>A click signals the nearest parent that listens.</summary>
        public void Clicked()
        {
            for (DevUINode n = parentNode; n != null; n = n.parentNode)
                if (n is IDevUISignals s) { s.Signal(DevUISignalType.ButtonClick, this, ""); return; }
        }
    }

    public class Slider : PositionedDevUINode
    {
        public string title, NumberText = "";
        public float nubPos;
        /// <summary>
        /// The constructor ignores inheritButton and titleWidth and adds no sub-nodes, unlike the
        /// game's slider, which builds its own nub and, when asked, an inherit button.
        /// </summary>
        public Slider(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos, string title, bool inheritButton, float titleWidth) : base(owner, IDstring, parentNode, pos) { this.title = title; }
        public void RefreshNubPos(float nubPos) => this.nubPos = nubPos;
        public virtual void NubDragged(float nubPos) => this.nubPos = nubPos;
    }

    public class PlacedObjectRepresentation : PositionedDevUINode
    {
        public PlacedObject pObj;
        public PlacedObjectRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name) : base(owner, IDstring, parentNode, pObj.pos)
        {
            this.pObj = pObj;
            fSprites.Add(new FSprite("pixel"));
            owner.placedObjectsContainer.AddChild(fSprites[0]);
        }
        public override void Refresh() { base.Refresh(); pObj.pos = pos; MoveSprite(0, absPos); }
    }

    public class ResizeableObjectRepresentation : PlacedObjectRepresentation
    {
        public ResizeableObjectRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name, bool showRing) : base(owner, IDstring, parentNode, pObj, name)
        {
            subNodes.Add(new Handle(owner, "Rad_Handle", this, (pObj.data as PlacedObject.ResizableObjectData).handlePos));
        }
        public override void Refresh() { base.Refresh(); (pObj.data as PlacedObject.ResizableObjectData).handlePos = (subNodes[0] as Handle).pos; }
    }

    public class GridRectObjectRepresentation : ResizeableObjectRepresentation
    {
        public GridRectObjectRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name) : base(owner, IDstring, parentNode, pObj, name, false) { }
    }

    public class ConsumableRepresentation : PlacedObjectRepresentation
    {
        public ConsumableRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name) : base(owner, IDstring, parentNode, pObj, name) { }
    }

    public class RoomAttractivenessPanel
    {
        public class Category : ExtEnum<Category>
        {
            public Category(string value, bool register = false) : base(value, register) { }
            public static readonly Category Dark = new Category("Dark", true);
            public static readonly Category LikesInside = new Category("LikesInside", true);
            public static readonly Category Lizards = new Category("Lizards", true);
            public static readonly Category Swimming = new Category("Swimming", true);
            public static readonly Category LikesWater = new Category("LikesWater", true);
        }
    }

    public class ObjectsPage : DevUINode
    {
        public class DevObjectCategories : ExtEnum<DevObjectCategories>
        {
            public DevObjectCategories(string value, bool register = false) : base(value, register) { }
            public static readonly DevObjectCategories Gameplay = new DevObjectCategories("Gameplay", true);
            public static readonly DevObjectCategories Consumable = new DevObjectCategories("Consumable", true);
            public static readonly DevObjectCategories Decoration = new DevObjectCategories("Decoration", true);
            public static readonly DevObjectCategories Unsorted = new DevObjectCategories("Unsorted", true);
        }

        public List<DevUINode> tempNodes = new List<DevUINode>();

        public ObjectsPage(DevUI owner, string IDstring, DevUINode parentNode) : base(owner, IDstring, parentNode) { }

        public RoomSettings RoomSettings => owner.room.roomSettings;

        public void CreateObjRep(PlacedObject.Type tp, PlacedObject pObj) => HookEndpoint<On.DevInterface.ObjectsPage.orig_CreateObjRep>.Chain(this, tp, pObj);
        /// <summary>
        /// Builds only a plain or a resizable representation, chosen by the data's class, unlike
        /// the game, which picks a representation class for each object type.
        /// </summary>
        private void orig_CreateObjRep(PlacedObject.Type tp, PlacedObject pObj)
        {
            if (pObj == null)
            {
                pObj = new PlacedObject(tp, null) { pos = owner.room.game.cameras[0].pos + owner.mousePos };
                RoomSettings.placedObjects.Add(pObj);
            }
            PlacedObjectRepresentation rep = pObj.data is PlacedObject.ResizableObjectData
                ? new ResizeableObjectRepresentation(owner, tp + "_Rep", this, pObj, tp.ToString(), false)
                : new PlacedObjectRepresentation(owner, tp + "_Rep", this, pObj, tp.ToString());
            tempNodes.Add(rep);
            subNodes.Add(rep);
        }

        public DevObjectCategories DevObjectGetCategoryFromPlacedType(PlacedObject.Type type) => HookEndpoint<On.DevInterface.ObjectsPage.orig_DevObjectGetCategoryFromPlacedType>.Chain(this, type);
        /// <summary>
        /// Only three types get a category in this stub and every other type falls to Unsorted,
        /// unlike the game, which sorts many more types.
        /// </summary>
        private DevObjectCategories orig_DevObjectGetCategoryFromPlacedType(PlacedObject.Type type) =>
            type == PlacedObject.Type.DataPearl || type == PlacedObject.Type.DangleFruit ? DevObjectCategories.Consumable
            : type == PlacedObject.Type.LightSource ? DevObjectCategories.Decoration : DevObjectCategories.Unsorted;
    }
}
