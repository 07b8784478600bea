// The host: runs frames of 1/60 s (the engine's loop, then the clips' events, then the camera follow that
// ProCamera2D would do), feeds input from a script, and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static bool Quit;
    static int room;
    static Camera followed;

    /// <summary>Empties the world and loads the scene, as the engine does when the game starts; the random draws start from a fixed seed, so a run repeats.</summary>
    public static void Start(string scene)
    {
        EngineHost.Reset();
        Clips.Reset();
        Quit = false;
        UnityEngine.Random.InitState(6);
        Application.quitting += () => Quit = true;
        SceneManager.sceneLoaded += Scenes.Build;
        SceneManager.LoadScene(scene);
        Wait(1);
    }

    public static void Wait(int frames)
    {
        for (int i = 0; i < frames && !Quit; i++)
        {
            EngineHost.Frame();
            try
            {
                Clips.Step();
            }
            catch (Exception e)
            {
                EngineHost.Errors.Add(e);
                Debug.Log(e);
            }
            Follow();
        }
    }

    /// <summary>Keeps the camera over the player, and tells the rooms' listener when the player crosses into another room 40 units wide.</summary>
    static void Follow()
    {
        var player = Find<Daifu>().FirstOrDefault();
        var camera = Camera.main;
        if (player == null || camera == null)
        {
            return;
        }
        camera.transform.parent.position = player.transform.position + new Vector3(0, 3);
        int now = (int)Math.Floor(player.transform.position.x / 40);
        if (camera != followed)
        {
            followed = camera;
            room = now;
        }
        else if (now != room)
        {
            var rooms = camera.GetComponent<RoomsEventsExample>();
            rooms.StartedRoomTransition(now, room);
            rooms.FinishedRoomTransition(now, room);
            room = now;
        }
    }

    public static IEnumerable<T> Find<T>() where T : Component =>
        EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);

    public static void Run(IEnumerable<string> script, TextWriter output)
    {
        foreach (var raw in script)
        {
            var word = raw.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (Quit || word.Length == 0)
            {
                continue;
            }
            switch (word[0])
            {
                case "hold":
                    Input.held.Clear();
                    Input.held.UnionWith(word.Skip(1).Select(k => Enum.Parse<KeyCode>(k)));
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(word[1], CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    Wait(int.Parse(word[1]));
                    break;
                case "click":
                    Click(word[1]);
                    break;
                case "show":
                    output.WriteLine(Show());
                    break;
                default:
                    throw new FormatException("unknown command: " + raw);
            }
        }
    }

    /// <summary>Clicks the active, enabled button of that name; a locked one takes no click.</summary>
    public static void Click(string name)
    {
        Find<Button>().FirstOrDefault(b => b.enabled && b.gameObject.name == name)?.onClick.Invoke();
        Wait(1);
    }

    public static string Show()
    {
        string scene = SceneManager.GetActiveScene().name;
        if (scene == "Menu")
        {
            return $"{scene}: open [{string.Join(", ", Find<Button>().Where(b => b.enabled).Select(b => b.gameObject.name))}]";
        }
        var player = Find<Daifu>().FirstOrDefault();
        if (player == null)
        {
            return scene;
        }
        var gun = player.HandGun;
        int fired = (int)typeof(Gun).GetField("nowbulletcount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gun);
        var center = GameCenter.instance;
        var maxCombo = typeof(GameCenter).GetField("MaxCombo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(center);
        var panels = new[] { center.DieUI, center.GameCompleteUI }.Where(p => p.activeInHierarchy)
            .Select(p => p.name + "(" + string.Join(" ", Find<TMP_Text>().Where(t => t.transform.parent.parent == p.transform || t.transform.parent == p.transform)
                .Select(t => t.gameObject.name + "=" + t.text)) + ")");
        return string.Format(CultureInfo.InvariantCulture,
            "{0} t={1:0.00} player=({2:0.0}, {3:0.0}) hp={4} face={5} damage={6} through={7:0.0} melee={8} shots={9}/{10} combo={11} best={12} zombies={13} panels=[{14}]",
            scene, Time.time, player.transform.position.x, player.transform.position.y, player.myhealth.CurrentHealth, player.FaceDirection,
            gun.Damage, gun.BulletThrough, gun.AdditiveMeleeDamage, gun.BulletCount - fired, gun.BulletCount, center.MomentKill, maxCombo,
            EngineHost.Objects.Select(o => o.GetComponent<Zombie>()).Count(z => z != null && !z.Die()), string.Join(", ", panels));
    }
}
