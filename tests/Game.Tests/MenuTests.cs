/*
 * Plays the menu scenes through the host commands: the splash fade and hand-off to build index 1,
 * menu sections opening with their first button selected, volume sliders feeding the mixer and
 * PlayerPrefs, the language buttons and the saved locale, focus switching between navigation and
 * mouse, the Play sequence, and the intro's paragraphs and skipping.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Null when nothing is selected.
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject?.name;

    [Fact]
    public void J1_SplashFadesInHoldsFadesOutThenLoadsTheNextScene()
    {
        // Samples at 0.5, 1.5, 2.5 and 3.5 s fit a 1 s fade in, 1 s hold and 1 s fade out. The
        // next scene, build index 1, arrives by 4.1 s.
        Boot();
        var canvas = Get<CanvasGroup>("SplashCanvas");
        Do("wait 0.5");
        Assert.InRange(canvas.alpha, 0.4f, 0.6f);
        Do("wait 1");
        Assert.Equal(1f, canvas.alpha);
        Do("wait 1");
        Assert.InRange(canvas.alpha, 0.4f, 0.6f);
        Do("wait 1");
        Assert.Equal(0f, canvas.alpha);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Do("wait 0.6");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void J2_SectionsOpenWithTheirFirstButtonSelected()
    {
        Boot("MainMenu");
        // Each section opens with its first button selected (Master, CreditsBack, QuitNo), and
        // going back selects Play again.
        Do("click Options");
        Assert.Equal((false, true, "Master"), (Obj("MainMenu").activeSelf, Obj("OptionsMenu").activeSelf, Selected));
        Do("click OptionsBack");
        Assert.Equal((true, false, "Play"), (Obj("MainMenu").activeSelf, Obj("OptionsMenu").activeSelf, Selected));
        Do("click Credits");
        Assert.Equal((false, true, "CreditsBack"), (Obj("MainMenu").activeSelf, Obj("CreditsSection").activeSelf, Selected));
        Do("click CreditsBack", "click Quit");
        Assert.Equal((true, true, "QuitNo"), (Obj("MainMenu").activeSelf, Obj("QuitDialog").activeSelf, Selected));
        Do("click QuitNo");
        Assert.False(Obj("QuitDialog").activeSelf);
        // Turning the fullscreen toggle off clears Screen.fullScreen, and QuitYes sets the host's
        // quit request.
        Do("click Options", "toggle Fullscreen off");
        Assert.False(Screen.fullScreen);
        Do("click OptionsBack", "click Quit", "click QuitYes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void J3_SlidersSetTheMixerInDecibelsSaveAndStayInStep()
    {
        Boot();
        // The waits take the splash through to the menu at build index 1.
        Do("wait 4.1", "wait 0.2");
        var mixer = Get<AudioSettingsManager>("AudioSettings").audioMixer.parameters;
        // Slider 0.75 maps to 20·log10(0.75), about -2.5 dB; slider 0 would be log10(0), minus
        // infinity, so the mixer must get the floor of -80 instead.
        Assert.Equal(20f * Mathf.Log10(0.75f), mixer["master"], 3);
        Assert.Equal(0.75f, Get<Slider>("Music").value);
        Do("slide Master 0.5", "slide Effects 0");
        Assert.Equal(20f * Mathf.Log10(0.5f), mixer["master"], 3);
        Assert.Equal(-80f, mixer["sfx"], 3);
        Assert.Equal((0.5f, 0f), (PlayerPrefs.GetFloat("MasterVolume"), PlayerPrefs.GetFloat("SoundEffectsVolume", 1f)));
        Do("slide Music 0.25");
        // Reloading the menu must restore all three slider values from PlayerPrefs.
        SceneManager.LoadScene(1);
        Do("wait 0.2");
        Assert.Equal((0.5f, 0f, 0.25f), (Get<Slider>("Master").value, Get<Slider>("Effects").value, Get<Slider>("Music").value));
    }

    [Fact]
    public void J4_LanguageButtonsSelectTheLocaleSwapFlagsAndRestoreIt()
    {
        Boot("MainMenu");
        Do("click Options", "wait 0.1");
        // Spanish is the starting locale; English selects en, swaps both flag sprites and saves
        // index 1 under LocalKeyword.
        Assert.Equal(("es", "ActiveSpanishSprite", "InactiveEnglishSprite"), (LocalizationSettings.SelectedLocale.name, Get<Image>("Spanish").sprite.name, Get<Image>("English").sprite.name));
        Do("click English", "wait 0.1");
        Assert.Equal(("en", "InactiveSpanishSprite", "ActiveEnglishSprite"), (LocalizationSettings.SelectedLocale.name, Get<Image>("Spanish").sprite.name, Get<Image>("English").sprite.name));
        Assert.Equal(1, PlayerPrefs.GetInt("LocalKeyword"));
        // The locale is forced back to index 0 before the reload, so the en seen afterwards can
        // only come from the saved preference.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[0];
        SceneManager.LoadScene(1);
        Do("wait 0.1", "click Options", "wait 0.1");
        Assert.Equal(("en", "ActiveEnglishSprite"), (LocalizationSettings.SelectedLocale.name, Get<Image>("English").sprite.name));
    }

    [Fact]
    public void J5_NavigationAndMouseSwitchFocusCursorAndHighlight()
    {
        Boot("MainMenu");
        // Moving the mouse shows and frees the cursor with nothing selected. A navigation key
        // selects Play, hides and locks the cursor and turns on its highlight through the Select
        // trigger; a mouse click undoes all of that.
        Do("set <Mouse>/position 100 200", "wait 0.1");
        Assert.Equal((true, CursorLockMode.None, null), (Cursor.visible, Cursor.lockState, Selected));
        Assert.False(Obj("PlayHighlight").activeSelf);
        Do("tap <Keyboard>/downArrow");
        Assert.Equal((false, CursorLockMode.Locked, "Play"), (Cursor.visible, Cursor.lockState, Selected));
        Assert.True(Obj("PlayHighlight").activeSelf);
        Do("tap <Mouse>/leftButton");
        Assert.Equal((true, null), (Cursor.visible, Selected));
        Assert.False(Obj("PlayHighlight").activeSelf);
        Do("tap <Keyboard>/enter");
        Assert.Equal((false, "Play"), (Cursor.visible, Selected));
        // Up then down ends on Options, and only Options' highlight stays on.
        Do("tap <Keyboard>/upArrow", "tap <Keyboard>/downArrow");
        Assert.Equal(("Options", false, true), (Selected, Obj("PlayHighlight").activeSelf, Obj("OptionsHighlight").activeSelf));
        // Enter opens Options, right arrow sets Master to 0.1 and the gamepad stick moves the
        // selection down to Effects.
        Do("tap <Keyboard>/enter", "tap <Keyboard>/rightArrow", "set <Gamepad>/leftStick 0 -1", "wait 0.1");
        Assert.Equal((true, 0.1f, "Effects"), (Obj("OptionsMenu").activeSelf, Get<Slider>("Master").value, Selected));
    }

    [Fact]
    public void J6_PlayTurnsNegativeFadesMusicBlocksButtonsThenLoadsTheIntro()
    {
        Boot("MainMenu");
        // The negative color curve is off until Play; one second after Play it is on, the negative
        // clip has played and the music is at about half volume.
        Obj("PostProcess").GetComponent<Volume>().profile.TryGet(out ColorCurves curves);
        Assert.False(curves.active);
        Do("wait 0.1", "click Play", "wait 1");
        Assert.True(curves.active);
        Assert.Equal("negative", Get<AudioSource>("EffectsSource").lastOneShot.name);
        Assert.InRange(Get<AudioSource>("MenuMusic").volume, 0.4f, 0.6f);
        // At 2.1 s the menu refuses input, so clicking Options opens nothing. The canvas is half
        // faded at 4.6 s and Intro is loaded by 5.6 s.
        Assert.Contains("does not take input", Output("wait 1.1", "click Options"));
        Assert.False(Obj("OptionsMenu").activeSelf);
        Do("wait 2.5");
        Assert.InRange(Get<CanvasGroup>("MenuCanvas").alpha, 0.4f, 0.6f);
        Do("wait 1");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J7_IntroShowsParagraphsSkipsWithEThenLoadsTheNextScene()
    {
        Boot("Intro");
        var text = Get<TextMeshProUGUI>("IntroText");
        // One second in, the first paragraph is half faded in; the first E completes its fade, and
        // two more taps lead to the second paragraph.
        Do("wait 1");
        Assert.Equal("La mina se derrumbó.", text.text);
        Assert.InRange(text.color.a, 0.4f, 0.6f);
        Do("tap <Keyboard>/e");
        Assert.Equal(1f, text.color.a);
        Do("tap <Keyboard>/e", "tap <Keyboard>/e", "wait 0.1");
        Assert.Equal("Algo vive aquí abajo y no ve.", text.text);
        // The third paragraph follows 5.5 s later; after 7.5 more the text is empty and the
        // overlay nearly opaque, and DungeonScene is loaded 0.2 s later.
        Do("wait 5.5");
        Assert.Equal("Solo escucha.", text.text);
        Do("wait 7.5");
        Assert.Equal("", text.text);
        Assert.InRange(Get<Image>("FadeOverlay").color.a, 0.9f, 1f);
        Do("wait 0.2");
        Assert.Equal("DungeonScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J7_InteractSkipsWhereAnInputProviderExists()
    {
        Boot("Intro");
        // An InputProvider in the scene lets the gamepad's west button skip like E; with locale
        // index 1 the second paragraph shows in English.
        new GameObject("Input").AddComponent<InputProvider>();
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[1];
        Do("wait 0.1", "tap <Gamepad>/buttonWest", "tap <Gamepad>/buttonWest", "tap <Gamepad>/buttonWest", "wait 0.1");
        Assert.Equal("Something lives down here and cannot see.", Get<TextMeshProUGUI>("IntroText").text);
    }
}
