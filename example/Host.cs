using System;
using System.Linq;
using GeneratorMod;
using UnityEngine;

/// <summary>
/// The host's part, which the example and the tests share: BepInEx's loader, the engine's frames
/// and the game's start with its vanilla upgrade boxes.
/// </summary>
public static class Host
{
    const float Frame = 0.02f;

    /// <summary>As BepInEx's loader does, puts the plug-in on a new object of its own.</summary>
    public static Plugin LoadPlugin() => new GameObject("BepInEx_Manager").AddComponent<Plugin>();

    public static void RunFor(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / Frame); frame++) Engine.Step(Frame);
    }

    /// <summary>The game starts and fills its item list with two vanilla upgrade boxes.</summary>
    public static void StartGame()
    {
        new GameObject("Game").AddComponent<StatsManager>();
        AddVanillaUpgrade<ItemUpgradePlayerEnergy>("Item Upgrade Player Energy", 4500);
        AddVanillaUpgrade<ItemUpgradePlayerHealth>("Item Upgrade Player Health", 3500);
    }

    public static GameObject AddVanillaUpgrade<TUpgrade>(string name, float value) where TUpgrade : MonoBehaviour, new()
    {
        var box = new GameObject(name);
        var item = ScriptableObject.CreateInstance<Item>();
        item.name = name;
        item.itemName = name.Replace("Item Upgrade Player ", "") + " Upgrade";
        item.itemType = SemiFunc.itemType.item_upgrade;
        item.value = ScriptableObject.CreateInstance<Value>();
        item.value.valueMin = item.value.valueMax = value / 4f;
        item.minPlayerCount = 1;
        item.maxAmountInShop = 1;
        item.prefab = new PrefabRef { Prefab = box };
        box.AddComponent<ItemAttributes>().item = item;
        box.AddComponent<ItemUpgrade>();
        box.AddComponent<ItemToggle>();
        box.AddComponent<TUpgrade>();
        StatsManager.instance.itemDictionary[name] = item;
        return box;
    }

    /// <summary>Runs frames, for a minute at most, until the game's items hold the Generator's box.</summary>
    public static Item RunUntilRegistered()
    {
        for (float waited = 0f; waited < 60f; waited += Frame)
        {
            Engine.Step(Frame);
            Item generator = StatsManager.instance?.itemDictionary.Values.FirstOrDefault(item => item.itemName == "Generator Upgrade");
            if (generator != null) return generator;
        }
        return null;
    }
}
