using UnityEngine;

/// <summary>
/// Lo añade PlayerPersistenceInstaller al Player: lo mantiene entre cargas de escena.
/// </summary>
public class PlayerPersistence : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
