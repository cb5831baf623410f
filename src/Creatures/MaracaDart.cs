/*
 * Implements a spiky projectile a spider fires, which sticks in terrain or creatures and explodes
 * on a fuse. Shot arms it with activeCounter = 1. Each Update then advances the fuse, swells the
 * dart and calls Explode at 70 or as soon as it touches water. While free and armed, Update traces
 * the next step of motion against terrain and body chunks and sticks to whichever is hit first
 * through ChangeMode. TerrainImpact and Collide offer a second route to sticking. The stuck modes
 * pin the position every tick, and DrawSprites uses the colors copied from the shooter's graphics.
 */
using System;
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ShroudedAssembly.Creatures;

public sealed class MaracaDart : PhysicalObject, IDrawable
{
	Vector2 rotation;
	Vector2 lastRotation;
	float darkness;
	float lastDarkness;
	float swell;
	/// <summary>
	/// Scale factor used for size, radius and rattle pitch. At swell 0 it is 1.2; swell grows 0.01
	/// per armed tick, so at detonation (swell 0.68) it is 1.2 + 0.272 = 1.472.
	/// </summary>
	float SwellFac => 1.2f + 0.4f * swell;
	/// <summary>
	/// 0 means unarmed. Once Shot sets it to 1, Update increments it each tick; after 69 ticks it
	/// equals K_EXPLODE_DURATION and the dart explodes.
	/// </summary>
	int activeCounter;
	int stuckInChunkIndex;
	BigSpider thrownBy;
	const int K_EXPLODE_DURATION = 70;
	PhysicalObject? stuckInObject;
	/// <summary>
	/// Point the dart is pinned to. In StuckInCreature mode a non-null value also drags the
	/// victim's chunk to that point.
	/// </summary>
	Vector2? stuckInWall;
	/// <summary>
	/// Pending rotation, applied in Update after lastRotation is saved, so drawing interpolates
	/// toward it instead of jumping.
	/// </summary>
	Vector2? setRotation;
	Weapon.Mode mode;
	Color effectColor;
	Color blackColor;

	/// <summary>
	/// Null whenever stuckInObject is null, meaning the dart is not lodged in anything.
	/// </summary>
	private BodyChunk? StuckInChunk => stuckInObject?.bodyChunks[stuckInChunkIndex];
	
	public MaracaDart(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
	{
		mode = Weapon.Mode.Free;
		// A single body chunk of radius 2.5. Update overwrites the radius every tick with 4 *
		// SwellFac, giving 4.8 when unswollen.
		bodyChunks = [new(this, 0, default, 2.5f, 0.1f)];
		bodyChunkConnections = [];
		airFriction = 0.999f;
		gravity = 0.9f;
		bounce = 0.2f;
		surfaceFriction = 0.7f;
		collisionLayer = 0;
		waterFriction = 0.95f;
		buoyancy = 1.1f;
		ChangeMode(Weapon.Mode.Free);
		stuckInWall = null;
	}

	public override void PlaceInRoom(Room placeRoom)
	{
		base.PlaceInRoom(placeRoom);
		// Starts in the middle of its abstract tile, facing a random direction.
		firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile));
		rotation = Custom.RNV();
		lastRotation = rotation;
	}

	public override void Update(bool eu)
	{
		base.Update(eu);
		BodyChunk fc = firstChunk;
		// About a 1% chance per tick of a rattle, pitched up as the dart swells.
		if (Random.value < 0.01f)
		{
			room?.PlaySound(NewSoundID.Maraca_Spider_Rattle, fc.pos, 0.6f, SwellFac);
		}

		if (mode == Weapon.Mode.Free && collisionLayer != 1)
			ChangeCollisionLayer(0);
		else if (mode != Weapon.Mode.Free && collisionLayer != 2)
			ChangeCollisionLayer(2);

		// The fuse only runs after Shot; an unarmed dart stays at 0.
		if (activeCounter > 0)
			activeCounter++;
		
		if (activeCounter == K_EXPLODE_DURATION)
		{
			Explode();
		}

		// Any submersion detonates, whether or not the dart was ever armed.
		if (fc.submersion > 0)
		{
			Explode();
		}

		fc.rad = 4 * SwellFac;
		lastRotation = rotation;
		
		if (activeCounter > 0) swell += 0.01f;
		if (setRotation is not null)
		{
			rotation = setRotation.Value;
			setRotation = null;
		}
		
		// Ground contact while free damps horizontal speed by 20% per tick.
		if (fc.ContactPoint.y < 0 && mode == Weapon.Mode.Free)
			fc.vel.x *= 0.8f;
		
		if (mode == Weapon.Mode.Free)
		{
			if (activeCounter > 0)
			{
				// Shifts the position history by hand so DrawSprites, which lerps from
				// lastLastPos, has a smooth trail for fast shots.
				fc.lastLastPos = fc.lastPos;
				fc.lastPos = fc.pos;
				Vector2 trajStart = fc.pos;
				Vector2 trajEnd = fc.pos + fc.vel;
				Vector2 rayPos = new();
				// Traces only the distance the dart will cover this tick (pos to pos + vel), so
				// hits are found before it passes through thin terrain.
				FloatRect? rayTrace = SharedPhysics.ExactTerrainRayTrace(room, trajStart, trajEnd);
				
				if (rayTrace != null)
				{
					rayPos = new(rayTrace.Value.left, rayTrace.Value.bottom);
				}
				
				Vector2 chunkTraceEnd = trajEnd;
				// Traces the same segment against creatures' chunks. The shooter is passed in and
				// excluded, so a freshly fired dart cannot hit its own spider.
				SharedPhysics.CollisionResult result = SharedPhysics.TraceProjectileAgainstBodyChunks(
					null, room, trajStart, ref chunkTraceEnd, 1f, 1, thrownBy, false
				);
				
				if (rayTrace != null)
				{
					// When both traces hit, only the nearer hit is kept. For example, a wall 10
					// units away beats a chunk 25 units away, so the chunk is dropped. Chunks of
					// other darts never override terrain.
					if (result.chunk != null && result.chunk.owner is not MaracaDart)
					{
						if (Vector2.Distance(trajStart, rayPos) < Vector2.Distance(trajStart, result.collisionPoint)) result.chunk = null;
						else rayTrace = null;
					}
				}
				if (rayTrace != null)
				{
					// Sticks only when the dot product of the travel direction with the rect's
					// right/top pair exceeds 0.5. The pin point backs off 15 units along the
					// reverse of travel, and ChangeMode then snaps it to the middle of that tile.
					if (Vector2.Dot(Custom.DirVec(trajStart, trajEnd), new(rayTrace.Value.right, rayTrace.Value.top)) > 0.5f)
					{
						stuckInWall = rayPos + Custom.DirVec(trajEnd, trajStart) * 15f;
						ChangeMode(Weapon.Mode.StuckInWall);
					}
				}
				else if (result.chunk?.owner is Creature && result.chunk.owner != thrownBy)
				{
					stuckInObject = result.chunk.owner;
					ChangeMode(Weapon.Mode.StuckInCreature);
					stuckInChunkIndex = result.chunk.index;
				}
			}
		}

		if (mode == Weapon.Mode.StuckInCreature)
		{
			BodyChunk? stuckInChunk = StuckInChunk;
			if (stuckInChunk is not null)
			{
				// A creature entering a shortcut sheds the dart. The return skips the rest of the
				// update so the dart is not dragged along.
				if (stuckInChunk.owner is Creature { enteringShortCut: not null })
				{
					stuckInWall = null;
					ChangeMode(Weapon.Mode.Free);
					return;
				}

				if (stuckInWall is null)
				{
					// Follows the chunk's velocity, position and rotation, so the dart rides on
					// the creature.
					fc.vel = stuckInChunk.vel;
					fc.MoveWithOtherObject(eu, stuckInChunk, default);
					setRotation = Custom.DegToVec(Custom.VecToDeg(stuckInChunk.Rotation));
				}
				else
				{
					fc.vel *= 0;
					fc.pos = stuckInWall.Value;
					stuckInChunk.MoveFromOutsideMyUpdate(eu, stuckInWall.Value);
					stuckInChunk.vel *= 0;
				}

				// Frees the dart once its host is marked for deletion, so it does not keep
				// following a removed object.
				if (stuckInChunk.owner.slatedForDeletetion)
				{
					ChangeMode(Weapon.Mode.Free);
					return;
				}
			}
		}
		
		// Held exactly at the pin point with zero velocity every tick, so gravity and collisions
		// cannot move it.
		if (mode == Weapon.Mode.StuckInWall && stuckInWall is not null)
		{
			fc.pos = stuckInWall.Value;
			fc.vel *= 0;
		}
	}
	
	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		// Sprite 0 is the shape and sprite 1 the gradient; DrawSprites reads them by these
		// indices. Both scales are overwritten by SwellFac on each draw.
		sLeaser.sprites = [
			new FSprite("MaracaScaleShape", true)
			{
				scale = 1.3333334f
			},
			new FSprite("MaracaScaleGradient", true)
			{
				scale = 1.3333334f
			}
		];
		AddToContainer(sLeaser, rCam, null);
	}

	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
	    // Nested interpolation across lastLastPos, lastPos and pos, which smooths motion between
	    // ticks.
	    Vector2 dartPos = Vector2.Lerp(
		    firstChunk.lastLastPos, 
		    Vector2.Lerp(
			    firstChunk.lastPos, 
			    firstChunk.pos, 
			    timeStacker
		    ),
		    timeStacker
	    );
	    
	    FSprite shape = sLeaser.sprites[0];
	    FSprite gradient = sLeaser.sprites[1];
	    
	    shape.x = dartPos.x - camPos.x;
	    shape.y = dartPos.y - camPos.y;
	    gradient.x = dartPos.x - camPos.x;
	    gradient.y = dartPos.y - camPos.y;
	    shape.rotation = gradient.rotation = Custom.VecToDeg(Vector2.Lerp(lastRotation, rotation, timeStacker));
	    shape.scale = gradient.scale = SwellFac;

	    if (room != null)
	    {
		    lastDarkness = darkness;
		    // Darkness is resampled each frame. The palette hook runs only when it changes, and it
		    // does nothing; both colors come from Shot.
		    darkness = room.DarknessOfPoint(rCam, firstChunk.pos);
		    if (darkness != lastDarkness)
		    {
			    ApplyPalette(sLeaser, rCam, rCam.currentPalette);
		    }
	    }
	    
	    shape.color = blackColor;
	    // In full light the gradient is 40% of the way from black to the effect color, and in full
	    // darkness it is pure black. For example, darkness 0.5 gives 0.2.
	    gradient.color = Color.Lerp(blackColor, effectColor, 0.4f * (1 - darkness));
		    
	    // Sprites are released when the dart is deleted or leaves the camera's room.
	    if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }

    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer? newContatiner)
    {
	    // Falls back to the "Items" layer when no container is passed, as InitiateSprites does.
	    newContatiner ??= rCam.ReturnFContainer("Items");
	    for (int i = 0; i < sLeaser.sprites.Length; i++)
	    {
		    sLeaser.sprites[i].RemoveFromContainer();
		    newContatiner.AddChild(sLeaser.sprites[i]);
	    }
    }
    public void Explode()
    {
        if (slatedForDeletetion) return;
		// Detonates 35% of the way back toward the previous position.
		Vector2 explodePos = Vector2.Lerp(firstChunk.pos, firstChunk.lastPos, 0.35f);
		room.AddObject(new Explosion(room, this, explodePos, 7, 120f, 3f, 0f, 120f, 0.2f, thrownBy, 0.7f, 100f, 1f));
		room.AddObject(new Explosion.ExplosionLight(explodePos, 28f, 1f, 7, effectColor));
		room.AddObject(new Explosion.ExplosionLight(explodePos, 23f, 1f, 3, Color.white));
		room.AddObject(new ExplosionSpikes(room, explodePos, 5, 30f, 5f, 5f, 15f, effectColor));
		room.AddObject(new ShockWave(explodePos, 20f, 0.045f, 5, false));
		
		// Ten spray directions. A direction blocked within 20 units is flipped if the opposite
		// side is open, otherwise rerolled once, so it can still point into a wall. Each direction
		// adds three sparks and one smoke puff.
		for (int i = 0; i < 10; i++)
		{
			Vector2 dir = Custom.RNV();
			if (room.GetTile(explodePos + dir * 20f).Solid)
			{
				if (!room.GetTile(explodePos - dir * 20f).Solid)
				{
					dir *= -1f;
				}
				else
				{
					dir = Custom.RNV();
				}
			}
			for (int j = 0; j < 3; j++)
			{
				room.AddObject(new Spark(
					explodePos + dir * Mathf.Lerp(30f, 60f, Random.value), 
					dir * Mathf.Lerp(7f, 38f, Random.value) + Custom.RNV() * 20f * Random.value, 
					Color.Lerp(effectColor, Color.white, Random.value), 
					null, 
					11, 28));
			}
			room.AddObject(new Explosion.FlashingSmoke(
				explodePos + dir * 40f * Random.value, 
				dir * Mathf.Lerp(4f, 20f, Mathf.Pow(Random.value, 2f)), 
				0.5f + 0.05f * Random.value, 
				Color.white, 
				effectColor, 
				Random.Range(3, 11)));
		}
		// Deactivates every stick link on the abstract object before Destroy, so nothing remains
		// attached to the removed dart.
		for (int k = 0; k < abstractPhysicalObject.stuckObjects.Count; k++)
		{
			abstractPhysicalObject.stuckObjects[k].Deactivate();
		}
		room.PlaySound(SoundID.Bomb_Explode, explodePos, 0.75f, 1f);
		room.PlaySound(NewSoundID.Maraca_Spider_Rattle, explodePos, 0.8f, SwellFac);
		// A loud in-game noise with a 900-unit radius.
		room.InGameNoise(new Noise.InGameNoise(explodePos, 900f, this, 1f));
		Destroy();
    }

    public void Shot(Vector2 pos, Vector2 dir, BigSpider spider)
	{
		// Colors are copied only from a MaracaGraphics shooter; otherwise both stay at the default
		// Color (0,0,0,0).
		if (spider?.graphicsModule is MaracaGraphics graphics)
		{
			effectColor = graphics.yellowCol;
			blackColor = graphics.blackColor;
		}
		firstChunk.HardSetPosition(pos);
		// With a unit-length dir the dart leaves at 40 units per tick.
		firstChunk.vel = dir * 40f;
		thrownBy = spider;
		room.PlaySound(SoundID.Slugcat_Throw_Rock, firstChunk);
		setRotation = dir;
		
		// Starts the fuse only once, so shooting an already armed dart does not reset its
		// countdown.
		if (activeCounter == 0)
			activeCounter = 1;
	}
	
	public void ChangeMode(Weapon.Mode newMode)
	{
		// A mode change to the current mode does nothing, including no collision-layer change.
		if (newMode == mode) return;

		if (mode == Weapon.Mode.StuckInCreature)
		{
			room?.PlaySound(SoundID.Spear_Dislodged_From_Creature, firstChunk);
		}
		if (newMode == Weapon.Mode.StuckInWall)
		{
			// Snaps the pin point to the middle of its tile; a null point stays null.
			stuckInWall = stuckInWall is null ? null : room?.MiddleOfTile(stuckInWall.Value);
		}
		// Any mode other than the two stuck modes clears the pin point, so a freed dart is no
		// longer held in place.
		if (newMode != Weapon.Mode.StuckInWall && newMode != Weapon.Mode.StuckInCreature)
		{
			stuckInWall = null;
		}
		// Thrown and StuckInWall use collision layer 0, and every other mode uses layer 1.
		if (newMode == Weapon.Mode.Thrown || newMode == Weapon.Mode.StuckInWall)
		{
			ChangeCollisionLayer(0);
		}
		else
		{
			ChangeCollisionLayer(1);
		}
		mode = newMode;
	}

	public override void TerrainImpact(int chunk, RWCustom.IntVector2 direction, float speed, bool firstContact)
	{
		base.TerrainImpact(chunk, direction, speed, firstContact);
		// A backup for the ray trace: the first terrain touch of an armed free dart sticks it
		// where it is, snapped to the tile middle by ChangeMode.
		if (firstContact && mode == Weapon.Mode.Free && activeCounter > 0)
		{
			stuckInWall = firstChunk.pos;
			ChangeMode(Weapon.Mode.StuckInWall);
		}
	}

	public override void Collide(PhysicalObject otherObject, int myChunk, int otherChunk)
	{
		base.Collide(otherObject, myChunk, otherChunk);
		// A backup for the chunk trace: a physical collision with any creature other than the
		// shooter lodges the dart in that chunk.
		if (otherObject is Creature && mode == Weapon.Mode.Free && activeCounter > 0 && otherObject != thrownBy)
		{
			stuckInObject = otherObject;
			ChangeMode(Weapon.Mode.StuckInCreature);
			stuckInChunkIndex = otherChunk;
		}
	}

	/// <summary>
	/// The dart cannot be held; any grasp on it is released immediately.
	/// </summary>
	public override void Grabbed(Creature.Grasp grasp) => grasp?.Release();
}
