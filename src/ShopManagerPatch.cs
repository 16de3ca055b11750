using HarmonyLib;
using UnityEngine;

namespace GeneratorMod;

/// <summary>
/// Before ShopManager.GetAllItemsFromStatsManager collects the items, rolls
/// whether the Generator is offered on this shop visit. When it is not, its
/// minimum player count is raised and its shop amount set to zero.
/// </summary>
[HarmonyPatch(typeof(ShopManager), "GetAllItemsFromStatsManager")]
internal static class ShopRollPatch
{
    [HarmonyPrefix]
    static void Prefix()
    {
        Item generator = Plugin.GeneratorItem;
        if (generator == null) return;

        GeneratorItemFactory.ApplyConfiguredValues(generator);

        int owned = GeneratorLevels.TotalOwned();
        // Stops offering once the team's total levels reach MaxPurchases, even if the roll would
        // pass.
        bool canBuyMore = owned < Plugin.MaxPurchases.Value;
        // A 0% chance never offers since the roll can't be below 0; 100% always offers as the roll
        // is below 100.
        float roll = UnityEngine.Random.Range(0f, 100f);
        bool offer = canBuyMore && roll < Plugin.ShopChancePercent.Value;

        // 99 is a player count no lobby reaches in practice, which keeps the item out of this
        // shop.
        generator.minPlayerCount = offer ? 1 : 99;
        generator.maxAmountInShop = offer ? 1 : 0;

        if (Plugin.DebugLogging.Value)
            Plugin.Log.LogInfo($"Shop roll: {roll:0.0} vs {Plugin.ShopChancePercent.Value}% | owned {owned}/{Plugin.MaxPurchases.Value} | offered = {offer}");
    }
}

/// <summary>
/// Exact shop price for the Generator box unless UseVanillaPriceScaling is on.
/// The other vanilla upgrades keep their normal price.
/// </summary>
[HarmonyPatch(typeof(ShopManager), "UpgradeValueGet")]
internal static class UpgradePricePatch
{
    [HarmonyPrefix]
    [HarmonyPriority(Priority.First)]
    static bool Prefix(Item item, ref float __result)
    {
        // Matched by asset name, so every other item keeps the vanilla price.
        if (item == null || item.name != GeneratorItemFactory.AssetName) return true;

        if (Plugin.UseVanillaPriceScaling.Value) return true;

        // Returning false skips the vanilla method and its scaling; Priority.First runs this
        // before other prefixes.
        __result = Plugin.BasePrice.Value;
        return false;
    }
}
