/*
 * Emits hit-effect particle bursts at a given position from six serialized particle systems. Start
 * caches each system's shape module so that Play can move every emitter to the hit point before
 * its Emit call, which means Play needs Start to have run first. The static exRingAlpha is shared
 * by Play and SetColor. It sets the ex ring's transparency and scales the ex light burst, and a
 * value of zero or less turns the ex layer off.
 */
using UnityEngine;


public class BombCtrl : MonoBehaviour
{
    [SerializeField] private ParticleSystem psMain;
    [SerializeField] private ParticleSystem psRays;
    [SerializeField] private ParticleSystem psExplosion;
    [SerializeField] private ParticleSystem psRing;
    [SerializeField] private ParticleSystem psEXRing;
    [SerializeField] private ParticleSystem psEXLight;

    /// <summary>
    /// Shape modules are handles onto the live particle system, so setting position through these
    /// cached copies moves the real emitter.
    /// </summary>
    private ParticleSystem.ShapeModule psMainShape;
    private ParticleSystem.ShapeModule psRaysShape;
    private ParticleSystem.ShapeModule psExplosionShape;
    private ParticleSystem.ShapeModule psRingShape;
    private ParticleSystem.ShapeModule psEXRingShape;
    private ParticleSystem.ShapeModule psEXLightShape;
    private ParticleSystem.VelocityOverLifetimeModule psmVel;

    public static float exRingAlpha = 0.2f;

    bool isFX = false;
    float dist = 0f;

    public static Color bombColor = new Color(0, 1, 0, 1);

	private void Start() {
        psMainShape = psMain.shape;
        psRaysShape = psRays.shape;
        psExplosionShape = psExplosion.shape;
        psRingShape = psRing.shape;
        psEXRingShape = psEXRing.shape;
        psEXLightShape = psEXLight.shape;
        psmVel = psMain.velocityOverLifetime;
    }

    public void Play(Vector3 pos, bool isTrail, bool ex)
    {
        psMainShape.position = pos;
        psRingShape.position = pos;
        psMain.Emit(6);
        psRing.Emit(1);
        // Main and ring bursts fire on every call, while trail hits skip the rays and explosion
        // bursts.
        if (!isTrail) {
            psRaysShape.position = pos;
            psExplosionShape.position = pos;
            psRays.Emit(6);
            psExplosion.Emit(1);
        }
        if (ex && exRingAlpha > 0) {
            psEXRingShape.position = pos;
            psEXLightShape.position = pos;
            psEXRing.Emit(1);
            // For example, exRingAlpha 0.2 gives RoundToInt(2) + 1 = 3 light particles.
            psEXLight.Emit(Mathf.RoundToInt(exRingAlpha * 10) + 1);
        }
    }

    /// <summary>
    /// Emits all six layers with fixed counts and leaves each shape position as it already is.
    /// </summary>
    public void UIPlay(Vector3 pos) {
        psMain.Emit(6);
        psRing.Emit(1);
        psRays.Emit(6);
        psExplosion.Emit(1);
        psEXRing.Emit(1);
        psEXLight.Emit(5);
    }

    public void SetColor(Color color) {
        ParticleSystem.MainModule psMainMain = psMain.main;
        ParticleSystem.MainModule psRingMain = psRing.main;
        ParticleSystem.MainModule psEXRingMain = psEXRing.main;
        // Main particles keep a fixed alpha of 0.37, the ring uses the full color, and the ex ring
        // uses exRingAlpha. Only particles emitted after this call pick up the change.
        psMainMain.startColor = new Color(color.r, color.g, color.b, 0.37f);
        psRingMain.startColor = color;
        psEXRingMain.startColor = new Color(color.r, color.g, color.b, exRingAlpha);
    }

    public void SetScale(float scale) {
        // Sizes only the first child's particle system, so it depends on child order in the
        // hierarchy.
        ParticleSystem.MainModule noteParticleMain = gameObject.transform.GetChild(0).GetComponent<ParticleSystem>().main;
        noteParticleMain.startSize = scale;
    }
}
