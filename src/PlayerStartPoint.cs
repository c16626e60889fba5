/*
 * Moves the object tagged Player onto this point's position, and optionally its rotation, once the
 * player exists after the scene loads. A coroutine polls for the player every frame until a
 * real-time deadline, then either teleports it or logs a warning.
 */
using UnityEngine;
using System.Collections;

public class PlayerStartPoint : MonoBehaviour
{
    [Header("Configuración")]
    public bool applyRotation = true;

    [Header("Búsqueda de Player")]
    [Tooltip("Tiempo máximo (en segundos reales) para esperar a que exista el Player al cargar escena.")]
    public float waitForPlayerTimeoutSeconds = 2f;

    private void Start()
    {
        StartCoroutine(TeleportPlayerWhenReady());
    }

    private IEnumerator TeleportPlayerWhenReady()
    {
        // IMPORTANTE: usar tiempo real, independiente de Time.timeScale.
        float endTime = Time.realtimeSinceStartup + Mathf.Max(0f, waitForPlayerTimeoutSeconds);

        while (Time.realtimeSinceStartup <= endTime)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                Teleport(player);
                yield break;
            }
            yield return null;
        }

        Debug.LogWarning(
            $"¡No se encontró el objeto con tag 'Player'! (esperé {waitForPlayerTimeoutSeconds:0.##}s) " +
            "Asegúrate de que tu Player tenga asignado el Tag 'Player' y esté activo en escena.");
    }

    private void Teleport(GameObject player)
    {
        CharacterController cc = player.GetComponent<CharacterController>();
        // The CharacterController is disabled around the move because, while enabled, it can
        // override a direct transform change; it is re-enabled afterward.
        if (cc != null) cc.enabled = false;

        player.transform.position = transform.position;

        if (applyRotation)
        {
            player.transform.rotation = transform.rotation;
        }

        if (cc != null) cc.enabled = true;

        Debug.Log($"Player movido al StartPoint de: {gameObject.scene.name}");
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, 0.5f);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 1f);
    }
}
