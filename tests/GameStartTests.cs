/*
 * Starts the game scene with a three-second wait and one state print. It then checks the printed
 * text and the live scenes and services: the builder scene is active, the boss scene is hidden,
 * and the boss room is the only room in the graph.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameStartTests
{
    [Fact]
    public void StartLoadsBuilderShownBossHiddenAndPlacesTheBossRoom()
    {
        string output = Play.Run("game", "wait 3\nstate\n");

        Assert.Contains("round 1 phase build\n", output);
        Assert.DoesNotContain("loading", output);
        Assert.Contains("music builder volume 1.00", output);
        Assert.Contains("room BossRoom(Clone) Boss cell (0,0)", output);
        Assert.True(SceneManager.GetSceneByName("Builder").GetRootGameObjects()[0].activeSelf);
        Assert.False(SceneManager.GetSceneByName("Boss").GetRootGameObjects()[0].activeSelf);
        RoomGraphService graph = ServiceLocator.Instance.AccessService<RoomGraphService>();
        Assert.Equal(BuildingType.Boss, graph.BossRoom.PlaceableObject.buildingType);
        // Only the boss room is placed at start. The same node is what `BossRoom` returns, and it
        // is the sole entry in `Rooms`.
        Assert.Same(graph.BossRoom, graph.Rooms.Single());
        Assert.NotNull(ServiceLocator.Instance.AccessService<InventoryService>());
        Assert.NotNull(ServiceLocator.Instance.AccessService<BuildingStateService>());
        Assert.NotNull(Object.FindObjectsByType<Player>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single().Health);
    }
}
