using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "GGJ/Player Persistence Config", fileName = "PlayerPersistenceConfig")]
public class PlayerPersistenceConfig : ScriptableObject
{
    [Header("Scenes where Player should NOT exist")]
    [Tooltip("Build indices where the persistent Player should be destroyed / not created (e.g., Main Menu, Credits, Win screen).")]
    public int[] excludedBuildIndices = { 1 };

    [Tooltip("Optional: scene names where the persistent Player should be destroyed / not created.")]
    public string[] excludedSceneNames;

    public bool IsExcluded(SceneInfo scene)
    {
        if (excludedBuildIndices != null)
        {
            for (int i = 0; i < excludedBuildIndices.Length; i++)
            {
                if (excludedBuildIndices[i] == scene.BuildIndex) return true;
            }
        }

        if (excludedSceneNames != null)
        {
            for (int i = 0; i < excludedSceneNames.Length; i++)
            {
                if (string.IsNullOrEmpty(excludedSceneNames[i])) continue;
                if (excludedSceneNames[i] == scene.Name) return true;
            }
        }

        return false;
    }
}

public readonly struct SceneInfo
{
    public readonly string Name;
    public readonly int BuildIndex;

    public SceneInfo(string name, int buildIndex)
    {
        Name = name;
        BuildIndex = buildIndex;
    }
}

/// <summary>
/// Persistent "singleton-free" installer for the player.
///
/// Why this exists: You cannot reliably call `Object.DontDestroyOnLoad()` on a scene object outside the MonoBehaviour
/// lifecycle. This installer runs automatically and is allowed to mark your existing Player as persistent.
///
/// Behavior:
/// - Finds a Player by tag "Player" (or by PlayerMovement if no tag is present)
/// - Adds PlayerPersistence (DontDestroyOnLoad) to the root GameObject
/// - Does NOT override spawn rotation/position; your scene's SpawnPoint/Rooms control that
/// - Skips excluded scenes (checked on every SceneManager.sceneLoaded)
/// </summary>
public class PlayerPersistenceInstaller : MonoBehaviour
{
    private static PlayerPersistenceInstaller _instance;

    // Default exclusions if no config asset exists.
    private const int DefaultExcludedBuildIndex = 1; // EndGame/MainMenu scene in this project.

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Init()
    {
        // If we already installed, do nothing.
        if (_instance != null) return;

        // Create a tiny persistent host object that survives scene loads.
        var hostGo = new GameObject("[PlayerPersistenceInstaller]");
        _instance = hostGo.AddComponent<PlayerPersistenceInstaller>();
        DontDestroyOnLoad(hostGo);

        // Run once at app start on the first scene.
        EnsurePlayerPersistence();

        // Keep it consistent across all scene loads (only in this gameplay scene-set).
        SceneManager.sceneLoaded += (_, _) => EnsurePlayerPersistence();
    }

    private static void EnsurePlayerPersistence()
    {
        // If this scene excludes Player, do nothing.
        if (IsExcludedScene(SceneManager.GetActiveScene()))
        {
            return;
        }

        // If some other script already installed, skip.
        if (FindFirstObjectByType<PlayerPersistence>() != null) return;

        var player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            // Fallback: some rigs might not be tagged yet; then we accept any PlayerMovement.
            var pm = FindFirstObjectByType<PlayerMovement>();
            if (pm != null) player = pm.gameObject;
        }

        if (player == null) return;

        // Attach persistence to the player root.
        if (player.GetComponent<PlayerPersistence>() == null)
        {
            player.AddComponent<PlayerPersistence>();
        }
    }

    private static bool IsExcludedScene(Scene scene)
    {
        var config = Resources.Load<PlayerPersistenceConfig>("PlayerPersistenceConfig");

        if (config == null)
        {
            // No config asset: use defaults (build index 1 is excluded).
            return scene.buildIndex == DefaultExcludedBuildIndex;
        }

        return config.IsExcluded(new SceneInfo(scene.name, scene.buildIndex));
    }
}
