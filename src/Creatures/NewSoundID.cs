/*
 * Declares three custom sound IDs, registered when the class initialises. UnregisterValues
 * releases each ID that is still set and nulls its field, so repeated calls do nothing. Any code
 * that plays these sounds after teardown would receive null.
 */
using System.Diagnostics.CodeAnalysis;

namespace ShroudedAssembly.Creatures;

public static class NewSoundID
{
    public static void UnregisterValues()
    {
        if (Gecko_Blast != null)
        {
            Gecko_Blast.Unregister();
            Gecko_Blast = null;
        }
        if (Maraca_Spider_Rattle != null)
        {
            Maraca_Spider_Rattle.Unregister();
            Maraca_Spider_Rattle = null;
        }
        if (Lizard_Voice_Baby_Croaker_A != null)
        {
            Lizard_Voice_Baby_Croaker_A.Unregister();
            Lizard_Voice_Baby_Croaker_A = null;
        }
    }

    [AllowNull]
    public static SoundID Gecko_Blast = new SoundID("Gecko_Blast", true);

    [AllowNull]
    public static SoundID Maraca_Spider_Rattle = new SoundID("Maraca_Spider_Rattle", true);

    [AllowNull]
    public static SoundID Lizard_Voice_Baby_Croaker_A = new SoundID("Lizard_Voice_Baby_Croaker_A", true);
}
