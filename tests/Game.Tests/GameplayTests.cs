/*
 * Drives the dungeon through the host's text commands (press, release, tap, set, wait, and Output
 * to capture what the game writes to the console) and checks the player's movement and camera, the
 * noise that draws the blind enemy, sonar and its cooldown, oxygen, flares, pickups, the hands
 * animator and the radio. Each test boots its own scene through GameTest; tests run one at a time
 * because the engine state they share is static. Several tests change global state directly
 * (Time.timeScale, the selected locale, private fields set by reflection) to reach cases that
 * input alone would not.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;

public class GameplayTests : GameTest
{
    /// <summary>
    /// Both positions are looked up again on every access, so they follow the objects after each
    /// Do.
    /// </summary>
    static Vector3 PlayerAt => Obj("Player").transform.position;
    static Vector3 EnemyAt => Obj("Enemy").transform.position;

    // From the splash, as the game starts: GameSession and AudioPauseManager come along.
    static void BootFromSplash()
    {
        Boot();
        // LoadScene only records the request and the load runs after the next frame, so the wait
        // is needed before anything in DungeonScene can be found.
        SceneManager.LoadScene("DungeonScene");
        Do("wait 0.1");
    }

    /// <summary>
    /// Yaw 90 turns forward (W) onto +x, so distances are read from x alone. Crouched, 0.5 s covers
    /// 1 unit (2 per second). After crouch is released, 1 s of walking adds 4 more (x 1 to 5). A
    /// 0.9 s sprint would go past the wall, so x stops at the wall face, 10.9 minus the 0.5
    /// controller radius, 10.4.
    /// </summary>
    [Fact]
    public void J11_WalksRunsCrouchesAndStandsBackUp()
    {
        Boot("DungeonScene");
        // With the enemy inactive, only input moves the player.
        Obj("Enemy").SetActive(false);
        Obj("Player").transform.rotation = Quaternion.Euler(0, 90, 0);
        Do("press <Keyboard>/w", "press <Keyboard>/leftCtrl", "wait 0.5");
        Assert.Equal(1f, PlayerAt.x, 1);
        Assert.InRange(Get<CharacterController>("Player").height, 1f, 1.25f);
        Assert.InRange(Obj("CameraHolder").transform.localPosition.y, 0.8f, 1f);
        var steps = Output("release <Keyboard>/leftCtrl", "wait 1");
        Assert.Equal(5f, PlayerAt.x, 1);
        // Split gives one more piece than there are matches, so Length - 1 is the number of
        // "pasos" lines written during that second.
        Assert.Equal(2, steps.Split("pasos").Length - 1);
        Assert.InRange(Get<CharacterController>("Player").height, 1.95f, 2f);
        steps = Output("press <Keyboard>/leftShift", "wait 0.9");
        Assert.Equal(10.9f - 0.5f, PlayerAt.x, 3); // at the east wall's face, by its radius
        Assert.Equal(3, steps.Split("pasos").Length - 1);
        Assert.StartsWith("paso", Get<AudioSource>("Player").lastOneShot.name);
        Assert.Equal(0f, PlayerAt.y, 3);
    }

    [Fact]
    public void J11_GravityBringsThePlayerDownToTheGround()
    {
        Boot("DungeonScene");
        // Raised to y = 3: after 0.3 s the player must be falling but not yet landed, and after
        // another second it must rest at 0 and be grounded.
        Obj("Player").transform.position = new Vector3(2, 3, 2);
        Do("wait 0.3");
        Assert.InRange(PlayerAt.y, 0.1f, 2.9f);
        Do("wait 1");
        Assert.Equal(0f, PlayerAt.y, 3);
        Assert.True(Get<CharacterController>("Player").isGrounded);
    }

    [Fact]
    public void J12_LookTurnsBodyAndCameraTiltsWidensAndRecoils()
    {
        Boot("DungeonScene");
        Obj("Enemy").SetActive(false);
        var cam = Obj("MainCamera").transform;
        // Mouse delta 100 held for 0.5 s yields 25 degrees of yaw on the body.
        Do("set <Mouse>/delta 100 0", "wait 0.5");
        Assert.Equal(25f, Obj("Player").transform.rotation.eulerAngles.y, 1);
        // A euler x of 270 is a pitch of -90 degrees, looking straight up; the stick then brings
        // it to 60, and it is zeroed so the pitch stops changing.
        Do("set <Mouse>/delta 0 1000", "wait 0.1");
        Assert.Equal(270f, cam.localRotation.eulerAngles.x, 1);
        Do("set <Gamepad>/rightStick 0 -1", "wait 1", "set <Gamepad>/rightStick 0 0");
        Assert.Equal(60f, cam.localRotation.eulerAngles.x, 1);
        Do("press <Keyboard>/d", "press <Keyboard>/leftShift", "wait 1");
        // Strafing right while sprinting rolls the camera: z 357 is a roll of -3 degrees, and the
        // field of view widens from 60 to 70, returning to 60 once both keys are released.
        Assert.Equal(357f, cam.localRotation.eulerAngles.z, 0);
        Assert.Equal(70f, Get<Camera>("MainCamera").fieldOfView, 0);
        Do("release <Keyboard>/d", "release <Keyboard>/leftShift", "wait 1");
        Assert.Equal(60f, Get<Camera>("MainCamera").fieldOfView, 0);
        // Starting at 60, recoil lowers the euler x to between 20 and 55 after 0.2 s (an upward
        // kick); after 3 s it must have settled, changing by less than 0.1 over one more second.
        Get<PlayerCamera>("MainCamera").AddRecoil(10f, 0f);
        Do("wait 0.2");
        Assert.InRange(cam.localRotation.eulerAngles.x, 20f, 55f);
        Do("wait 3");
        float settled = cam.localRotation.eulerAngles.x;
        Do("wait 1");
        Assert.Equal(settled, cam.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void J12_MovingBobsTheHead()
    {
        Boot("DungeonScene");
        // Samples the camera's local height every 0.02 s over 0.6 s of walking; head bob shows up
        // as the spread between the highest and lowest sample.
        var heights = Enumerable.Range(0, 30).Select(_ => { Do("press <Keyboard>/w", "wait 0.02"); return Obj("MainCamera").transform.localPosition.y; }).ToList();
        Assert.True(heights.Max() - heights.Min() > 0.05f);
    }

    [Fact]
    public void J13_RunningNoiseDrawsTheEnemyWalkingDoesNot()
    {
        Boot("DungeonScene");
        Obj("Player").transform.rotation = Quaternion.Euler(0, 90, 0);
        // A plain walk, then a crouched sprint, must both leave the enemy at its start (10, 0, 0).
        Do("press <Keyboard>/w", "wait 0.5");
        Assert.Equal(new Vector3(10, 0, 0), EnemyAt);
        Do("press <Keyboard>/leftCtrl", "press <Keyboard>/leftShift", "wait 0.5");
        Assert.Equal(new Vector3(10, 0, 0), EnemyAt);
        // With crouch released it is a plain sprint: within 0.4 s the enemy's destination lies
        // within 3.5 units of the player, and half a second later the enemy has moved more than
        // 1.5 units.
        Do("release <Keyboard>/leftCtrl", "wait 0.4");
        var heard = Get<NavMeshAgent>("Enemy").destination;
        Assert.True(Vector3.Distance(heard, PlayerAt) < 3.5f);
        Do("release <Keyboard>/w", "wait 0.5");
        Assert.True(Vector3.Distance(EnemyAt, new Vector3(10, 0, 0)) > 1.5f);
    }

    [Fact]
    public void J13_AFrozenGameMakesNoFootsteps()
    {
        Boot("DungeonScene");
        Obj("Player").transform.rotation = Quaternion.Euler(0, 90, 0);
        Do("press <Keyboard>/w", "wait 0.3", "release <Keyboard>/w", "wait 0.1");
        // Time is stopped before the enemy is placed 2 units from the player, so only footsteps
        // made while frozen could reach it.
        Time.timeScale = 0f;
        Obj("Enemy").transform.position = PlayerAt + new Vector3(2, 0, 0);
        Do("wait 1");
        Assert.Equal(Vector3.zero, Get<NavMeshAgent>("Enemy").destination);
    }

    [Fact]
    public void J13_DisabledEnemiesHearNothingAndFarNoiseReachesNoOne()
    {
        Boot("DungeonScene");
        Get<BlindEnemy>("Enemy").enabled = false;
        // A noise of radius 5 made at the disabled enemy's own position must not move it.
        NoiseManager.MakeNoise(EnemyAt, 5f, "test");
        Do("wait 0.5");
        Assert.Equal(new Vector3(10, 0, 0), EnemyAt);
        Get<BlindEnemy>("Enemy").enabled = true;
        // The enemy at x = 10 is 10 units from the origin: radius 9.9 falls short, while radius 10
        // reaches it, so a listener exactly at the radius hears.
        NoiseManager.MakeNoise(new Vector3(0, 0, 0), 9.9f, "test");
        Do("wait 0.5");
        Assert.Equal(new Vector3(10, 0, 0), EnemyAt);
        NoiseManager.MakeNoise(new Vector3(0, 0, 0), 10f, "test");
        Do("wait 0.5");
        Assert.NotEqual(new Vector3(10, 0, 0), EnemyAt);
    }

    [Fact]
    public void J14_J15_SonarLightsTargetsDrawsTheEnemyThatCatchesThePlayer()
    {
        // Started from the splash so that GameSession and AudioPauseManager exist, which the radio
        // check at the end relies on.
        BootFromSplash();
        var emission = Shader.PropertyToID("_EmissionColor");
        // _PulseCount is read from the shader globals: 1 shortly after the tap and 2 at 0.6 s. The
        // enemy glows red and, 0.2 s later, the crate green, each with a channel above 5.
        Do("tap <Keyboard>/q", "wait 0.05");
        Assert.Equal(1f, (float)Shader.globals["_PulseCount"]);
        Do("wait 0.55");
        Assert.Equal(2f, (float)Shader.globals["_PulseCount"]);
        var enemyGlow = Get<Renderer>("Enemy").material.colors[emission];
        Assert.True(enemyGlow.r > 5f && enemyGlow.g == 0f);
        Do("wait 0.2");
        var crateGlow = Get<Renderer>("Crate").material.colors[emission];
        Assert.True(crateGlow.g > 5f && crateGlow.r == 0f);
        // At about 0.8 s into the cooldown the fill is between 0.05 and 0.1, in line with the
        // roughly 10 s cooldown in J15_AScanInCooldownIsRefused.
        Assert.InRange(Get<Image>("SonarCooldown").fillAmount, 0.05f, 0.1f);
        // About 3.8 s after the scan, the enemy has reached the player: time is frozen, the player
        // animator is marked dead and the radio is paused.
        Do("wait 3");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(true, Get<Animator>("Player").parameters["IsDead?"]);
        Assert.True(Get<AudioSource>("Radio").isPaused);
    }

    [Fact]
    public void J15_AScanInCooldownIsRefused()
    {
        Boot("DungeonScene");
        Obj("Enemy").SetActive(false);
        // The second tap comes 4 s after the first and is refused: no pulse, the crate stays black
        // and the fill is 0.4 to 0.45 (4.1 s of roughly 10). A tap about 10.1 s after the first is
        // accepted.
        Do("tap <Keyboard>/q", "wait 4", "tap <Keyboard>/q", "wait 0.1");
        Assert.Equal(0f, (float)Shader.globals["_PulseCount"]);
        Assert.Equal(Color.black.ToString(), Get<Renderer>("Crate").material.colors[Shader.PropertyToID("_EmissionColor")].ToString());
        Assert.InRange(Get<Image>("SonarCooldown").fillAmount, 0.4f, 0.45f);
        Do("wait 6", "tap <Keyboard>/q", "wait 0.1");
        Assert.Equal(1f, (float)Shader.globals["_PulseCount"]);
    }

    [Fact]
    public void J16_OxygenFallsFasterRunningRefillsAndKillsAtZero()
    {
        Boot("DungeonScene");
        Obj("Enemy").SetActive(false);
        var oxygen = Get<OxygenSystem>("Player");
        var light = Get<Light>("Aura");
        int deaths = 0;
        // The counter has to be subscribed before the oxygen runs out for the single death to be
        // counted.
        oxygen.OnDeath += () => deaths++;
        Do("wait 1");
        // Standing still, oxygen drops by 2 in one second (100 to 98), and the aura light reads
        // intensity 22 to 28 at range 7.92.
        Assert.Equal(98f, oxygen.currentOxygen, 1);
        Assert.InRange(light.intensity, 22f, 28f);
        Assert.Equal(7.92f, light.range, 1);
        Do("press <Keyboard>/w", "press <Keyboard>/leftShift", "wait 1");
        // Sprinting drains 6 in one second (98 to 92); Refill(50) would give 142 but stops at 100.
        Assert.Equal(92f, oxygen.currentOxygen, 1);
        oxygen.Refill(50f);
        Assert.Equal(100f, oxygen.currentOxygen);
        Do("release <Keyboard>/w", "release <Keyboard>/leftShift");
        // With the keys released the drain is back to the resting rate; setting oxygen directly
        // shows the light dimming from 16 to 20 at 50 down to 11 to 13 at 20.
        oxygen.currentOxygen = 50f;
        Do("wait 1");
        Assert.InRange(light.intensity, 16f, 20f);
        oxygen.currentOxygen = 20f;
        Do("wait 1");
        Assert.InRange(light.intensity, 11f, 13f);
        // At 2 per second, 0.5 oxygen lasts 0.25 s, so within the 0.5 s wait the player dies.
        // OnDeath fires once, the light goes dark and IsDead? is set.
        oxygen.currentOxygen = 0.5f;
        Do("wait 0.5");
        Assert.True(oxygen.isDead);
        Assert.Equal(1, deaths);
        Assert.Equal((0f, 0f), (light.intensity, light.range));
        Assert.Equal(true, Get<Animator>("Player").parameters["IsDead?"]);
    }

    [Fact]
    public void J17_J18_J20_FlareIsChargedThrownLandsWithANoiseAndBurnsOut()
    {
        BootFromSplash();
        Obj("Player").transform.position = new Vector3(2, 0, 2);
        // Equipping with F shows BeaconUI with the 12 flares this run starts with after booting
        // from the splash.
        Do("wait 0.1", "tap <Keyboard>/f");
        Assert.True(Obj("BeaconUI").activeSelf);
        Assert.Equal("12", Get<TextMeshProUGUI>("BeaconCount").text);
        // Holding the button charges the throw and draws the trajectory with between 2 and 49
        // points.
        Do("press <Mouse>/leftButton", "wait 0.5");
        var line = Get<LineRenderer>("Trajectory");
        Assert.True(line.enabled);
        Assert.InRange(line.positionCount, 2, 49);
        // The Throw trigger is set on release, but the flare appears only between 0.05 s and 0.2 s
        // later. Once out it moves at 15, the stock falls to 11 and BeaconUI hides.
        Do("release <Mouse>/leftButton", "wait 0.05");
        Assert.Equal("trigger", Get<Animator>("Hands").parameters["Throw"]);
        Assert.Null(Obj("Flare(Clone)"));
        Do("wait 0.15");
        var flare = Obj("Flare(Clone)");
        Assert.Equal(15f, flare.GetComponent<Rigidbody>().linearVelocity.magnitude, 0);
        Assert.Equal(("11", 11, false), (Get<TextMeshProUGUI>("BeaconCount").text, GameSession.Instance.Beacons, Obj("BeaconUI").activeSelf));
        var light = flare.GetComponent<Light>();
        // The flare's light intensity changes over half a second.
        float before = light.intensity;
        Do("wait 0.5");
        Assert.NotEqual(before, light.intensity);
        Do("wait 1");
        // After landing, the hard-impact clip plays at a volume of 0.5 to 1, and the noise sets
        // the enemy's destination within 3 units of the flare.
        Assert.Equal("golpe_fuerte", flare.GetComponent<AudioSource>().lastOneShot.name);
        Assert.InRange(flare.GetComponent<AudioSource>().lastOneShotVolume, 0.5f, 1f);
        Assert.True(Vector3.Distance(Get<NavMeshAgent>("Enemy").destination, flare.transform.position) < 3f);
        // This is about a minute after the flare appeared, by which time it has burnt out and been
        // destroyed.
        Do("wait 58.6");
        Assert.Null(Obj("Flare(Clone)"));
    }

    [Fact]
    public void J17_PlaceSetsAKinematicFlareAndAnEmptyStockRefusesEquip()
    {
        Boot("DungeonScene");
        // Looking down (mouse -400), F then G places a flare instead of throwing it: it is
        // kinematic and rests 0.15 above the floor.
        Do("set <Mouse>/delta 0 -400", "tap <Keyboard>/f", "tap <Keyboard>/g", "wait 0.1");
        var flare = Obj("Flare(Clone)");
        Assert.True(flare.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0.15f, flare.transform.position.y, 2);
        // Booted straight into the dungeon the stock starts at 3, so two more equip-and-place
        // rounds empty it.
        Do("tap <Keyboard>/f", "tap <Keyboard>/g", "tap <Keyboard>/f", "tap <Keyboard>/g");
        Assert.Equal("0", Get<TextMeshProUGUI>("BeaconCount").text);
        // With nothing left, F no longer shows BeaconUI and holding and releasing the button adds
        // no fourth flare.
        Do("tap <Keyboard>/f");
        Assert.False(Obj("BeaconUI").activeSelf);
        Do("press <Mouse>/leftButton", "wait 0.5", "release <Mouse>/leftButton", "wait 0.5");
        Assert.Equal(3, EngineHost.Live<BeaconSystem>().Count());
    }

    [Fact]
    public void J18_ASoftLandingPlaysTheSoftClipAndMakesNoNoise()
    {
        Boot("DungeonScene");
        // A flare spawned 0.5 above the floor falls only a short way; that landing plays the soft
        // clip and makes no noise, so the enemy stays at (10, 0, 0).
        var flare = Object.Instantiate(Get<BeaconController>("Player").beaconPrefab, new Vector3(2, 0.5f, 2), Quaternion.identity);
        Do("wait 1");
        Assert.Equal("golpe_suave", flare.GetComponent<AudioSource>().lastOneShot.name);
        Assert.Equal(new Vector3(10, 0, 0), EnemyAt);
    }

    [Fact]
    public void J19_J20_PromptKeyNoteAndPage()
    {
        Boot("DungeonScene");
        Obj("Enemy").SetActive(false);
        Assert.False(Obj("InteractPrompt").activeSelf);
        // 0.4 s forward brings the key within reach and the prompt appears; E takes it, raising
        // Keys to 1, setting Interact and hiding the prompt.
        Do("press <Keyboard>/w", "wait 0.4", "release <Keyboard>/w", "wait 0.1");
        Assert.True(Obj("InteractPrompt").activeSelf);
        Do("tap <Keyboard>/e");
        Assert.Null(Obj("Key"));
        Assert.Equal("1", Get<TextMeshProUGUI>("Keys").text);
        Assert.Equal("trigger", Get<Animator>("Hands").parameters["Interact"]);
        Assert.False(Obj("InteractPrompt").activeSelf);

        // A second of strafing right reaches the note, and E opens the plain folder with the
        // Spanish text.
        Do("press <Keyboard>/d", "wait 1", "release <Keyboard>/d", "wait 0.1", "tap <Keyboard>/e");
        Assert.True(Obj("Folder").activeSelf);
        Assert.Equal("No hagas ruido. Te oye.", Get<TextMeshProUGUI>("FolderText").text);

        // Clearing the animator parameters proves the Interact trigger checked below comes from
        // the page pickup, not from the key.
        Get<Animator>("Hands").parameters.Clear();
        // Picking up the page also increments the Keys count, to 2.
        Do("press <Keyboard>/d", "wait 1", "release <Keyboard>/d", "wait 0.1");
        Assert.True(Obj("InteractPrompt").activeSelf);
        Do("tap <Keyboard>/e");
        Assert.Null(Obj("Page"));
        Assert.Equal("2", Get<TextMeshProUGUI>("Keys").text);
        Assert.Equal("trigger", Get<Animator>("Hands").parameters["Interact"]);
    }

    [Fact]
    public void J19_NoteOpensTheBloodyFolderInTheSelectedLanguage()
    {
        Boot("DungeonScene");
        // The private bloodyFolder field on the note is set by reflection, and locale index 1
        // (whose strings are English here) is selected.
        typeof(NoteObject).GetField("bloodyFolder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Get<NoteObject>("Note"), true);
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[1];
        // The player is placed next to the note so that E reaches it after one frame.
        Obj("Player").transform.position = new Vector3(4, 0, 1.5f);
        Do("wait 0.1", "tap <Keyboard>/e");
        Assert.Equal((false, true), (Obj("Folder").activeSelf, Obj("BloodyFolder").activeSelf));
        Assert.Equal("Make no noise. It hears you.", Get<TextMeshProUGUI>("BloodyFolderText").text);
    }

    [Fact]
    public void J20_HandsRunOnlyWhenSprintingWhileMovingUnlessSprintIsNotRequired()
    {
        Boot("DungeonScene");
        var hands = Get<Animator>("Hands");
        // Sprint alone does not count as running; sprint while moving does, and releasing sprint
        // stops it. With requireSprintForRun off, moving alone is enough.
        Do("press <Keyboard>/leftShift", "wait 0.1");
        Assert.Equal(false, hands.parameters["IsRunning"]);
        Do("press <Keyboard>/w", "wait 0.1");
        Assert.Equal(true, hands.parameters["IsRunning"]);
        Do("release <Keyboard>/leftShift", "wait 0.1");
        Assert.Equal(false, hands.parameters["IsRunning"]);
        Get<HandsAnimationDriver>("Hands").requireSprintForRun = false;
        Do("wait 0.1");
        Assert.Equal(true, hands.parameters["IsRunning"]);
    }

    [Fact]
    public void J21_RadioPlaysClipsInTurnAndPausesWhileFrozen()
    {
        BootFromSplash();
        var radio = Get<AudioSource>("Radio");
        // radio1 plays at start, radio2 after 3 s, then radio1 again 2 s later.
        Assert.Equal(("radio1", true), (radio.clip.name, radio.isPlaying));
        Do("wait 3");
        Assert.Equal("radio2", radio.clip.name);
        Do("wait 2");
        Assert.Equal("radio1", radio.clip.name);
        // With time frozen the radio is paused and not playing, keeping its clip; within 0.1 s of
        // time resuming it plays again. The test restores timeScale itself.
        Time.timeScale = 0f;
        Do("wait 5");
        Assert.Equal(("radio1", true, false), (radio.clip.name, radio.isPaused, radio.isPlaying));
        Time.timeScale = 1f;
        Do("wait 0.1");
        Assert.Equal((false, true), (radio.isPaused, radio.isPlaying));
    }

    [Fact]
    public void J15_SonarLeavesObjectsOnOtherLayersDark()
    {
        Boot("DungeonScene");
        // Moving the crate to layer 0 puts it outside the sonar's layers: the enemy still lights
        // up, but the crate stays black.
        Obj("Crate").layer = 0;
        Do("tap <Keyboard>/q", "wait 0.6");
        var emission = Shader.PropertyToID("_EmissionColor");
        Assert.True(Get<Renderer>("Enemy").material.colors[emission].r > 5f);
        Do("wait 1");
        Assert.Equal(Color.black.ToString(), Get<Renderer>("Crate").material.colors[emission].ToString());
    }
}
