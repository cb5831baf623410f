/*
 * Creates a placed-object effect that pushes creatures upward inside a rectangle and spawns rising
 * bubbles. Every tick, each creature body chunk inside the rectangle gains upward speed, capped at
 * the force value. Every tenth game clock tick, bubbles may appear along the bottom edge. The
 * size, handle and force are read from the placed object's UpstreamWaterData on every access.
 */
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class UpstreamWater : UpdatableAndDeletable
{
	private readonly PlacedObject _pObj;
	private UpstreamWaterData? Data
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get { return _pObj.data as UpstreamWaterData; }
	}

	private IntRect Rect
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get { return Data!.Rect; }
	}

	private IntVector2 Offset
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get { return room.GetTilePosition(Data!.handlePos); }
	}

	private float Force
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get { return Data!._force * 25f; }
	}

	private FloatRect FloatRect
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get
		{
			// Converts tile coordinates to pixels at 20 pixels per tile.
			var rect = Rect;
			var left = rect.left * 20f;
			var bottom = rect.bottom * 20f;
			var right = rect.right * 20f;
			var top = rect.top * 20f;
			return new FloatRect(left, bottom, right, top);
		}
	}

	public UpstreamWater(PlacedObject pObj, Room room)
	{
		this.room = room;
		_pObj = pObj;
	}

	public override void Update(bool eu)
	{
		base.Update(eu);
		if (room is null || room.game is null)
		{
			return;
		}
		if (room.game.clock % 10 == 0)
		{
			// There is one candidate column per unit of the handle's tile x, and each column has a
			// 50% chance of a bubble placed within its 20-pixel span.
			for (int i = 0; i < Offset.x; i++)
			{
				if (UnityEngine.Random.value >= 0.5f)
				{
					var bubble = new Bubble(new Vector2(FloatRect.left + (UnityEngine.Random.value + i - 0.5f) * 20f, FloatRect.bottom), new Vector2(0f, Force / 20f), false, false);
					room.AddObject(bubble);
				}
			}
		}
		foreach (var physicalObjectList in room.physicalObjects)
		{
			for (var j = 0; j < physicalObjectList.Count; j++)
			{
				if (physicalObjectList[j] is not Creature creature)
				{
					continue;
				}
				foreach (var bodyChunk in creature.bodyChunks)
				{
					if (FloatRect.Vector2Inside(bodyChunk.pos))
					{
						// With a force of 12.5, each tick adds 0.625. Min then clamps upward speed
						// at 12.5, which also slows chunks already moving faster.
						bodyChunk.vel.y += Force / 20f;
						bodyChunk.vel.y = Mathf.Min(Force, bodyChunk.vel.y);
					}
				}
			}
		}
	}
}
