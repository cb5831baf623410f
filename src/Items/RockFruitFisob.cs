/*
 * Registers the rock fruit item type with Fisobs. It sets the item's icon and sandbox unlock,
 * hands out one shared properties object, and builds a RealizedRockFruit whenever an abstract
 * fruit is realized.
 */
using System.Diagnostics.CodeAnalysis;
using Fisobs.Core;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class RockFruitFisob : ConsumableFisob
{
	/// <summary>
	/// AllowNull lets DisposeStatic clear the shared instance. After that, Properties returns null.
	/// </summary>
	[AllowNull]
	private static RockFruitProperties s_properties = new();

	internal RockFruitFisob() : base(AbstractObjectType.RockFruit)
	{
		Icon = new SimpleIcon("Symbol_RockFruit", new Color(0.31f, 0.2f, 0.47f));
		RegisterUnlock(SandboxUnlockID.RockFruit, null, 0);
	}
	public override Fisobs.Properties.ItemProperties Properties(PhysicalObject forObject) => s_properties;
	public override PhysicalObject CreateRealizedObject(AbstractPhysicalObject aObj) => new RealizedRockFruit(aObj, aObj.world);
	public override void LoadResources(RainWorld rainWorld) { }
	internal static void DisposeStatic()
	{
		s_properties = null!;
	}
}
