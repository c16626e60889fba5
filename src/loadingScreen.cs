using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class loadingScreen : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadSceneWithMinTime(NextLevel.nextSceneName, 2.0f)); // 2 segundos mínimos
    }

    IEnumerator LoadSceneWithMinTime(string lvl, float minDisplayTime)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(lvl);
        operation.allowSceneActivation = false;

        float timer = 0f;

        while (!operation.isDone)
        {
            timer += Time.deltaTime;

            // Referimos la carga del 90% (progress = 0.9) 
            // y además nos aseguramos de que haya pasado el tiempo mínimo
            if (operation.progress >= 0.9f && timer >= minDisplayTime)
            {
                operation.allowSceneActivation = true;
            }

            yield return null; 
        }
    }
}
