/*
 * Gives every test an isolated game. The constructor resets the object world, points
 * persistentDataPath at a new temp folder, silences debug output, renews singletons and registers
 * scenes, and Dispose resets the world, the time scale and the folder. Subclasses act through the
 * static helpers, which tap, drag or press a key and then advance frames, and find objects by
 * name. The assembly attribute runs tests one at a time, because they all share this static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test: its own data folder, no objects, new singletons and the host's
/// scene table, driven through the stand-in's input and frames.
/// </summary>
public abstract class TestGame : IDisposable
{
    /// <summary>
    /// The name carries a new GUID, so saved data does not carry over from one test to another.
    /// </summary>
    protected readonly string DataPath;

    protected TestGame()
    {
        Player.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Application.persistentDataPath = DataPath;
        Debug.Output = TextWriter.Null;
        FreshSingletons();
        Scenes.Register();
    }

    public void Dispose()
    {
        Player.Reset();
        Time.timeScale = 1;
        // A folder that cannot be deleted is left behind rather than failing the test.
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>A new start of the program on what was written to disk: values never flushed are gone.</summary>
    protected void Restart()
    {
        // Appending "." changes the path string but still names the same folder, so the new
        // singletons read the files already written there.
        Application.persistentDataPath = Path.Combine(Application.persistentDataPath, ".");
        FreshSingletons();
    }

    /// <summary>Drops every singleton, as a new start of the program would.</summary>
    protected static void FreshSingletons()
    {
        Assembly game = typeof(AccountRecord).Assembly;
        foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            // Walks every base class, so a type several levels below Singleton<> or
            // MonoSingleton<> still has that closed base's static instance cleared.
            for (Type b = type.BaseType; b != null; b = b.BaseType)
            {
                if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(Singleton<>) || b.GetGenericTypeDefinition() == typeof(MonoSingleton<>)))
                {
                    b.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                }
            }
        }
        foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                // Skips readonly and const fields, and any field whose type is neither the
                // declaring type nor UserInfo.
                if (f.IsInitOnly || f.IsLiteral || !(f.FieldType == type || f.FieldType == typeof(UserInfo)))
                {
                    continue;
                }
                bool behaviour = typeof(UnityEngine.Object).IsAssignableFrom(type);
                bool eager = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                // Fields of Unity object types, of types without a parameterless constructor,
                // fields already null, and UserInfo fields become null; other self-typed fields
                // that held an instance get a new one.
                f.SetValue(null, behaviour || !eager || f.GetValue(null) == null || f.FieldType != type ? null : Activator.CreateInstance(type, true));
            }
        }
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // One frame lets the scene's objects start before the test looks at them.
        Player.Step();
    }

    protected static void Wait(float seconds)
    {
        Player.Run(seconds);
    }

    /// <summary>Taps the newest active button of that name and lets a second pass.</summary>
    protected static void Click(string name)
    {
        Program.Click(name);
        Wait(1);
    }

    protected static void Drag(params Vector2[] points)
    {
        Program.Drag(points);
    }

    protected static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Wait(1);
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static GameObject Named(string name)
    {
        // The last active object with that name wins, so a newer dialog's label hides an older
        // one's.
        return Player.Objects.LastOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    protected static string TextOf(string name)
    {
        GameObject go = Named(name);
        // TextMeshPro text is preferred over the legacy UI Text.
        if (go.TryGetComponent(out TMPro.TMP_Text tmp))
        {
            return tmp.text;
        }
        return go.GetComponent<Text>().text;
    }

    protected static void NoErrors()
    {
        // Each error is turned into a string, so a failure lists the messages.
        Assert.Empty(Player.Errors.Select(e => e.ToString()));
    }
}
