/*
 * Drives the boss display: its jacket images, particle tint, floating damage texts, HP readouts
 * and horizontal movement. Init prepares a new boss, Damage and Slash show hits and start a short
 * glitch on the jacket shader, and Update fades that glitch out while refreshing the HP texts
 * every frame. ManualUpdate moves the boss along x using the mode chosen in the play options.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossCtrl : MonoBehaviour {
    [SerializeField]
    private GameCtrl gameCtrl;
    [SerializeField]
    private DamageText[] damageTexts;
    [SerializeField]
    private DamageText slashText;
    [SerializeField]
    private GameObject bossBase, goBossJacket, goDefeatJacket, goEffect;
    [SerializeField]
    private RawImage bossJacket, defeatJacket, resultJacket;
    [SerializeField]
    private SpriteRenderer cardBase;
    [SerializeField]
    private ParticleSystem psGround, psAura, psStar;
    [SerializeField]
    private TextMeshProUGUI catDamage, catHP, catMaxHP, bossDamage, bossHP, bossMaxHP;
    private Transform bossTransform;
    private float moveRange = 2.8f;
    private int localTime;
    private int glitchFadeId;
    private float glitchTime;
    private float maxGlitchRange = 0.6f;
    /// <summary>
    /// True once the shader fade has been reset to 0 after a glitch, so Update writes it only once.
    /// </summary>
    private bool glitchCleared = true;

    public void Init(Color color, float alphaAttr, float betaAttr, float gammaAttr) {
        glitchTime = 0f;
        cardBase.color = color;
        ParticleSystem.MainModule mGround = psGround.main;
        ParticleSystem.MainModule mAura = psAura.main;
        ParticleSystem.MainModule mStar = psStar.main;
        // The card uses the full color, while the three particle systems get the same hue at alpha
        // 0.37.
        color = new Color(color.r, color.g, color.b, 0.37f);
        mGround.startColor = color;
        mAura.startColor = color;
        mStar.startColor = color;

        glitchFadeId = Shader.PropertyToID("_GlitchFade");
        bossJacket.material.SetFloat(glitchFadeId, 0f);
        goBossJacket.SetActive(true);
        goDefeatJacket.SetActive(false);
        goEffect.SetActive(true);

        foreach (DamageText text in damageTexts) {
            text.Init();
            text.SetTextColor(alphaAttr, betaAttr, gammaAttr);
        }
    }

    public void InitSlash(float value) {
        if (value > 0) {
            slashText.Init();
        } else {
            slashText.Activate(false);
        }
    }

    public void SetJacket(Texture texture) {
        bossJacket.texture = texture;
        defeatJacket.texture = texture;
        resultJacket.texture = texture;
    }

    public void Damage(string alpha, string beta, string gamma, bool ex) {
        // A hit starts a glitch only when none is running; hits during the 0.8 s cycle do not
        // restart it.
        if (glitchTime == 0f) {
            glitchTime = 0.8f;
            bossJacket.material.SetFloat(glitchFadeId, maxGlitchRange);
            glitchCleared = false;
        }
        // The first DamageText not tweening shows the hit; if all are tweening, this hit shows no
        // text.
        foreach (DamageText text in damageTexts) {
            if (!text.tweening) {
                text.Damage(alpha, beta, gamma, ex);
                return;
            }
        }
    }

    public void Slash(string alpha, string beta, string gamma) {
        if (glitchTime == 0f) {
            glitchTime = 0.8f;
            bossJacket.material.SetFloat(glitchFadeId, maxGlitchRange);
            glitchCleared = false;
        }
        slashText.Slash(alpha, beta, gamma);
    }

    public void Defeat() {
        goBossJacket.SetActive(false);
        goDefeatJacket.SetActive(true);
        goEffect.SetActive(false);
    }

    void Start() {
        bossTransform = bossBase.transform;
        // Replaces the 2.8 default with twice the field width.
        moveRange = 2.0f * KANGEKI.FIELD_GLOBAL_WIDTH;
        bossJacket.material.SetFloat(glitchFadeId, 0f);
    }

    void Update() {
        catDamage.text = (Scorer.catHpBuff + Scorer.catDamage).ToString("N0");
        catHP.text = (Scorer.catHp - Scorer.catDamage).ToString("N0");
        catMaxHP.text = Scorer.catHp.ToString("N0");
        bossDamage.text = Scorer.bossDamage.ToString("N0");
        // During OD time the shown boss HP also includes 200 × totalBoss × bossDefeat.
        if (GameCtrl.isODTime) {
            bossHP.text = (200 * Scorer.totalBoss * Scorer.bossDefeat + Scorer.bossHp - Scorer.bossDamage).ToString("N0");
        } else {
            bossHP.text = (Scorer.bossHp - Scorer.bossDamage).ToString("N0");
        }
        bossMaxHP.text = Scorer.bossHp.ToString("N0");
        // The glitch runs 0.8 s: in the first 0.4 s the fade falls linearly from 0.6 to 0, e.g.
        // glitchTime 0.6 gives 0.6 × (0.2 / 0.4) = 0.3. For the last 0.4 s it stays at 0.
        if (glitchTime > 0.4f) {
            glitchTime -= Time.deltaTime;
            bossJacket.material.SetFloat(glitchFadeId, maxGlitchRange * ((glitchTime - 0.4f) / 0.4f));   //[0.4-0.8]
        } else if (glitchTime > 0) {
            glitchTime -= Time.deltaTime;    //[0.4-0]
            if (!glitchCleared) {
                bossJacket.material.SetFloat(glitchFadeId, 0);
                glitchCleared = true;
            }
        } else if (glitchTime < 0) {
            glitchTime = 0;
        }
    }

    public void ManualUpdate() {
        switch (GameCtrl.options.Anchor) {
        case PlayOptions.ViewAnchor.Default: MoveDefault(); break;
        case PlayOptions.ViewAnchor.Player: MovePlayer(); break;
        case PlayOptions.ViewAnchor.Center: MoveCenter(); break;
        // Lane and any unlisted anchor value use MoveLane.
        case PlayOptions.ViewAnchor.Lane:
        default: MoveLane(); break;
        }
    }

    /// <summary>
    /// Sways the boss on a sine path with a period of 600 calls, updating only on even calls. At
    /// localTime 150, sin(2π × 150 / 599) ≈ 1, so x ≈ moveRange. The wrap at 24000 is 40 whole
    /// periods, so the motion does not jump.
    /// </summary>
    void MoveDefault() {
        localTime++;
        if (localTime >= 24000) {
            localTime = 0;
        }
        if (localTime % 2 == 0) {
            float theta = Mathf.Sin(Mathf.PI * 2.0f * (localTime % 600) / 599.0f);
            Vector3 p = bossTransform.localPosition;
            bossTransform.localPosition = new Vector3(moveRange * theta, p.y, p.z);
        }
    }

    /// <summary>
    /// Follows the player on local x, while MoveCenter and MoveLane set world x.
    /// </summary>
    void MovePlayer() {
        Vector3 p = bossTransform.localPosition;
        p.x = PlayerCtrl.playerX;
        bossTransform.localPosition = p;
    }

    void MoveCenter() {
        Vector3 p = bossTransform.position;
        p.x = gameCtrl.GetBossCenterX();
        bossTransform.position = p;
    }

    void MoveLane() {
        Vector3 p = bossTransform.position;
        // A negative beat is clamped to 0 before asking for the lane position.
        p.x = gameCtrl.GetLaneX(GameCtrl.LANE_BOSS, Mathf.Max(0.0f, GameCtrl.currentJusticeBeat), false);
        bossTransform.position = p;
    }
}
