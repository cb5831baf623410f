/*
 * Declares the three custom creature template types, each registered when the class initialises.
 * UnregisterValues releases each type that is still set and nulls the field. The null checks make
 * a second call a no-op, and the AllowNull attribute lets the fields hold null after teardown.
 */
using System.Diagnostics.CodeAnalysis;
using Fisobs.Creatures;

namespace ShroudedAssembly.Creatures;

public static class CreatureTemplateType
{
    public static void UnregisterValues()
    {
        if (Gecko != null)
        {
            Gecko.Unregister();
            Gecko = null;
        }

        if (MaracaSpider != null)
        {
            MaracaSpider.Unregister();
            MaracaSpider = null;
        }
        
        if (BabyCroaker != null)
        {
            BabyCroaker.Unregister();
            BabyCroaker = null;
        }
    }

    [AllowNull]
    public static CreatureTemplate.Type Gecko = new CreatureTemplate.Type("Gecko", true);

    [AllowNull]
    public static CreatureTemplate.Type MaracaSpider = new CreatureTemplate.Type("MaracaSpider", true);

    [AllowNull]
    public static CreatureTemplate.Type BabyCroaker = new CreatureTemplate.Type("BabyCroaker", true);
}
