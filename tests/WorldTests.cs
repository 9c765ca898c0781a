/*
 * Checks the door, the InteractorFuncs helper and the riders. F at the door loads the next scene
 * by build index, but only when the player is within range and the line to it is clear; at the
 * last level's door, the load fails and logs an error. The riders nearest the player move straight
 * at it. Scenes are identified by the active scene's name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void DoorLoadsTheNextSceneOnFWithinRange()
    {
        Play.Level();
        // Walking up for 20 frames brings the player within range of the door.
        Play.Feed("v=1 wait=19", "v=0", "F");
        Assert.Equal("Level 2", Scene);
        // From above the door, the line to the player's centre ends in its own body collider.
        Play.Level();
        Play.Feed("v=1 wait=49", "v=0", "F");
        Assert.Equal("Level 2", Scene);
    }

    [Fact]
    public void DoorDoesNothingOutOfRangeOrWithTheLineBlocked()
    {
        Play.Level();
        Play.Feed("F");
        Assert.Equal("Level 1", Scene);
        // Dashing puts the attack detector, over the player's centre, on the Player layer.
        Play.Feed("v=1 wait=19", "v=0", "Space", "F");
        Assert.Equal("Level 1", Scene);
    }

    [Fact]
    public void DoorInTheLastLevelLogsAnErrorAndLoadsNothing()
    {
        Play.Level();
        // Going through the first door and walking up again brings the player to Level 2's door.
        Play.Feed("v=1 wait=19", "v=0", "F", "v=1 wait=19", "v=0");
        TextWriter standardError = System.Console.Error;
        StringWriter log = new StringWriter();
        // Standard error is swapped for a StringWriter to capture the log, and it is restored in
        // the finally block even if the feed throws.
        System.Console.SetError(log);
        try
        {
            Play.Feed("F", "");
        }
        finally
        {
            System.Console.SetError(standardError);
        }
        Assert.Equal("Level 2", Scene);
        // Level 2 is the last scene added, so LoadScene rejects build index 3, logs the error and
        // leaves the scene unchanged.
        Assert.Contains("build index: 3", log.ToString());
    }

    [Fact]
    public void InteractorFuncsGivesTheSameRangeAndLineChecks()
    {
        Play.Level();
        Transform door = Play.Find<Interactor>().transform;
        Transform player = Play.Player.transform;
        InteractorFuncs funcs = door.gameObject.AddComponent<InteractorFuncs>();
        int playerMask = LayerMask.GetMask("Player");
        // Interact is called outside the frame loop, so F is set as pressed by hand before each
        // call.
        Input.SetFrame(new[] { KeyCode.F });
        Assert.False(funcs.Interact(door, player, 1.5f));
        Play.Feed("v=1 wait=19", "v=0");
        Input.SetFrame(new[] { KeyCode.F });
        Assert.True(funcs.Interact(door, player, 1.5f));
        Assert.True(funcs.CheckLOS(door, player, playerMask));
        Play.Feed("Space", "");
        // After a dash, the detector on the Player layer blocks the line for the Player mask.
        Assert.False(funcs.CheckLOS(door, player, playerMask));
    }

    [Fact]
    public void RidersNearestThePlayerMoveStraightToIt()
    {
        Play.Level();
        Rigidbody[] riders = Object.FindObjectsOfType<Rigidbody>();
        Play.Feed("wait=5");
        Vector3 player = Play.Player.transform.position;
        Rigidbody[] moving = riders.Where(r => r.velocity.magnitude > 0f).ToArray();
        // After five frames exactly two riders move, each at speed 5 and straight at the player;
        // the one at y -8 is the only one standing still.
        Assert.Equal(2, moving.Length);
        foreach (Rigidbody rider in moving)
        {
            Assert.Equal(5f, rider.velocity.magnitude, 3);
            Assert.Equal(1f, Vector2.Dot(rider.velocity.normalized, (player - rider.transform.position).normalized), 3);
        }
        Rigidbody farthest = riders.Single(r => r.velocity.magnitude == 0f);
        Assert.Equal(-8f, farthest.transform.position.y);
        // A destroyed rider gives up its place to the next nearest.
        Object.Destroy(moving[0].gameObject);
        Play.Feed("", "");
        // With one moving rider destroyed, two frames later the rider that had been standing still
        // moves at speed 5.
        Assert.Equal(5f, farthest.velocity.magnitude, 3);
    }
}
