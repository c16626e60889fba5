// The host: does the player's part for the game's scripts. Registers the scenes in build order, starts at scene 0
// (or at the scene named as its one argument, as the editor plays the open scene), runs 60 frames a second of game
// time, and takes typed commands from standard input, one a line. Player prefs are kept in the user's local
// application-data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Game
{
    public static void Main(string[] args)
    {
        var prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Play", "PlayerPrefs.txt");
        Boot(args.Length > 0 ? args[0] : null, prefs);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") Run(line);
        if (EngineHost.QuitRequested) Console.WriteLine("Application.Quit");
    }

    // Player prefs start empty, in memory, unless a file keeps them from one start to the next.
    public static void Boot(string scene = null, string prefsFile = null)
    {
        EngineHost.Reset(prefsFile);
        RegisterScenes();
        foreach (var code in new[] { "es", "en" }) LocalizationSettings.AvailableLocales.Locales.Add(new Locale { name = code });
        EngineHost.AddString("Intro", "intro",
            "La mina se derrumbó.\n\nAlgo vive aquí abajo y no ve.\nSolo escucha.",
            "The mine collapsed.\n\nSomething lives down here and cannot see.\nIt only listens.");
        EngineHost.AddString("Notes", "note1", "No hagas ruido. Te oye.", "Make no noise. It hears you.");
        EngineHost.AddResource("PlayerPersistenceConfig", new PlayerPersistenceConfig());
        EngineHost.Boot(scene);
    }

    public static void Run(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        try
        {
            switch (a.FirstOrDefault())
            {
                case null: break;
                case "wait": EngineHost.Run(F(1)); break;
                case "press": EngineHost.SetControl(a[1], 1f); break;
                case "release": EngineHost.SetControl(a[1], 0f); break;
                case "tap": EngineHost.SetControl(a[1], 1f); EngineHost.Run(1f / 60f); EngineHost.SetControl(a[1], 0f); EngineHost.Run(1f / 60f); break;
                case "set": EngineHost.SetControl(a[1], F(2), a.Length > 3 ? F(3) : 0f); break;
                case "click": Click(a[1]); break;
                case "slide": EngineHost.Find(a[1]).GetComponent<Slider>().value = F(2); break;
                case "toggle": EngineHost.Find(a[1]).GetComponent<Toggle>().isOn = a[2] == "on"; break;
                case "show": Show(); break;
                case "inspect": Inspect(a[1]); break;
                default: Console.WriteLine("Commands: wait S, press PATH, release PATH, tap PATH, set PATH X [Y], click NAME, slide NAME V, toggle NAME on|off, show, inspect NAME, quit"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
        {
            Console.WriteLine($"Can't do '{line}': check the command and the name");
        }
    }

    static void Click(string name)
    {
        var button = EngineHost.Find(name).GetComponent<Button>();
        if (!button.gameObject.activeInHierarchy || !button.IsInteractable()) Console.WriteLine(name + " does not take input now");
        else button.onClick.Invoke();
    }

    static void Show()
    {
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine($"Cursor: {(Cursor.visible ? "shown" : "hidden")}, {Cursor.lockState}");
        Console.WriteLine("Screen: " + (Screen.fullScreen ? "fullscreen" : "windowed"));
        var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        Console.WriteLine("Selected: " + (selected != null ? selected.name : "none"));
        foreach (var g in EngineHost.Live<Graphic>())
            Console.WriteLine(g is TextMeshProUGUI t ? $"  {g.name}: \"{t.text}\""
                : g is Image i ? $"  {g.name}: image{(i.sprite != null ? " " + i.sprite.name : "")}, fill {i.fillAmount:0.##}" : "");
    }

    static void Inspect(string name)
    {
        var go = EngineHost.Find(name);
        Console.WriteLine($"{go.name}: position {go.transform.position}, rotation {go.transform.rotation}, active {go.activeInHierarchy}");
        var children = go.GetComponentsInChildren<Transform>(true).Where(t => t.parent == go.transform).Select(t => t.name).ToList();
        if (children.Count > 0) Console.WriteLine("  children: " + string.Join(", ", children));
        foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var values = new List<string>();
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var m in t.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (m is FieldInfo f) values.Add(f.Name + "=" + Format(f.GetValue(c)));
                    else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) values.Add(p.Name + "=" + Format(p.GetValue(c)));
            Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", values)}");
        }
    }

    static string Format(object value) => value switch
    {
        null => "null",
        string s => $"\"{s}\"",
        UnityEngine.Object o when o.name.Length > 0 => o.name,
        IEnumerable list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
        _ => value.ToString()
    };
}
