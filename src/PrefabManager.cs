/*
 * Hands out inspector-assigned note prefabs and sprites, chosen by lane, flick side, or a
 * type-and-level code. Lanes are compared with GameCtrl.LANE_LEFT and GameCtrl.LANE_RIGHT, or with
 * the literal 31, and types with BelongsCodes values. Every getter is a read-only lookup over
 * serialized fields, so the results depend only on the arguments and on what was assigned in the
 * inspector. The two family sprite lookups fall back to that family's first sprite when nothing
 * matches. The flick back lookups return null when neither flag is set, so callers must handle
 * that case.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using static Edit;

/// <summary>
/// プレファブマネージャー
/// </summary>
public class PrefabManager : MonoBehaviour
{
    /// <summary>
    /// Prefabs used for the non-side lanes. GetNoteMacaron and GetNoteMacalong return these only
    /// when the lane is neither side lane.
    /// </summary>
    [SerializeField] GameObject prefabNoteMacaron;
    [SerializeField] GameObject prefabNoteMacalong;

    /// <summary>
    /// Side-lane prefabs. Both macaron getters return these for LANE_LEFT and LANE_RIGHT, and they
    /// can also be fetched directly.
    /// </summary>
    [SerializeField] GameObject prefabNoteSide;
    [SerializeField] GameObject prefabNoteSideLong;

    /// <summary>
    /// Each flick direction has a plain prefab and an Ex prefab. GetFlick chooses between them with
    /// its ex flag.
    /// </summary>
    [SerializeField] GameObject prefabFlickLeft;
    [SerializeField] GameObject prefabFlickLeftEx;
    [SerializeField] GameObject prefabFlickRight;
    [SerializeField] GameObject prefabFlickRightEx;

    //スプライト
    [SerializeField] Sprite spriteRealMacaron;
    /// <summary>
    /// Returned unchanged by GetRealMacaron and GetRealCream, with no lane or level choice.
    /// </summary>
    [SerializeField] Sprite spriteRealCream;

    /// <summary>
    /// The donut, crepe, castella and blossom families each have four level sprites, read by
    /// GetTapiocaSprite.
    /// </summary>
    [SerializeField] Sprite spriteDonut1;
    [SerializeField] Sprite spriteDonut2;
    [SerializeField] Sprite spriteDonut3;
    [SerializeField] Sprite spriteDonut4;
    [SerializeField] Sprite spriteCrepe1;
    [SerializeField] Sprite spriteCrepe2;
    [SerializeField] Sprite spriteCrepe3;
    [SerializeField] Sprite spriteCrepe4;
    [SerializeField] Sprite spriteCastella1;
    [SerializeField] Sprite spriteCastella2;
    [SerializeField] Sprite spriteCastella3;
    [SerializeField] Sprite spriteCastella4;
    [SerializeField] Sprite spriteBlossom1;
    [SerializeField] Sprite spriteBlossom2;
    [SerializeField] Sprite spriteBlossom3;
    [SerializeField] Sprite spriteBlossom4;
    /// <summary>
    /// The pudding and suit-shaped families each have only three level sprites, read by
    /// GetPuddingSprite.
    /// </summary>
    [SerializeField] Sprite spritePudding1;
    [SerializeField] Sprite spritePudding2;
    [SerializeField] Sprite spritePudding3;
    [SerializeField] Sprite spriteTriangle1;
    [SerializeField] Sprite spriteTriangle2;
    [SerializeField] Sprite spriteTriangle3;
    [SerializeField] Sprite spriteSquare1;
    [SerializeField] Sprite spriteSquare2;
    [SerializeField] Sprite spriteSquare3;
    [SerializeField] Sprite spriteStar1;
    [SerializeField] Sprite spriteStar2;
    [SerializeField] Sprite spriteStar3;
    [SerializeField] Sprite spriteSpade1;
    [SerializeField] Sprite spriteSpade2;
    [SerializeField] Sprite spriteSpade3;
    [SerializeField] Sprite spriteHeart1;
    [SerializeField] Sprite spriteHeart2;
    [SerializeField] Sprite spriteHeart3;
    [SerializeField] Sprite spriteDia1;
    [SerializeField] Sprite spriteDia2;
    [SerializeField] Sprite spriteDia3;
    [SerializeField] Sprite spriteClover1;
    [SerializeField] Sprite spriteClover2;
    [SerializeField] Sprite spriteClover3;

    /// <summary>
    /// Flick background sprites. One center sprite is shared by both sides when both flags are set,
    /// and the others are chosen by flick side and flag.
    /// </summary>
    [SerializeField] Sprite spriteFb2Center;
    [SerializeField] Sprite spriteFbLeft2Left;
    [SerializeField] Sprite spriteFbLeft2Right;
    [SerializeField] Sprite spriteFbRight2Left;
    [SerializeField] Sprite spriteFbRight2Right;



    //ノーツ、マカロン
    public GameObject GetNoteMacaron (int lane) {
        if (lane == GameCtrl.LANE_LEFT || lane == GameCtrl.LANE_RIGHT) {
            return prefabNoteSide;
        } else {
            return prefabNoteMacaron;
        }
    }
    //ノーツ、マカロン(長押し)
    public GameObject GetNoteMacalong (int lane) {
        if (lane == GameCtrl.LANE_LEFT || lane == GameCtrl.LANE_RIGHT) {
            return prefabNoteSideLong;
        } else {
            return prefabNoteMacalong;
        }
    }
    /// <summary>
    /// Returns the side prefabs without a lane check, for callers that already know the note is on
    /// a side lane.
    /// </summary>
    public GameObject GetNoteSide () {
        return prefabNoteSide;
    }
    public GameObject GetNoteSideLong () {
        return prefabNoteSideLong;
    }

    /// <summary>
    /// Only lane 31 selects a left prefab, and every other lane, even an invalid one, selects a
    /// right prefab. For example, lane 31 with ex true gives prefabFlickLeftEx.
    /// </summary>
    public GameObject GetFlick (int lane, bool ex) {
        if (lane == 31) {
            if (ex) {
                return prefabFlickLeftEx;
            } else {
                return prefabFlickLeft;
            }
        } else {
            if (ex) {
                return prefabFlickRightEx;
            } else {
                return prefabFlickRight;
            }
        }
    }

    public Sprite GetRealMacaron () {
        return spriteRealMacaron;
    }
    public Sprite GetRealCream () {
        return spriteRealCream;
    }

    /// <summary>
    /// Both flags set returns the shared center sprite, and left alone returns spriteFbLeft2Left.
    /// Neither flag set returns null, so the caller must null-check before assigning the sprite.
    /// </summary>
    public Sprite GetFlickLeftBack (bool left, bool right) {
        if (left == true) {
            if (right == true) {
                return spriteFb2Center;
            } else {
                return spriteFbLeft2Left;
            }
        } else {
            if (right == true) {
                return spriteFbLeft2Right;
            } else {
                return null;
            }
        }
    }
    /// <summary>
    /// Mirrors GetFlickRightBack's branching with the right-side sprites. Both flags set also
    /// returns spriteFb2Center.
    /// </summary>
    public Sprite GetFlickRightBack (bool left, bool right) {
        if (left == true) {
            if (right == true) {
                return spriteFb2Center;
            } else {
                return spriteFbRight2Left;
            }
        } else {
            if (right == true) {
                return spriteFbRight2Right;
            } else {
                return null;
            }
        }
    }
    /// <summary>
    /// Looks up the type first and then a level from 1 to 4. An unknown type, or a level outside 1
    /// to 4, skips every return and falls through to spriteDonut1. For example, crepe at level 5
    /// returns the donut level 1 sprite, not a crepe sprite.
    /// </summary>
    public Sprite GetTapiocaSprite (int type, int level) {
        if (type == BelongsCodes.BelongsDonut) { // donut
            if (level == 1) {
                return spriteDonut1;
            } else if (level == 2) {
                return spriteDonut2;
            } else if (level == 3) {
                return spriteDonut3;
            } else if (level == 4) {
                return spriteDonut4;
            }
        } else if (type == BelongsCodes.BelongsCrepe) { // crepe
            if (level == 1) {
                return spriteCrepe1;
            } else if (level == 2) {
                return spriteCrepe2;
            } else if (level == 3) {
                return spriteCrepe3;
            } else if (level == 4) {
                return spriteCrepe4;
            }
        } else if (type == BelongsCodes.BelongsCastella) { // castella
            if (level == 1) {
                return spriteCastella1;
            } else if (level == 2) {
                return spriteCastella2;
            } else if (level == 3) {
                return spriteCastella3;
            } else if (level == 4) {
                return spriteCastella4;
            }
        } else if (type == BelongsCodes.BelongsBlossom) { // blossom
            if (level == 1) {
                return spriteBlossom1;
            } else if (level == 2) {
                return spriteBlossom2;
            } else if (level == 3) {
                return spriteBlossom3;
            } else if (level == 4) {
                return spriteBlossom4;
            }
        }
        // The fallback for any unmatched type or level, which guarantees a non-null result as long
        // as spriteDonut1 is assigned.
        return spriteDonut1;
    }
    /// <summary>
    /// Works like GetTapiocaSprite, but every type here has only levels 1 to 3. Level 4, or a type
    /// code from the other family, falls through to spritePudding1.
    /// </summary>
    public Sprite GetPuddingSprite (int type, int level) {
        if (type == BelongsCodes.BelongsPudding) { // pudding
            if (level == 1) {
                return spritePudding1;
            } else if (level == 2) {
                return spritePudding2;
            } else if (level == 3) {
                return spritePudding3;
            }
        } else if (type == BelongsCodes.BelongsTriangle) { // triangle
            if (level == 1) {
                return spriteTriangle1;
            } else if (level == 2) {
                return spriteTriangle2;
            } else if (level == 3) {
                return spriteTriangle3;
            }
        } else if (type == BelongsCodes.BelongsSquare) { // square
            if (level == 1) {
                return spriteSquare1;
            } else if (level == 2) {
                return spriteSquare2;
            } else if (level == 3) {
                return spriteSquare3;
            }
        } else if (type == BelongsCodes.BelongsStar) { // star
            if (level == 1) {
                return spriteStar1;
            } else if (level == 2) {
                return spriteStar2;
            } else if (level == 3) {
                return spriteStar3;
            }
        } else if (type == BelongsCodes.BelongsSpade) { // spade
            if (level == 1) {
                return spriteSpade1;
            } else if (level == 2) {
                return spriteSpade2;
            } else if (level == 3) {
                return spriteSpade3;
            }
        } else if (type == BelongsCodes.BelongsHeart) { // heart
            if (level == 1) {
                return spriteHeart1;
            } else if (level == 2) {
                return spriteHeart2;
            } else if (level == 3) {
                return spriteHeart3;
            }
        } else if (type == BelongsCodes.BelongsDia) { // dia
            if (level == 1) {
                return spriteDia1;
            } else if (level == 2) {
                return spriteDia2;
            } else if (level == 3) {
                return spriteDia3;
            }
        } else if (type == BelongsCodes.BelongsClover) { // clover
            if (level == 1) {
                return spriteClover1;
            } else if (level == 2) {
                return spriteClover2;
            } else if (level == 3) {
                return spriteClover3;
            }
        }
        // The default for unmatched input. For example, BelongsDonut at any level lands here
        // because no branch here tests for it.
        return spritePudding1;
    }
}
