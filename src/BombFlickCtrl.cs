/*
 * Places and rotates flick-hit effect transforms, then plays the ring and, when enabled, an ex
 * ring and light burst. SetColor tints the ex ring with KANGEKI.COLOR_PRIMARY, using this class's
 * own static exRingAlpha as its alpha.
 */
using UnityEngine;

public class BombFlickCtrl : MonoBehaviour
{
    [SerializeField] private Transform mainTransform;
    [SerializeField] private Transform allowTransform;
    [SerializeField] private Transform lightTransform;
    [SerializeField] private Transform exTransform;
    [SerializeField] private ParticleSystem psRing;
    [SerializeField] private ParticleSystem psEXRing;
    [SerializeField] private ParticleSystem psEXLight;

    public static float exRingAlpha = 0.2f;

    public void SetColor() {
        ParticleSystem.MainModule psEXRingMain = psEXRing.main;
        psEXRingMain.startColor = new Color(KANGEKI.COLOR_PRIMARY.r, KANGEKI.COLOR_PRIMARY.g, KANGEKI.COLOR_PRIMARY.b, exRingAlpha);
    }

    public void PlayFlick(Vector3 pos, bool ex, float rotation) {
        mainTransform.localPosition = pos;
        // The light, allowTransform and ex transforms all use the same 70-degree X tilt and a yaw
        // of minus rotation.
        lightTransform.localRotation = Quaternion.Euler(70, -rotation, 0);
        allowTransform.localRotation = Quaternion.Euler(70, -rotation, 0);
        psRing.Play();
        if (ex && exRingAlpha > 0) {
            exTransform.localPosition = pos;
            exTransform.localRotation = Quaternion.Euler(70, -rotation, 0);
            psEXRing.Emit(1);
            // For example, exRingAlpha 0.2 gives 2 + 2 = 4 particles, one more than BombCtrl
            // emits.
            psEXLight.Emit(Mathf.RoundToInt(exRingAlpha * 10) + 2);
        }
    }
}
