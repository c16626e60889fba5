/*
 * Keeps one persistent audio settings object that loads three volume levels from PlayerPrefs,
 * converts them to decibels and pushes them to three exposed AudioMixer parameters. Awake loads
 * the saved values (0.75 when a key is absent). Start or InitializeInMenu then runs a coroutine
 * that waits briefly in real time, applies all three volumes and raises VolumeChanged so the
 * scene's UI can read them back. Each of the three setters updates one property, its mixer
 * parameter and its PlayerPrefs key, then raises the same event.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class AudioSettingsManager : MonoBehaviour
{
    public static AudioSettingsManager Instance;

    public AudioMixer audioMixer;

    public float MasterVolume { get; private set; }
    public float SoundEffectsVolume { get; private set; }
    public float SoundTracksVolume { get; private set; }

    public delegate void OnVolumeChanged();
    public event OnVolumeChanged VolumeChanged;

    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before touching Instance, so
        // only the first survives scene loads and loads preferences.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Cargar preferencias
        MasterVolume = PlayerPrefs.GetFloat("MasterVolume", 0.75f);
        SoundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 0.75f);
        SoundTracksVolume = PlayerPrefs.GetFloat("SoundTracksVolume", 0.75f);
    }

    private void Start()
    {
        StartCoroutine(InitialSync());
    }

    public void InitializeInMenu()
    {
        // Stopping coroutines first means a sync still waiting from an earlier call is dropped
        // instead of firing twice.
        StopAllCoroutines();
        StartCoroutine(InitialSync());
    }

    private IEnumerator InitialSync()
    {
        // Esperar 0.1s (tiempo real) para asegurar que la UI de la escena se instanció
        yield return new WaitForSecondsRealtime(0.1f);
        
        // Forzar aplicación de volúmenes
        ApplyVolumes();
        
        // Notificar a los sliders de la escena actual
        VolumeChanged?.Invoke();
    }

    private float VolumeToDecibels(float volume)
    {
        // Clamping to 0.0001 keeps Log10 finite: 1 gives 0 dB, 0.5 gives about -6 dB, and 0 or
        // less gives -80 dB.
        return Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1f)) * 20;
    }

    public void ApplyVolumes()
    {
        if (audioMixer == null) return;

        audioMixer.SetFloat("master", VolumeToDecibels(MasterVolume));
        audioMixer.SetFloat("sfx", VolumeToDecibels(SoundEffectsVolume));
        audioMixer.SetFloat("music", VolumeToDecibels(SoundTracksVolume));
    }

    // ============================
    // PARA LLAMAR DESDE SLIDERS/UI
    // ============================

    public void SetMasterVolume(float value)
    {
        MasterVolume = value;

        if (audioMixer)
            audioMixer.SetFloat("master", VolumeToDecibels(MasterVolume));

        PlayerPrefs.SetFloat("MasterVolume", MasterVolume);

        VolumeChanged?.Invoke();
    }

    public void SetSoundEffectsVolume(float value)
    {
        SoundEffectsVolume = value;

        if (audioMixer)
            audioMixer.SetFloat("sfx", VolumeToDecibels(SoundEffectsVolume));

        PlayerPrefs.SetFloat("SoundEffectsVolume", SoundEffectsVolume);

        VolumeChanged?.Invoke();
    }

    public void SetSoundTracksVolume(float value)
    {
        SoundTracksVolume = value;

        if (audioMixer)
            audioMixer.SetFloat("music", VolumeToDecibels(SoundTracksVolume));

        PlayerPrefs.SetFloat("SoundTracksVolume", SoundTracksVolume);

        VolumeChanged?.Invoke();
    }
}
