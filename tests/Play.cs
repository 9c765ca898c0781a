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

    public static T Find<T>(string name = null) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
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
