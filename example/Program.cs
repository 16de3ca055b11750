// Plays the host's part: loads GeneratorMod as BepInEx's loader does, then runs the stand-in game
// through a shop visit, a purchase and a level. Settings come from
// BepInEx/config/GarnoVia.GeneratorMod.cfg under the working folder.
using System;
using GeneratorMod;
using REPOLib.Modules;
using UnityEngine;
using Object = UnityEngine.Object;

Host.LoadPlugin();
Host.RunFor(0.1f);

Host.StartGame();
var player = new PlayerAvatar { steamID = "76561190000000001" };
SemiFunc.playersPresent.Add(player);
Item generator = Host.RunUntilRegistered() ?? throw new InvalidOperationException("GeneratorMod registered no box.");

// One shop visit.
var shop = new GameObject("Shop").AddComponent<ShopManager>();
shop.GetAllItemsFromStatsManager();
Console.WriteLine("Shop offers:");
foreach (var offer in shop.upgradesOffered) Console.WriteLine($"  {offer.Key.itemName}: {offer.Value:0}");

// The player buys a box, which the game spawns from the registered prefab, and uses it.
PlayerUpgrade levels = Upgrades.GetUpgrade(Plugin.UpgradeId);
Console.WriteLine($"Generator level of {player.steamID} before use: {levels.GetLevel(player.steamID)}");
Object.Instantiate(generator.prefab.Prefab).GetComponent<ItemToggle>().ToggleItem(player);
Console.WriteLine($"Generator level of {player.steamID} after use: {levels.GetLevel(player.steamID)}");

// A level of 60 s with the truck's station at half charge, then as long outside a level.
var station = new GameObject("Truck Charging Station").AddComponent<ChargingStation>();
station.chargeFloat = 0.5f;
SemiFunc.levelRunning = true;
Console.WriteLine($"In a level: chargeFloat {station.chargeFloat:0.000}");
Host.RunFor(60f);
Console.WriteLine($"After 60 s in a level: chargeFloat {station.chargeFloat:0.000}");
SemiFunc.levelRunning = false;
Host.RunFor(60f);
Console.WriteLine($"After 60 s outside a level: chargeFloat {station.chargeFloat:0.000}");
