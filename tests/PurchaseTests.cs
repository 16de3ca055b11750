/*
 * Checks that using a bought Generator box gives a level to the player who used it and to no one
 * else. A box that lacks its REPOLib upgrade component logs an error and gives no level.
 */
using Xunit;
using Object = UnityEngine.Object;

namespace GeneratorMod.Tests;

public class PurchaseTests : GameTest
{
    // The game spawns a bought box from the registered prefab; a player then uses it.
    static void SpawnAndUse(Item generator, PlayerAvatar player) =>
        Object.Instantiate(generator.prefab.Prefab).GetComponent<ItemToggle>().ToggleItem(player);

    [Fact]
    public void EachUsedBoxGivesItsOwnUserOneLevel()
    {
        Item generator = LoadAndRegister();
        PlayerAvatar first = AddPlayer("1"), second = AddPlayer("2");

        SpawnAndUse(generator, first);
        Assert.Equal(1, LevelOf(first));
        Assert.Equal(0, LevelOf(second));

        SpawnAndUse(generator, second);
        Assert.Equal(1, LevelOf(first));
        Assert.Equal(1, LevelOf(second));
    }

    [Fact]
    public void ASpawnedBoxWithoutItsUpgradeComponentLogsAndGivesNoLevel()
    {
        Item generator = LoadAndRegister();
        PlayerAvatar user = AddPlayer("1");
        // The component is removed from the registered prefab itself, so the box that SpawnAndUse
        // copies from it lacks the component as well.
        Object.DestroyImmediate(generator.prefab.Prefab.GetComponent<REPOLib.Modules.REPOLibItemUpgrade>());

        SpawnAndUse(generator, user);
        Assert.Contains("[Error  :GeneratorMod] A spawned Generator box is missing its upgrade components.", Log.ToString());
        Assert.Equal(0, LevelOf(user));
    }
}
