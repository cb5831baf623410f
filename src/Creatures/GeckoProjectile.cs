/*
 * A short-lived blast that moves in straight steps from its launch point. Each update advances it
 * by its velocity and pops it, making a shockwave and sound and stunning nearby non-gecko
 * creatures in sight. It is removed once a trace from the previous position hits a body chunk, the
 * new position is solid, or three updates have run, so it pops at most three times.
 */
using ShroudedAssembly.Items;

namespace ShroudedAssembly.Creatures;

internal sealed class GeckoProjectile : UpdatableAndDeletable
{
    private Vector2 _lastPostion;

    private Vector2 _position;

    private Vector2 _velocity;

    private readonly Lizard _lizard;

    /// <summary>
    /// Counts updates; checked against K_MAX_ITERATIONS after each pop.
    /// </summary>
    private int _iterations = 0;

    public GeckoProjectile(Vector2 pos, Vector2 vel, Lizard lizard)
    {
        // Starts at the launch point; the first update moves it one step and traces that segment.
        _position = pos;
        _lastPostion = pos;
        _velocity = vel;
        _lizard = lizard;
    }

    private const int K_MAX_ITERATIONS = 3;

    public override void Update(bool eu)
    {
        if (room == null)
        {
            return;
        }

        base.Update(eu);
        _lastPostion = _position;
        _position += _velocity;
        Pop();
        _iterations++;

        // Pop has already run, so the final step still blasts. The trace uses radius 5 on
        // collision layer 1 and passes the owning lizard as the exempt object.
        if (!SharedPhysics.TraceProjectileAgainstBodyChunks(null, room, _lastPostion, ref _position, 5f, 1, _lizard, false).hitSomething
            && !room.GetTile(_position).Solid && K_MAX_ITERATIONS > _iterations)
        {
            return;
        }

        room.RemoveObject(this);
        Destroy();
    }

    private void Pop()
    {
        room.AddObject(new ShockWave(_position, 80f, 0.07f, 9));
        room.PlaySound(NewSoundID.Gecko_Blast, _position);
        for (int i = 0; i < room.physicalObjects.Length; i++)
        {
            for (int j = 0; j < room.physicalObjects[i].Count; j++)
            {
                // Non-creatures and every gecko are skipped, so geckos are never stunned by these
                // blasts.
                if (room.physicalObjects[i][j] is not Creature creature || creature.Template.type == CreatureTemplateType.Gecko)
                {
                    continue;
                }

                foreach (BodyChunk chunk in creature.bodyChunks)
                {
                    // A chunk counts within its radius plus 40 with a clear line of sight; break
                    // gives each creature at most one 60-frame stun per pop.
                    if (Custom.DistLess(chunk.pos, _position, chunk.rad + 40f)
                        && room.VisualContact(chunk.pos, _position))
                    {
                        creature.Stun(60);
                        break;
                    }
                }
            }
        }
    }
}
