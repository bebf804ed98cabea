using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes with a fade through black. One instance lives across scenes; it is made on first
/// use.
/// </summary>
public class FadeManager : MonoBehaviour
{
	static FadeManager instance;

	public static FadeManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("FadeManager");
				instance = obj.AddComponent<FadeManager>();
				DontDestroyOnLoad(obj);
			}
			return instance;
		}
	}

	float fadeAlpha = 0f;

	bool isFading = false;

	/// <summary>
	/// Darkens the screen over interval seconds, loads the scene, then brightens it over the same
	/// time. A call while a fade runs is ignored.
	/// </summary>
	public void LoadScene(string scene, float interval)
	{
		if (isFading)
			return;
		StartCoroutine(TransScene(scene, interval));
	}

	IEnumerator TransScene(string scene, float interval)
	{
		isFading = true;
		float time = 0f;
		while (time < interval)
		{
			fadeAlpha = Mathf.Lerp(0f, 1f, time / interval);
			time += Time.unscaledDeltaTime;
			yield return null;
		}
		fadeAlpha = 1f;
		SceneManager.LoadScene(scene);
		time = 0f;
		while (time < interval)
		{
			fadeAlpha = Mathf.Lerp(1f, 0f, time / interval);
			time += Time.unscaledDeltaTime;
			yield return null;
		}
		fadeAlpha = 0f;
		isFading = false;
	}

	void OnGUI()
	{
		if (fadeAlpha <= 0f)
			return;
		GUI.color = new Color(0f, 0f, 0f, fadeAlpha);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), Texture2D.whiteTexture);
	}
}
