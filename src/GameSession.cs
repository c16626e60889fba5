using UnityEngine;

/// <summary>
/// Estado persistente de la partida durante la ejecución.
/// Guarda contadores como faros (beacons) y llaves (keys).
/// </summary>
public class GameSession : MonoBehaviour
{
    public static GameSession Instance { get; private set; }

    [Header("Defaults (New Game)")]
    [SerializeField] private int startingBeacons = 12;
    [SerializeField] private int startingKeys = 0;

    public int Beacons { get; private set; }
    public int Keys { get; private set; }

    private bool initialized;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Nueva partida (Boot normalmente vive en la escena inicial).
        if (!initialized)
        {
            ResetSession();
            initialized = true;
        }
    }

    public void ResetSession()
    {
        Beacons = Mathf.Max(0, startingBeacons);
        Keys = Mathf.Max(0, startingKeys);
    }

    public void SetBeacons(int value) => Beacons = Mathf.Max(0, value);
    public void SetKeys(int value) => Keys = Mathf.Max(0, value);
}
