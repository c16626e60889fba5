/*
 * Plays the serialized clips one after another on the attached AudioSource, wrapping back to the
 * first, and registers that source with AudioPauseManager as gameplay audio while the component is
 * enabled.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class RadioManager : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] emisora;

    // Índice actual de canción
    private int currentIndex = 0;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        // OnEnable runs before Start, so this registers again in case Instance was still null
        // then.
        if (AudioPauseManager.Instance != null)
        {
            AudioPauseManager.Instance.RegisterGameplaySource(audioSource);
        }
        
        // An empty array skips the coroutine, whose first step would otherwise index past the end.
        if (emisora.Length > 0)
            StartCoroutine(PlaySequentialClips());
    }

    private void OnEnable()
    {
        AudioPauseManager.Instance?.RegisterGameplaySource(audioSource);
    }

    private void OnDisable()
    {
        AudioPauseManager.Instance?.UnregisterGameplaySource(audioSource);
    }

    IEnumerator PlaySequentialClips()
    {
        while (true)
        {
            // 1. Carga la canción
            audioSource.clip = emisora[currentIndex];
            // 2. Reproduce
            audioSource.Play();

            // 3. Espera la duración de la canción
            yield return new WaitForSeconds(audioSource.clip.length);

            // 4. Actualiza índice
            currentIndex++;
            // With three clips, index 2 advances to 3 and resets to 0.
            if (currentIndex >= emisora.Length)
                currentIndex = 0;   // vuelve al principio
        }
    }
}
