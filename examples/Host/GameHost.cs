using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: builds what the game's scene holds, runs frames at 30 a second and
/// carries out the commands of a player.
/// </summary>
public class GameHost
{
    public const float FRAME_TIME = 1f / 30f;

    bool paused;

    /// <summary>Builds the scene; the game starts with the first frame.</summary>
    public GameHost(RuntimePlatform platform)
    {
        Player.Clear();
        Application.platform = platform;
#if DEBUG
        UnityEngine.Debug.isDebugBuild = true;
#endif

        new GameObject("Camera").AddComponent<Camera>();

        var engine = new GameObject("Engine");
        engine.AddComponent<Engine>();
        engine.AddComponent<DebugEngine>();
        engine.AddComponent<AudioSource>();
        var sfx = engine.AddComponent<SFXEngine>();
        engine.AddComponent<PurchaserIAP>();
        // One blank clip in each clip list, named after it.
        foreach (var field in typeof(SFXEngine).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(AudioClip[])) field.SetValue(sfx, new[] { new AudioClip { name = field.Name } });
            else if (field.FieldType == typeof(AudioClip)) field.SetValue(sfx, new AudioClip { name = field.Name });
        }

        var scene = new GameObject("SceneObjects");
        var container = scene.AddComponent<SceneObjectContainer>();
        container.UIRoot = Child(scene, "UIRoot");
        container.LevelRoot = Child(scene, "LevelRoot");
        container.MainMenuLevelRoot = Child(scene, "MainMenuLevelRoot");
        container.Light = Child(scene, "Light");
        container.SkyCylinder = Child(scene, "SkyCylinder");
        container.Selectors = Child(scene, "Selectors");
        Child(container.Selectors, "TutorialSiteSelector");
        container.FinalShip = Child(scene, "FinalShip");
        container.FinalShip.SetActive(false);
        container.EverLoopController = Child(scene, "EverLoopController");
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FRAME_TIME); i++)
        {
            Frame();
        }
    }

    void Frame()
    {
        if (!paused) Player.RunFrame(FRAME_TIME);
    }

    /// <summary>Presses the active Button or Toggle; a button lying on top of it (an active child button) takes the press.</summary>
    public void Click(string name)
    {
        var go = Player.Find(name);
        Selectable target = go == null ? null : (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
        if (target == null)
        {
            Console.WriteLine("[host] no active button " + name);
            return;
        }
        var cover = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject)
            .FirstOrDefault(c => c.activeSelf && c.GetComponent<Button>() != null);
        if (cover != null)
        {
            Console.WriteLine("[host] " + name + " is covered by " + cover.name);
            target = cover.GetComponent<Button>();
        }
        if (!target.interactable)
        {
            Console.WriteLine("[host] " + name + " is locked");
            return;
        }
        var toggle = target as Toggle;
        if (toggle == null)
        {
            ((Button)target).onClick.Invoke();
        }
        else
        {
            var group = toggle.transform.parent != null ? toggle.transform.parent.GetComponent<ToggleGroup>() : null;
            if (group == null)
            {
                toggle.isOn = !toggle.isOn;
            }
            else
            {
                toggle.isOn = true;
                foreach (var other in group.ActiveToggles().Where(t => t != toggle)) other.isOn = false;
            }
        }
        Frame();
    }

    public void Tap(float x, float z)
    {
        Input.Tap(x, z);
        Frame();
    }

    public void Cancel()
    {
        Input.PressCancel();
        Frame();
    }

    /// <summary>Runs an action task on the selected entity, a tick a frame, until it ends.</summary>
    public Status RunTask(string name)
    {
        var type = typeof(Engine).Assembly.GetTypes().First(t => t.Name == name && typeof(ActionTask).IsAssignableFrom(t));
        var task = (ActionTask)Activator.CreateInstance(type);
        var blackboard = new Blackboard();
        blackboard.SetVariableValue(Utils.ENTITY_VARIABLE, Context.Me.SelectionManager.SelectedEntity);
        Status status;
        while ((status = task.ExecuteAction(blackboard)) == Status.Running)
        {
            Frame();
        }
        return status;
    }

    /// <summary>The application goes to the background (losing focus, then paused) or comes back.</summary>
    public void Pause(bool pause)
    {
        if (pause) Player.Focus(false);
        Player.Pause(pause);
        if (!pause) Player.Focus(true);
        paused = pause;
    }

    public void Quit()
    {
        Player.Quit();
    }

    public string Show()
    {
        var text = new StringWriter();
        Player.Render(text);
        return text.ToString();
    }

    /// <summary>Carries out one command line; false once the game should stop.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        Console.WriteLine("> " + line.Trim());
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click": Click(arg); break;
            case "tap":
                string[] xz = arg.Split(' ');
                Tap(float.Parse(xz[0], CultureInfo.InvariantCulture), float.Parse(xz[1], CultureInfo.InvariantCulture));
                break;
            case "key": Cancel(); break;
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "show": Console.Write(Show()); break;
            case "task": Console.WriteLine("[host] task " + arg + ": " + RunTask(arg)); break;
            case "pause": Pause(true); break;
            case "resume": Pause(false); break;
            case "quit": Quit(); return false;
            default: Console.WriteLine("[host] unknown command " + words[0]); break;
        }
        return !Application.IsQuitting;
    }
}
