using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game as Unity's player would: registers the scenes, loads Home and runs the player
/// loop, taking the player's hands and eyes from standard input.
/// </summary>
public static class Program
{
    const float Settle = 1f;
    const float RealTimeWait = 2f;

    public static int Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene("Home");
        Player.Step();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                if (!Run(words))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        Show();
        return 0;
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "click":
                Click(words[1]);
                Wait(Settle);
                break;
            case "drag":
                Drag(words.Skip(1).Select(Point).ToArray());
                Wait(Settle);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Wait(Settle);
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("! unknown command " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>Runs frames at the pace of real time, so answers from the game server can arrive.</summary>
    /// <summary>
    /// Lets game time pass: the first seconds at the player's pace, so that the server's answers
    /// arrive, the rest at once.
    /// </summary>
    static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 1; i <= (int)Math.Round(seconds / Player.FrameTime) && !Application.quitRequested; i++)
        {
            Player.Step();
            if (i * Player.FrameTime <= RealTimeWait)
            {
                System.Threading.Thread.Sleep(Math.Max(0, (int)(i * Player.FrameTime * 1000 - clock.ElapsedMilliseconds)));
            }
        }
    }

    /// <summary>Taps the newest active button with that name.</summary>
    public static void Click(string name)
    {
        Button button = Player.Objects.Where(o => o.name == name && o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).LastOrDefault(b => b != null && b.enabled && b.interactable);
        if (button == null)
        {
            throw new ArgumentException("no active button named " + name);
        }
        button.onClick.Invoke();
    }

    /// <summary>Finger down on the first point, one move per point, up on the last.</summary>
    public static void Drag(params Vector2[] points)
    {
        Input.SetMouse(points[0], true);
        Player.Step();
        foreach (Vector2 p in points.Skip(1))
        {
            Input.SetMouse(p, true);
            Player.Step();
        }
        Input.SetMouse(points[points.Length - 1], false);
        Player.Step();
    }

    static Vector2 Point(string text)
    {
        string[] xy = text.Split(',');
        return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
    }

    /// <summary>Prints the active objects that carry text, a sprite or a button: the renderer's part.</summary>
    public static void Show()
    {
        Console.WriteLine("--- " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in Player.Objects.Where(o => o.activeInHierarchy))
        {
            string what = Describe(go);
            if (what != null)
            {
                Vector3 p = go.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##},{2:0.##}) {3}", go.name, p.x, p.y, what));
            }
        }
    }

    static string Describe(GameObject go)
    {
        if (go.TryGetComponent(out TMP_Text tmp))
        {
            return "\"" + tmp.text + "\"";
        }
        if (go.TryGetComponent(out Text text))
        {
            return "\"" + text.text + "\"";
        }
        if (go.TryGetComponent(out Button _))
        {
            return "[button]";
        }
        if (go.TryGetComponent(out SpriteRenderer renderer) && renderer.sprite != null)
        {
            return "[" + renderer.sprite.name + "]";
        }
        if (go.TryGetComponent(out Image image) && image.sprite != null)
        {
            return "[" + image.sprite.name + "]";
        }
        return null;
    }
}
