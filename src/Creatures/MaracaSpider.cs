/*
 * Defines a spider creature built on BigSpider that can spit acid, gets a body colour seeded from
 * its ID, and stuns the creatures it holds. The constructor sets the colour and a two-chunk body.
 * Update boosts movement and counts frames while a creature other than a BigSpider is held in the
 * legs, stunning it once the count passes 90. Grab stuns on any successful grab, and Violence
 * ignores hits from a MaracaDart.
 */
using System;
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ShroudedAssembly.Creatures;

public sealed class MaracaSpider : BigSpider
{
    /// <summary>
    /// Frames a non-BigSpider creature has stayed in the leg grab; reset to 0 at the end of Update.
    /// It is capped at 90, so once it is reached the held creature is stunned again every frame.
    /// </summary>
    private int _legsGrabbyStunCounter;

    public MaracaSpider(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        spitter = true; // allow acid spit
        // The global Random state is saved, seeded from the ID so the same ID always gets the same
        // colour, and restored at the end so other random sequences are unaffected.
        var state = Random.state;
        Random.InitState(abstractCreature.ID.RandomSeed);
        if (abstractCreature.superSizeMe)
        {
            // Up to 20% of a random HSL colour is blended into a fixed base colour.
            yellowCol = Color.Lerp(new Color(0.8627451f, 0.37254903f, 0.25490198f),
                Custom.HSL2RGB(Random.value, Random.value, Random.value), Random.value * 0.2f);
        }
        else
        {
            yellowCol = Color.Lerp(new Color(0, 0.7019608f, 0.4627451f),
                Custom.HSL2RGB(Random.value, Random.value, Random.value), Random.value * 0.2f);
        }

        Random.state = state;

        var mass = 1.2f;
        var chunks = new BodyChunk[2];
        chunks[0] = new BodyChunk(this, 0, default, 3f, mass);
        // With mass 1.2, this chunk weighs 1.2 × 1.3333334 ≈ 1.6.
        chunks[1] = new BodyChunk(this, 1, default, 10f, mass * 1.3333334f);
        bodyChunks = chunks;

        bodyChunkConnections = new[]
        {
            new BodyChunkConnection(bodyChunks[0], bodyChunks[1], 25f, BodyChunkConnection.Type.Normal, 1f, 0.5f)
        };
    }

    public override void InitiateGraphicsModule()
    {
        // The graphics module is built only once.
        if (graphicsModule == null)
        {
            graphicsModule = new MaracaGraphics(this);
        }
    }

    public override Color ShortCutColor()
    {
        return yellowCol * 0.8f;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (!dead)
        {
            // A 6% speed gain each frame on footing compounds quickly; airborne jumps get 2%.
            if (Footing)
            {
                foreach (var bodyChunk in bodyChunks)
                {
                    bodyChunk.vel *= 1.06f;
                }
            }
            else if (jumping)
            {
                foreach (var bodyChunk in bodyChunks)
                {
                    bodyChunk.vel *= 1.02f;
                }
            }

            if (Consious)
            {
                foreach (var bodyChunk in bodyChunks)
                {
                    // Adds extra gravity while conscious.
                    bodyChunk.vel.y -= 0.05f;
                }
            }

            if (LegsGrabby && grabChunks is not null)
            {
                var length = grabChunks.GetLength(0);
                var length2 = grabChunks.GetLength(1);
                for (var i = 0; i < length; i++)
                {
                    for (var j = 0; j < length2; j++)
                    {
                        if (grabChunks[i, j]?.owner is Creature { } creature and not BigSpider)
                        {
                            _legsGrabbyStunCounter++;

                            if (_legsGrabbyStunCounter > 90)
                            {
                                _legsGrabbyStunCounter = 90;
                                creature.Stun(50);
                            }

                            // Returning here skips the reset below, so only the first held
                            // creature is counted.
                            return;
                        }
                    }
                }
            }
        }
        // Reached when dead, not grabbing with the legs, or holding no creature.
        _legsGrabbyStunCounter = 0;
    }

    public override void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk,
        Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (source?.owner is MaracaDart)
        {
            return;
        }

        base.Violence(source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    public override bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance,
        bool overrideEquallyDominant, bool pacifying)
    {
        var grab = base.Grab(obj, graspUsed, chunkGrabbed, shareability, dominance, overrideEquallyDominant,
            pacifying);

        if (grab)
        {
            // The 50-tick stun applies only when the base grab succeeded.
            if (obj is Creature creature and not BigSpider)
            {
                creature.Stun(50);
            }
        }

        return grab;
    }
}
