using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GeneratorMod;

/// <summary>
/// Reads and writes the truck's two charge crystals through reflection.
/// </summary>
internal static class ChargingStationAccess
{
    /// <summary>
    /// Missing fields leave these null; Usable and the float/segment checks below guard every use,
    /// so a renamed game field disables the feature instead of throwing.
    /// </summary>
    const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
    static readonly FieldInfo ChargeTotal = typeof(ChargingStation).GetField("chargeTotal", Flags);
    static readonly FieldInfo ChargeFloat = typeof(ChargingStation).GetField("chargeFloat", Flags);
    static readonly FieldInfo SegmentCurrent = typeof(ChargingStation).GetField("chargeSegmentCurrent", Flags);
    static readonly FieldInfo Segments = typeof(ChargingStation).GetField("chargeSegments", Flags);

    /// <summary>
    /// Unity's overloaded null check turns this false once the station is destroyed on a scene
    /// change, so the next call searches again.
    /// </summary>
    static ChargingStation cached;
    static float nextSearchTime;
    static bool loggedLayout;
    static bool warnedMissing;

    public static bool Usable => ChargeTotal != null && ChargeTotal.FieldType == typeof(int);

    public static ChargingStation Get()
    {
        if (cached != null) return cached;

        // One object in the whole scene; never search every frame.
        if (Time.unscaledTime < nextSearchTime) return null;
        // A failed search is retried at most once per second of unscaled time, which keeps running
        // while the game is paused.
        nextSearchTime = Time.unscaledTime + 1f;

        cached = UnityEngine.Object.FindObjectOfType<ChargingStation>();
        if (cached != null) LogLayoutOnce(cached);
        return cached;
    }

    public static int GetCharge(ChargingStation station)
    {
        if (!Usable) return 0;
        return (int)ChargeTotal.GetValue(station);
    }

    public static bool AddCharge(ChargingStation station, int percent)
    {
        if (!Usable)
        {
            if (!warnedMissing)
            {
                warnedMissing = true;
                Plugin.Log.LogError("ChargingStation.chargeTotal (int) not found - the game may have renamed it. Recharge disabled.");
            }
            return false;
        }

        // A MaxCharge of zero or less is treated as 1, as in the Update postfix's cap.
        int max = Mathf.Max(1, Plugin.MaxCharge.Value);
        int before = (int)ChargeTotal.GetValue(station);
        // Negative percent drains; the result stays within 0..max. Example: max 100, before 95,
        // percent 10 gives 100.
        int after = Mathf.Clamp(before + percent, 0, max);
        // Returns false when already at the cap (or zero for a drain), so callers can tell nothing
        // changed.
        if (after == before) return false;

        Plugin.Log.LogInfo($"AddCharge called: percent={percent}, before={before}, max={max}");

        ChargeTotal.SetValue(station, after);
        Plugin.Log.LogInfo($"AddCharge set: total={ChargeTotal.GetValue(station)}");

        // Keep the 0..1 float and the visible bar segments in step with the total. The total is a
        // percent of a full bar, as in the Update postfix, so MaxCharge caps it but is not 1.0.
        float normalized = after / 100f;

        if (ChargeFloat != null && ChargeFloat.FieldType == typeof(float))
            ChargeFloat.SetValue(station, normalized);

        if (SegmentCurrent != null && SegmentCurrent.FieldType == typeof(int)
            && Segments != null && Segments.FieldType == typeof(int))
        {
            int segments = (int)Segments.GetValue(station);
            // Example: after 50 of max 100 with 6 segments gives normalized 0.5 and segment 3.
            SegmentCurrent.SetValue(station, Mathf.RoundToInt(normalized * segments));
        }

        return true;
    }

    static void LogLayoutOnce(ChargingStation station)
    {
        // Only the first station found is logged, even if later scenes load a new one.
        if (loggedLayout) return;
        loggedLayout = true;

        // Log every charge-shaped field, once.
        var interesting = typeof(ChargingStation)
            .GetFields(Flags)
            .Where(f => f.Name.StartsWith("charge", StringComparison.OrdinalIgnoreCase))
            .Select(f => $"{f.FieldType.Name} {f.Name}={f.GetValue(station)}");

        Plugin.Log.LogInfo("ChargingStation found. Charge-related fields: " + string.Join(", ", interesting));
    }
}
