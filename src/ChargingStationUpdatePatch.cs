using HarmonyLib;
using UnityEngine;

namespace GeneratorMod;

/// <summary>
/// Postfix on ChargingStation.Update: tops up the truck crystals while the
/// Generator is owned. Only the host (or singleplayer) applies it.
/// </summary>
[HarmonyPatch(typeof(ChargingStation), "Update")]
internal static class ChargingStationUpdatePatch
{
    static void Postfix(ref float ___chargeFloat)
    {
        float percentPerSecond = GeneratorTicker.PercentPerSecond;
        // Zero whenever no present player owns a level or the run is not in a level, so the patch
        // costs nothing then.
        if (percentPerSecond <= 0f) return;

        if (!SemiFunc.IsMasterClientOrSingleplayer()) return;

        // chargeFloat is 0..1 while MaxCharge is a percent, hence the division. Example: 100 gives
        // cap 1.0.
        float cap = Mathf.Max(1, Plugin.MaxCharge.Value) / 100f;
        if (___chargeFloat >= cap) return;

        // Example: 6 %/s over a 0.02 s frame adds 0.0012, never past the cap.
        ___chargeFloat = Mathf.Min(cap, ___chargeFloat + (percentPerSecond * Time.deltaTime) / 100f);
    }
}
