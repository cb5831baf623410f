using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed partial class RealizedRockFruit
{
	public sealed partial class RockFruitStalk
	{
		/// <summary>
		/// Ticks the fruit may spend grabbed or pulled past the rope's reach before the rope lets
		/// it go.
		/// </summary>
		private const int K_RELEASE_TICKS = 5;

		/// <summary>
		/// The rope hangs from the first solid tile above the fruit (or 40 units above it when
		/// there is none), one segment per 10 units of length and never fewer than two.
		/// </summary>
		public RockFruitStalk(RealizedRockFruit fruit, Room room, Vector2 fruitPos)
		{
			_fruit = fruit;
			this.room = room;
			_fruit.firstChunk.HardSetPosition(fruitPos);
			_stuckPos = fruitPos + new Vector2(0f, 40f);
			IntVector2 tile = room.GetTilePosition(fruitPos);
			for (int y = tile.y + 1; y < room.TileHeight; y++)
			{
				if (room.GetTile(tile.x, y).Solid)
				{
					_stuckPos = room.MiddleOfTile(tile.x, y) - new Vector2(0f, 10f);
					break;
				}
			}
			_ropeLength = Vector2.Distance(_stuckPos, fruitPos);
			_segs = new Vector2[Mathf.Max(2, (int)(_ropeLength / 10f))][];
			_displacements = new Vector2[_segs.Length];
			// The sway is seeded by the fruit's ID, so the same fruit always hangs the same way.
			Random.State state = Random.state;
			Random.InitState(fruit.abstractPhysicalObject.ID.RandomSeed);
			for (int i = 0; i < _segs.Length; i++)
			{
				Vector2 pos = Vector2.Lerp(_stuckPos, fruitPos, i / (_segs.Length - 1f));
				_segs[i] = new[] { pos, pos, Vector2.zero };
				_displacements[i] = Custom.RNV() * Random.value;
			}
			Random.state = state;
			_connRad = _ropeLength / Mathf.Pow(_segs.Length, 1.1f);
		}

		public override void Update(bool eu)
		{
			base.Update(eu);
			// Each segment keeps its last position for drawing, moves by its velocity and falls.
			for (int i = 0; i < _segs.Length; i++)
			{
				_segs[i][1] = _segs[i][0];
				_segs[i][0] += _segs[i][2];
				_segs[i][2] *= 0.95f;
				_segs[i][2].y -= 0.9f;
			}
			ConnectSegments(true);
			ConnectSegments(false);
			if (_fruit is null)
			{
				return;
			}
			// A fruit held or pulled beyond the rope's reach for long enough tears loose: the
			// placed fruit counts as taken and the rope hangs empty from then on.
			if (_fruit.grabbedBy.Count > 0 || !_fruit.firstChunk.pos.DistLess(_stuckPos, _ropeLength * 1.4f + 10f))
			{
				_releaseCounter++;
			}
			else
			{
				_releaseCounter = 0;
				_fruit.firstChunk.vel *= 0.9f;
				// The rope holds the fruit at most its length from the stem and takes away its
				// outward speed.
				if (!_fruit.firstChunk.pos.DistLess(_stuckPos, _ropeLength))
				{
					Vector2 dir = Custom.DirVec(_stuckPos, _fruit.firstChunk.pos);
					_fruit.firstChunk.pos = _stuckPos + dir * _ropeLength;
					_fruit.firstChunk.vel -= dir * Mathf.Max(0f, Vector2.Dot(_fruit.firstChunk.vel, dir));
				}
			}
			if (_releaseCounter > K_RELEASE_TICKS || _fruit.slatedForDeletetion || _fruit.room != room)
			{
				_fruit.AbstractFruit?.Consume();
				_fruit.Stalk = null;
				_fruit = null;
			}
		}
	}
}
