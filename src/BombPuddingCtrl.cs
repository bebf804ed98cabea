/*
 * Plays a burst of tinted particles, choosing one of eight particle systems by a shape code. Start
 * caches each system's main module, and Play writes a half-transparent start color into the chosen
 * module just before emitting. While busy is set, Play does nothing; Played clears that flag.
 */
using UnityEngine;

public class BombPuddingCtrl : MonoBehaviour {
    [SerializeField]
    private ParticleSystem psPudding, psTriangle, psSquare, psStar, psSpade, psHeart, psDia, psClover;
    [SerializeField]
    private ParticleSystem.MainModule mPudding, mTriangle, mSquare, mStar, mSpade, mHeart, mDia, mClover;
    /// <summary>
    /// Number of particles each Play emits.
    /// </summary>
    private static int count = 7;
    /// <summary>
    /// Alpha forced onto every emitted color, whatever alpha the caller passes.
    /// </summary>
    private static float alpha = 0.5f;
    private bool busy;

    /// <summary>
    /// MainModule is a struct, but its setters write through to its particle system, so the cached
    /// copies recolor the real systems.
    /// </summary>
    void Start() {
        mPudding = psPudding.main;
        mTriangle = psTriangle.main;
        mSquare = psSquare.main;
        mStar = psStar.main;
        mSpade = psSpade.main;
        mHeart = psHeart.main;
        mDia = psDia.main;
        mClover = psClover.main;
    }

    public void Play(Vector3 pos, Color color, int level) {
        if (busy) {
            return;
        }
        // Codes are tested in order; any code matching none of the seven shapes falls through to
        // the pudding system.
        if (level == Edit.BelongsCodes.BelongsStar) {
            mStar.startColor = new Color(color.r, color.g, color.b, alpha);
            psStar.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsTriangle) {
            mTriangle.startColor = new Color(color.r, color.g, color.b, alpha);
            psTriangle.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsSquare) {
            mSquare.startColor = new Color(color.r, color.g, color.b, alpha);
            psSquare.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsSpade) {
            mSpade.startColor = new Color(color.r, color.g, color.b, alpha);
            psSpade.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsHeart) {
            mHeart.startColor = new Color(color.r, color.g, color.b, alpha);
            psHeart.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsDia) {
            mDia.startColor = new Color(color.r, color.g, color.b, alpha);
            psDia.Emit(count);
        } else if (level == Edit.BelongsCodes.BelongsClover) {
            mClover.startColor = new Color(color.r, color.g, color.b, alpha);
            psClover.Emit(count);
        } else {
            mPudding.startColor = new Color(color.r, color.g, color.b, alpha);
            psPudding.Emit(count);
        }
    }

    public void Played() {
        busy = false;
    }
}
