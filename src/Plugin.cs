/*
 * Entry point that binds the config, builds the Generator item, registers it as a REPOLib upgrade,
 * applies the Harmony patches and starts the ticker that also runs the prefab coroutine. The order
 * matters: GeneratorItem must exist before RegisterUpgrade and before the coroutine reads it. If
 * registration fails, Awake returns before patching, so no recharge, shop roll, price override,
 * ticker or prefab registration happens. OnDestroy removes only patches made under this plugin's
 * Guid.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using REPOLib.Modules;
using UnityEngine;
using Logger = BepInEx.Logging.Logger;

namespace GeneratorMod;

/// <summary>
/// GeneratorMod: a shop upgrade that slowly recharges the truck's two energy
/// crystals during level runs.
///
/// The shop item is a copy of a stock player upgrade's physical prefab,
/// with the purchase event hooked into REPOLib and a recharge patch on
/// ChargingStation.Update while the upgrade is owned.
/// </summary>
[BepInPlugin(Guid, Name, Version)]
[BepInDependency("REPOLib", BepInDependency.DependencyFlags.HardDependency)]
public class Plugin : BaseUnityPlugin
{
    public const string Guid = "GarnoVia.GeneratorMod";
    public const string Name = "GeneratorMod";
    public const string Version = "0.2.1";
    public const string UpgradeId = "Generator";
    /// <summary>
    /// BasePrice is divided by this when stored as the item's value, so 25000 becomes 6250.
    /// </summary>
    public const float ShopValueMultiplier = 4f;

    internal static ManualLogSource Log;
    internal static PlayerUpgrade GeneratorUpgrade;
    internal static Item GeneratorItem;

    internal static ConfigEntry<int> BasePrice;
    internal static ConfigEntry<float> ShopChancePercent;
    internal static ConfigEntry<int> MaxPurchases;
    internal static ConfigEntry<bool> UseVanillaPriceScaling;
    internal static ConfigEntry<string> TemplateItemName;
    internal static ConfigEntry<float> RatePercentPerMinute;
    internal static ConfigEntry<bool> HostOnly;
    internal static ConfigEntry<int> MaxCharge;
    internal static ConfigEntry<bool> DebugLogging;

    Harmony harmony;

    void Awake()
    {
        Log = Logger;

        // The ConfigDescription ranges bound what the config accepts, e.g. BasePrice between 1000
        // and 5000000.
        BasePrice = Config.Bind("Shop", "BasePrice", 25000,
            new ConfigDescription("Price of the Generator upgrade box in the shop (25000 = $25k).",
                new AcceptableValueRange<int>(1000, 5000000)));
        ShopChancePercent = Config.Bind("Shop", "ShopChancePercent", 10f,
            new ConfigDescription("Chance (in percent) that the Generator is added to the pool of upgrades for any one shop visit.",
                new AcceptableValueRange<float>(0f, 100f)));
        MaxPurchases = Config.Bind("Shop", "MaxPurchases", 1,
            new ConfigDescription("How many Generator levels the whole team can buy in total. Each level adds another RatePercentPerMinute.",
                new AcceptableValueRange<int>(1, 20)));
        UseVanillaPriceScaling = Config.Bind("Shop", "UseVanillaPriceScaling", false,
            "If false, the price is always exactly BasePrice. If true, the game's normal upgrade price scaling applies on top.");
        TemplateItemName = Config.Bind("Shop", "TemplateItemName", "Item Upgrade Player Energy",
            "Name of the vanilla upgrade item whose prefab (the box) is copied. The stamina upgrade is 'Energy' in the game's code.");
        RatePercentPerMinute = Config.Bind("Recharge", "RatePercentPerMinute", 3f,
            new ConfigDescription("Percent of a full truck energy bar restored per minute, per Generator level. Only ticks during active levels.",
                new AcceptableValueRange<float>(0f, 100f)));
        HostOnly = Config.Bind("Recharge", "HostOnly", false,
            "If true, only the host (or singleplayer) applies the recharge. Leave false unless clients double-count in multiplayer.");
        // No range is given; ChargingStationAccess and the Update postfix both treat a value below
        // 1 as 1.
        MaxCharge = Config.Bind("Recharge", "MaxCharge", 100,
            "Value of ChargingStation.chargeTotal that means a full bar. Vanilla is 100.");
        DebugLogging = Config.Bind("Debug", "DebugLogging", false,
            "Log every shop roll and every recharge tick.");

        // Created before the handlers below so they always update this same instance.
        GeneratorItem = GeneratorItemFactory.CreateItemData();

        // Live-edit the price and purchase count from a config manager.
        BasePrice.SettingChanged += (_, __) => GeneratorItemFactory.ApplyConfiguredValues(GeneratorItem);
        MaxPurchases.SettingChanged += (_, __) => GeneratorItemFactory.ApplyConfiguredValues(GeneratorItem);

        // A null result means the upgrade id was not registered; nothing after it may run.
        GeneratorUpgrade = Upgrades.RegisterUpgrade(UpgradeId, GeneratorItem, null, null);
        if (GeneratorUpgrade == null)
        {
            Log.LogError("Could not register REPOLib upgrade 'Generator'. GeneratorMod will not continue.");
            return;
        }

        harmony = new Harmony(Guid);
        // PatchAll applies every HarmonyPatch class in this assembly: the charging-station
        // postfix, the shop roll prefix and the price prefix.
        harmony.PatchAll();

        var tickerHost = new GameObject("GeneratorMod.Ticker");
        // Hidden and kept across scene loads, so the ticker and the prefab coroutine it hosts
        // outlive level changes.
        tickerHost.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(tickerHost);
        tickerHost.AddComponent<GeneratorTicker>().StartCoroutine(GeneratorItemFactory.RegisterPrefabWhenReady());

        Log.LogInfo($"GeneratorMod {Version} loaded. Waiting for the vanilla upgrade prefab to copy.");
    }

    void OnDestroy()
    {
        // harmony is null when Awake returned early, hence the null check.
        harmony?.UnpatchAll(Guid);
    }
}
