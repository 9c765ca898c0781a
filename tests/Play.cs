using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the start as its standard input would: every test begins a new game.
/// </summary>
internal static class Play
{
    // A new game: Menu, or Level 1 once PlayGame is clicked and the level has had a frame.
    public static void Menu()
    {
        // The scripts' statics start afresh with each run of the game, as they do in Unity.
        EscapeMenu.GameIsPaused = false;
        Host.Start();
    }

    public static void Level()
    {
        Menu();
        Feed("click=PlayGame", "");
    }

    public static void Feed(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Feed(line);
        }
    }

    // Empty frames until the condition holds; false if it still doesn't after the given frames.
    public static bool Until(Func<bool> condition, int frames = 1000)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            Host.Feed("");
        }
        return condition();
    }

    // The player shows itself to the enemy past the end of the east wall, then steps back behind
    // the wall.
    public static void ShowAndHide()
    {
        Feed("v=1 wait=31", "h=1 v=0 wait=61", "h=0 wait=5", "h=-1 v=-1 wait=20", "h=0 v=0");
    }

    // The enemy, lured round the east wall until it is within the distance of the player.
    public static EnemyAI LureEnemy(float distance)
    {
        EnemyAI enemy = Find<EnemyAI>();
        ShowAndHide();
        Assert.True(Until(() => Vector2.Distance(enemy.transform.position, Player.transform.position) < distance));
        return enemy;
    }

    // The mouse line that points at a world position.
    public static string MouseAt(Vector3 position)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(position);
        return FormattableString.Invariant($"mouse={screen.x},{screen.y}");
    }

    public static T Find<T>(string name = null) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
    }

    public static PlayerCombatDynamic Player => Find<PlayerCombatDynamic>();

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
