/*
 * Binds the settings dropdowns to values held in UserdataCtrl.playerProp and applies them to
 * Unity's screen, frame-rate and locale settings. Start loads the stored values into the dropdowns
 * and applies the frame-rate mode. The public handlers apply changes at once, while SaveVSync and
 * SaveLanguages write the dropdown choices back to playerProp. Screen sizes are mapped by index
 * through three matching switches that must stay in step with the dropdown's option order.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Localization.Settings;

public class Setting : MonoBehaviour {

	[SerializeField] private Dropdown ddScreenSize = null;
	[SerializeField] private Dropdown ddVsync = null;

	[SerializeField] private Dropdown ddLanguage = null;
	[SerializeField] private Dropdown ddLanguageUI = null;

	[SerializeField] private AudioSource aSource = null;
	[SerializeField] private AudioClip aClipApply = null;

	/// <summary>
	/// Member order matches the ddVsync option indices, since values are cast directly to and from
	/// the dropdown value.
	/// </summary>
	public enum FrameRateMode {
		FPS30,
		FPS60,
		FPS90,
		FPS120,
		VSYNC,
	};

	private void Awake() {
		// The locale is applied here only in the scene named "EditScene", taking locale index 1
		// for "ja" and index 0 otherwise, so the order of the available locales matters.
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "EditScene") {
			int i = (UserdataCtrl.playerProp.LanguageUI == "ja") ? 1 : 0;
			LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[i];
		}
	}

	private void Start	() {
		ddScreenSize.value	= GetCurrentDDValue();
		ddVsync.value		= (int)UserdataCtrl.playerProp.VSyncMode;
		// This runs after ddVsync is set, so the stored mode takes effect at startup and not only
		// when the user changes it.
		ChangeVSync();
		SetDDLanguage(UserdataCtrl.playerProp.Language);
		SetDDLanguageUI(UserdataCtrl.playerProp.LanguageUI);
	}

	public void OnChange() {
		Screen.SetResolution(GetSelectWidth(ddScreenSize.value), GetSelectHeight(ddScreenSize.value), Screen.fullScreen);
		aSource.PlayOneShot(aClipApply);
	}

	public void ChangeVSync() {
		if(ddVsync.value == (int)FrameRateMode.VSYNC) {
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = -1;
		} else {
			QualitySettings.vSyncCount = 0;
			// An index outside the enum falls back to 60 here.
			Application.targetFrameRate = (
				 (ddVsync.value == (int)FrameRateMode.FPS30) ? 30 :
				(ddVsync.value == (int)FrameRateMode.FPS60) ? 60 :
				(ddVsync.value == (int)FrameRateMode.FPS90) ? 90 :
				(ddVsync.value == (int)FrameRateMode.FPS120) ? 120 : 60
			);
		}
	}

	public void SaveVSync() {
		// An index outside the enum is stored as VSYNC.
		if(System.Enum.IsDefined(typeof(FrameRateMode), ddVsync.value)) {
			UserdataCtrl.playerProp.VSyncMode = (FrameRateMode)(ddVsync.value);
		} else {
			UserdataCtrl.playerProp.VSyncMode = FrameRateMode.VSYNC;
		}
	}

	public void ToggleFullScreen() {
		Screen.fullScreen = !Screen.fullScreen;
		aSource.PlayOneShot(aClipApply);
	}

	public int GetCurrentDDValue() {
		// Unlisted widths, such as 1366, map to index 0 (960x540).
		switch(Screen.width) {
			case  960 : return 0;
			case 1280 : return 1;
			case 1440 : return 2;
			case 1600 : return 3;
			case 1920 : return 4;
			case 2560 : return 5;
			case 3840 : return 6;
		}
		return 0;
	}

	/// <summary>
	/// Together with GetSelectHeight, index 2 gives 1440x810, and an unknown index gives 1920x1080.
	/// </summary>
	private int GetSelectWidth(int index) {
		switch(index) {
			case 0 : return  960;
			case 1 : return 1280;
			case 2 : return 1440;
			case 3 : return 1600;
			case 4 : return 1920;
			case 5 : return 2560;
			case 6 : return 3840;
		}
		return 1920;
	}

	private int GetSelectHeight(int index) {
		switch(index) {
			case 0 : return  540;
			case 1 : return  720;
			case 2 : return  810;
			case 3 : return  900;
			case 4 : return 1080;
			case 5 : return 1440;
			case 6 : return 2160;
		}
		return 1080;
	}

	public void SetDDLanguage(string value) {
		if(ddLanguage == null) { return; }
		if(value == "ja") {
			ddLanguage.value = 1;
		} else {
			ddLanguage.value = 0;
		}
	}

	public void SetDDLanguageUI(string value) {
		if(ddLanguageUI == null) { return; }
		if(value == "ja") {
			ddLanguageUI.value = 1;
		} else {
			ddLanguageUI.value = 0;
		}
	}

	public void SaveLanguages() {
		if(ddLanguage != null) {
			// Any index other than 1 is saved as "en".
			UserdataCtrl.playerProp.Language = (ddLanguage.value	== 1) ? "ja" : "en";
		}
		if(ddLanguageUI != null) {
			UserdataCtrl.playerProp.LanguageUI = (ddLanguageUI.value == 1) ? "ja" : "en";
		}
	}

}
