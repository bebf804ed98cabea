using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Controls scene loading, loading screen UI, and displays scene data.
/// </summary>
public class SceneCtrl : MonoBehaviour
{
    /// <summary>
    /// GameObject representing the loading screen UI.
    /// </summary>
    public GameObject loadingScreen;

    /// <summary>
    /// Slider UI element for displaying loading progress.
    /// </summary>
    public Slider progressBar;

    /// <summary>
    /// Text UI element for displaying loading progress percentage.
    /// </summary>
    public TextMeshProUGUI progressText;

    /// <summary>
    /// Starts loading the specified scene asynchronously with a loading screen.
    /// </summary>
    /// <param name="sceneName">Name of the scene to load.</param>
    public void LoadScene(string sceneName)
    {
        Debug.Log("$Load scene begin");
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    /// <summary>
    /// Coroutine that loads a scene asynchronously and updates the progress bar and text.
    /// </summary>
    /// <param name="sceneName">Name of the scene to load.</param>
    private IEnumerator LoadSceneAsync(string sceneName)
    {
        loadingScreen.SetActive(true);

        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // Holding activation lets the loading screen stay up while loading. While activation is
        // held, progress stops at 0.9 and isDone stays false until activation is allowed.
        operation.allowSceneActivation = false;

        Debug.Log($"$Load scene now");
        while (!operation.isDone)
        {
            // Dividing by 0.9 rescales the held range to 0..1, so 0.45 shows as 0.5 (50.00%).
            // Clamp01 caps the value once progress rises past 0.9 during activation.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            Debug.Log($"Load scene [{progress}]");
            progressBar.value = progress;
            progressText.text = (progress * 100f).ToString("F2") + "%"; // 格式化显示进度

            // Progress reaching 0.9 means loading has finished except activation. Allowing
            // activation here lets isDone become true and ends the loop.
            if (operation.progress >= 0.9f)
            {
                progressText.text = $"100%";// 确保显示为100%
                operation.allowSceneActivation = true;
            }

            // Waits one frame per pass so the bar and text redraw between checks.
            yield return null;
        }
        Debug.Log("$operation is Done");
    }

    /// <summary>
    /// Coroutine that displays text from the SceneData instance for a duration, then hides the loading screen.
    /// </summary>
    private IEnumerator DisplaySceneData()
    {
        Debug.Log("$DisplaySceneData");
        yield return new WaitForSeconds(1f);

        // 显示 SceneData 实例中的文本
        Debug.Log("$DisplaySceneData instance");
        if( SceneData.Instance != null)
        {
            progressText.text = SceneData.Instance.dataToDisplay;
        }

        yield return new WaitForSeconds(2f);

        // 关闭 LoadingCanvas
        Debug.Log("$DisplaySceneData no display");
        // This is the only shown place where the loading screen is turned off again.
        loadingScreen.SetActive(false);
    }
}
