/*
 * Sums Generator upgrade levels from the REPOLib upgrade, clamping negative levels to zero and
 * returning 0 when no upgrade was registered. TotalOwned counts every entry in the player
 * dictionary and feeds the shop's purchase cap; TotalForPresentPlayers counts only players now in
 * the game, once per Steam ID, and feeds the recharge rate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GeneratorMod;

internal static class GeneratorLevels
{
    public static int TotalOwned()
    {
        var upgrade = Plugin.GeneratorUpgrade;
        if (upgrade == null) return 0;

        int total = 0;
        foreach (int level in upgrade.PlayerDictionary.Values) total += Mathf.Max(0, level);
        return total;
    }

    public static int TotalForPresentPlayers()
    {
        var upgrade = Plugin.GeneratorUpgrade;
        if (upgrade == null) return 0;

        int total = 0;
        var handled = new HashSet<string>();
        foreach (PlayerAvatar player in SemiFunc.PlayerGetAll())
        {
            if (player == null) continue;

            string id = SemiFunc.PlayerGetSteamID(player);
            if (string.IsNullOrEmpty(id) || !handled.Add(id)) continue;
            total += Mathf.Max(0, upgrade.GetLevel(id));
        }

        return total;
    }
}
