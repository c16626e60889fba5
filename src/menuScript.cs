/*
 * Drives the main menu: it switches between the main, options, credits and quit panels, keeps the
 * audio sliders in sync with AudioSettingsManager, and runs the start-game transition. Each panel
 * switch clears the EventSystem selection and hands the panel's first button to
 * UIInputFocusManager. playGame runs a one-time sequence that enables a ColorCurves override,
 * plays a sound, fades the music and then the whole canvas, and loads the next scene by build
 * index.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;


public class menuScript : MonoBehaviour
{
    [Header("UI Sections")]
    public GameObject optionsMenu;
    public GameObject firstButtonOptionMenu;
    public GameObject mainMenu;
    public GameObject firstButtonMainMenu;
    public GameObject creditSection;
    public GameObject firstButtoncreditSection;

    [Header("Quit Menu")]
    public GameObject QuitGameCanvas;
    public GameObject firstButtonQuitGameCanvas;

    [Header("Audio Sliders")]
    public Slider masterSlider;
    public Slider soundEffectsSlider;
    public Slider soundTracksSlider;

    [SerializeField] UIInputFocusManager inputFocusScript;

    [Header("efecto de negativo")]
    public Volume volumePostPro;
    public float negativeTime;  
    public AudioSource negativeSFXAudioSource;
    public AudioSource MusicAudioSource;
    public AudioClip negativeClip;
    public CanvasGroup buttonsCanvasGroup;
    public CanvasGroup globalCanvasGroup;
    /// <summary>
    /// Set by playGame and never reset, so repeated clicks start the sequence only once.
    /// </summary>
    private bool isStarting;

    void Start()
    {
        // Without an AudioSettingsManager the sliders are left unbound and keep their scene
        // values.
        if (AudioSettingsManager.Instance != null)
        {
            AudioSettingsManager.Instance.InitializeInMenu();
            UpdateSliders();

            // Keeps the sliders matching volume changes made elsewhere.
            AudioSettingsManager.Instance.VolumeChanged += UpdateSliders;

            // Clearing code-added listeners first stops a handler from being registered twice.
            masterSlider.onValueChanged.RemoveAllListeners();
            masterSlider.onValueChanged.AddListener(OnMasterSliderChanged);

            soundEffectsSlider.onValueChanged.RemoveAllListeners();
            soundEffectsSlider.onValueChanged.AddListener(OnSoundEffectsSliderChanged);

            soundTracksSlider.onValueChanged.RemoveAllListeners();
            soundTracksSlider.onValueChanged.AddListener(OnSoundTracksSliderChanged);
        }

        // ColorCurves starts disabled here and is switched on only by playGameSecuense.
        if (volumePostPro.profile.TryGet(out ColorCurves cc))
        {
            cc.active = false; // Desactiva el ColorCurves del Volume
        }

        inputFocusScript.SetDefaultSelected(firstButtonMainMenu);
    }

    private void OnDestroy()
    {
        if (AudioSettingsManager.Instance != null)
        {
            // Unsubscribes so the manager stops calling UpdateSliders on this destroyed menu.
            AudioSettingsManager.Instance.VolumeChanged -= UpdateSliders;
        }
    }

    public void UpdateSliders()
    {
        if (AudioSettingsManager.Instance == null)
            return;

        // SetValueWithoutNotify skips onValueChanged, which would otherwise call the volume setter
        // back from inside a volume change.
        masterSlider.SetValueWithoutNotify(AudioSettingsManager.Instance.MasterVolume);
        soundEffectsSlider.SetValueWithoutNotify(AudioSettingsManager.Instance.SoundEffectsVolume);
        soundTracksSlider.SetValueWithoutNotify(AudioSettingsManager.Instance.SoundTracksVolume);
    }

    public void OnMasterSliderChanged(float value)
    {
        AudioSettingsManager.Instance.SetMasterVolume(value);
    }

    public void OnSoundEffectsSliderChanged(float value)
    {
        AudioSettingsManager.Instance.SetSoundEffectsVolume(value);
    }

    public void OnSoundTracksSliderChanged(float value)
    {
        AudioSettingsManager.Instance.SetSoundTracksVolume(value);
    }

    public void openOptionsMenu()
    {
        if (EventSystem.current != null)
        {
            // Clearing the selection first keeps the old panel's button from staying selected when
            // the focus manager sets the new one.
            EventSystem.current.SetSelectedGameObject(null);
        }
        mainMenu.SetActive(false);
        optionsMenu.SetActive(true);
        creditSection.SetActive(false);
        inputFocusScript.SetDefaultSelected(firstButtonOptionMenu);
    }

    public void openMainMenu()
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
        mainMenu.SetActive(true);
        optionsMenu.SetActive(false);
        QuitGameCanvas.SetActive(false);
        creditSection.SetActive(false);
        inputFocusScript.SetDefaultSelected(firstButtonMainMenu);
    }

    public void openCreditsSection()
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
        
        mainMenu.SetActive(false);
        optionsMenu.SetActive(false);
        QuitGameCanvas.SetActive(false);
        creditSection.SetActive(true);
        inputFocusScript.SetDefaultSelected(firstButtoncreditSection);

    }

    public void playGame()
    {
        if (isStarting) return;
        isStarting = true;
        StartCoroutine(playGameSecuense());
    }

    IEnumerator playGameSecuense()
    {
        if (volumePostPro.profile.TryGet(out ColorCurves cc))
        {
            cc.active = true; // Activa el ColorCurves del Volume
        }

        negativeSFXAudioSource.PlayOneShot(negativeClip);

        float elapsed = 0f;

        // Music volume falls linearly over 2 seconds; for example, at 0.5 s it is 1 - 0.25 = 0.75.
        while (elapsed < 2f)
        {
            elapsed += Time.deltaTime;
            MusicAudioSource.volume = 1f - Mathf.Clamp01(elapsed / 2f);
            yield return null;
        }


        // Buttons are disabled only after the music fade, so they stay clickable for those 2
        // seconds, though isStarting already blocks a second start.
        buttonsCanvasGroup.interactable = false;
        buttonsCanvasGroup.blocksRaycasts = false;

        // negativeTime holds the effect on screen before the canvas fade.
        yield return new WaitForSeconds(negativeTime);

        elapsed = 0f;

        while (elapsed < 2f)
        {
            elapsed += Time.deltaTime;

            // Fade de globalCanvas
            globalCanvasGroup.alpha = 1f - Mathf.Clamp01(elapsed / 2f);

            yield return null;
        }

        globalCanvasGroup.alpha = 0f;

        // Loads the scene after the current one in build order, so the menu must not be the last
        // scene in the build.
        SceneManager.LoadScene(
            SceneManager.GetActiveScene().buildIndex + 1
        );
    }


    public void OpenQuitMenu()
    {
        // Opens on top of the current panel without hiding the others.
        QuitGameCanvas.SetActive(true);
        inputFocusScript.SetDefaultSelected(firstButtonQuitGameCanvas);
    }

    public void quitGame()
    {
        Application.Quit();
    }

    //activar pantalla completa
    public void SetFullScreen(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
    }

    IEnumerator FocusNextButton(GameObject button)
    {
        // Waiting until the end of the frame selects the button after the current frame's UI
        // updates.
        yield return new WaitForEndOfFrame();

        if (button != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(button);
        }
    }
}
