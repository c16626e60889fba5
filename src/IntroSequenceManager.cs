/*
 * Shows a localized intro text one paragraph at a time, then loads a named scene. Start hides the
 * text and overlay and launches PlayIntroSequence, which fetches the string, splits it on newlines
 * and fades each non-blank paragraph in, holds it, and fades it out, before a final fade to black
 * and the scene load. A skip arrives either from InputProvider's interact event, bound by a
 * coroutine started in OnEnable, or from the E key in Update when no InputProvider exists. Both
 * only set _advanceRequested, which the fade and wait coroutines check every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.Localization;

public class IntroSequenceManager : MonoBehaviour
{
    [Header("Referencias UI")]
    public TextMeshProUGUI introText; // Componente de texto para mostrar el texto
    public Image fadeOverlay;         // Overlay para desvanecer a negro (opcional)

    [Header("Configuración de Tiempos")]
    public float timeBetweenParagraphs = 1.5f; // Tiempo entre cada párrafo
    public float fadeSpeed = 0.5f;             // Velocidad del desvanecimiento

    [Header("Localization")]
    public LocalizedString introTextKey; // Asigna la key en el entorno del Localization plugin

    [Header("Siguiente Escena")]
    public string nextSceneName = "DungeonScene"; // Nombre de la escena a cargar después del intro

    [Header("Skip")]
    [Tooltip("If InputProvider is not present in the intro scene, allow pressing E to advance anyway.")]
    public bool allowKeyboardFallback = true;

    private Coroutine _introCoroutine;
    private Coroutine _bindCoroutine;
    /// <summary>
    /// Stops HandleInteract being subscribed twice and tells UnbindInteract whether there is
    /// anything to remove.
    /// </summary>
    private bool _isInteractBound;
    /// <summary>
    /// Shared skip flag. Whichever fade or wait step sees it first resets it to false, so one press
    /// ends only the current step.
    /// </summary>
    private bool _advanceRequested;

    private void OnEnable()
    {
        // OnEnable runs before Start, so this wait is already polling every frame when the intro
        // begins.
        _bindCoroutine = StartCoroutine(BindInteractWhenReady());
    }

    private void OnDisable()
    {
        UnbindInteract();

        if (_bindCoroutine != null)
        {
            StopCoroutine(_bindCoroutine);
            _bindCoroutine = null;
        }
    }

    private void Update()
    {
        if (!allowKeyboardFallback) return;
        // With an InputProvider present, skips come through HandleInteract instead, so E is not
        // read here.
        if (InputProvider.Instance != null) return;

        // Keep intro skip working even when InputProvider is not present in the active scene.
        if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
        {
            _advanceRequested = true;
        }
    }

    void Start()
    {
        introText.text = string.Empty;
        // Keeps the text's RGB and sets alpha to 0, so the first fade-in starts from invisible.
        introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, 0);

        if (fadeOverlay != null)
        {
            fadeOverlay.color = new Color(0, 0, 0, 0);
        }

        _introCoroutine = StartCoroutine(PlayIntroSequence());
    }

    private System.Collections.IEnumerator BindInteractWhenReady()
    {
        yield return new WaitUntil(() => InputProvider.Instance != null);

        if (_isInteractBound) yield break;

        InputProvider.Instance.OnInteract += HandleInteract;
        _isInteractBound = true;
    }

    private void UnbindInteract()
    {
        if (!_isInteractBound) return;

        if (InputProvider.Instance != null)
        {
            InputProvider.Instance.OnInteract -= HandleInteract;
        }

        _isInteractBound = false;
    }

    private void HandleInteract()
    {
        _advanceRequested = true;
    }

    System.Collections.IEnumerator PlayIntroSequence()
    {
        string fullText = null;

        // Subscribe to StringChanged and trigger a refresh to get the value.
        LocalizedString.ChangeHandler onStringChanged = (value) => fullText = value;
        // Subscribing before RefreshString makes sure the value raised by the refresh is captured
        // into the local fullText.
        introTextKey.StringChanged += onStringChanged;
        introTextKey.RefreshString();

        // Wait until we got a value
        yield return new WaitUntil(() => fullText != null);

        // Unsubscribe to avoid leaks
        introTextKey.StringChanged -= onStringChanged;

        // Split into paragraphs
        var paragraphs = fullText.Split('\n');

        // Blank lines yield empty entries, e.g. "A\n\nB" splits into "A", "" and "B"; the empty
        // one is skipped, so two paragraphs are shown.
        foreach (var paragraph in paragraphs)
        {
            // Skip empty lines
            if (string.IsNullOrWhiteSpace(paragraph)) continue;

            // Fade in text
            yield return StartCoroutine(FadeTextIn(paragraph));
            // Each step is its own coroutine, so a press during the hold cuts only the hold short
            // and the fade-out then runs normally.
            yield return StartCoroutine(WaitSecondsOrAdvance(timeBetweenParagraphs));

            // Fade out text
            yield return StartCoroutine(FadeTextOut());
        }

        // Imagen final o efecto de desvanecimiento a negro
        yield return StartCoroutine(FullFadeToBlack());

        // Cargar la siguiente escena
        SceneManager.LoadScene(nextSceneName);
    }

    private System.Collections.IEnumerator WaitSecondsOrAdvance(float seconds)
    {
        float t = 0f;
        while (t < seconds)
        {
            // Checked before time is added, so a press made before this wait started ends it on
            // its first frame.
            if (_advanceRequested)
            {
                _advanceRequested = false;
                yield break;
            }

            t += Time.deltaTime;
            yield return null;
        }
    }

    private System.Collections.IEnumerator FadeTextIn(string text)
    {
        introText.text = text;
        float alpha = 0f;

        while (alpha < 1f)
        {
            // A skip jumps straight to fully visible and clears the flag, so the following hold
            // still runs.
            if (_advanceRequested)
            {
                _advanceRequested = false;
                alpha = 1f;
                introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, alpha);
                yield break;
            }

            // Alpha rises by fadeSpeed per second, so with fadeSpeed 0.5 a full fade takes about 2
            // seconds.
            alpha += Time.deltaTime * fadeSpeed;
            introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, alpha);
            yield return null;
        }

        introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, 1);
    }

    private System.Collections.IEnumerator FadeTextOut()
    {
        float alpha = 1f;

        while (alpha > 0f)
        {
            // A skip hides and empties the text at once.
            if (_advanceRequested)
            {
                _advanceRequested = false;
                alpha = 0f;
                introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, alpha);
                introText.text = string.Empty;
                yield break;
            }

            alpha -= Time.deltaTime * fadeSpeed;
            introText.color = new Color(introText.color.r, introText.color.g, introText.color.b, alpha);
            yield return null;
        }

        introText.text = string.Empty;
    }

    private System.Collections.IEnumerator FullFadeToBlack()
    {
        // With no overlay the sequence goes straight to loading the next scene.
        if (fadeOverlay == null) yield break;

        float alpha = 0f;

        // This loop does not read _advanceRequested, so the final fade cannot be skipped.
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * fadeSpeed;
            fadeOverlay.color = new Color(0, 0, 0, alpha);
            yield return null;
        }
    }
}
