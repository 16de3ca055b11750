using System.Reflection;
using HarmonyLib;
using REPOLib.Modules;
using UnityEngine.Events;

namespace GeneratorMod;

/// <summary>
/// Routes the copied box's ItemUpgrade.upgradeEvent into REPOLib's upgrade
/// component, with its _upgradeId set to the Generator upgrade.
/// </summary>
internal sealed class GeneratorUpgradeBridge : UnityEngine.MonoBehaviour
{
    static readonly FieldInfo UpgradeIdField = AccessTools.Field(typeof(REPOLibItemUpgrade), "_upgradeId");

    void Awake()
    {
        // Runs on every spawned copy, because copies of the registered prefab are instantiated
        // from scratch.
        var upgrade = GetComponent<ItemUpgrade>();
        var bridge = GetComponent<REPOLibItemUpgrade>();
        if (upgrade == null || bridge == null || UpgradeIdField == null)
        {
            Plugin.Log.LogError("A spawned Generator box is missing its upgrade components.");
            return;
        }

        UpgradeIdField.SetValue(bridge, Plugin.UpgradeId);
        upgrade.upgradeEvent ??= new UnityEvent();
        // Clears any listeners first, so the purchase fires only REPOLib's upgrade once.
        upgrade.upgradeEvent.RemoveAllListeners();
        upgrade.upgradeEvent.AddListener(bridge.Upgrade);
    }
}
