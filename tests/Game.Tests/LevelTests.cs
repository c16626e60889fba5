/*
 * Checks the level builder (ModularArchitect over LevelGridData), the view-model sorting setup,
 * cursor state per scene, and scene changes: the exit through the loading screen with the player
 * kept, scene exclusion in PlayerPersistenceConfig, the start point's warning when no player
 * exists, and the final exit.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void J22_BuildStructureLaysTheGridUnderTierGroups()
    {
        Boot("DungeonScene");
        // Counts only the direct children of Level/Tier_0/<group>.
        int Count(string group) => Obj("Level").transform.Find("Tier_0/" + group).Cast<Transform>().Count();
        Assert.Equal(22, Count("Floors"));
        Assert.Equal(3, Count("Ceilings"));
        Assert.Equal(16, Count("Walls"));
        Assert.Equal(7, Count("Corners"));
        // GetComponentsInChildren includes the Stairs object's own transform, so Skip(1) leaves
        // its two children in order.
        Assert.Equal(new[] { "Stair(Clone)", "StairWall(Clone)" }, Obj("Stairs").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
    }

    [Fact]
    public void J22_BuildStructureClearsTheOldBuild()
    {
        Boot("DungeonScene");
        var architect = Get<ModularArchitect>("Level");
        // After cell 0 is turned off and the level rebuilt, there is still a single Tier_0 and 21
        // floors instead of 22, so the old build was removed first.
        architect.levelData.cells[0].isActive = false;
        architect.BuildStructure();
        Assert.Single(Obj("Level").GetComponentsInChildren<Transform>(), t => t.name == "Tier_0");
        Assert.Equal(21, Obj("Level").transform.Find("Tier_0/Floors").Cast<Transform>().Count());
    }

    [Fact]
    public void J22_ResizeKeepsTheCellsThatStillFit()
    {
        var grid = new LevelGridData();
        grid.Resize(3, 3);
        // Cell (1,1) is index 1 + 1*3 = 4 at width 3 and must end up at 1 + 1*2 = 3 at width 2.
        // The stair at index 2 is (2,0), whose x no longer fits in width 2, so it is dropped.
        grid.cells[1 + 1 * 3].isActive = true;
        grid.cells[2].isStair = true;
        grid.Resize(2, 4);
        Assert.Equal(8, grid.cells.Length);
        Assert.True(grid.cells[1 + 1 * 2].isActive);
        Assert.DoesNotContain(grid.cells, c => c.isStair);
    }

    [Fact]
    public void J23_HandsGetASortingGroupAndEveryRendererTheLayer()
    {
        Boot("DungeonScene");
        var group = Get<SortingGroup>("Hands");
        // Both the SortingGroup on Hands and the Arms renderer must use layer ViewModel, order
        // 100.
        Assert.Equal(("ViewModel", 100), (group.sortingLayerName, group.sortingOrder));
        var arms = Get<Renderer>("Arms");
        Assert.Equal(("ViewModel", 100), (arms.sortingLayerName, arms.sortingOrder));
    }

    [Fact]
    public void J24_CursorFollowsTheScene()
    {
        // Booting twice in one test is allowed; each scene sets the cursor state again.
        Boot("DungeonScene");
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
        Boot("MainMenu");
        Assert.Equal((true, CursorLockMode.None), (Cursor.visible, Cursor.lockState));
    }

    [Fact]
    public void J8_J9_ExitLoadsTheNextLevelThroughTheLoadingScreenKeepingThePlayer()
    {
        Boot("DungeonScene");
        var player = Obj("Player");
        // From (10, 0, 3), half a second of walking reaches the exit and loads the loading screen.
        // It is still showing 1.5 s later and gives way to Level2 by 2 s; the same Player object
        // is kept and placed at (0, 0, -4).
        player.transform.position = new Vector3(10, 0, 3);
        Do("press <Keyboard>/w", "wait 0.5", "release <Keyboard>/w");
        Assert.Equal("loadingScreen", SceneManager.GetActiveScene().name);
        Do("wait 1.5");
        Assert.Equal("loadingScreen", SceneManager.GetActiveScene().name);
        Do("wait 0.5");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.Same(player, Obj("Player"));
        Assert.Equal(new Vector3(0, 0, -4), player.transform.position);
    }

    [Fact]
    public void J9_ConfigExcludesScenesByBuildIndexAndByName()
    {
        // MainMenu is not in the name list, so its exclusion comes from its build index 1; Credits
        // is excluded by name, and Level2 at 5 is not excluded.
        var config = new PlayerPersistenceConfig { excludedSceneNames = new[] { "", "Credits" } };
        Assert.True(config.IsExcluded(new SceneInfo("MainMenu", 1)));
        Assert.True(config.IsExcluded(new SceneInfo("Credits", 7)));
        Assert.False(config.IsExcluded(new SceneInfo("Level2", 5)));

        Boot("Splash");
        // The config used at runtime comes from Resources; with index 3 excluded, DungeonScene's
        // Player has no PlayerPersistence after loading.
        Resources.Load<PlayerPersistenceConfig>("PlayerPersistenceConfig").excludedBuildIndices = new[] { 3 };
        SceneManager.LoadScene("DungeonScene");
        Do("wait 0.1");
        Assert.Null(Get<PlayerPersistence>("Player"));
    }

    [Fact]
    public void J9_StartPointWarnsAfterItsTimeoutWithoutAPlayer()
    {
        Boot("Level2");
        // With no Player in Level2, the start point stays silent for 1.9 s and has logged the
        // warning by 2.1 s.
        Assert.DoesNotContain("Warning", Output("wait 1.9"));
        Assert.Contains("Warning: ¡No se encontró el objeto con tag 'Player'!", Output("wait 0.2"));
    }

    [Fact]
    public void J10_FinalExitStopsTimeAndFreesTheCursor()
    {
        Boot("DungeonScene");
        // Placed at (10, 0, 4.5), the player waits 3 s, then walks for one second and ends up in
        // Level2 with time stopped and the cursor free.
        Obj("Player").transform.position = new Vector3(10, 0, 4.5f);
        Do("wait 3", "press <Keyboard>/w", "wait 1");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal((true, CursorLockMode.None), (Cursor.visible, Cursor.lockState));
    }
}
