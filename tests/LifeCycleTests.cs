/*
 * Drives the plug-in's life-cycle entry points through RainWorld and checks what each one leaves
 * behind. Mods init must register two atlases and the item enums, and post-mods init must re-read
 * the fogghorn room list on every call. Unloading resources must drop the atlases, and disabling
 * the mod must remove its unlocks and enums before plug-in unloading clears its static state.
 * Tests that change shared game state put it back in finally blocks, and the orderer here runs
 * ModsDisabledTests behind every other collection.
 */
using System.IO;
using System.Linq;
using ShroudedAssembly;
using ShroudedAssembly.Creatures;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Items = ShroudedAssembly.Items;

[assembly: TestCollectionOrderer("DisableLastOrderer", "ShroudedAssembly.Tests")]

/// <summary>Runs the test classes in order, the mod-disabling ones last, since disabling cannot be undone.</summary>
public class DisableLastOrderer : ITestCollectionOrderer
{
    /// <summary>
    /// LINQ OrderBy is stable, so every collection keyed 0 keeps its discovered order, and only
    /// those whose display name contains ModsDisabledTests, keyed 1, move behind them.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections) =>
        collections.OrderBy(c => c.DisplayName.Contains(nameof(ModsDisabledTests)) ? 1 : 0);
}

/// <summary>The game's calls into the plug-in's life cycle: mods init, post-mods init, unloading.</summary>
public class LifeCycleTests
{
    [Fact]
    public void ModsInitLoadsBothAtlasesAndRegistersTheItemEnums()
    {
        TestGame.Start();

        // Both atlas names must be present after start, and looking up Kill_Maraca must return an
        // element of exactly that name.
        Assert.True(Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr"));
        Assert.True(Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX"));
        Assert.Equal("Kill_Maraca", Futile.atlasManager.GetElementWithName("Kill_Maraca").name);
        Assert.NotNull(new FSprite("FULCHBESTPLAYEDONXBOX").element);
        // A positive Index on each new enum value shows it was registered.
        Assert.True(Items.MultiplayerItemType.PureCrystal.Index > 0);
        Assert.True(Items.PlacedObjectType.HeatArea.Index > 0);
    }

    [Fact]
    public void PostModsInitReadsTheFogghornRoomsAgainEachTime()
    {
        RainWorld rainWorld = TestGame.Start();
        // The static set must equal the mod's own file read as a set, so duplicate or reordered
        // lines do not affect the comparison.
        Assert.Equal(File.ReadAllLines(Path.Combine(TestGame.Mod.path, "text", "fogghornRooms.txt")).ToHashSet(), ShroudedAssemblyModBase.s_fogghornRooms);

        // A temporary mod folder with the same relative path supplies a replacement list in which
        // FO_NEW1 appears twice.
        string edited = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(edited, "text"));
        File.WriteAllLines(Path.Combine(edited, "text", "fogghornRooms.txt"), new[] { "FO_NEW1", "FO_NEW2", "FO_NEW1" });
        ModManager.ActiveMods.Add(new ModManager.Mod { id = "edited", path = edited });
        try
        {
            rainWorld.PostModsInit();
            // Only the two new names are expected, sorted for comparison. The duplicate collapses
            // and none of the original rooms remain, so the set is rebuilt rather than added to.
            Assert.Equal(new[] { "FO_NEW1", "FO_NEW2" }, ShroudedAssemblyModBase.s_fogghornRooms.OrderBy(r => r));
        }
        finally
        {
            ModManager.ActiveMods.RemoveAll(m => m.id == "edited");
            // Removing the temporary mod and calling PostModsInit again restores the original set
            // for later tests, even if an assertion above failed.
            rainWorld.PostModsInit();
        }
    }

    [Fact]
    public void UnloadResourcesUnloadsBothAtlases()
    {
        RainWorld rainWorld = TestGame.Start();
        rainWorld.UnloadResources();
        // The atlas checks sit in try so that OnModsInit in finally reloads both atlases whatever
        // the outcome.
        try
        {
            Assert.False(Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr"));
            Assert.False(Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX"));
        }
        finally { rainWorld.OnModsInit(); }
    }
}

/// <summary>Disabling the mod; these run after every other test.</summary>
public class ModsDisabledTests
{
    [Fact]
    public void DisablingTheModRemovesItsUnlocksAndEnumsAndClearsItsState()
    {
        RainWorld rainWorld = TestGame.Start();
        MultiplayerUnlocks.SandboxUnlockID unlock = SandboxUnlockID.Gecko, itemUnlock = Items.SandboxUnlockID.PureCrystal;
        Items.PureCrystalFisob fisob = new Items.PureCrystalFisob();

        // Disabling a list that holds only another mod's id must leave both unlocks and the Gecko
        // type in place.
        rainWorld.OnModsDisabled(new[] { new ModManager.Mod { id = "some.other.mod" } });
        Assert.Contains(unlock, MultiplayerUnlocks.CreatureUnlockList);
        Assert.Contains(itemUnlock, MultiplayerUnlocks.ItemUnlockList);
        Assert.NotNull(CreatureTemplateType.Gecko);

        // Passing the plug-in's own mod must remove both unlock ids and null the Gecko type. It
        // must also remove the checked creature, AI behaviour, object, placed-object and
        // conversation enum names.
        rainWorld.OnModsDisabled(new[] { TestGame.Mod });
        Assert.DoesNotContain(unlock, MultiplayerUnlocks.CreatureUnlockList);
        Assert.DoesNotContain(itemUnlock, MultiplayerUnlocks.ItemUnlockList);
        Assert.Null(CreatureTemplateType.Gecko);
        Assert.DoesNotContain("MaracaSpider", CreatureTemplate.Type.values.entries);
        Assert.DoesNotContain("HuntItem", LizardAI.Behavior.values.entries);
        Assert.DoesNotContain("BigGoldenPearl", AbstractPhysicalObject.AbstractObjectType.values.entries);
        Assert.DoesNotContain("HeatArea", PlacedObject.Type.values.entries);
        Assert.DoesNotContain("Moon_BigGoldenPearl", Conversation.ID.values.entries);

        // Unloading the plug-in afterwards must null the logger and the fogghorn set. The fisob
        // made before disabling must then return null properties.
        BepInEx.Chainloader.UnloadPlugin(TestGame.Plugin);
        Assert.Null(ShroudedAssemblyModBase.s_logger);
        Assert.Null(ShroudedAssemblyModBase.s_fogghornRooms);
        Assert.Null(fisob.Properties(null));
    }
}
