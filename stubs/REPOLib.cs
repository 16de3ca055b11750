// Stand-in for REPOLib, the modding library that registers items and player upgrades with the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace REPOLib.Modules
{
    /// <summary>A registered upgrade and the level each player (by steam id) holds of it.</summary>
    public class PlayerUpgrade
    {
        public readonly Dictionary<string, int> PlayerDictionary = new Dictionary<string, int>();

        public int GetLevel(string steamId) => PlayerDictionary.TryGetValue(steamId, out int level) ? level : 0;
    }

    public static class Upgrades
    {
        internal static readonly Dictionary<string, PlayerUpgrade> registered = new Dictionary<string, PlayerUpgrade>();

        /// <summary>Null when the id is already taken.</summary>
        public static PlayerUpgrade RegisterUpgrade(string upgradeId, Item item, Action<PlayerAvatar, int> startAction, Action<PlayerAvatar, int> upgradeAction)
        {
            if (registered.ContainsKey(upgradeId)) return null;
            return registered[upgradeId] = new PlayerUpgrade();
        }

        public static PlayerUpgrade GetUpgrade(string upgradeId) => registered.TryGetValue(upgradeId, out PlayerUpgrade upgrade) ? upgrade : null;
    }

    public static class Items
    {
        /// <summary>The game's items; none before the game's item list exists.</summary>
        public static IReadOnlyList<Item> AllItems =>
            StatsManager.instance == null ? Array.Empty<Item>() : StatsManager.instance.itemDictionary.Values.ToList();

        /// <summary>Gives the box's item its prefab and adds it to the game's items; null when it can't.</summary>
        public static Item RegisterItem(ItemAttributes itemAttributes)
        {
            Item item = itemAttributes.item;
            if (item == null || StatsManager.instance.itemDictionary.ContainsKey(item.name)) return null;
            item.prefab = new PrefabRef { Prefab = itemAttributes.gameObject };
            return StatsManager.instance.itemDictionary[item.name] = item;
        }
    }

    /// <summary>On a spawned box, gives the player who used it one level of the upgrade named by _upgradeId.</summary>
    public class REPOLibItemUpgrade : MonoBehaviour
    {
        // Set through reflection: GeneratorMod writes it on the prefab and on each spawned copy.
#pragma warning disable CS0649
        string _upgradeId;
#pragma warning restore CS0649

        public void Upgrade()
        {
            PlayerUpgrade upgrade = Upgrades.GetUpgrade(_upgradeId);
            string steamId = SemiFunc.PlayerGetSteamID(GetComponent<ItemToggle>().playerToggled);
            upgrade.PlayerDictionary[steamId] = upgrade.GetLevel(steamId) + 1;
        }
    }
}
