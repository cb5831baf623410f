/*
 * Declares the sandbox unlock IDs for the three custom creatures, registered when the class
 * initialises. UnregisterValues releases each ID that is still set and nulls its field, so a
 * second call is harmless.
 */
using System.Diagnostics.CodeAnalysis;

namespace ShroudedAssembly.Creatures;

public static class SandboxUnlockID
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
    public static MultiplayerUnlocks.SandboxUnlockID Gecko = new("Gecko", true);

    [AllowNull]
    public static MultiplayerUnlocks.SandboxUnlockID MaracaSpider = new("MaracaSpider", true);

    [AllowNull]
    public static MultiplayerUnlocks.SandboxUnlockID BabyCroaker = new("BabyCroaker", true);
}
