/*
 * Checks the Generator box that registration builds from a vanilla upgrade prefab: what the copy
 * keeps, what it replaces and what stays untouched on the template. It also covers which template
 * is picked when the configured name is not found, and what is logged when no usable template
 * exists.
 */
using HarmonyLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GeneratorMod.Tests;

public class RegistrationTests : GameTest
{
    static void LoadIntoAGameWithNoItems()
    {
        Host.LoadPlugin();
        new GameObject("Game").AddComponent<StatsManager>();
    }

    [Fact]
    public void TheRegisteredCopyCarriesTheGeneratorInPlaceOfTheVanillaUpgrade()
    {
        Item generator = LoadAndRegister();

        GameObject box = generator.prefab.Prefab;
        GameObject template = StatsManager.instance.itemDictionary["Item Upgrade Player Energy"].prefab.Prefab;
        Assert.False(box.activeInHierarchy);
        Assert.Same(Plugin.GeneratorItem, box.GetComponent<ItemAttributes>().item);
        Assert.True(box.GetComponent<ItemUpgrade>().isPlayerUpgrade);
        // The box gets its own event, so listeners on the vanilla upgrade never fire for a
        // Generator box.
        Assert.NotSame(template.GetComponent<ItemUpgrade>().upgradeEvent, box.GetComponent<ItemUpgrade>().upgradeEvent);
        Assert.Equal("Generator", AccessTools.Field(typeof(REPOLib.Modules.REPOLibItemUpgrade), "_upgradeId").GetValue(box.GetComponent<REPOLib.Modules.REPOLibItemUpgrade>()));
        Assert.NotNull(box.GetComponent<GeneratorUpgradeBridge>());
        // The energy behaviour is removed from the copy only, and the template keeps it.
        Assert.Null(box.GetComponent<ItemUpgradePlayerEnergy>());
        Assert.NotNull(template.GetComponent<ItemUpgradePlayerEnergy>());
        // 25,000 and 10 % are the BasePrice and ShopChancePercent defaults, since this test writes
        // no config.
        Assert.Contains("Registered 'Generator Upgrade' at $25,000, 10% shop chance.", Log.ToString());
    }

    [Fact]
    public void ATemplateNameThatNamesNoItemFallsBackToAnEnergyUpgrade()
    {
        WriteConfig("[Shop]\nTemplateItemName = Item Upgrade Player Jump\n");
        LoadIntoAGameWithNoItems();
        // Health is added first, yet the energy upgrade is chosen because the configured Jump item
        // is not found.
        Host.AddVanillaUpgrade<ItemUpgradePlayerHealth>("Item Upgrade Player Health", 3500);
        Host.AddVanillaUpgrade<ItemUpgradePlayerEnergy>("Item Upgrade Player Energy", 4500);

        Assert.NotNull(Host.RunUntilRegistered());
        Assert.Contains("Using 'Item Upgrade Player Energy' as the prefab template.", Log.ToString());
    }

    [Fact]
    public void ATemplateBoxWithoutAnItemToggleIsNotRegistered()
    {
        LoadIntoAGameWithNoItems();
        GameObject box = Host.AddVanillaUpgrade<ItemUpgradePlayerEnergy>("Item Upgrade Player Energy", 4500);
        // Removing only ItemToggle makes the template unusable, so registration gives null.
        Object.DestroyImmediate(box.GetComponent<ItemToggle>());

        Assert.Null(Host.RunUntilRegistered());
        Assert.Contains("[Error  :GeneratorMod] Template prefab 'Item Upgrade Player Energy' is missing ItemAttributes / ItemUpgrade / ItemToggle.", Log.ToString());
    }

    [Fact]
    public void WithNoTemplateTheWarningAfterHalfAMinuteListsTheUpgradesSeen()
    {
        LoadIntoAGameWithNoItems();
        Host.AddVanillaUpgrade<ItemUpgradePlayerHealth>("Item Upgrade Player Health", 3500);

        // 29 s is under the half-minute mark and 31 s is past it, so the warning appears only
        // after the second run.
        Host.RunFor(29f);
        Assert.DoesNotContain("Still waiting", Log.ToString());
        Host.RunFor(2f);
        Assert.Contains("[Warning:GeneratorMod] Still waiting for vanilla upgrade 'Item Upgrade Player Energy'. Upgrade items seen so far: Item Upgrade Player Health", Log.ToString());
    }
}
