// The game's scenes in build order, built in code from the game's classes the way each scene holds them, with
// blank placeholder art: empty objects with colliders, AudioClip.Create clips, empty sprites, short strings.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Localization;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static partial class Game
{
    const int Ground = 8, Interactable = 9, Enemy = 10, Loot = 11;

    static void RegisterScenes()
    {
        EngineHost.AddScene("Splash", Splash);
        EngineHost.AddScene("MainMenu", MainMenu);
        EngineHost.AddScene("Intro", Intro);
        EngineHost.AddScene("DungeonScene", Dungeon);
        EngineHost.AddScene("loadingScreen", () => { Add<loadingScreen>(Obj("Loading")); Text("LoadingText", null, "Cargando..."); });
        EngineHost.AddScene("Level2", Level2);
    }

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    // A [SerializeField] private field, as the scene file sets it.
    static T Set<T>(T target, string field, object value)
    {
        typeof(T).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default)
    {
        var box = Add<BoxCollider>(go);
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var t = Add<TextMeshProUGUI>(Obj(name, parent));
        t.text = text;
        return t;
    }

    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

    static GameObject Button(string name, GameObject parent, UnityAction onClick, string label)
    {
        var go = Obj(name, parent.transform);
        Add<Button>(go).onClick.AddListener(onClick);
        Add<TextMeshProUGUI>(go).text = label;
        var highlight = Obj(name + "Highlight", go.transform);
        Add<Image>(highlight);
        highlight.SetActive(false);
        var cosito = Set(Add<selectCositoScript>(go), "selectedImage", highlight);
        var trigger = Add<EventTrigger>(go);
        trigger.triggers.Add(Entry(EventTriggerType.Select, cosito.OnSelect));
        trigger.triggers.Add(Entry(EventTriggerType.Deselect, cosito.DeSelect));
        return go;
    }

    static EventTrigger.Entry Entry(EventTriggerType type, UnityAction call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(_ => call());
        return entry;
    }

    static void Splash()
    {
        Add<GameSession>(Obj("GameSession"));
        Add<AudioSettingsManager>(Obj("AudioSettings")).audioMixer = new AudioMixer { name = "MainMixer" };
        Add<AudioPauseManager>(Obj("AudioPause"));
        var canvas = Obj("SplashCanvas");
        Add<CanvasGroup>(canvas).alpha = 0f;
        Add<CanvasFader>(canvas);
        Text("Logo", canvas.transform, "Estudio");
    }

    static void MainMenu()
    {
        var events = Obj("EventSystem");
        Add<EventSystem>(events);
        Add<InputSystemUIInputModule>(events);
        var focus = Set(Add<UIInputFocusManager>(Obj("InputFocus")), "usingMouse", false);
        Set(Add<cursorOf>(Obj("Cursor")), "cursorState", true);

        var canvas = Obj("MenuCanvas");
        var menu = Add<menuScript>(Obj("Menu"));
        Set(menu, "inputFocusScript", focus);
        menu.globalCanvasGroup = Add<CanvasGroup>(canvas);
        menu.mainMenu = Obj("MainMenu", canvas.transform);
        menu.buttonsCanvasGroup = Add<CanvasGroup>(menu.mainMenu);
        menu.optionsMenu = Hidden(Obj("OptionsMenu", canvas.transform));
        menu.creditSection = Hidden(Obj("CreditsSection", canvas.transform));
        menu.QuitGameCanvas = Hidden(Obj("QuitDialog", canvas.transform));

        menu.firstButtonMainMenu = Button("Play", menu.mainMenu, menu.playGame, "Jugar");
        Button("Options", menu.mainMenu, menu.openOptionsMenu, "Opciones");
        Button("Credits", menu.mainMenu, menu.openCreditsSection, "Créditos");
        Button("Quit", menu.mainMenu, menu.OpenQuitMenu, "Salir");

        var options = menu.optionsMenu;
        menu.masterSlider = Add<Slider>(Obj("Master", options.transform));
        menu.soundEffectsSlider = Add<Slider>(Obj("Effects", options.transform));
        menu.soundTracksSlider = Add<Slider>(Obj("Music", options.transform));
        menu.firstButtonOptionMenu = menu.masterSlider.gameObject;
        var fullscreen = Add<Toggle>(Obj("Fullscreen", options.transform));
        fullscreen.isOn = true;
        fullscreen.onValueChanged.AddListener(menu.SetFullScreen);
        // On the canvas, outside the hidden options, so that the saved language applies at start.
        var languages = Add<languagesController>(Obj("Languages", canvas.transform));
        var spanish = Button("Spanish", options, () => languages.ChangeLocate(0), "Español");
        var english = Button("English", options, () => languages.ChangeLocate(1), "English");
        Set(languages, "SpanishImage", Add<Image>(spanish));
        Set(languages, "EnglishImage", Add<Image>(english));
        foreach (var sprite in new[] { "ActiveSpanishSprite", "InactiveSpanishSprite", "ActiveEnglishSprite", "InactiveEnglishSprite" })
            Set(languages, sprite, new Sprite { name = sprite });
        Button("OptionsBack", options, menu.openMainMenu, "Volver");

        menu.firstButtoncreditSection = Button("CreditsBack", menu.creditSection, menu.openMainMenu, "Volver");
        Text("CreditsText", menu.creditSection.transform, "Hecho por el equipo");
        menu.firstButtonQuitGameCanvas = Button("QuitNo", menu.QuitGameCanvas, menu.openMainMenu, "No");
        Button("QuitYes", menu.QuitGameCanvas, menu.quitGame, "Sí");

        var profile = new VolumeProfile();
        profile.components.Add(new ColorCurves());
        menu.volumePostPro = Add<Volume>(Obj("PostProcess"));
        menu.volumePostPro.profile = profile;
        menu.negativeTime = 1.5f;
        menu.negativeClip = Clip("negative", 1.5f);
        menu.negativeSFXAudioSource = Add<AudioSource>(Obj("EffectsSource"));
        menu.MusicAudioSource = Add<AudioSource>(Obj("MenuMusic"));
        menu.MusicAudioSource.clip = Clip("menu_theme", 60f);
        menu.MusicAudioSource.Play();
    }

    static void Intro()
    {
        var intro = Add<IntroSequenceManager>(Obj("Intro"));
        intro.introText = Text("IntroText", null, "");
        intro.fadeOverlay = Add<Image>(Obj("FadeOverlay"));
        intro.introTextKey = new LocalizedString("Intro", "intro");
        intro.nextSceneName = "DungeonScene";
    }

    // A module's placeholder: its solid boxes, as (size, center) pairs.
    static GameObject Piece(string name, int layer, params (Vector3 size, Vector3 center)[] boxes) => EngineHost.Asset(() =>
    {
        var go = new GameObject(name) { layer = layer };
        foreach (var (size, center) in boxes) Box(go, size, false, center);
        return go;
    });

    static void Dungeon()
    {
        // The level, as the editor's "Construir Estructura" leaves it: a 6x4 grid, a hole and a stair.
        var grid = new LevelGridData { name = "Sector1" };
        grid.Resize(6, 4);
        for (int i = 0; i < grid.cells.Length; i++) grid.cells[i].isActive = i != 2 + 2 * 6;
        grid.cells[5 + 3 * 6].isStair = true;
        var architect = Add<ModularArchitect>(Obj("Level"));
        architect.levelData = grid;
        architect.modules = new List<ModularArchitect.ModularSet> { new ModularArchitect.ModularSet
        {
            setName = "Mazmorra",
            floor = Piece("Floor", Ground, (new Vector3(2, 0.1f, 2), new Vector3(0, -0.05f, 0))),
            ceiling = Piece("Ceiling", 0, (new Vector3(2, 0.1f, 2), Vector3.zero)),
            wallStraight = Piece("Wall", 0, (new Vector3(2, 3, 0.2f), new Vector3(0, 1.5f, 0))),
            wallPosCorrection = new Vector3(0, 0, 1),
            // An outer corner closes both of its open sides, north and east before its turn.
            cornerOut = Piece("CornerOut", 0, (new Vector3(2, 3, 0.2f), new Vector3(0, 1.5f, 1)), (new Vector3(0.2f, 3, 2), new Vector3(1, 1.5f, 0))),
            cornerIn = Piece("CornerIn", 0, (new Vector3(0.4f, 3, 0.4f), new Vector3(0.9f, 1.5f, 0.9f))),
            stairPrefab = Piece("Stair", Ground, (new Vector3(2, 0.5f, 2), new Vector3(0, 0.25f, 0))),
            stairCeiling = Piece("StairCeiling", 0, (new Vector3(2, 0.1f, 2), Vector3.zero)),
            stairWall = Piece("StairWall", 0, (new Vector3(0.2f, 3, 2), new Vector3(0, 1.5f, 0))),
            stairWallPosCorrection = new Vector3(-1, 0, 0)
        } };
        architect.BuildStructure();

        Player();
        var enemy = Obj("Enemy", null, new Vector3(10, 0, 0));
        enemy.layer = Enemy;
        Box(enemy, new Vector3(1, 2, 1), true, new Vector3(0, 1, 0));
        Add<MeshRenderer>(enemy);
        Add<ScanTarget>(enemy);
        Add<NavMeshAgent>(enemy);
        Add<BlindEnemy>(enemy);
        var crate = Obj("Crate", null, new Vector3(4, 0.5f, 6));
        crate.layer = Loot;
        Box(crate, Vector3.one);
        Add<MeshRenderer>(crate);
        Add<ScanTarget>(crate);

        // The key stands clear of the way along the west wall; its reach comes out toward the start.
        var key = Obj("Key", null, new Vector3(0, 1.6f, 5));
        key.layer = Interactable;
        Box(key, Vector3.one * 0.4f);
        Box(key, Vector3.one * 3f, true, new Vector3(0, 0, -2));
        Add<KeyObject>(key);
        var note = Obj("Note", null, new Vector3(4, 1.6f, 3));
        note.layer = Interactable;
        Box(note, Vector3.one * 0.4f);
        Box(note, Vector3.one * 3f, true);
        Set(Add<NoteObject>(note), "noteText", new narrativeTextSO { name = "Nota1", lineasLocalizadas = new LocalizedString("Notes", "note1") });
        var page = Obj("Page", null, new Vector3(8, 1.6f, 3));
        page.layer = Interactable;
        Box(page, Vector3.one * 0.4f);
        Box(page, Vector3.one * 3f, true);
        Add<paginasInteractuar>(page);

        var radio = Obj("Radio", null, new Vector3(6, 1, 6));
        Set(Add<RadioManager>(radio), "emisora", new[] { Clip("radio1", 3f), Clip("radio2", 2f) });
        Add<cursorOf>(Obj("Cursor"));
        Add<PlayerStartPoint>(Obj("StartPoint"));
        var exit = Obj("Exit", null, new Vector3(10, 1, 6));
        Box(exit, Vector3.one * 2f, true);
        Add<LevelExit>(exit).nextSceneName = "Level2";
    }

    static void Player()
    {
        var player = Obj("Player", null, new Vector3(2, 0, 0));
        player.tag = "Player";
        Add<CharacterController>(player).center = new Vector3(0, 1, 0);
        Add<InputProvider>(player);
        var animator = Add<Animator>(player);
        var movement = Add<PlayerMovement>(player);
        movement.groundMask = 1 << Ground;
        movement.PlayerAnimator = animator;
        movement.emisor = Add<AudioSource>(player);
        movement.pasos = new[] { Clip("paso1", 0.3f), Clip("paso2", 0.3f) };
        Add<OxygenSystem>(player).PlayerAnimator = animator;
        var sonar = Add<SonarWaveController>(player);
        sonar.scanableLayers = (1 << Enemy) | (1 << Loot);
        sonar.enemyLayer = 1 << Enemy;
        sonar.lootLayer = 1 << Loot;
        var noise = Add<PlayerNoiseEmitter>(player);
        noise.sonarController = sonar;
        noise.myCharController = player.GetComponent<CharacterController>();

        var holder = Obj("CameraHolder", player.transform, new Vector3(0, 1.6f, 0));
        movement.playerCamera = holder.transform;
        var cam = Obj("MainCamera", holder.transform);
        Add<Camera>(cam);
        Add<PlayerCamera>(cam).playerBody = player.transform;
        var interaction = Add<PlayerInteraction>(player);
        interaction.interactLayer = 1 << Interactable;
        interaction.playerCamera = cam.transform;
        var beacons = Add<BeaconController>(player);
        beacons.beaconPrefab = Flare();
        beacons.handPoint = Obj("HandPoint", cam.transform, new Vector3(0.2f, -0.2f, 0.7f)).transform;
        beacons.cameraTransform = cam.transform;
        beacons.placementLayers = 1 << Ground;
        beacons.trajectoryLine = Add<TrajectoryLine>(Obj("Trajectory", player.transform));
        var hands = Obj("Hands", cam.transform);
        Add<Animator>(hands);
        Add<HandsAnimationDriver>(hands);
        Add<ViewModelSortingGroupSetup>(hands);
        Add<MeshRenderer>(Obj("Arms", hands.transform));
        var aura = Obj("Aura", player.transform, new Vector3(0, 1, 0));
        Add<Light>(aura);
        Add<AuraLightController>(aura);

        var hud = Obj("HUD", player.transform);
        var ui = Add<UIGameController>(hud);
        sonar.uiControllerScript = ui;
        ui.keysText = Text("Keys", hud.transform, "0");
        ui.interactMessage = Hidden(Text("InteractPrompt", hud.transform, "[E] Interactuar").gameObject);
        ui.folderPanel = Hidden(Obj("Folder", hud.transform));
        ui.folderText = Text("FolderText", ui.folderPanel.transform, "");
        ui.bloodyFolderPanel = Hidden(Obj("BloodyFolder", hud.transform));
        ui.bloodyFolderText = Text("BloodyFolderText", ui.bloodyFolderPanel.transform, "");
        ui.sonarCooldownImage = Add<Image>(Obj("SonarCooldown", hud.transform));
        ui.beaconUI = Hidden(Obj("BeaconUI", hud.transform));
        ui.beaconAmountText = Text("BeaconCount", ui.beaconUI.transform, "0");
    }

    static GameObject Flare() => EngineHost.Asset(() =>
    {
        var flare = new GameObject("Flare");
        Box(flare, Vector3.one * 0.2f);
        var beacon = Add<BeaconSystem>(flare);
        beacon.beaconLight = Add<Light>(flare);
        beacon.beaconLight.color = Color.red;
        beacon.hardHitClip = Clip("golpe_fuerte", 0.4f);
        beacon.softHitClip = Clip("golpe_suave", 0.3f);
        return flare;
    });

    static void Level2()
    {
        var floor = Obj("Floor");
        floor.layer = Ground;
        Box(floor, new Vector3(20, 0.1f, 20), false, new Vector3(0, -0.05f, 0));
        Add<PlayerStartPoint>(Obj("StartPoint", null, new Vector3(0, 0, -4)));
        var exit = Obj("FinalExit", null, new Vector3(0, 1, 0));
        Box(exit, new Vector3(4, 2, 1), true);
        Add<LevelExit>(exit).isFinalWin = true;
    }
}
