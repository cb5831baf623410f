/*
 * Checks the baby croaker through a test game: its template and breed parameters, the
 * relationships in the static world, its realized lizard body and colours, its cosmetics, its
 * tongue tuning, how it judges the creatures it sees, and its voice. Most tests build a room with
 * TestGame, spawn creatures at a given x, and call room.game.Update once before asserting on
 * graphics, trackers or sounds. Tests that read only static templates call TestGame.Start instead.
 * The mosquito test registers an extra creature type on first use and reuses it afterwards.
 */
using System;
using System.Linq;
using LizardCosmetics;
using ShroudedAssembly.Creatures;
using UnityEngine;
using Xunit;
using Type = CreatureTemplate.Type;

/// <summary>The baby croaker: a stock lizard with its own template, colours, tongue, voice and relationships.</summary>
public class BabyCroakerTests
{
    /// <summary>
    /// The colour every pale sprite must match; Color's == allows a tiny float difference, so these
    /// rounded channel values still pass.
    /// </summary>
    static readonly Color Pale = new Color(0.8627451f, 0.8235294f, 0.7254902f);

    /// <summary>
    /// Builds a fresh room and spawns one baby croaker at x (10 unless given), handing the room
    /// back so callers can spawn more into it or reach its game.
    /// </summary>
    static Lizard Croaker(out Room room, int x = 10)
    {
        room = TestGame.Room();
        return TestGame.Spawn<Lizard>(room, CreatureTemplateType.BabyCroaker, x);
    }

    /// <summary>
    /// Reads a's relationship toward b from a's template, indexed by b's type index, and returns
    /// its text form, such as "Eats 0.3" for type Eats at intensity 0.3.
    /// </summary>
    static string Relation(Type a, Type b) => StaticWorld.GetCreatureTemplate(a).relationships[b.Index].ToString();

    [Fact]
    public void TemplateIsTheBlueLizardsRebuiltThroughTheBreedHook()
    {
        TestGame.Start();
        CreatureTemplate t = StaticWorld.GetCreatureTemplate(CreatureTemplateType.BabyCroaker);
        LizardBreedParams p = (LizardBreedParams)t.breedParameters;

        // The breed parameters must name this template as well, not only the template itself.
        Assert.Equal((CreatureTemplateType.BabyCroaker, "BabyCroaker"), (t.type, t.name));
        Assert.Equal(CreatureTemplateType.BabyCroaker, p.template);
        // Same demands the identical template object as the pathing ancestor, not an equal copy.
        Assert.Same(StaticWorld.GetCreatureTemplate(Type.BlueLizard), t.preBakedPathingAncestor);
        // In order: bite damage 0.5, taming difficulty 0.5, 3 meat points, zero danger on both
        // fields, and a tongue.
        Assert.Equal((0.5f, 0.5f, 3, 0f, 0f, true), (p.biteDamage, p.tamingDifficulty, t.meatPoints, t.dangerousToPlayer, p.danger, p.tongue));
    }

    [Fact]
    public void RelationshipsAreEstablishedAsListed()
    {
        TestGame.Start();
        Type c = CreatureTemplateType.BabyCroaker;

        // Each call reads as subject toward object; scavengers are checked in both directions, and
        // the croaker's tie to its own kind is Pack.
        Assert.Equal("Afraid 1", Relation(c, Type.Slugcat));
        Assert.Equal("Ignores 0", Relation(c, Type.Scavenger));
        Assert.Equal("Ignores 0", Relation(Type.Scavenger, c));
        Assert.Equal("Pack 1", Relation(c, c));
        // Predators eat it at lower intensities: 0.3 for blue and white lizards, 0.2 for the big
        // eel.
        Assert.Equal("Eats 0.3", Relation(Type.BlueLizard, c));
        Assert.Equal("Eats 0.2", Relation(Type.BigEel, c));
        Assert.Equal("Eats 0.3", Relation(Type.WhiteLizard, c));
        // Flies go both ways: the croaker eats them fully and they fear it fully.
        Assert.Equal("Eats 1", Relation(c, Type.Fly));
        Assert.Equal("Afraid 1", Relation(Type.Fly, c));
    }

    [Fact]
    public void RealizedAsAPlainLizardDrawnPaleWithItsEffectColouredHead()
    {
        Lizard croaker = Croaker(out Room room);
        Lizard other = TestGame.Spawn<Lizard>(room, CreatureTemplateType.BabyCroaker, 20);
        // A second abstract creature with croaker's template, position and ID; its effect colour
        // must equal croaker's, while other, spawned with its own ID, must differ.
        AbstractCreature twin = new AbstractCreature(room.world, croaker.Template, null, croaker.abstractCreature.pos, croaker.abstractCreature.ID);
        twin.Realize();
        room.game.Update();

        // Both checks demand the exact stock types, since xUnit's IsType rejects subclasses just
        // as the GetType comparison does.
        Assert.Equal(typeof(LizardAI), croaker.AI.GetType());
        Assert.IsType<LizardState>(croaker.State);
        Assert.True(((Lizard)twin.realizedCreature).effectColor == croaker.effectColor);
        Assert.True(other.effectColor != croaker.effectColor);
        LizardGraphics g = (LizardGraphics)croaker.graphicsModule;
        // With the jaw fully open, HeadColor(1) must give exactly the effect colour.
        croaker.JawOpen = 1f;
        Assert.True(g.HeadColor(1f) == croaker.effectColor);
        RoomCamera cam = room.game.cameras[0];
        // Single also requires exactly one leaser for this graphics module on the camera; none or
        // several would throw.
        FSprite[] sprites = cam.spriteLeasers.Single(s => s.drawableObject == g).sprites;
        // The first 15 sprites must be pale, and sprite 15 takes the palette's black colour.
        Assert.All(sprites.Take(15), s => Assert.True(s.color == Pale));
        Assert.True(sprites[15].color == cam.currentPalette.blackColor);
    }

    [Fact]
    public void EveryCroakerHasGillsAndTheHookedCosmeticsArePale()
    {
        Room room = TestGame.Room();
        // Twenty croakers at x = 3, 5, …, 41, so a chance-based bump hawk can show up; First
        // throws if none has one.
        Lizard[] croakers = Enumerable.Range(0, 20).Select(i => TestGame.Spawn<Lizard>(room, CreatureTemplateType.BabyCroaker, 3 + 2 * i)).ToArray();
        room.game.Update();
        LizardGraphics[] graphics = croakers.Select(c => (LizardGraphics)c.graphicsModule).ToArray();
        // Gills must be on every croaker, and always as the first cosmetic.
        Assert.All(graphics, g => Assert.IsType<AxolotlGills>(g.cosmetics[0]));

        // A bump hawk comes by chance; the other hooked cosmetics are added as another mod would.
        LizardGraphics hawked = graphics.First(g => g.cosmetics.Any(c => c is BumpHawk));
        // n threads through the calls: each cosmetic is built at n, and the returned value is
        // where the next one starts, beginning after the existing sprites.
        int n = hawked.TotalSprites;
        n = hawked.AddCosmetic(n, new LongBodyScales(hawked, n));
        n = hawked.AddCosmetic(n, new SpineSpikes(hawked, n));
        n = hawked.AddCosmetic(n, new TailFin(hawked, n));
        hawked.AddCosmetic(n, new WingScales(hawked, n));
        RoomCamera cam = room.game.cameras[0];
        // A fresh leaser is made after the cosmetics were added and drawn into directly, so its
        // sprites include theirs.
        RoomCamera.SpriteLeaser leaser = new RoomCamera.SpriteLeaser(hawked, cam);
        hawked.DrawSprites(leaser, cam, 1f, cam.pos);

        // Exactly five means the hawk plus the four added ones, with no other of these types
        // already on it; the next assertion's message names the failing cosmetic's type.
        Template[] hooked = hawked.cosmetics.Where(c => c is BumpHawk or LongBodyScales or SpineSpikes or TailFin or WingScales).ToArray();
        Assert.Equal(5, hooked.Length);
        // The hawk fades from the head colour, so its last sprite is the pale one.
        Assert.All(hooked, c => Assert.True(leaser.sprites[c is BumpHawk ? c.startSprite + c.numberOfSprites - 1 : c.startSprite].color == Pale, c.GetType().Name));
    }

    [Fact]
    public void TongueIsShortAndReelsInSlowly()
    {
        LizardTongue t = Croaker(out _).tongue;

        Assert.Equal((130f, 16f, 0.000625f, 0.1f, 0.8f), (t.range, t.lashOutSpeed, t.reelInSpeed, t.dragElasticity, t.emptyElasticity));
        Assert.Equal((0.0025f, 0.4f, 0.01f, 0.01f, 0.55f), (t.involuntaryReleaseChance, t.voluntaryReleaseChance, t.terrainDrag, t.chunkDrag, t.elasticRange));
        // The third argument makes xUnit compare totR rounded to three decimal places.
        Assert.Equal(143f, t.totR, 3);
    }

    /// <summary>A mosquito as another mod adds it: its own creature type, template and body.</summary>
    sealed class MosquitoCritob : Fisobs.Creatures.Critob
    {
        /// <summary>
        /// Created once as a static, so every test and registration uses the same type value.
        /// </summary>
        public static readonly Type Mosquito = new Type("SwampMosquito", true);
        MosquitoCritob() : base(Mosquito) { }

        sealed class Body : Creature
        {
            public Body(AbstractCreature acrit) : base(acrit, acrit.world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 3f, 0.05f) }; }
        }

        /// <summary>
        /// Only the first call registers the critob and installs its template; later calls see a
        /// non-null template and return at once, so tests in one process do not register twice. The
        /// template array is first grown to the current number of type entries, so Mosquito.Index
        /// has a slot.
        /// </summary>
        public static Type Registered()
        {
            if (StaticWorld.GetCreatureTemplate(Mosquito) != null) return Mosquito;
            MosquitoCritob critob = new MosquitoCritob();
            Fisobs.Core.Content.Register(critob);
            Array.Resize(ref StaticWorld.creatureTemplates, Type.values.entries.Count);
            StaticWorld.creatureTemplates[Mosquito.Index] = critob.CreateTemplate();
            return Mosquito;
        }

        /// <summary>
        /// The template ignores everyone, and EstablishRelationships adds nothing, so the
        /// mosquito's fear of the croaker checked below is written elsewhere.
        /// </summary>
        public override CreatureTemplate CreateTemplate() => new CreatureTemplate(Mosquito, null, null, null, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f));
        public override void EstablishRelationships() { }
        /// <summary>
        /// No AI is made, so the body is realized without one.
        /// </summary>
        public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) => null;
        public override Creature CreateRealizedCreature(AbstractCreature acrit) => new Body(acrit);
    }

    [Fact]
    public void EatsMosquitoesIgnoresScavengersAndKinAndFearsTheRestItSees()
    {
        Lizard croaker = Croaker(out Room room);
        Type mosquito = MosquitoCritob.Registered();
        // Six creatures at x = 12 to 22: mosquito, scavenger, another croaker, blue lizard and two
        // slugcats, indexed 0 to 5.
        Creature[] seen = new[] { mosquito, Type.Scavenger, CreatureTemplateType.BabyCroaker, Type.BlueLizard, Type.Slugcat, Type.Slugcat }
            .Select((type, i) => TestGame.Spawn<Creature>(room, type, 12 + 2 * i)).ToArray();
        // The slugcats differ only in how much the croaker's social memory likes them: at 0.7 it
        // stays afraid at 0.5, while at 0.75 it ignores them.
        croaker.State.socialMemory.GetOrInitiateRelationship(seen[4].abstractCreature.ID).like = 0.7f;
        croaker.State.socialMemory.GetOrInitiateRelationship(seen[5].abstractCreature.ID).like = 0.75f;

        room.game.Update();
        // Reads the croaker's current judgement through its tracker rather than the static
        // template, so social memory affects the result.
        string[] relations = seen.Select(c => croaker.AI.tracker.RepresentationForCreature(c.abstractCreature, false).dynamicRelationship.currentRelationship.ToString()).ToArray();
        Assert.Equal(new[] { "Eats 1", "Ignores 0", "Ignores 0", "Afraid 0.4", "Afraid 0.5", "Ignores 0" }, relations);
        Assert.Equal("Afraid 1", Relation(mosquito, CreatureTemplateType.BabyCroaker));
    }

    [Fact]
    public void CroaksWithItsOwnVoiceOrNotAtAll()
    {
        Lizard croaker = Croaker(out Room room);

        // The newest logged sound must be the croaker's own voice A.
        croaker.voice.MakeSound(LizardVoice.Emotion.Fear);
        Assert.Equal(NewSoundID.Lizard_Voice_Baby_Croaker_A, room.game.soundLog[^1].id);
        int played = room.game.soundLog.Count;
        // With that sound's trigger off in the loader, the croaker plays nothing: lastSound is
        // None and the log does not grow, so no other voice is used in its place.
        room.game.soundLoader.workingTriggers[NewSoundID.Lizard_Voice_Baby_Croaker_A.Index] = false;
        croaker.voice.MakeSound(LizardVoice.Emotion.Fear);
        Assert.Equal(SoundID.None, croaker.voice.lastSound);
        Assert.Equal(played, room.game.soundLog.Count);
    }
}
