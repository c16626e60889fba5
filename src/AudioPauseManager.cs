using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton persistente: pausa las fuentes de audio del gameplay registradas mientras el juego
/// está congelado (Time.timeScale 0) y las reanuda después.
/// </summary>
public class AudioPauseManager : MonoBehaviour
{
    public static AudioPauseManager Instance { get; private set; }

    private readonly List<AudioSource> _gameplaySources = new List<AudioSource>();
    private bool _paused;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void RegisterGameplaySource(AudioSource source)
    {
        if (source != null && !_gameplaySources.Contains(source)) _gameplaySources.Add(source);
    }

    public void UnregisterGameplaySource(AudioSource source)
    {
        _gameplaySources.Remove(source);
    }

    private void Update()
    {
        bool frozen = Time.timeScale == 0f;
        if (frozen == _paused) return;
        _paused = frozen;

        foreach (var source in _gameplaySources)
        {
            if (source == null) continue;
            if (frozen) source.Pause();
            else source.UnPause();
        }
    }
}
