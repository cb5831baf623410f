/*
 * Models a throwable fruit that bursts whenever it hits something. A hit on a creature, an object
 * or a wall calls Pop, which stuns and knocks back nearby creatures it can see, and then the fruit
 * rebounds with a random spread. Update compares this frame's grab state with the last one to
 * switch floor passing, and it also chooses the rolling or flying sound. PlaceInRoom decides
 * whether the fruit hangs from a RockFruitStalk, which ConnectSegments relaxes as a chain from its
 * anchor to the fruit. DrawSprites interpolates the sprites, draws a trail while the fruit is
 * thrown, and pins the fruit to a holding lizard's jaw.
 */
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed partial class RealizedRockFruit : Weapon
{
	public override bool HeavyWeapon => true;
	/// <summary>
	/// Holds the previous frame's value once Update runs, so a change in grab state can be
	/// detected.
	/// </summary>
	private bool _currentlyGrabbed;
	private bool _lastGrabbed;
	private RockFruitStalk? Stalk { get; set; }
	/// <summary>
	/// Yields null when the abstract object is not an AbstractConsumable.
	/// </summary>
	private AbstractConsumable? AbstractFruit
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		get { return abstractPhysicalObject as AbstractConsumable; }
	}
	/// <summary>
	/// Recomputed every Update, and true only when the first grabber is a Lizard. DrawSprites uses
	/// it to move the fruit into the jaw.
	/// </summary>
	private bool _lizAsGrabber = false;

	public RealizedRockFruit(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
	{
		// The only body chunk. The impulses in HitSomething are scaled by this chunk's mass.
		bodyChunks = new BodyChunk[1] { new BodyChunk(this, 0, default, 10f, 0.3f) };
		bodyChunkConnections = System.Array.Empty<BodyChunkConnection>();
		airFriction = 0.999f;
		gravity = 0.9f;
		bounce = 0.4f;
		surfaceFriction = 0.4f;
		collisionLayer = 2;
		waterFriction = 0.98f;
		buoyancy = 0.4f;
		firstChunk.loudness = 9f;
		// Starting the tail at the chunk gives the thrown trail a defined apex on its first frame.
		tailPos = firstChunk.pos;
		soundLoop = new ChunkDynamicSoundLoop(firstChunk);
		color = new Color(0.105882354f, 0.003921569f, 0.2509804f);
	}
	public override void Update(bool eu)
	{
		base.Update(eu);
		// The old value must be saved before grabbedBy is read again. A null grabbedBy makes the
		// lifted comparison false, which counts as not grabbed.
		_lastGrabbed = _currentlyGrabbed;
		_currentlyGrabbed = grabbedBy?.Count > 0;
		_lizAsGrabber = _currentlyGrabbed && grabbedBy![0].grabber is Lizard;
		// Only a change in grab state writes GoThroughFloors, so a held fruit passes floors and a
		// released one stops at them.
		if (_currentlyGrabbed != _lastGrabbed)
		{
			GoThroughFloors = _currentlyGrabbed;
		}
		// Cleared every frame, so the fruit stays silent below a speed of 5.
		soundLoop.sound = SoundID.None;
		if (firstChunk.vel.magnitude > 5f)
		{
			// A downward contact (y < 0) picks the skidding loop and any other state picks the air
			// loop. For volume, a speed of 5 gives 0, 10 gives 0.5 and 15 or more gives 1.
			soundLoop.sound = ((!(firstChunk.ContactPoint.y < 0)) ? SoundID.Rock_Through_Air_LOOP : SoundID.Rock_Skidding_On_Ground_LOOP);
			soundLoop.Volume = Mathf.InverseLerp(5f, 15f, firstChunk.vel.magnitude);
		}
		soundLoop.Update();
		if (firstChunk.ContactPoint.y != 0)
		{
			// This is a 2:1 blend of the old spin and five times the horizontal speed. For
			// example, a spin of 0 with vel.x 3 becomes (0 + 15) / 3 = 5.
			rotationSpeed = (rotationSpeed * 2f + firstChunk.vel.x * 5f) / 3f;
		}
	}

	public override void PlaceInRoom(Room placeRoom)
	{
		base.PlaceInRoom(placeRoom);
		// In MMF arena sessions where stems are enabled or challenge metadata exists, a fruit
		// placed within the first 10 counter ticks gets a stalk at the middle of its tile.
		if (ModManager.MMF && room.game.IsArenaSession && (MoreSlugcats.MMF.cfgSandboxItemStems.Value || (room.game.GetArenaGameSession.chMeta != null)) && room.game.GetArenaGameSession.counter < 10)
		{
			firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
			Stalk = new(this, placeRoom, firstChunk.pos);
			placeRoom.AddObject(Stalk);
		}
		else if (!AbstractFruit.isConsumed && AbstractFruit.placedObjectIndex >= 0 && AbstractFruit.placedObjectIndex < placeRoom.roomSettings.placedObjects.Count)
		{
			firstChunk.HardSetPosition(placeRoom.roomSettings.placedObjects[AbstractFruit.placedObjectIndex].pos);
			Stalk = new(this, placeRoom, firstChunk.pos);
			placeRoom.AddObject(Stalk);
		}
		else
		{
			// A loose fruit gets a random direction. Setting lastRotation to the same value stops
			// the first drawn frame from interpolating a spin.
			firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
			rotation = Custom.RNV();
			lastRotation = rotation;
		}
	}

	public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
	{
		if (!result.hitSomething)
		{
			return false;
		}
		// Pop runs before the rebound, so its knockback direction (lastPos to pos) still follows
		// the incoming flight. Free mode ends the thrown state and hides the trail.
		Pop();
		vibrate = 20;
		ChangeMode(Mode.Free);
		if (result.obj is Creature creature)
		{
			// The impulse is velocity times the fruit's mass, passed with 0.2 blunt damage and a
			// stun bonus of 45.
			creature.Violence(firstChunk, firstChunk.vel * firstChunk.mass, result.chunk, result.onAppendagePos, Creature.DamageType.Blunt, 0.2f, 45f);
		}
		else if (result.chunk is not null)
		{
			// Momentum goes into the struck chunk, divided by that chunk's mass. For example, vel
			// 20 × 0.3 = 6, and against a mass of 2 that adds 3.
			result.chunk.vel += firstChunk.vel * firstChunk.mass / result.chunk.mass;
		}
		else if (result.onAppendagePos is not null)
		{
			((PhysicalObject.IHaveAppendages)result.obj).ApplyForceOnAppendage(result.onAppendagePos, firstChunk.vel * firstChunk.mass);
		}
		// The rebound reverses half the velocity and adds a random-direction part of 10–40% of the
		// current speed. For example, (20,0) becomes (-10,0) plus a random vector of length 2–8.
		firstChunk.vel = firstChunk.vel * -0.5f + Custom.DegToVec(UnityEngine.Random.value * 360f) * Mathf.Lerp(0.1f, 0.4f, UnityEngine.Random.value) * firstChunk.vel.magnitude;
		room.PlaySound(SoundID.Rock_Hit_Creature, firstChunk);
		if (result.chunk is not null)
		{
			// The spikes are placed on the struck chunk's surface on the side facing the collision
			// point.
			room.AddObject(new ExplosionSpikes(room, result.chunk.pos + Custom.DirVec(result.chunk.pos, result.collisionPoint) * result.chunk.rad, 5, 2f, 4f, 4.5f, 30f, new Color(1f, 1f, 1f, 0.5f)));
		}
		SetRandomSpin();
		return true;
	}

	public override void HitWall()
	{
		base.HitWall();
		// Wall impacts also burst the fruit, so nearby creatures are stunned even when no target
		// is hit.
		Pop();
		vibrate = 20;
		ChangeMode(Mode.Free);
		firstChunk.vel = firstChunk.vel * -0.5f + Custom.DegToVec(UnityEngine.Random.value * 360f) * Mathf.Lerp(0.1f, 0.4f, UnityEngine.Random.value) * firstChunk.vel.magnitude;
		room.PlaySound(SoundID.Rock_Hit_Creature, firstChunk);
		SetRandomSpin();
	}

	private void Pop()
	{
		Vector2 pos = firstChunk.pos;
		room.AddObject(new ShockWave(pos, 160f, 0.07f, 9, false));
		room.PlaySound(Creatures.NewSoundID.Gecko_Blast, firstChunk, false, 1f, 1f);
		foreach (var layer in room.physicalObjects)
		{
			for (var i = 0; i < layer.Count; i++)
			{
				if (layer[i] is not Creature creature)
				{
					continue;
				}
				foreach (var chunk in creature.bodyChunks)
				{
					// Reach grows underwater only when both the fruit and the chunk are submerged.
					// Dry, the reach is 60 plus both radii; fully submerged, it is 60 × 5.5 = 330
					// plus both radii.
					float reachFactor = 1f + (chunk.submersion * firstChunk.submersion * 4.5f);
					if (chunk.pos.DistLess(pos, 60f * reachFactor + chunk.rad + firstChunk.rad) && room.VisualContact(chunk.pos, pos))
					{
						creature.Stun(60);
						// The knockback of 20 runs along the fruit's travel direction. The break
						// means each creature is hit once, by its first chunk that is in reach and
						// visible.
						creature.Violence(firstChunk, Custom.DirVec(firstChunk.lastPos, pos) * 20f, chunk, null, Creature.DamageType.Blunt, 0.2f, 1f);
						break;
					}
				}
			}
		}
	}

	public override void Thrown(Creature source, Vector2 sourcePos, Vector2? traceFromPos, IntVector2 direction, float force, bool eu)
	{
		base.Thrown(source, sourcePos, traceFromPos, direction, force, eu);
		room.PlaySound(SoundID.Slugcat_Throw_Rock, firstChunk);
	}

	public override void PickedUp(Creature upPicker)
	{
		room.PlaySound(SoundID.Slugcat_Pick_Up_Rock, firstChunk);
	}

	public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		// The sprite order is fixed, and DrawSprites reads these by index: 0 is the gradient, 1
		// the body and 2 the trail.
		sLeaser.sprites = new[]
		{
			new FSprite("RockfruitGrad"),
			new FSprite("Rockfruit"),
			new TriangleMesh("Futile_White", new[] { new TriangleMesh.Triangle(0, 1, 2) }, customColor: false)
		};
		AddToContainer(sLeaser, rCam, null);
	}

	public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		// timeStacker blends the last and current physics positions so the drawing moves smoothly
		// between ticks.
		Vector2 drawPos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
		if (vibrate > 0)
		{
			// While vibrate, set to 20 on impact, counts down, the sprite jitters up to 2 pixels.
			drawPos += Custom.DegToVec(UnityEngine.Random.value * 360f) * 2f * UnityEngine.Random.value;
		}
		var bodySprite = sLeaser.sprites[1];
		var gradientSprite = sLeaser.sprites[0];
		var triangleMesh = (TriangleMesh)sLeaser.sprites[2];
		bodySprite.x = (gradientSprite.x = drawPos.x - camPos.x);
		bodySprite.y = (gradientSprite.y = drawPos.y - camPos.y);
		Vector3 rotationVector = Vector3.Slerp(lastRotation, rotation, timeStacker);
		bodySprite.rotation = (gradientSprite.rotation = Custom.AimFromOneVectorToAnother(Vector2.zero, rotationVector));
		if (mode == Mode.Thrown)
		{
			// The trail is a thin triangle whose base is 6 pixels across at the fruit and whose
			// apex is at the interpolated tailPos.
			triangleMesh.isVisible = true;
			Vector2 tailDrawPos = Vector2.Lerp(tailPos, firstChunk.lastPos, timeStacker);
			Vector2 perpendicular = Custom.PerpendicularVector((drawPos - tailDrawPos).normalized);
			triangleMesh.MoveVertice(0, drawPos + perpendicular * 3f - camPos);
			triangleMesh.MoveVertice(1, drawPos - perpendicular * 3f - camPos);
			triangleMesh.MoveVertice(2, tailDrawPos - camPos);
		}
		else
		{
			triangleMesh.isVisible = false;
		}
		triangleMesh.color = color;
		// While blinking, both sprites take the blink color on about half of the frames.
		if (blink > 0 && UnityEngine.Random.value < 0.5f)
		{
			gradientSprite.color = (bodySprite.color = blinkColor);
		}
		else
		{
			bodySprite.color = rCam.currentPalette.blackColor;
			gradientSprite.color = color;
		}
		// Count is checked again because _lizAsGrabber was set in the last Update. This block
		// overwrites the positions set above.
		if (_lizAsGrabber && grabbedBy.Count > 0)
		{
			var lizard = grabbedBy[0].grabber as Lizard;
			var lizardGraphics = lizard?.graphicsModule as LizardGraphics;
			if (lizardGraphics is not null)
			{
				var headDepth = Mathf.Lerp(lizardGraphics.lastHeadDepthRotation, lizardGraphics.headDepthRotation, timeStacker);
				var jawOpen = Mathf.Lerp(lizard!.lastJawOpen, lizard.JawOpen, timeStacker);
				if (lizard.JawReadyForBite && lizard.Consious)
				{
					jawOpen += UnityEngine.Random.value * 0.2f;
				}
				// The jaw opening is pulled toward the voice visualization, weighted by up to 80%
				// of its intensity, and then clamped to 0–1.
				jawOpen = Mathf.Lerp(jawOpen, Mathf.Lerp(lizardGraphics.lastVoiceVisualization, lizardGraphics.voiceVisualization, timeStacker) + 0.2f, Mathf.Lerp(lizardGraphics.lastVoiceVisualizationIntensity, lizardGraphics.voiceVisualizationIntensity, timeStacker) * 0.8f);
				jawOpen = Mathf.Clamp(jawOpen, 0f, 1f);
				// The mouth point lies 20% of the way from the head toward the first draw
				// position.
				var mouthPos = Vector2.Lerp(Vector2.Lerp(lizardGraphics.head.lastPos, lizardGraphics.head.pos, timeStacker), Vector2.Lerp(lizardGraphics.drawPositions[0, 1], lizardGraphics.drawPositions[0, 0], timeStacker), 0.2f);
				if (lizard.Consious)
				{
					if (lizardGraphics.lizard.bubble > 0)
					{
						mouthPos += Custom.DegToVec(UnityEngine.Random.value * 360f) * 2f * lizardGraphics.BubbleIntensity;
					}
					if (lizardGraphics.whiteFlicker > 0)
					{
						mouthPos += Custom.DegToVec(UnityEngine.Random.value * 360f) * UnityEngine.Random.value * 2f;
					}
					if (lizard.animation == Lizard.Animation.PreySpotted || lizard.animation == Lizard.Animation.PreyReSpotted || lizard.animation == Lizard.Animation.ThreatSpotted || lizard.animation == Lizard.Animation.ThreatReSpotted)
					{
						mouthPos += Custom.DegToVec(UnityEngine.Random.value * 360f) * UnityEngine.Random.value * (1f + 2f * Mathf.Lerp(lizardGraphics.lastVoiceVisualization, lizardGraphics.voiceVisualization, timeStacker));
					}
				}
				var jawPerpendicular = Custom.PerpendicularVector(Vector2.Lerp(lizardGraphics.drawPositions[0, 1], lizardGraphics.drawPositions[0, 0], timeStacker) - Vector2.Lerp(lizardGraphics.head.lastPos, lizardGraphics.head.pos, timeStacker)).normalized;
				// The fruit is offset sideways from the mouth point, scaled by jaw opening, head
				// depth and the lizard's jaw parameters.
				gradientSprite.x = (bodySprite.x = mouthPos.x + jawPerpendicular.x * jawOpen * headDepth * lizard.lizardParams.jawOpenMoveJawsApart * (1f - lizard.lizardParams.jawOpenLowerJawFac) - camPos.x);
				gradientSprite.y = (bodySprite.y = mouthPos.y + jawPerpendicular.y * jawOpen * headDepth * lizard.lizardParams.jawOpenMoveJawsApart * (1f - lizard.lizardParams.jawOpenLowerJawFac) - camPos.y);
			}
		}
		// Sprites are kept only while the fruit is alive and in the camera's room; otherwise they
		// are removed.
		if (!slatedForDeletetion && rCam.room == room)
		{
			return;
		}
		sLeaser.CleanSpritesAndRemove();
	}

	public sealed partial class RockFruitStalk : UpdatableAndDeletable, IDrawable
	{
		/// <summary>
		/// When null, the last segment is drawn at its own simulated position and ConnectSegments
		/// applies no pull to a fruit.
		/// </summary>
		private RealizedRockFruit? _fruit;
		/// <summary>
		/// The fixed anchor. The first segment is kept within _connRad of it, and the anchor itself
		/// never moves.
		/// </summary>
		private Vector2 _stuckPos;
		private readonly float _ropeLength;
		/// <summary>
		/// Per-segment drawing offsets: y runs along the segment and x across it.
		/// </summary>
		private readonly Vector2[] _displacements;
		/// <summary>
		/// For each segment, index 0 is the current position and index 1 the previous one, which
		/// drawing interpolates between. ConnectSegments moves index 2 together with index 0.
		/// </summary>
		private readonly Vector2[][] _segs;
		private int _releaseCounter;
		/// <summary>
		/// The largest distance ConnectSegments allows between neighbouring points.
		/// </summary>
		private readonly float _connRad;

		void IDrawable.InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			sLeaser.sprites = new[]
			{
				TriangleMesh.MakeLongMesh(_segs.Length, false, false)
			};
			AddToContainer(sLeaser, rCam, null);
		}

		void IDrawable.DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
		{
			// Each quad spans from the previous point, which starts at the anchor, to the current
			// point.
			Vector2 lastSegmentPos = _stuckPos;
			float lastWidth = 1.5f;
			for (int i = 0; i < _segs.Length; i++)
			{
				float t = i / (_segs.Length - 1f);
				// Width tapers along the rope. At t=0 it is 1 + 1 = 2, at t=0.5 it is about 0 +
				// 0.86, and at t=1 it is 0 + 1 = 1.
				float width = Custom.LerpMap(t, 0f, 0.5f, 1f, 0f) + Mathf.Lerp(1f, 0.5f, Mathf.Sin(Mathf.Pow(t, 3.5f) * 3.141593f));
				Vector2 segmentPos = Vector2.Lerp(_segs[i][1], _segs[i][0], timeStacker);
				// The last point snaps to the fruit so the rope meets it.
				if (i == _segs.Length - 1 && _fruit is not null)
				{
					segmentPos = Vector2.Lerp(_fruit.firstChunk.lastPos, _fruit.firstChunk.pos, timeStacker);
				}
				Vector2 dir = (lastSegmentPos - segmentPos).normalized;
				Vector2 perpendicular = Custom.PerpendicularVector(dir);
				if (i < _segs.Length - 1)
				{
					// The displacement is full (×4) when a link is exactly _connRad long and fades
					// to 0 at five times _connRad, so stretched links draw straight.
					segmentPos += ((dir * _displacements[i].y) + (perpendicular * _displacements[i].x)) * Custom.LerpMap(Vector2.Distance(lastSegmentPos, segmentPos), _connRad, _connRad * 5f, 4f, 0f);
				}
				// Snaps each point to a pixel center.
				segmentPos = new Vector2(Mathf.Floor(segmentPos.x) + 0.5f, Mathf.Floor(segmentPos.y) + 0.5f);
				var triangleMesh = (TriangleMesh)sLeaser.sprites[0];
				triangleMesh.MoveVertice(i * 4, lastSegmentPos - perpendicular * lastWidth - camPos);
				triangleMesh.MoveVertice(i * 4 + 1, lastSegmentPos + perpendicular * lastWidth - camPos);
				triangleMesh.MoveVertice(i * 4 + 2, segmentPos - perpendicular * width - camPos);
				triangleMesh.MoveVertice(i * 4 + 3, segmentPos + perpendicular * width - camPos);
				lastSegmentPos = segmentPos;
				lastWidth = width;
			}
			if (slatedForDeletetion || rCam.room != room)
			{
				sLeaser.CleanSpritesAndRemove();
			}
		}

		void IDrawable.ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
		{
			sLeaser.sprites[0].color = palette.blackColor;
		}

		public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
		{
			sLeaser.sprites[0].RemoveFromContainer();
			// The sprite always goes to the Background container, whatever container is passed in,
			// so the stalk draws behind other objects.
			rCam.ReturnFContainer("Background").AddChild(sLeaser.sprites[0]);
		}

		/// <summary>
		/// One relaxation pass over the chain: true walks from the anchor toward the fruit, and
		/// false walks back.
		/// </summary>
		private void ConnectSegments(bool dir)
		{
			int i = (dir ? 0 : (_segs.Length - 1));
			bool done = false;
			while (!done)
			{
				var segment = _segs[i];
				if (i == 0)
				{
					if (!segment[0].DistLess(_stuckPos, _connRad))
					{
						// Only the first segment moves here, pulled exactly back to _connRad from
						// the anchor.
						var pull = Custom.DirVec(segment[0], _stuckPos) * (Vector2.Distance(segment[0], _stuckPos) - _connRad);
						segment[0] += pull;
						segment[2] += pull;
					}
				}
				else
				{
					if (!segment[0].DistLess(_segs[i - 1][0], _connRad))
					{
						// An inner link's overshoot is split evenly. For example, neighbours 15
						// apart with _connRad 10 each move 2.5 toward each other.
						var pull = Custom.DirVec(segment[0], _segs[i - 1][0]) * (Vector2.Distance(segment[0], _segs[i - 1][0]) - _connRad);
						segment[0] += pull * 0.5f;
						segment[2] += pull * 0.5f;
						_segs[i - 1][0] -= pull * 0.5f;
						_segs[i - 1][2] -= pull * 0.5f;
					}
					if (i == _segs.Length - 1 && _fruit is not null && !segment[0].DistLess(_fruit.firstChunk.pos, _connRad))
					{
						// 75% of the correction moves the last segment, and 25% is taken from the
						// fruit's velocity, not its position, so the stalk tugs the fruit over
						// later ticks.
						var pull = Custom.DirVec(segment[0], _fruit.firstChunk.pos) * (Vector2.Distance(segment[0], _fruit.firstChunk.pos) - _connRad);
						segment[0] += pull * 0.75f;
						segment[2] += pull * 0.75f;
						_fruit.firstChunk.vel -= pull * 0.25f;
					}
				}
				i += (dir ? 1 : (-1));
				if (dir && i >= _segs.Length)
				{
					done = true;
				}
				else if (!dir && i < 0)
				{
					done = true;
				}
			}
		}
	}
}
