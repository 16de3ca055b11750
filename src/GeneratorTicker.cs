using UnityEngine;

namespace GeneratorMod;

/// <summary>
/// Caches the team level total once per second and exposes the current
/// percent-per-second rate.
/// </summary>
internal class GeneratorTicker : MonoBehaviour
{
    internal static float PercentPerSecond;

    float levelTimer;
    int cachedLevels;

    void Update()
    {
        // The rate drops to zero immediately outside levels, so the patch stops between runs.
        if (!SemiFunc.RunIsLevel() || (Plugin.HostOnly.Value && !SemiFunc.IsMasterClientOrSingleplayer()))
        {
            PercentPerSecond = 0f;
            return;
        }

        levelTimer -= Time.unscaledDeltaTime;
        // Player levels are summed once per second of unscaled time rather than every frame.
        if (levelTimer <= 0f)
        {
            levelTimer = 1f;
            cachedLevels = GeneratorLevels.TotalForPresentPlayers();
        }

        // Example: 3 %/min with 2 owned levels gives 0.1 % per second.
        PercentPerSecond = cachedLevels <= 0
            ? 0f
            : Plugin.RatePercentPerMinute.Value * cachedLevels / 60f;
    }
}
