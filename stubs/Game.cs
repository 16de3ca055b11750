// Stand-in for the game's own classes that GeneratorMod and the example use; the game state that
// the real game keeps (the level, the host, the players present) is set by the example instead.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

public static class SemiFunc
{
    public enum itemType { item_upgrade }
    public enum emojiIcon { energy }
    public enum itemVolume { upgrade }
    public enum itemSecretShopType { none }

    public static bool levelRunning;
    public static bool isClient;
    public static readonly List<PlayerAvatar> playersPresent = new List<PlayerAvatar>();

    public static bool RunIsLevel() => levelRunning;
    public static bool IsMasterClientOrSingleplayer() => !isClient;
    public static List<PlayerAvatar> PlayerGetAll() => playersPresent;
    public static string PlayerGetSteamID(PlayerAvatar player) => player.steamID;
}

public class PlayerAvatar
{
    public string steamID;
}

public class Value : ScriptableObject
{
    public float valueMin;
    public float valueMax;
}

public class PrefabRef
{
    public GameObject Prefab;
}

public class Item : ScriptableObject
{
    public string itemName;
    public string description;
    public bool disabled;
    public SemiFunc.itemType itemType;
    public SemiFunc.emojiIcon emojiIcon;
    public SemiFunc.itemVolume itemVolume;
    public SemiFunc.itemSecretShopType itemSecretShopType;
    public ScriptableObject colorPreset;
    public Quaternion spawnRotationOffset;
    public Value value;
    public int minPlayerCount;
    public int maxAmount;
    public int maxAmountInShop;
    public bool maxPurchase;
    public int maxPurchaseAmount;
    public bool physicalItem;
    public PrefabRef prefab;
}

/// <summary>The game's list of items, which exists once the game has started.</summary>
public class StatsManager : MonoBehaviour
{
    public static StatsManager instance;
    public readonly Dictionary<string, Item> itemDictionary = new Dictionary<string, Item>();

    void Awake() => instance = this;
}

public class ItemAttributes : MonoBehaviour
{
    public Item item;
}

public class ItemUpgrade : MonoBehaviour
{
    public bool isPlayerUpgrade;
    public UnityEvent upgradeEvent = new UnityEvent();
}

public class ItemToggle : MonoBehaviour
{
    public PlayerAvatar playerToggled;

    /// <summary>A player uses the box: it applies its upgrade to that player.</summary>
    public void ToggleItem(PlayerAvatar player)
    {
        playerToggled = player;
        GetComponent<ItemUpgrade>().upgradeEvent.Invoke();
    }
}

// The vanilla upgrade behaviours: what they raise is the game's, not the mod's, concern.
public class ItemUpgradePlayerEnergy : MonoBehaviour { }

public class ItemUpgradePlayerHealth : MonoBehaviour { }

public class ShopManager : MonoBehaviour
{
    /// <summary>Each upgrade offered on this shop visit, with its price.</summary>
    public readonly Dictionary<Item, float> upgradesOffered = new Dictionary<Item, float>();

    // Harmony patches these two, so no call may be inlined past the patch.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetAllItemsFromStatsManager()
    {
        upgradesOffered.Clear();
        foreach (Item item in StatsManager.instance.itemDictionary.Values)
        {
            if (item.itemType != SemiFunc.itemType.item_upgrade || item.maxAmountInShop <= 0
                || item.minPlayerCount > SemiFunc.PlayerGetAll().Count) continue;
            upgradesOffered[item] = UpgradeValueGet(Random.Range(item.value.valueMin, item.value.valueMax) * 4f, item);
        }
    }

    // The game's own scaling: each player present adds a tenth to an upgrade's price.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float UpgradeValueGet(float _value, Item item) => _value * (1f + 0.1f * SemiFunc.PlayerGetAll().Count);
}

public class ChargingStation : MonoBehaviour
{
    public int chargeTotal;
    public float chargeFloat;
    public int chargeSegmentCurrent;
    public int chargeSegments;

    // The station itself only drains when used; GeneratorMod's postfix does the recharging.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update() { }
}
