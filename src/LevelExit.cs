/*
 * When a collider tagged Player enters this trigger, either loads the configured next scene
 * through NextLevel's loading screen or, when isFinalWin is set, enters a win state.
 */
using UnityEngine;

public class LevelExit : MonoBehaviour
{
    [Header("Configuración de Salida")]
    public string nextSceneName;  
    public bool isFinalWin;       

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
            FinishLevel();
    }

    private void FinishLevel()
    {
        if (isFinalWin)
            TriggerWinState();
        else
            LoadNextLevel();
    }

    private void LoadNextLevel()
    {
        Debug.Log("Cargando nivel: " + nextSceneName);

        NextLevel.loadLevel(nextSceneName);
    }

    private void TriggerWinState()
    {
        Debug.Log("¡JUEGO COMPLETADO! - Muestra tu UI de victoria aquí");

        if (UIGameController.Instance != null)
        {
            // A timeScale of zero pauses time-scaled updates, and unlocking and showing the cursor
            // lets the player use pointer UI; this happens only when UIGameController.Instance
            // exists.
            Time.timeScale = 0f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
