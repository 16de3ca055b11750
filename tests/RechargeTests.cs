/*
 * Checks the charge GeneratorTicker adds to the truck station over game time. The rate comes from
 * the levels of present players, and the station stops at MaxCharge. Nothing is added outside a
 * level or on a client.
 */
using UnityEngine;
using Xunit;

namespace GeneratorMod.Tests;

public class RechargeTests : GameTest
{
    static ChargingStation StationAtHalfCharge()
    {
        var station = new GameObject("Truck Charging Station").AddComponent<ChargingStation>();
        station.chargeFloat = 0.5f;
        return station;
    }

    [Fact]
    public void PresentPlayersLevelsRechargeTheStationUpToTheCap()
    {
        WriteConfig("[Recharge]\nMaxCharge = 55\n");
        Host.LoadPlugin();
        Plugin.GeneratorUpgrade.PlayerDictionary["1"] = 1;
        Plugin.GeneratorUpgrade.PlayerDictionary["2"] = 1;
        AddPlayer("1");
        AddPlayer("2");
        ChargingStation station = StationAtHalfCharge();
        SemiFunc.levelRunning = true;

        // Two levels at 3 %/min each give 6 %/min.
        Host.RunFor(30f);
        // 30 s at 6 %/min adds 3 %, so 0.5 becomes 0.53.
        Assert.Equal(0.53f, station.chargeFloat, 0.0005f);
        Host.RunFor(30f);
        // Another 3 % would give 0.56, but MaxCharge 55 stops the station at 0.55.
        Assert.Equal(0.55f, station.chargeFloat);
    }

    [Fact]
    public void NothingChangesOutsideALevelOrOnAClient()
    {
        Host.LoadPlugin();
        Plugin.GeneratorUpgrade.PlayerDictionary["1"] = 1;
        AddPlayer("1");
        ChargingStation station = StationAtHalfCharge();

        Host.RunFor(10f);
        Assert.Equal(0.5f, station.chargeFloat);

        SemiFunc.levelRunning = true;
        SemiFunc.isClient = true;
        Host.RunFor(10f);
        Assert.Equal(0.5f, station.chargeFloat);
        // On a client the rate is still worked out and only the station is left unchanged; once
        // HostOnly is set, the ticker drops the rate to zero.
        Assert.True(GeneratorTicker.PercentPerSecond > 0f);

        Plugin.HostOnly.Value = true;
        Host.RunFor(0.02f);
        Assert.Equal(0f, GeneratorTicker.PercentPerSecond);
    }

    [Fact]
    public void OnlyTheDistinctSteamIdsOfPresentPlayersCount()
    {
        Host.LoadPlugin();
        Plugin.GeneratorUpgrade.PlayerDictionary["1"] = 1;
        Plugin.GeneratorUpgrade.PlayerDictionary[""] = 3;
        Plugin.GeneratorUpgrade.PlayerDictionary["absent"] = 5;
        AddPlayer("1");
        AddPlayer("1");
        AddPlayer("");
        SemiFunc.levelRunning = true;

        Host.RunFor(0.02f);
        // Id 1 counts once despite its two avatars, while the empty id and the absent one add
        // nothing: 1 level × 3 %/min gives 3/60 % per second.
        Assert.Equal(3f / 60f, GeneratorTicker.PercentPerSecond);
    }
}
