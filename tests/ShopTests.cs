/*
 * Checks how the shop offers the Generator: at exactly BasePrice unless vanilla price scaling is
 * on, and not at all at zero chance or once the recorded levels reach MaxPurchases. Price and cap
 * settings changed while the game runs are copied straight onto the item.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GeneratorMod.Tests;

public class ShopTests : GameTest
{
    static Dictionary<Item, float> VisitShop()
    {
        var shop = new GameObject("Shop").AddComponent<ShopManager>();
        shop.GetAllItemsFromStatsManager();
        return shop.upgradesOffered;
    }

    [Fact]
    public void WithFullChanceTheGeneratorIsOfferedAtExactlyBasePrice()
    {
        WriteConfig("[Shop]\nShopChancePercent = 100\nBasePrice = 30000\n");
        Item generator = LoadAndRegister();
        AddPlayer("1");

        Dictionary<Item, float> offered = VisitShop();
        Assert.Equal(30000f, offered[generator]);
        // The vanilla energy upgrade keeps the game's own price scaling, while the Generator
        // beside it stays unscaled.
        Assert.Equal(4950f, offered[StatsManager.instance.itemDictionary["Item Upgrade Player Energy"]], 0.01f);
    }

    [Fact]
    public void WithVanillaPriceScalingTheGamesScalingAppliesToTheGenerator()
    {
        WriteConfig("[Shop]\nShopChancePercent = 100\nUseVanillaPriceScaling = true\n");
        Item generator = LoadAndRegister();
        AddPlayer("1");

        // 27,500 is the default 25,000 BasePrice after the game's scaling.
        Assert.Equal(27500f, VisitShop()[generator], 0.01f);
    }

    [Fact]
    public void WithNoChanceOrEveryLevelOwnedTheGeneratorIsNotOffered()
    {
        WriteConfig("[Shop]\nShopChancePercent = 0\n");
        Item generator = LoadAndRegister();
        AddPlayer("1");
        Assert.DoesNotContain(generator, VisitShop().Keys);

        Plugin.ShopChancePercent.Value = 100f;
        Assert.Contains(generator, VisitShop().Keys);
        // Levels of players who are not present count towards MaxPurchases too.
        Plugin.GeneratorUpgrade.PlayerDictionary["absent"] = 1;
        // Under the default settings, a single level held by an absent player is enough to take
        // the Generator off the shop.
        Assert.DoesNotContain(generator, VisitShop().Keys);
    }

    [Fact]
    public void SettingThePriceOrTheCapWhileRunningChangesTheItemAtOnce()
    {
        Host.LoadPlugin();

        Plugin.BasePrice.Value = 40000;
        // The item's value holds a quarter of BasePrice, so 40,000 gives 10,000 for both bounds.
        Assert.Equal(10000f, Plugin.GeneratorItem.value.valueMin);
        Assert.Equal(10000f, Plugin.GeneratorItem.value.valueMax);
        Plugin.MaxPurchases.Value = 3;
        Assert.Equal(3, Plugin.GeneratorItem.maxPurchaseAmount);
        Assert.Equal(3, Plugin.GeneratorItem.maxAmount);
    }
}
