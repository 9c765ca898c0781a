/*
 * Checks the main menu and the pause menu through button clicks and Escape: PlayGame loads Level
 * 1, QuitGame sets Application.quitRequested, and Escape pauses by setting Time.timeScale to 0 and
 * resumes by setting it back to 1. LoadMenu returns to the Menu scene with the time scale restored
 * to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayGameLoadsTheLevelAndQuitGameEnds()
    {
        Play.Menu();
        Play.Feed("click=PlayGame");
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);

        Play.Menu();
        Play.Feed("click=QuitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void EscapePausesAndResumesAndTheMenuLoadsWithTimeRunning()
    {
        Play.Level();
        GameObject pauseMenu = Play.Find<EscapeMenu>().pauseMenuUI;
        Play.Feed("Escape");
        Vector3 position = Play.Player.transform.position;
        float time = Time.time;
        // While paused, ten frames of holding right must leave both Time.time and the player's x
        // exactly as they were.
        Play.Feed("h=1 wait=10");
        Assert.True(pauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(time, Time.time);
        Assert.Equal(position.x, Play.Player.transform.position.x);

        Play.Feed("Escape");
        Assert.False(pauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        Play.Feed("Escape", "click=LoadMenu");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);

        // The next level's first Escape pauses again.
        Play.Feed("click=PlayGame", "Escape");
        Assert.Equal(0f, Time.timeScale);
        Play.Feed("click=QuitGame");
        Assert.True(Application.quitRequested);
    }
}
