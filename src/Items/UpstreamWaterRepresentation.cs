/*
 * Provides the dev-tools editor for upstream water. The rectangle's representation adds a control
 * panel with a force slider and a line sprite from the object to the panel. Refresh stretches and
 * turns the line toward the panel and copies the panel's position into the data so it is saved.
 * The slider reads and writes _force through its parent chain, shows it as a percentage, and
 * refreshes the representation after each drag.
 */
using DevInterface;
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class UpstreamWaterRepresentation : GridRectObjectRepresentation
{
	private readonly int _lineSprite;
	internal UpstreamWaterRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj) : base(owner, IDstring, parentNode, pObj, pObj.type.ToString())
	{
		// The panel starts at the saved _panelPos, which replaces the position passed to the
		// constructor.
		subNodes.Add(new UpstreamWaterControlPanel(owner, "UpWater_Panel", this, new Vector2(0f, 100f))
		{
			pos = (pObj.data as UpstreamWaterData)!._panelPos
		});
		fSprites.Add(new FSprite("pixel", true)
		{
			anchorY = 0f
		});
		// The line is the last sprite added, so its index is the count minus one.
		_lineSprite = fSprites.Count - 1;
		owner.placedObjectsContainer.AddChild(fSprites[_lineSprite]);
	}

	public override void Refresh()
	{
		base.Refresh();
		MoveSprite(_lineSprite, absPos);
		// This relies on the panel being the second subnode.
		var panel = (UpstreamWaterControlPanel)subNodes[1];
		// With anchorY at 0, the line grows from absPos and its length equals the panel's offset.
		fSprites[_lineSprite].scaleY = panel.pos.magnitude;
		fSprites[_lineSprite].rotation = Custom.AimFromOneVectorToAnother(absPos, panel.absPos);
		((UpstreamWaterData)pObj.data)._panelPos = panel.pos;
	}

	private sealed class UpstreamWaterControlPanel : Panel, IDevUISignals
	{
		internal UpstreamWaterControlPanel(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos) : base(owner, IDstring, parentNode, pos, new Vector2(250f, 25f), "Upstream Water")
		{
			// The initial title shows the raw force, or 0 when no data is found.
			subNodes.Add(new ForceControlSlider(owner, "Force_Slider", this, new Vector2(5f, 5f), "Force: " + ((parentNode as UpstreamWaterRepresentation)?.pObj?.data is UpstreamWaterData data ? data._force : 0f)));
		}
		void IDevUISignals.Signal(DevUISignalType type, DevUINode sender, string message)
		{
		}
		private sealed class ForceControlSlider : Slider
		{
			private UpstreamWaterData? Data
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
				get { return ((UpstreamWaterRepresentation)parentNode.parentNode).pObj.data as UpstreamWaterData; }
			}

			public ForceControlSlider(DevUI owner, string IDstring, DevUINode parentNode, Vector2 pos, string title) : base(owner, IDstring, parentNode, pos, title, false, 110f)
			{
			}

			public override void Refresh()
			{
				base.Refresh();
				var localForce = Data?._force ?? 0f;
				// For example, a force of 0.5 shows as "50%" and moves the nub to the middle.
				NumberText = $"{(int)(localForce * 100)}%";
				RefreshNubPos(localForce);
			}

			public override void NubDragged(float nubPos)
			{
				var localData = Data;
				if (localData is not null)
				{
					localData._force = nubPos;
				}
				// The representation refreshes first to redraw the line and panel, then the slider
				// refreshes so its text and nub follow the new value.
				parentNode.parentNode.Refresh();
				Refresh();
			}
		}
	}
}
