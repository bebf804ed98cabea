/*
 * Sets up and animates the scene backdrop. Init chooses once between a flat texture shown on a
 * background canvas and the skybox, and can swap the base plates for a textured plate.
 * ManualUpdate, driven by an outside loop, sways the skybox material's rotation. AppearBoss tweens
 * the sky camera.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
#nullable disable

public class BackgroundCtrl : MonoBehaviour {
    [SerializeField]
    private Skybox skybox;
    [SerializeField]
    private Transform skyCamera;
    [SerializeField]
    private Material materialSky;
    [SerializeField]
    private GameObject backgroundCamera;
    [SerializeField]
    private GameObject backgroundCanvas;
    [SerializeField]
    private RawImage backgroundImage;
    [SerializeField]
    private RawImage plageImage;
    [SerializeField]
    private GameObject plateBack;
    [SerializeField]
    private GameObject plateMain;
    [SerializeField]
    private GameObject plateBase;
    [SerializeField]
    private GameObject plateBase2;

    /// <summary>
    /// Base skybox angles in degrees. ManualUpdate picks one by GameCtrl.isBossTime and adds up to
    /// ±30.
    /// </summary>
    private float skyRotationNormal = 174f;
    private float skyRotationBoss = 347f;
    private float countPerUpdate;

    /// <summary>
    /// A null texture leaves that part of the scene as it was.
    /// </summary>
    public void Init(Texture txBackground, Texture txPlate) {
        if (txBackground != null) {
            skybox.enabled = false;
            backgroundCamera.SetActive(value: true);
            backgroundCanvas.SetActive(value: true);
            backgroundImage.texture = txBackground;
        }
        else {
            skyCamera.Rotate(0f, 0f, 0f);
        }

        if (txPlate != null) {
            plageImage.texture = txPlate;
            plateBack.SetActive(value: true);
            plateMain.SetActive(value: true);
            plateBase.SetActive(value: false);
            plateBase2.SetActive(value: false);
        }
    }

    public void ManualUpdate() {
        countPerUpdate += 1f;
        // The sky only moves on even calls. For example, count 1000 gives sin(2π·1000/3999) ≈ 1,
        // so the angle is 174 + 30 = 204 in normal time.
        if (countPerUpdate % 2f == 0f) {
            float num = Mathf.Sin(Mathf.PI * 2f * (countPerUpdate % 4000f) / 3999f);
            float value = (GameCtrl.isBossTime ? skyRotationBoss : skyRotationNormal) + num * 30f;
            materialSky.SetFloat("_Rotation", value);
            // Subtracting 4000 keeps the count small and keeps even counts even, so the sway
            // repeats every 4000 calls.
            if (countPerUpdate > 4000f) {
                countPerUpdate -= 4000f;
            }
        }
    }

    public void AppearBoss() {
        skyCamera.DORotate(new Vector3(367f, 0f, 0f), 0.3f, RotateMode.FastBeyond360);
    }
}
