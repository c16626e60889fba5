/*
 * Fades a CanvasGroup in, holds it, fades it out, then loads the next scene. Start runs FadeIn
 * from alpha 0 to 1 over fadeInDuration. After one second, FadeIn starts FadeOut, which goes back
 * to 0 over fadeOutDuration. FadeOut then waits SecondstoNextScene and loads the scene at the next
 * build index.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CanvasFader : MonoBehaviour
{
    public float fadeInDuration = 1f;
    public float fadeOutDuration = 1f;

    public CanvasGroup canvasGroup;
    
    public float SecondstoNextScene = 1f;
    void Start()
    {
        // Replaces any Inspector assignment with this object's own CanvasGroup.
        canvasGroup = transform.GetComponent<CanvasGroup>();
        StartCoroutine(FadeIn());
    }



    public IEnumerator FadeIn()
    {
        float time = 0f;

        while (time < fadeInDuration)
        {
            time += Time.deltaTime;
            // On the last frame the ratio can pass 1; Lerp clamps it, and the line after the loop
            // sets alpha exactly to 1.
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, time / fadeInDuration);
            yield return null;
        }

        canvasGroup.alpha = 1f;
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(FadeOut());
    }

    public IEnumerator FadeOut()
    {
        float time = 0f;

        while (time < fadeOutDuration)
        {
            time += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(1f, 0f, time / fadeOutDuration);
            yield return null;
        }

        canvasGroup.alpha = 0f;
        yield return new WaitForSeconds(SecondstoNextScene);
        // Loads the scene at build index current + 1, so scene order in the build settings decides
        // where this goes.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);


    }
}
