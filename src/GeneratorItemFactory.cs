/*
 * Builds the Generator shop Item in code, then, once the game's item list holds a usable stock
 * upgrade, clones that upgrade's prefab, rewires it to the REPOLib upgrade and registers it.
 * CreateItemData runs first, and the Item it returns is the one RegisterPrefabWhenReady later
 * fills with template metadata and links to the copied prefab through ItemAttributes.
 * ApplyConfiguredValues is shared by creation, live config edits and the shop roll prefix, so
 * price and purchase limits follow the current config. The coroutine polls every quarter second
 * until FindTemplate returns an item, and only then builds anything.
 */
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using REPOLib.Modules;
using UnityEngine;
using UnityEngine.Events;

namespace GeneratorMod;

/// <summary>
/// Creates the shop item data for Generator by copying the physical prefab
/// from the stock player upgrade box.
/// </summary>
internal static class GeneratorItemFactory
{
    internal const string AssetName = "Item Upgrade Player Generator";
    internal const string DisplayName = "Generator Upgrade";

    /// <summary>
    /// Inactive holder for the cloned prefab, kept across scene loads; because the parent is
    /// inactive, the clone's components do not wake while it serves only as a template.
    /// </summary>
    static GameObject prefabRoot;

    internal static Item CreateItemData()
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        item.name = AssetName;
        item.itemName = DisplayName;
        item.description = "Slowly recharges the truck's energy crystals during levels.";
        item.itemType = SemiFunc.itemType.item_upgrade;
        item.emojiIcon = SemiFunc.emojiIcon.energy;
        item.itemVolume = SemiFunc.itemVolume.upgrade;
        // A fresh Value asset; its prices are written by ApplyConfiguredValues just below.
        item.value = ScriptableObject.CreateInstance<Value>();
        item.minPlayerCount = 1;
        item.physicalItem = true;
        ApplyConfiguredValues(item);
        return item;
    }

    internal static void ApplyConfiguredValues(Item item)
    {
        if (item == null) return;
        if (item.value == null) item.value = ScriptableObject.CreateInstance<Value>();
        // The stored value is BasePrice divided by ShopValueMultiplier, so the default 25000 gives
        // 6250 for both valueMin and valueMax; the division is in float, so 25001 gives 6250.25.
        item.value.valueMin = Plugin.BasePrice.Value / Plugin.ShopValueMultiplier;
        item.value.valueMax = Plugin.BasePrice.Value / Plugin.ShopValueMultiplier;
        int maxPurchases = Plugin.MaxPurchases.Value;
        // The configured MaxPurchases (1 to 20 by its config range) goes to both maxPurchaseAmount
        // and maxAmount.
        item.maxPurchase = true;
        item.maxPurchaseAmount = maxPurchases;
        item.maxAmount = maxPurchases;
    }

    /// <summary>
    /// Waits until the template upgrade item is available, then registers the
    /// copied prefab with REPOLib.
    /// </summary>
    internal static IEnumerator RegisterPrefabWhenReady()
    {
        Item template = null;
        int waits = 0;

        // There is no give-up: the loop waits 0.25 s per try until a template appears, and the
        // pre-increment compared with 120 warns exactly once, about 30 seconds in (120 × 0.25 s).
        while (template == null)
        {
            template = FindTemplate();
            if (template != null) break;

            if (++waits == 120)
            {
                Plugin.Log.LogWarning($"Still waiting for vanilla upgrade '{Plugin.TemplateItemName.Value}'. Upgrade items seen so far: {ListUpgradeItemNames()}");
            }

            yield return new WaitForSeconds(0.25f);
        }

        Plugin.Log.LogInfo($"Using '{template.name}' as the prefab template.");

        // Metadata lands on the shared GeneratorItem before any prefab is built, so it stays even
        // when the component check below aborts.
        CopyTemplateMetadata(template, Plugin.GeneratorItem);

        prefabRoot = new GameObject("GeneratorMod - Registered Prefabs");
        prefabRoot.SetActive(false);
        Object.DontDestroyOnLoad(prefabRoot);

        // Instantiated under the inactive root with local placement, so the copy stays asleep
        // until the game spawns its own instances.
        GameObject prefab = Object.Instantiate(template.prefab.Prefab, prefabRoot.transform, false);
        prefab.name = AssetName;

        var attributes = prefab.GetComponent<ItemAttributes>();
        var upgrade = prefab.GetComponent<ItemUpgrade>();
        var toggle = prefab.GetComponent<ItemToggle>();
        // All three components are needed to wire the item; without them the root and its clone
        // are destroyed and nothing is registered.
        if (attributes == null || upgrade == null || toggle == null)
        {
            Plugin.Log.LogError($"Template prefab '{template.name}' is missing ItemAttributes / ItemUpgrade / ItemToggle. The game may have changed. Aborting.");
            Object.Destroy(prefabRoot);
            prefabRoot = null;
            yield break;
        }

        attributes.item = Plugin.GeneratorItem;
        upgrade.isPlayerUpgrade = true;
        // A new UnityEvent drops whatever listeners the template's event carried;
        // GeneratorUpgradeBridge adds the REPOLib listener when each spawned box wakes.
        upgrade.upgradeEvent = new UnityEvent();
        StripVanillaUpgradeComponents(prefab);

        // Keep the vanilla interaction behaviour, but route the upgrade event to
        // REPOLib. The box itself is a normal physical shop item.
        var repoUpgrade = prefab.GetComponent<REPOLibItemUpgrade>();
        if (repoUpgrade == null) repoUpgrade = prefab.AddComponent<REPOLibItemUpgrade>();
        // Set here on the prefab copy; GeneratorUpgradeBridge sets the same id again on each
        // spawned instance.
        AccessTools.Field(typeof(REPOLibItemUpgrade), "_upgradeId").SetValue(repoUpgrade, Plugin.UpgradeId);

        if (prefab.GetComponent<GeneratorUpgradeBridge>() == null) prefab.AddComponent<GeneratorUpgradeBridge>();

        if (Items.RegisterItem(attributes) == null)
        {
            Plugin.Log.LogError("REPOLib rejected the Generator item prefab.");
            yield break;
        }

        Plugin.Log.LogInfo(
            $"Registered '{Plugin.GeneratorItem.itemName}' at ${Plugin.BasePrice.Value:N0}, " +
            $"{Plugin.ShopChancePercent.Value}% shop chance.");
    }

    /// <summary>
    /// Returns the first item named exactly TemplateItemName, even if a fallback was seen earlier;
    /// otherwise the first upgrade whose name starts with "Item Upgrade Player" and contains Energy
    /// or Stamina in any case, or null. Entries without a prefab, and the Generator item itself,
    /// are skipped.
    /// </summary>
    static Item FindTemplate()
    {
        string preferred = Plugin.TemplateItemName.Value;
        Item fallback = null;

        foreach (Item item in Items.AllItems)
        {
            if (item == null || item == Plugin.GeneratorItem || item.prefab == null || item.prefab.Prefab == null) continue;
            if (item.name == preferred) return item;

            // Fallback: any other player upgrade whose name mentions energy or stamina.
            if (fallback == null && item.itemType == SemiFunc.itemType.item_upgrade
                && item.name.StartsWith("Item Upgrade Player", System.StringComparison.Ordinal)
                && (item.name.IndexOf("Energy", System.StringComparison.OrdinalIgnoreCase) >= 0
                 || item.name.IndexOf("Stamina", System.StringComparison.OrdinalIgnoreCase) >= 0))
            {
                fallback = item;
            }
        }

        return fallback;
    }

    static string ListUpgradeItemNames()
    {
        var names = new List<string>();
        foreach (Item item in Items.AllItems)
        {
            if (item != null && item.itemType == SemiFunc.itemType.item_upgrade) names.Add(item.name);
        }

        // An empty list is reported as "(none yet)" rather than a blank.
        return names.Count == 0 ? "(none yet)" : string.Join(", ", names);
    }

    /// <summary>
    /// Matches by type-name prefix, ordinal; DestroyImmediate removes each component at once, and
    /// iterating the array from GetComponents is unaffected by the removals.
    /// </summary>
    static void StripVanillaUpgradeComponents(GameObject prefab)
    {
        foreach (MonoBehaviour behaviour in prefab.GetComponents<MonoBehaviour>())
        {
            if (behaviour == null) continue;
            string type = behaviour.GetType().Name;
            if (!type.StartsWith("ItemUpgradePlayer", System.StringComparison.Ordinal)) continue;

            Plugin.Log.LogInfo($"Removing vanilla component {type} from the copied prefab.");
            Object.DestroyImmediate(behaviour);
        }
    }

    /// <summary>
    /// The destination is always enabled and typed as an upgrade; only the listed display and spawn
    /// fields come from the template.
    /// </summary>
    static void CopyTemplateMetadata(Item source, Item destination)
    {
        destination.disabled = false;
        destination.itemType = SemiFunc.itemType.item_upgrade;
        destination.emojiIcon = source.emojiIcon;
        destination.itemVolume = source.itemVolume;
        destination.itemSecretShopType = source.itemSecretShopType;
        destination.colorPreset = source.colorPreset;
        destination.spawnRotationOffset = source.spawnRotationOffset;
        destination.physicalItem = source.physicalItem;
    }
}
