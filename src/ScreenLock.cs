/*
 * Shows or hides a lock backdrop and, while locked, makes a sand-clock object follow the mouse
 * every frame.
 */
using System.Threading;
using DG.Tweening;
using static Edit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenLock : MonoBehaviour {
	[SerializeField] private GameObject lockGround;
	[SerializeField] private GameObject sandClock;
	/// <summary>
	/// Static, so one lock state is shared by all instances.
	/// </summary>
	public static bool locking;

	private void Update() {
		if (locking) {
			SetClockPosition();
		}
	}

	public void Lock(bool b) {
		locking = b;
		lockGround.SetActive(b);
	}

	public void SetClockPosition() {
		Vector2 v2 = Input.mousePosition;
		sandClock.transform.position = v2;
	}
}
