/*
 * Runs the key-binding screen: WaitingEnable shows the waiting panel with the target name and sets
 * the static waiting flag, DownKeyCheck, polled while waiting, binds the next pressed key through
 * inputCtrl, and WaitingDisable hides the panel and clears both.
 */
using UnityEngine;
using TMPro;
using System;

/** <summary>Keyコンフィグ画面を管理するクラス</summary> */
public class KeyConfig : MonoBehaviour {

  /** <summary>キー設定画面現在有効か否かを格納する変数</summary> */
  public static bool waiting;

  [SerializeField] private InputCtrl inputCtrl;
  [SerializeField] private GameObject waitingBase;
  [SerializeField] private TextMeshProUGUI textTargetName;

  /** <summary>起動時に呼ばれるメソッド</summary> */
  private void Start () {
    waiting = false;
    textTargetName.text = "";
  }

  /** <summary>キー設定待ち受けを開始するメソッド</summary>
      <param name="target">対象のキー名</param>
  */
  public void WaitingEnable (string target) {
    if (waiting) { return; }  // 先に設定待ち受けを開始している場合は何もしない
    textTargetName.text = target;
    waiting = true;
    waitingBase.SetActive(true);
  }

  /** <summary>キー設定待ち受けを終了するメソッド</summary> */
  public void WaitingDisable () {
    // はじめからオブジェクトがアクティブでなかった場合、waitingがfalseにならないとロジックオーバー
    waiting = false;
    waitingBase.SetActive(false);
    textTargetName.text = "";
  }

  /** <summary>キーの押下を検知するメソッド</summary> */
  public void DownKeyCheck () {
    if (Input.anyKeyDown) {
      // Scans every KeyCode value, since Unity only answers per key; the first key found down is
      // used.
      foreach (KeyCode code in Enum.GetValues(typeof(KeyCode))) {
        if (Input.GetKeyDown(code)) {
          // マウスボタン・ファンクションキーはConfig設定から除外
          if (((int)code >= (int)KeyCode.Mouse0 && (int)code <= (int)KeyCode.Mouse6) ||
              ((int)code >= (int)KeyCode.F1 && (int)code <= (int)KeyCode.F15)) {
            // Break, not return: a mouse or function key ends the scan unbound and waiting stays
            // on.
            break;
          }
          if (code == KeyCode.Escape) { return; }   // Escapeキーが押下された場合は何もしない
          // The button is looked up from the displayed name, so textTargetName also holds the
          // target.
          inputCtrl.SetKeyConfig(KANGEKI.GetButton(textTargetName.text), code);
          WaitingDisable();
          return;
        }
      }
    }
  }
}
