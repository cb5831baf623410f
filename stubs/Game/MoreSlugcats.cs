// Stand-in for the game's MoreSlugcats expansion enums and settings, and the Remix config value type
using Menu.Remix.MixedUI;

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static CreatureTemplate.Type MotherSpider = new CreatureTemplate.Type("MotherSpider", false);
        }

        public static class SlugcatStatsName
        {
            public static SlugcatStats.Name Sofanthiel = new SlugcatStats.Name("Sofanthiel", true);
        }
    }

    public class Inspector : Creature
    {
        public Inspector(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 10f, 1f) }; }
    }

    public static class MMF
    {
        public static Configurable<bool> cfgSandboxItemStems = new Configurable<bool>(false);
    }
}

namespace Menu.Remix.MixedUI
{
    public class Configurable<T>
    {
        /// <summary>
        /// A plain stored value; the game's Configurable is bound to saved mod config.
        /// </summary>
        public T Value;
        public Configurable(T value) { Value = value; }
    }
}
