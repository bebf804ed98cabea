using UnityEngine;

/// <summary>
/// Singleton MonoBehaviour that persists scene data across scenes.
/// </summary>
public class SceneData : MonoBehaviour
{
    /// <summary>
    /// Singleton instance of SceneData.
    /// </summary>
    public static SceneData Instance { get; private set; }

    /// <summary>
    /// Text data to display or pass between scenes.
    /// </summary>
    public string dataToDisplay;

    /// <summary>
    /// Unity Awake method implementing singleton pattern and persistence.
    /// Destroys duplicate instances and marks the instance to persist across scene loads.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake is kept and survives scene loads. Any later copy, such as the
        // one in a reloaded scene, is destroyed, so dataToDisplay keeps the value set before the
        // scene changed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
