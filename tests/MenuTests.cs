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
}
