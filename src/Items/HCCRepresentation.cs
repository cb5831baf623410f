/*
 * Shows the controller in the dev tools. It has a resizable handle, a draggable panel and a
 * one-pixel line drawn from the handle to the panel. Refresh stretches and turns that line toward
 * the panel, then writes the panel's offset back into HCCData. The panel's slider and button
 * change the frequency and wave type directly on the same HCCData, so edits apply to the placed
 * object at once.
 */
using DevInterface;
using RWCustom;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ShroudedAssembly.Items
{
    internal sealed class HCCRepresentation : ResizeableObjectRepresentation
    {
        private readonly int _lineSprite;

        internal HCCRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj) : base(owner, IDstring, parentNode, pObj, pObj.type.ToString(), true)
        {
            // The initializer runs after the constructor. The saved _panelPos therefore replaces
            // the (0, 100) start offset.
            subNodes.Add(new HCCPanel(owner, "HCoil_Panel", this, new Vector2(0f, 100f))
            {
                pos = (pObj.data as HCCData)._panelPos
            });
            // With anchorY at 0 the sprite grows from its base, so scaleY sets the line's length
            // from the handle.
            fSprites.Add(new("pixel", true)
            {
                anchorY = 0f
            });
            // The index is kept because fSprites also holds the base class's sprites.
            _lineSprite = fSprites.Count - 1;
            owner.placedObjectsContainer.AddChild(fSprites[_lineSprite]);
        }

        public override void Refresh()
        {
            base.Refresh();
            MoveSprite(_lineSprite, this.absPos);
            // The panel is found by its position in subNodes, so the order of subNodes.Add calls
            // matters.
            HCCPanel hccPanel = subNodes[1] as HCCPanel;
            // The panel's pos is relative to this node, so its magnitude is the distance to the
            // handle.
            fSprites[_lineSprite].scaleY = hccPanel.pos.magnitude;
            fSprites[_lineSprite].rotation = Custom.AimFromOneVectorToAnother(this.absPos, hccPanel.absPos);
            (pObj.data as HCCData)._panelPos = hccPanel.pos;
        }

        private sealed class HCCPanel : Panel, IDevUISignals
        {
            internal HCCPanel(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos) : base(owner, IDstring, parentNode, pos, new Vector2(250f, 45f), "Heating Coil Controller")
            {
                // With no HCCData the panel is still built but gets no controls.
                HCCData hccData = (parentNode as HCCRepresentation)?.pObj?.data as HCCData;
                if (hccData != null)
                {
                    subNodes.Add(new FreqControlSlider(owner, "Freq_Slider", this, new(5f, 25f), "Frequency: "));
                    subNodes.Add(new Button(owner, "WVTP_Button", this, new(5f, 5f), 240f, "Wave Type: " + hccData._waveType.ToString()));
                }
            }

            void IDevUISignals.Signal(DevUISignalType type, DevUINode sender, string message)
            {
                if (sender is Button button && button.IDstring == "WVTP_Button" && (((parentNode as HCCRepresentation)?.pObj?.data as HCCData)) is HCCData data)
                {
                    // Each click moves through the four wave types in a cycle. Any other value
                    // stays as it is.
                    data._waveType = data._waveType switch
                    {
                        HeatingCoilController.WaveType.PerlinWind => HeatingCoilController.WaveType.Square,
                        HeatingCoilController.WaveType.Square => HeatingCoilController.WaveType.SmoothSquare,
                        HeatingCoilController.WaveType.SmoothSquare => HeatingCoilController.WaveType.Sinusoid,
                        HeatingCoilController.WaveType.Sinusoid => HeatingCoilController.WaveType.PerlinWind,
                        _ => data._waveType
                    };
                    button.Text = "Wave Type: " + data._waveType.ToString();
                }
            }

            private sealed class FreqControlSlider : Slider
            {
                public FreqControlSlider(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos, string title) : base(owner, IDstring, parentNode, pos, title, false, 110f)
                {
                }

                /// <summary>
                /// Walks up through the panel to the representation to reach the object's data.
                /// </summary>
                private HCCData Data
                {
                    [MethodImpl(MethodImplOptions.AggressiveInlining)]
                    get => ((parentNode.parentNode as HCCRepresentation).pObj.data as HCCData);
                }

                public override void Refresh()
                {
                    base.Refresh();
                    int frequency = Data?._frequency ?? 0;
                    NumberText = frequency.ToString();
                    // Frequencies 1 to 200 map onto nub positions 0 to 1. Frequency 100 gives
                    // 99/199, about 0.497.
                    RefreshNubPos((frequency - 1) / 199f);
                }

                public override void NubDragged(float nubPos)
                {
                    HCCData data = Data;
                    if (data != null)
                    {
                        // This inverts the mapping with truncation. A nub at 0.5 gives (int)99.5 +
                        // 1 = 100, and a nub at 1 gives 200.
                        data._frequency = (int)(nubPos * 199f) + 1;
                    }
                    // Refreshing the representation redraws the line and writes the panel position
                    // back.
                    parentNode.parentNode.Refresh();
                    this.Refresh();
                }
            }
        }
    }
}
