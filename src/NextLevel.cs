/*
 * Stores the target scene name statically, then loads the loading screen scene, which reads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class NextLevel : MonoBehaviour
{
    public static string nextSceneName;
    public static void loadLevel(string name)
    {
        nextSceneName = name;
        SceneManager.LoadScene("loadingScreen");
    }
}
