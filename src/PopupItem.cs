/*
 * Shows a "Success!" notification through the NotificationManager on the same GameObject, once
 * when the component starts and again on each Popup call.
 */
using DG.Tweening;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupItem : MonoBehaviour {
	// Start is called before the first frame update
	void Start() {
		var notif = GetComponent<NotificationManager>();
		notif.description = "Success!";
		notif.UpdateUI();
		notif.OpenNotification();
	}

	public void Popup() {
		var notif = GetComponent<NotificationManager>();
		notif.description = "Success!";
		notif.UpdateUI();
		notif.OpenNotification();
	}
}
