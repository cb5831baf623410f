/*
 * Dev-tool view of a heating coil that adds a draggable control panel with an invert toggle to the
 * base rect editor. It also draws a line sprite from the object to the panel. Refresh points and
 * stretches that line toward the panel and saves the panel's position back into HeatingCoilData.
 */
using DevInterface;
using UnityEngine;
using static RWCustom.Custom;

namespace ShroudedAssembly.Items;

internal sealed class HeatingCoilRepresentation : GridRectObjectRepresentation
{
    private readonly int _lineSprite;

    internal HeatingCoilRepresentation(DevUI owner, string IDstring, DevUINode parentNode,
        PlacedObject pObj) : base(owner, IDstring, parentNode, pObj, pObj.type.ToString())
    {
        subNodes.Add(new HeatingCoilControlPanel(owner, "HCoil_Panel", this, new Vector2(0f, 100f))
            { pos = (pObj.data as HeatingCoilData)._panelPos });
        // Anchored at its bottom, so the line grows from the object's position toward the panel.
        fSprites.Add(new FSprite("pixel", true) { anchorY = 0f });
        _lineSprite = fSprites.Count - 1;
        owner.placedObjectsContainer.AddChild(fSprites[_lineSprite]);
    }

    public override void Refresh()
    {
        base.Refresh();
        MoveSprite(_lineSprite, absPos);
        // Relies on the panel being sub-node 1, since it is appended after one earlier node.
        var panel = subNodes[1] as HeatingCoilControlPanel;
        // panel.pos is relative to this node, so its length is the line's length in pixels.
        fSprites[_lineSprite].scaleY = panel.pos.magnitude;
        fSprites[_lineSprite].rotation = AimFromOneVectorToAnother(absPos, panel.absPos);
        ((pObj.data as HeatingCoilData)!)._panelPos = panel.pos;
    }

    private sealed class HeatingCoilControlPanel : Panel, IDevUISignals
    {
        internal HeatingCoilControlPanel(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos) : base(
            owner, IDstring, parentNode, pos, new Vector2(250f, 25f), "Heating Coil")
        {
            subNodes.Add(new Button(owner, "Invert_Button", this, new Vector2(5f, 5f), 240f,
                $"Invert Signal: {(((parentNode as HeatingCoilRepresentation)?.pObj?.data as HeatingCoilData)?._invert ?? false)}"));
        }
        
        void IDevUISignals.Signal(DevUISignalType type,
            DevUINode sender, string message)
        {
            // Only the invert button is handled: the flag flips in the data and the label is
            // rewritten to show the new value.
            if (sender?.IDstring == "Invert_Button" && ((parentNode as HeatingCoilRepresentation)?.pObj?.data as HeatingCoilData) is {} panelData)
            {
                panelData._invert = !panelData._invert;
                ((Button)sender).Text = $"Invert Signal: {panelData._invert}";
            }
        }
    }
}
