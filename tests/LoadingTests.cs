/*
 * Loads the plug-in through the test host and checks the result: settings come from the written
 * config file, with defaults for any key it lacks; the Generator upgrade is registered; three game
 * methods are patched under the plug-in's Guid; and a ticker runs with the frames. A second load
 * must fail at registration and add no second ticker.
 */
using HarmonyLib;
using REPOLib.Modules;
using UnityEngine;
using Xunit;

namespace GeneratorMod.Tests;

public class LoadingTests : GameTest
{
    [Fact]
    public void LoadingBindsTheSettingsRegistersTheUpgradeAndPatchesTheGame()
    {
        // The config reader skips the '#' line, so only BasePrice comes from the file and the four
        // settings checked after it keep their defaults.
        WriteConfig("[Shop]\n# from the file\nBasePrice = 30000\n");
        Host.LoadPlugin();

        Assert.Equal(30000, Plugin.BasePrice.Value);
        Assert.Equal(10f, Plugin.ShopChancePercent.Value);
        Assert.Equal("Item Upgrade Player Energy", Plugin.TemplateItemName.Value);
        Assert.Equal(3f, Plugin.RatePercentPerMinute.Value);
        Assert.Equal(100, Plugin.MaxCharge.Value);
        Assert.Same(Plugin.GeneratorUpgrade, Upgrades.GetUpgrade("Generator"));
        Assert.Contains(Plugin.Guid, Harmony.GetPatchInfo(AccessTools.Method(typeof(ChargingStation), "Update")).Owners);
        Assert.Contains(Plugin.Guid, Harmony.GetPatchInfo(AccessTools.Method(typeof(ShopManager), "GetAllItemsFromStatsManager")).Owners);
        Assert.Contains(Plugin.Guid, Harmony.GetPatchInfo(AccessTools.Method(typeof(ShopManager), "UpgradeValueGet")).Owners);
        Assert.Contains("[Info   :GeneratorMod] GeneratorMod 0.2.1 loaded. Waiting for the vanilla upgrade prefab to copy.", Log.ToString());

        // The ticker runs with the frames: outside a level it drops the rate to zero.
        GeneratorTicker.PercentPerSecond = 5f;
        // The rate is set to 5 first, so its drop to 0 proves the ticker's Update ran within this
        // one short frame.
        Host.RunFor(0.02f);
        Assert.Equal(0f, GeneratorTicker.PercentPerSecond);
    }

    [Fact]
    public void ASecondLoadWithTheUpgradeTakenStopsWithoutATicker()
    {
        Host.LoadPlugin();
        Host.LoadPlugin();

        Assert.Contains("[Error  :GeneratorMod] Could not register REPOLib upgrade 'Generator'. GeneratorMod will not continue.", Log.ToString());
        // Over all live objects, only the first load's ticker exists, so the failed second load
        // added none.
        Assert.Single(Engine.live, o => o.GetComponent<GeneratorTicker>() != null);
    }
}
