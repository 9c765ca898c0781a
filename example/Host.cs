using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity's part of the game: the project settings, the scenes in build order, the prefabs, and the
/// frame loop fed one line at a time.
/// </summary>
public static class Host
{
    /// <summary>
    /// A new game: layers, tags, scenes Menu, Level 1 and Level 2, the prefabs, then Menu loaded.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        string[] layers = { "Player", "PlayerInvuln", "Colliders", "Combat A", "Combat B", "Combat C" };
        for (int i = 0; i < layers.Length; i++)
        {
            Engine.AddLayer(8 + i, layers[i]);
        }
        foreach (string tag in new[] { "Player", "Enemy", "AttackDetector", "Colliders" })
        {
            Engine.AddTag(tag);
        }
        Scenes.BuildPrefabs();
        SceneManager.AddScene("Menu", Scenes.Menu);
        SceneManager.AddScene("Level 1", Scenes.Level);
        SceneManager.AddScene("Level 2", Scenes.Level);
        Input.SetFrame(new KeyCode[0], mouse: new Vector3(Camera.pixelWidth / 2f, Camera.pixelHeight / 2f, 0f));
        SceneManager.LoadScene(0);
        SceneManager.LoadPending();
    }

    /// <summary>
    /// One line, one frame. Words apart by spaces: a KeyCode name pressed this frame (Space, Mouse0,
    /// Alpha2, E, Escape ...); h=N and v=N the axes and mouse=X,Y the screen position, kept until
    /// changed; click=Method calls that public method on the scene's behaviour that has it, as a UI
    /// button does; wait=N runs N more frames; show prints the scene after the frames.
    /// </summary>
    public static void Feed(string line)
    {
        List<KeyCode> keys = new List<KeyCode>();
        float? horizontal = null;
        float? vertical = null;
        Vector3? mouse = null;
        string click = null;
        int frames = 1;
        bool show = false;
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = word.Split('=', 2);
            string value = pair.Length > 1 ? pair[1] : "";
            switch (pair[0])
            {
                case "h":
                    horizontal = Number(value);
                    break;
                case "v":
                    vertical = Number(value);
                    break;
                case "mouse":
                    string[] xy = value.Split(',');
                    mouse = new Vector3(Number(xy[0]), Number(xy[1]), 0f);
                    break;
                case "click":
                    click = value;
                    break;
                case "wait":
                    frames += int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "show":
                    show = true;
                    break;
                default:
                    if (Enum.TryParse(word, out KeyCode key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        Console.Error.WriteLine("unknown input: " + word);
                    }
                    break;
            }
        }
        Input.SetFrame(keys, horizontal, vertical, mouse);
        if (click != null)
        {
            Click(click);
        }
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            Engine.RunFrame();
        }
        if (show)
        {
            Show();
        }
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static void Click(string method)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo handler = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (handler != null)
            {
                try
                {
                    handler.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }
        Console.Error.WriteLine("nothing to click: " + method);
    }

    /// <summary>
    /// The screen's text stand-in: the scene, the clock, and each active object with its position and
    /// its behaviours' public int and bool fields.
    /// </summary>
    private static void Show()
    {
        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "scene {0} ({1}), time {2:F2}, timeScale {3}", scene.name, scene.buildIndex, Time.time, Time.timeScale));
        MonoBehaviour[] all = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
        foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            IEnumerable<string> behaviours = all.Where(b => b.transform == transform).Select(b => b.GetType().Name + Fields(b));
            Console.WriteLine(transform.name + " " + transform.position + " " + string.Join(" ", behaviours));
        }
    }

    private static string Fields(MonoBehaviour behaviour)
    {
        IEnumerable<string> fields = behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => f.FieldType == typeof(int) || f.FieldType == typeof(bool))
            .Select(f => f.Name + "=" + f.GetValue(behaviour));
        return "[" + string.Join(" ", fields) + "]";
    }
}
