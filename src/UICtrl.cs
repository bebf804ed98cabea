/*
 * Runs the heads-up display of a play session. It reads the chart headers and play options from
 * GameCtrl and the live counters from the static Scorer, then writes them into TextMeshPro labels,
 * Image fill amounts, particle systems and DOTween animations. Init must run first: it picks the
 * difficulty colors, captures the damage panel color, resets the HP "apples" and fills every label
 * once. After that, Update refreshes the timing labels each frame, and callers push other changes
 * through UpdateUIs, UpdateApples, the deck and damage-cut text methods and the result banners.
 * AppearBoss and then StartODTime switch the enemy gauge from the cat to the boss and then to OD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;



/// <summary>
/// A MonoBehaviour that keeps no game state of its own beyond scene references and a few statics;
/// every value it shows is read from GameCtrl, Scorer or the arguments passed in.
/// </summary>
public class UICtrl : MonoBehaviour
{
    [SerializeField] private PrefabManager prefabs;

    [SerializeField] private Image basePanel;
    [SerializeField] private Image noisePanel;
    [SerializeField] private Image scoreNamePanel;
    [SerializeField] private Image jacketPanel;
    [SerializeField] private Image damagePanel;
    [SerializeField] private GameObject damagePanelObject;
    
    [SerializeField] private GameObject endEffects;
    [SerializeField] private GameObject fullPudding;
    [SerializeField] private GameObject noDamage;
    [SerializeField] private GameObject allKangeki;
    [SerializeField] private GameObject lose;
    [SerializeField] private GameObject win;


    [SerializeField] private GameObject virtualButtons;

    [SerializeField] private TextMeshProInfiniteScroller scrollTMPTitle;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPScoreTitle;

    [SerializeField] private TextMeshProUGUI textTitle;

    [SerializeField] private TextMeshProUGUI textBpm;
    [SerializeField] private TextMeshProUGUI textSpd;
    [SerializeField] private TextMeshProUGUI textHiSpeed;

    [SerializeField] private TextMeshProUGUI labelBpm;
    [SerializeField] private TextMeshProUGUI labelSpd;
    [SerializeField] private TextMeshProUGUI labelHiSpeed;

    [SerializeField] private TextMeshProUGUI textLevel;
    [SerializeField] private TextMeshProUGUI textLevelPlus;

    [SerializeField] private TextMeshProUGUI textScoreTitle;
    [SerializeField] private TextMeshProUGUI textOptions;

    [SerializeField] private TextMeshProUGUI textTScore;
    [SerializeField] private TextMeshProUGUI textBScore;
    /// <summary>
    /// Objects that Init shows only when the Hidden option is on, matching the extra score labels
    /// that UpdateUIs fills only in that mode.
    /// </summary>
    [SerializeField] private GameObject[] pscoreObjects;
    [SerializeField] private TextMeshProUGUI textPScore;
    [SerializeField] private TextMeshProUGUI textPScoreRate;

    [SerializeField] private TextMeshProUGUI textCombo;
    [SerializeField] private TextMeshProUGUI textKoK;
    [SerializeField] private TextMeshProUGUI textKangeki;
    [SerializeField] private TextMeshProUGUI textGeki;
    [SerializeField] private TextMeshProUGUI textHit;
    [SerializeField] private TextMeshProUGUI textMiss;
    [SerializeField] private TextMeshProUGUI textPudding;
    [SerializeField] private TextMeshProUGUI textDamage;
    [SerializeField] private TextMeshProUGUI textDodge;
    [SerializeField] private TextMeshProUGUI textGraze;

    [SerializeField] private TextMeshProUGUI textAllKangeki;

    [SerializeField] private ParticleSystem psAllKangeki;
    [SerializeField] private ParticleSystem psFullPudding;
    [SerializeField] private ParticleSystem psNoDamage;
    [SerializeField] private ParticleSystem psAllKangekiBack;
    [SerializeField] private ParticleSystem psFullPuddingBack;
    [SerializeField] private ParticleSystem psNoDamageBack;
    
    [SerializeField] private ParticleSystem psWin;
    [SerializeField] private ParticleSystem psLose;

    [SerializeField] private TextMeshProUGUI textCameraAngle;
    [SerializeField] private TextMeshProUGUI textCameraPosX;
    [SerializeField] private TextMeshProUGUI textCameraPosY;
    [SerializeField] private TextMeshProUGUI textCameraPosZ;

    [SerializeField] private TextMeshProUGUI textMusicBeat;
    [SerializeField] private TextMeshProUGUI textMusicMaxBeat;
    [SerializeField] private TextMeshProUGUI textMusicSec;
    [SerializeField] private TextMeshProUGUI textMusicMaxSec;
    [SerializeField] private TextMeshProUGUI textMusicTime;
    [SerializeField] private TextMeshProUGUI textMusicMaxTime;


    [SerializeField] private TextMeshProUGUI leftBaseAtk;
    [SerializeField] private TextMeshProUGUI centerBaseAtk;
    [SerializeField] private TextMeshProUGUI rightBaseAtk;

    [SerializeField] private TextMeshProUGUI leftAttack;
    [SerializeField] private TextMeshProUGUI centerAttack;
    [SerializeField] private TextMeshProUGUI rightAttack;

    [SerializeField] private TextMeshProUGUI leftBoost;
    [SerializeField] private TextMeshProUGUI centerBoost;
    [SerializeField] private TextMeshProUGUI rightBoost;

    [SerializeField] private TextMeshProUGUI leftAttr;
    [SerializeField] private TextMeshProUGUI centerAttr;
    [SerializeField] private TextMeshProUGUI rightAttr;

    [SerializeField] private TextMeshProUGUI leftSlash;
    [SerializeField] private TextMeshProUGUI centerSlash;
    [SerializeField] private TextMeshProUGUI rightSlash;

    [SerializeField] private TextMeshProUGUI leftTotalAtk;
    [SerializeField] private TextMeshProUGUI centerTotalAtk;
    [SerializeField] private TextMeshProUGUI rightTotalAtk;

    [SerializeField] private TextMeshProUGUI totalAtk;
    [SerializeField] private TextMeshProUGUI totalHeal;

    [SerializeField] private TextMeshProUGUI cutrate1;
    [SerializeField] private TextMeshProUGUI cutrate2;
    [SerializeField] private TextMeshProUGUI cutrate3;
    [SerializeField] private TextMeshProUGUI damage1;
    [SerializeField] private TextMeshProUGUI damage2;
    [SerializeField] private TextMeshProUGUI damage3;

    // Player Apple
    [SerializeField] private TextMeshProUGUI textPlayerHp;
    // Cat Apple
    [SerializeField] private TextMeshProUGUI textCatHp;
    // Boss Apple
    [SerializeField] private TextMeshProUGUI textBossHp;
    
    
    // OD Apple
    [SerializeField] private TextMeshProUGUI textOD;

    [SerializeField] private TextMeshProUGUI tcatDefeat;

    [SerializeField] private TextMeshProUGUI textBossLv;
    [SerializeField] private TextMeshProUGUI textBossName;
    
    [SerializeField] private Image bossAttrBase;
    [SerializeField] private Image bossAttrIcon;


    [SerializeField] private TextMeshProUGUI textGotMoney;
    [SerializeField] private TextMeshProUGUI textGotJuwel;







    [SerializeField] private CardUI leftCardUI;
    [SerializeField] private CardUI centerCardUI;
    [SerializeField] private CardUI rightCardUI;

    [SerializeField] private Image leftCardPanel;
    [SerializeField] private Image centerCardPanel;
    [SerializeField] private Image rightCardPanel;

    [SerializeField] private Image extraCardPanel;

    [SerializeField] private TextMeshProUGUI leftPlus;
    [SerializeField] private TextMeshProUGUI centerPlus;
    [SerializeField] private TextMeshProUGUI rightPlus;
    [SerializeField] private TextMeshProUGUI extraPlus;


    [SerializeField] private Image melon;
    [SerializeField] private Image catApple;
    [SerializeField] private Image bossApple;
    [SerializeField] private RectTransform melonBase;
    [SerializeField] private RectTransform catBase;
    [SerializeField] private RectTransform bossBase;

    // OD Apple
    [SerializeField] private RectTransform odBase;
    [SerializeField] private Image odBefore;
    [SerializeField] private Image odAfter;
    [SerializeField] private Sprite imgODBlack;
    [SerializeField] private Sprite imgODWhite;

    /// <summary>
    /// Layer materials for the OD apple, picked by GetODMaterial from the boss-defeat count.
    /// </summary>
    [SerializeField] private Material materialOD0;
    [SerializeField] private Material materialOD1;
    [SerializeField] private Material materialOD2;
    [SerializeField] private Material materialOD3;
    [SerializeField] private Material materialOD4;
    [SerializeField] private Material materialOD5;
    [SerializeField] private Material materialOD6;
    /// <summary>
    /// Unit suffix that MelonUpdate appends to the player HP number.
    /// </summary>
    public string hpunit = "%";


    [SerializeField] private TextMeshProUGUI gaugeName;
   
    /// <summary>
    /// Length in seconds of every DOShakePosition on the gauges. It is zero until Init sets it.
    /// </summary>
    private float swingDuration;


    [SerializeField] private GameObject psBossDefeat;
    [SerializeField] private GameObject psBossAppear;
    
    [SerializeField] private Camera cameraEffect;


    /// <summary>
    /// These statics are written by Init from the chart difficulty, so any reader must run after
    /// Init.
    /// </summary>
    public static string scoreName;
    /// <summary>
    /// Inspector color of the damage panel, saved by Init before it clears the panel; MelonDamage
    /// restores it on each hit.
    /// </summary>
    public static Color damagePanelDefaultColor;
    public static Color rankColor;

    public static VertexGradient scoreTextGradient;


    [SerializeField] private ParticleSystem leftGEKI;
    [SerializeField] private ParticleSystem rightGEKI;

    private bool enableConvertPublicVarText = true;
    


    public void Init()
    {
        // Needs GameCtrl.options and GameCtrl.beatmap to be loaded already, since both are read
        // without checks.
        PlayOptions gOption = GameCtrl.options;
        Dictionary<string, string> bmsMeta = GameCtrl.beatmap.Headers;

        // Every gauge shake below uses this 0.04 s duration.
        swingDuration = 0.04f;

        // Gradient shared by the speed, BPM, score and judge labels. It stays semi-white unless
        // the difficulty case below switches it to the dark variant.
        VertexGradient hispeedBonusGradient = KANGEKI.GRAD_SEMI_WHITE;

        // Maps the chart difficulty to a name, a panel color and a title gradient. There is no
        // case 3, so 3 and any other unlisted value fall to the MASTER default.
        switch (GameCtrl.beatmap.Difficulty)
        {
            case 0:
                scoreName = "BASIC";
                rankColor = KANGEKI.COLOR_BASIC;
                scoreTextGradient = KANGEKI.GRAD_WHITE;
                break;
            case 1:
                scoreName = "ADVANCED";
                rankColor = KANGEKI.COLOR_ADVANCED;
                scoreTextGradient = KANGEKI.GRAD_WHITE;
                hispeedBonusGradient = KANGEKI.GRAD_SEMI_DARK;
                break;
            case 2:
                scoreName = "EXPERT";
                rankColor = KANGEKI.COLOR_EXPERT;
                scoreTextGradient = KANGEKI.GRAD_WHITE;
                break;
            case 4:
                scoreName = "LUNATIC";
                rankColor = KANGEKI.COLOR_LUNATIC;
                scoreTextGradient = KANGEKI.GRAD_LUNATIC;
                hispeedBonusGradient = KANGEKI.GRAD_SEMI_DARK;
                break;
            case 5:
                scoreName = "ANOTHER";
                rankColor = KANGEKI.COLOR_NOTE_BLUE;
                scoreTextGradient = KANGEKI.GRAD_WHITE;
                break;
            case 6:
                scoreName = "ULTIMATE";
                rankColor = KANGEKI.COLOR_LUNATIC_DARK_RED;
                scoreTextGradient = KANGEKI.GRAD_ULTIMATE;
                break;
            default:
                scoreName = "MASTER";
                rankColor = KANGEKI.COLOR_MASTER;
                scoreTextGradient = KANGEKI.GRAD_WHITE;
                break;
        }
        // The Dictionary indexer throws if the SUBTITLE key is absent. A non-empty subtitle
        // replaces only the displayed name; the colors picked above stay.
        if (bmsMeta["SUBTITLE"] != "") scoreName = bmsMeta["SUBTITLE"];

        // The scroller gets the name, but the gradient goes on textScoreTitle, the separate label
        // for the same title.
        scrollTMPScoreTitle.SetText(scoreName);
        textScoreTitle.colorGradient = scoreTextGradient;

        textLevel.text = GameCtrl.textLevel;
        textLevelPlus.text = GameCtrl.textLevelPlus;



        scrollTMPTitle.SetText(bmsMeta["TITLE"]);

        // Shows the hi-speed option with one decimal, for example 7.5f gives "7.5".
        textHiSpeed.text = gOption.Speed.ToString("0.0");
        textHiSpeed.colorGradient = hispeedBonusGradient;
        labelBpm.colorGradient = hispeedBonusGradient;
        labelHiSpeed.colorGradient = hispeedBonusGradient;

        
        // Speed is shown as a floored percentage: currentSpd 1.255 gives 125.5, floored to "125%".
        // Update later rewrites this each frame with rounding instead.
        textSpd.text = Mathf.FloorToInt((GameCtrl.currentSpd * 100)).ToString() + "%";

        textSpd.colorGradient = hispeedBonusGradient;
        labelSpd.colorGradient = hispeedBonusGradient;

        // BPM is floored before the pitch factor is applied, so 150.9 BPM at pitch 1.2 gives 150 ×
        // 1.2 = 180.
        int iBpm = Mathf.FloorToInt(GameCtrl.currentBpm);

        // Unchanged pitch keeps the white text and the shared gradient. A higher pitch shows the
        // scaled BPM in magenta and a lower one in cyan. Update rewrites the number from
        // currentBpm alone each frame, while the color set here stays.
        if (gOption.Pitch == 1.0f) {
            textBpm.text = iBpm.ToString("0");
            textBpm.color = Color.white;
            textBpm.colorGradient = hispeedBonusGradient;
        }
        else if (gOption.Pitch > 1.0f) {
            textBpm.text = Mathf.FloorToInt((iBpm * gOption.Pitch)).ToString("0") ;
            textBpm.color = KANGEKI.COLOR_NOTE_MAGENTA;
        }
            else {
            textBpm.text = Mathf.FloorToInt((iBpm * gOption.Pitch)).ToString("0");
            textBpm.color = KANGEKI.COLOR_NOTE_CYAN;
        }

        textTScore.colorGradient = hispeedBonusGradient;
        textBScore.colorGradient = hispeedBonusGradient;
        textKoK.colorGradient = hispeedBonusGradient;
        textKangeki.colorGradient = hispeedBonusGradient;
        textCombo.colorGradient = hispeedBonusGradient;
        textGeki.colorGradient = hispeedBonusGradient;
        textHit.colorGradient = hispeedBonusGradient;
        textMiss.colorGradient = hispeedBonusGradient;
        textOptions.colorGradient = hispeedBonusGradient;


        // The base panel uses the rank color at 95% opacity; the title and jacket panels use it
        // fully opaque.
        Color bgColor = rankColor;
        bgColor.a = 0.95f;
        basePanel.color = bgColor;
        noisePanel.color = Color.white;
        scoreNamePanel.color = rankColor;
        jacketPanel.color = rankColor;

        // The inspector color has to be saved before the panel is made transparent, or MelonDamage
        // would restore a fully clear color.
        damagePanelDefaultColor = damagePanel.color;
        damagePanel.color = new Color(0, 0, 0, 0);
        damagePanelObject.SetActive(false);

        // Fills the player HP text and melon fill from Scorer before play starts.
        MelonUpdate();


        // With no gauge enabled the label is emptied rather than hidden.
        if (gOption.Gauge.IsEnabled)
        {
            gaugeName.text = gOption.Gauge.Title;
        }
        else {
            gaugeName.text = "";
        }

        foreach (GameObject g in pscoreObjects)
        { 
           g.SetActive(gOption.Hidden);
        }
        
        endEffects.SetActive(true);

        // These fill the remaining labels from the current options and Scorer. InitApples also
        // resets the enemy gauges to the cat stage and sets the OD layer materials.
        InitOptionsText();
        InitApples();
        UpdateUIs();
        UpdateGotItem();

        CameraTextUpdate();


        // The on-screen buttons appear only when KANGEKI.iosMode is set.
        virtualButtons.SetActive(KANGEKI.iosMode);
    }


    
    /// <summary>
    /// Runs every frame and rewrites the live timing labels, BPM and speed, overwriting the values
    /// Init placed there.
    /// </summary>
    void Update()
    {
        textMusicTime.text = GameCtrl.playingBGMTime.ToString("0.00");
        textMusicSec.text = GameCtrl.currentJusticeSec.ToString("0.00");
        textMusicBeat.text = GameCtrl.currentJusticeBeat.ToString("0.00");

        textBpm.text = Mathf.FloorToInt(GameCtrl.currentBpm).ToString("0");
        // Unlike Init, this rounds: currentSpd 1.255 gives 125.5, which rounds to "126%".
        textSpd.text = Mathf.RoundToInt((GameCtrl.currentSpd * 100)).ToString() + "%";
    }


    /// <summary>
    /// Copies the scores and judge counts from Scorer into their labels. Nothing here is cached, so
    /// each call shows the counts as they stand.
    /// </summary>
    public void UpdateUIs()
    {
        // Scores are rounded up and formatted with group separators for the current culture, for
        // example 12345.2 becomes "12,346".
        textTScore.text = Mathf.CeilToInt(Scorer.tScore).ToString("N0");
        textBScore.text = Mathf.CeilToInt(Scorer.bScore).ToString("N0");

        if (GameCtrl.options.Hidden)
        {
            // A negative pScore is shown as 0 and is also used as 0 in the rate below.
            int pScore = Mathf.Max(0, Scorer.pScore);

            // A zero or negative maximum would make the division meaningless, so the rate falls
            // back to "0.00%".
            if (Scorer.pMaxScore <= 0)
            {
                textPScoreRate.text = "0.00%";
            }
            else
            {
                // Rate as a percentage with two decimals: pScore 4500 of pMaxScore 6000 gives 0.75
                // × 100 = "75.00%".
                textPScoreRate.text = (Mathf.Max(0, (float)pScore / (float)Scorer.pMaxScore) * 100.0f).ToString("0.00") + "%";
            }

            textPScore.text = pScore.ToString("N0");
            textKoK.text = Scorer.judgeCounts[JudgeType.Knockout].ToString("0");
            textKangeki.text = Scorer.judgeCounts[JudgeType.Kangeki].ToString("0");
        }
        else {
            // Without Hidden, Knockout and Kangeki judgments are merged into the single Kangeki
            // count.
            textKangeki.text = (Scorer.judgeCounts[JudgeType.Knockout] + Scorer.judgeCounts[JudgeType.Kangeki]).ToString("0");
        }

        textCombo.text = Scorer.maxCombo.ToString("0");
        textGeki.text = Scorer.judgeCounts[JudgeType.Geki].ToString("0");
        textHit.text = Scorer.judgeCounts[JudgeType.Hit].ToString("0");
        textMiss.text = Scorer.judgeCounts[JudgeType.Miss].ToString("0");
        textPudding.text = Scorer.judgeCounts[JudgeType.Pudding].ToString("0");
        textDamage.text = Scorer.judgeCounts[JudgeType.Damage].ToString("0");
        textDodge.text = Scorer.judgeCounts[JudgeType.Dodge].ToString("0");
        textGraze.text = Scorer.judgeCounts[JudgeType.Graze].ToString("0");

        // One counter shows cats and bosses defeated together.
        tcatDefeat.text = (Scorer.catDefeat + Scorer.bossDefeat).ToString("0");

    }


    /// <summary>
    /// Fills the enabled-options label and hides the scene object named "Options" when
    /// MakeEnableText returns only the heading text.
    /// </summary>
    void InitOptionsText()
    {
        textOptions.text = GameCtrl.options.MakeEnableText();
        if (textOptions.text == "Enabled Options")
        {
            GameObject.Find("Options").SetActive(false);
        }
    }


    /// <summary>
    /// Fills the deck stat panel for the cat stage. Index 0, 1 and 2 are the left, center and right
    /// cards in all three arrays, so each needs at least three entries. pAttacks and pBoosts are
    /// percentages of a card's base atk.
    /// </summary>
    public void InitDeckText(CardData[] cardProps, int[] pAttacks, int[] pBoosts)
    {
        leftCardPanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProps[0].attribute];
        centerCardPanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProps[1].attribute];
        rightCardPanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProps[2].attribute];

        leftCardUI.Init(cardProps[0], "LEFT");
        // Bonus over base attack, scaled by the side's multiplier: catAtk 1200, atk 1000,
        // leftAtkSP 1.5 gives 300, shown as "(+300)".
        float leftPlusAtk = cardProps[0].catAtk - cardProps[0].atk;
        leftPlus.text = AtkText(leftPlusAtk * Scorer.leftAtkSP);

        centerCardUI.Init(cardProps[1], "CENTER");
        float centerPlusAtk = cardProps[1].catAtk - cardProps[1].atk;
        centerPlus.text = AtkText(centerPlusAtk * Scorer.centerAtkSP);

        rightCardUI.Init(cardProps[2], "RIGHT");
        float rightPlusAtk = cardProps[2].catAtk - cardProps[2].atk;
        rightPlus.text = AtkText(rightPlusAtk * Scorer.rightAtkSP);

        leftBaseAtk.text = cardProps[0].atk.ToString("0");
        centerBaseAtk.text = cardProps[1].atk.ToString("0");
        rightBaseAtk.text = cardProps[2].atk.ToString("0");

        // Attack share is base atk × percentage / 100 × side multiplier: atk 1000, pAttacks 20,
        // multiplier 1 gives "200".
        leftAttack.text = ((cardProps[0].atk * pAttacks[0] / 100.0f) * Scorer.leftAtkSP).ToString("0");
        centerAttack.text = ((cardProps[1].atk * pAttacks[1] / 100.0f) * Scorer.centerAtkSP).ToString("0");
        rightAttack.text = ((cardProps[2].atk * pAttacks[2] / 100.0f) * Scorer.rightAtkSP).ToString("0");

        leftBoost.text = ((cardProps[0].atk * pBoosts[0] / 100.0f)).ToString("0");
        centerBoost.text = ((cardProps[1].atk * pBoosts[1] / 100.0f)).ToString("0");
        rightBoost.text = ((cardProps[2].atk * pBoosts[2] / 100.0f)).ToString("0");

        // Attribute bonus is base atk × attrCoe / 100, with no side multiplier.
        leftAttr.text = (cardProps[0].atk * ((cardProps[0].attrCoe) / 100.0f)).ToString("0");
        centerAttr.text = (cardProps[1].atk * ((cardProps[1].attrCoe) / 100.0f)).ToString("0");
        rightAttr.text = (cardProps[2].atk * ((cardProps[2].attrCoe) / 100.0f)).ToString("0");

        leftSlash.text = Scorer.slashValues[0].ToString("0");
        centerSlash.text = Scorer.slashValues[1].ToString("0");
        rightSlash.text = Scorer.slashValues[2].ToString("0");

        leftTotalAtk.text = (cardProps[0].catAtk * Scorer.leftAtkSP).ToString("0");
        centerTotalAtk.text = (cardProps[1].catAtk * Scorer.centerAtkSP).ToString("0");
        rightTotalAtk.text = (cardProps[2].catAtk * Scorer.rightAtkSP).ToString("0");

        // The deck total adds the three catAtk values without the side multipliers, unlike the
        // per-side totals above.
        totalAtk.text = (cardProps[0].catAtk + cardProps[1].catAtk + cardProps[2].catAtk).ToString("0");

        totalHeal.text = ((float)Scorer.healRatio / 100.0f).ToString("0");
    }


    /// <summary>
    /// Wraps a signed value in parentheses and adds "+" for zero and positive values, so 300 gives
    /// "(+300)" and -150 gives "(-150)".
    /// </summary>
    string AtkText(float value)
    {
        if (value < 0)
        {
            return "(" + value.ToString("0") + ")";
        }
        else
        {
            return "(+" + value.ToString("0") + ")";
        }
    }


    /// <summary>
    /// Rewrites only the bonus, attack, boost and total labels using bossAtk. Base, attribute,
    /// slash, deck total and heal keep what InitDeckText wrote, so InitDeckText should run first.
    /// </summary>
    public void BossDeckText(CardData[] cardProps, int[] pAttacks, int[] pBoosts)
    {
        float leftPlusAtk = cardProps[0].bossAtk - cardProps[0].atk;
        float centerPlusAtk = cardProps[1].bossAtk - cardProps[1].atk;
        float rightPlusAtk = cardProps[2].bossAtk - cardProps[2].atk;

        leftPlus.text = AtkText(leftPlusAtk * Scorer.leftAtkSP);
        centerPlus.text = AtkText(centerPlusAtk * Scorer.centerAtkSP);
        rightPlus.text = AtkText(rightPlusAtk * Scorer.rightAtkSP);

        leftAttack.text = ((cardProps[0].atk * pAttacks[0] / 100.0f) * Scorer.leftAtkSP).ToString("0");
        centerAttack.text = ((cardProps[1].atk * pAttacks[1] / 100.0f) * Scorer.centerAtkSP).ToString("0");
        rightAttack.text = ((cardProps[2].atk * pAttacks[2] / 100.0f) * Scorer.rightAtkSP).ToString("0");

        leftBoost.text = ((cardProps[0].atk * pBoosts[0] / 100.0f)).ToString("0");
        centerBoost.text = ((cardProps[1].atk * pBoosts[1] / 100.0f)).ToString("0");
        rightBoost.text = ((cardProps[2].atk * pBoosts[2] / 100.0f)).ToString("0");

        leftTotalAtk.text = (cardProps[0].bossAtk * Scorer.leftAtkSP).ToString("0");
        centerTotalAtk.text = (cardProps[1].bossAtk * Scorer.centerAtkSP).ToString("0");
        rightTotalAtk.text = (cardProps[2].bossAtk * Scorer.rightAtkSP).ToString("0");
    }


    /// <summary>
    /// Same as BossDeckText but with odAtk, for the OD stage.
    /// </summary>
    public void ODDeckText(CardData[] cardProps, int[] pAttacks, int[] pBoosts)
    {
        float leftPlusAtk = cardProps[0].odAtk - cardProps[0].atk;
        float centerPlusAtk = cardProps[1].odAtk - cardProps[1].atk;
        float rightPlusAtk = cardProps[2].odAtk - cardProps[2].atk;

        leftPlus.text = AtkText(leftPlusAtk * Scorer.leftAtkSP);
        centerPlus.text = AtkText(centerPlusAtk * Scorer.centerAtkSP);
        rightPlus.text = AtkText(rightPlusAtk * Scorer.rightAtkSP);

        leftAttack.text = ((cardProps[0].atk * pAttacks[0] / 100.0f) * Scorer.leftAtkSP).ToString("0");
        centerAttack.text = ((cardProps[1].atk * pAttacks[1] / 100.0f) * Scorer.centerAtkSP).ToString("0");
        rightAttack.text = ((cardProps[2].atk * pAttacks[2] / 100.0f) * Scorer.rightAtkSP).ToString("0");

        leftBoost.text = ((cardProps[0].atk * pBoosts[0] / 100.0f)).ToString("0");
        centerBoost.text = ((cardProps[1].atk * pBoosts[1] / 100.0f)).ToString("0");
        rightBoost.text = ((cardProps[2].atk * pBoosts[2] / 100.0f)).ToString("0");

        leftTotalAtk.text = (cardProps[0].odAtk * Scorer.leftAtkSP).ToString("0");
        centerTotalAtk.text = (cardProps[1].odAtk * Scorer.centerAtkSP).ToString("0");
        rightTotalAtk.text = (cardProps[2].odAtk * Scorer.rightAtkSP).ToString("0");
    }

    /// <summary>
    /// Each catGard entry is a damage multiplier. The cut rate shows its complement as a
    /// percentage, and the damage rows scale BASE_DAMAGE by 1, 2 and 3 hits. For example, 0.8 shows
    /// "20.00%" cut and 0.8 × BASE_DAMAGE.
    /// </summary>
    public void CatDamageCutText(float[] catGard) {
        cutrate1.text = ((1.0f - catGard[0]) * 100.0f).ToString("0.00") + "%";
        cutrate2.text = ((1.0f - catGard[1]) * 100.0f).ToString("0.00") + "%";
        cutrate3.text = ((1.0f - catGard[2]) * 100.0f).ToString("0.00") + "%";

        damage1.text = (KANGEKI.BASE_DAMAGE * catGard[0]).ToString("0.00") + "%";
        damage2.text = (KANGEKI.BASE_DAMAGE * 2 * catGard[1]).ToString("0.00") + "%";
        damage3.text = (KANGEKI.BASE_DAMAGE * 3 * catGard[2]).ToString("0.00") + "%";
    }


    /// <summary>
    /// Same layout as CatDamageCutText, fed with the boss guard multipliers; it overwrites the same
    /// six labels.
    /// </summary>
    public void BossDamageCutText(float[] bossGard)
    {
        cutrate1.text = ((1.0f - bossGard[0]) * 100.0f).ToString("0.00") + "%";
        cutrate2.text = ((1.0f - bossGard[1]) * 100.0f).ToString("0.00") + "%";
        cutrate3.text = ((1.0f - bossGard[2]) * 100.0f).ToString("0.00") + "%";

        damage1.text = (KANGEKI.BASE_DAMAGE * bossGard[0]).ToString("0.00") + "%";
        damage2.text = (KANGEKI.BASE_DAMAGE * 2 * bossGard[1]).ToString("0.00") + "%";
        damage3.text = (KANGEKI.BASE_DAMAGE * 3 * bossGard[2]).ToString("0.00") + "%";
    }

    /// <summary>
    /// prop.attr indexes the attribute color table and also selects the icon, which is borrowed
    /// from leftCardUI's lookup.
    /// </summary>
    public void SetBossProp(BossInfo prop)
    {
        textBossName.color = KANGEKI.CARD_ATTRIBUTE_COLORS[prop.attr];
        textBossLv.color = KANGEKI.CARD_ATTRIBUTE_COLORS[prop.attr];

        textBossName.text = prop.name;
        bossAttrIcon.sprite = leftCardUI.GetAttributeIcon(prop.attr);
        bossAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[prop.attr];
        textBossLv.text = "LV." + prop.level.ToString("0");
    }


    /// <summary>
    /// Puts the enemy gauges back to the cat stage: full fills, 100% texts and 0% OD, with only the
    /// cat gauge's parent shown.
    /// </summary>
    void InitApples()
    {
        catApple.fillAmount = 1.0f;
        bossApple.fillAmount = 1.0f;
        odBefore.fillAmount = 1.0f;

        textCatHp.text = "100%";
        textBossHp.text = "100%";
        textOD.text = "0.00%";


        // textオブジェクトを持っているオブジェクトをアクティブにする
        catBase.parent.gameObject.SetActive(true);
        bossBase.parent.gameObject.SetActive(false);
        odBase.parent.gameObject.SetActive(false);
        ODAppleInit();
    }

    /// <summary>
    /// Switches the visible gauge from the cat to the boss; the particle component is looked up on
    /// every call.
    /// </summary>
    public void AppearBoss()
    {
        catBase.parent.gameObject.SetActive(false);
        bossBase.parent.gameObject.SetActive(true);

        psBossAppear.GetComponent<ParticleSystem>().Play();

    }


    /// <summary>
    /// Switches from the boss gauge to the OD gauge. UpdateApples sends updates here once
    /// GameCtrl.isODTime is set.
    /// </summary>
    public void StartODTime()
    {
        bossBase.parent.gameObject.SetActive(false);
        odBase.parent.gameObject.SetActive(true);

    }


    public void AppleBomb()
    {
        psBossDefeat.GetComponent<ParticleSystem>().Play();
    }


    /// <summary>
    /// The text is playerHp / 100, floored, plus hpunit, so 7550 gives "75%". The fill is 1 minus
    /// the HP ratio, so the melon fills as HP is lost.
    /// </summary>
    public void MelonUpdate()
    {
        textPlayerHp.text = Mathf.FloorToInt((Scorer.playerHp / 100.0f)).ToString("0") + hpunit;
        melon.fillAmount = 1.0f - (Scorer.playerHp / Scorer.playerMaxHp);
    }


    public void CatAppleUpdate()
    {
        // Remaining fraction: catHp 2000 with catDamage 500 gives 1500 / 2000 = 0.75, shown as
        // "75%" and as a 0.75 fill.
        float catHp = (float)(Scorer.catHp - Scorer.catDamage) / (float)Scorer.catHp;
        textCatHp.text = (catHp*100).ToString("0") + "%";
        catApple.fillAmount = catHp;
        // Resetting to the anchor before shaking makes a new shake start from rest, not from an
        // offset left by an unfinished earlier one.
        catBase.anchoredPosition = Vector3.zero;

        catBase.DOShakePosition(swingDuration, 10f);

    }


    /// <summary>
    /// Same calculation and shake as the cat gauge, using the boss HP and damage.
    /// </summary>
    public void BossAppleUpdate()
    {
        float bossHp = (float)(Scorer.bossHp - Scorer.bossDamage) / (float)Scorer.bossHp;
        textBossHp.text = (bossHp * 100).ToString("0") + "%";
        bossApple.fillAmount = bossHp;
        bossBase.anchoredPosition = Vector3.zero;
        bossBase.DOShakePosition(swingDuration, 10f);
    }

    // OD Apple
    public void ODUpdate()
    {
        
        // Reduces the OD total to its part within the current 100, for example 250.5 becomes 50.5.
        // A value already below 100 is left unchanged.
        float odHp = Scorer.totalOD;
        while(odHp >= 100.0f){
            odHp -= 100.0f;
        }
        // Totals above 1000 drop the decimals so the text stays short; lower totals show two.
        if (Scorer.totalOD > 1000.0f) {
            textOD.text = Scorer.totalOD.ToString("0") + "%";
        } else {
            textOD.text = Scorer.totalOD.ToString("0.00") + "%";
        }
        // The top layer drains as OD fills: 50.5 within the current hundred gives a fill of 1 −
        // 0.505 = 0.495.
        odBefore.fillAmount = 1.0f - (odHp / 100.0f);
        odBase.anchoredPosition = Vector3.zero;
        odBase.DOShakePosition(swingDuration, 10f);
    }

    // OD Apple
    public void ODAppleInit()
    {
        // At the start the top layer uses the stage 0 look and the layer beneath uses stage 1.
        odBefore.material = GetODMaterial(0);
        odAfter.material = GetODMaterial(1);

        odBefore.color = GetODColor(0);
        odAfter.color = GetODColor(1);
    }

    // OD Apple
    public void ODAppleUpdate()
    {
        // Moves the layer pair forward with the defeat count: with bossDefeat 2, the top layer
        // takes stage 1 and the one beneath takes stage 2. At bossDefeat 0 the top index is −1,
        // which both lookups send to their default case.
        odBefore.material = GetODMaterial(Scorer.bossDefeat - 1);
        odAfter.material = GetODMaterial(Scorer.bossDefeat);

        odBefore.color = GetODColor(Scorer.bossDefeat -1);
        odAfter.color = GetODColor(Scorer.bossDefeat);
    }


    /// <summary>
    /// Sends a gauge refresh to the active stage. OD time is checked first, so it wins even if the
    /// boss flag is still set.
    /// </summary>
    public void UpdateApples()
    {
        if (GameCtrl.isODTime) {
            ODUpdate();
        }
        else {
            if (GameCtrl.isBossTime)
            {
                BossAppleUpdate();
            }
            else {
                CatAppleUpdate();
            }
        }
    }


    public void UpdateGotItem()
    {
        textGotMoney.text = Scorer.moneyCount.ToString("0");
        textGotJuwel.text = Scorer.jewelCount.ToString("0");
    }


    /// <summary>
    /// Plays the two side particle bursts together.
    /// </summary>
    public void GEKIEffect()
    {
        leftGEKI.Play();
        rightGEKI.Play();
    }


    /// <summary>
    /// Shows the lose banner by growing its Y scale from 0 to 1 over 0.6 s with an elastic
    /// overshoot, and plays its particles.
    /// </summary>
    public void Lose()
    {
        lose.SetActive(true);
        lose.transform.localScale = new Vector3(1, 0, 1);
        lose.transform.DOScaleY(1.0f, 0.6f).SetEase(Ease.OutElastic);

        psLose.Play();
    }


    /// <summary>
    /// Same entrance as Lose, for the win banner.
    /// </summary>
    public void Win()
    {
        win.SetActive(true);
        win.transform.localScale = new Vector3(1, 0, 1);
        win.transform.DOScaleY(1.0f, 0.6f).SetEase(Ease.OutElastic);

        psWin.Play();
    }


    public void CloseWinLose()
    {
        if (lose.activeSelf)
        {
            win.transform.DOMoveY(-460.0f, 0.3f).SetEase(Ease.InCubic);
            // The banner is deactivated only when its collapse tween completes, so it stays
            // visible for the full 0.3 s.
            lose.transform.DOScaleY(0, 0.3f).SetEase(Ease.OutQuad).OnComplete(()=>
            {
                lose.SetActive(false);
            });
        }

        if (win.activeSelf)
        {
            // The win banner spins 1080° on Z while its Y scale collapses over 0.3 s, then it is
            // deactivated.
            win.transform.DORotate(new Vector3(0, 0, 1080), 0.3f, RotateMode.Fast).SetEase(Ease.OutQuad);
            win.transform.DOScaleY(0, 0.3f).SetEase(Ease.OutQuad).OnComplete(()=>
            {
                win.SetActive(false);
            });
        }
    }

    /// <summary>
    /// The banner starts collapsed on X and opens after a 0.6 s delay. OnStart fires when the
    /// delayed tween begins, so the particles start together with the banner rather than at the
    /// call.
    /// </summary>
    public void FullPudding()
    {
        fullPudding.SetActive(true);
        fullPudding.transform.localScale = new Vector3(0, 1, 1);
        fullPudding.transform.DOScaleX(1.0f, 0.8f).SetEase(Ease.OutElastic).SetDelay(0.6f).OnStart(()=>{
            FullPuddingPlay();
        });
    }

    /// <summary>
    /// Same entrance as FullPudding with a 1.2 s delay, so it follows that banner when both are
    /// shown.
    /// </summary>
    public void NoDamage()
    {
        noDamage.SetActive(true);
        noDamage.transform.localScale = new Vector3(0, 1, 1);
        noDamage.transform.DOScaleX(1.0f, 0.8f).SetEase(Ease.OutElastic).SetDelay(1.2f).OnStart(()=>{
            NoDamagePlay();
        });

    }

    /// <summary>
    /// Only "KANGEKI", "GEKI" and "FULLCOMBO" show the banner. Any other rank returns before it is
    /// activated or the particles play.
    /// </summary>
    public void AllKangeki(string rank)
    {
        switch (rank)
        {
            case "KANGEKI":
                textAllKangeki.text = "ALL KANGEKI";
                textAllKangeki.colorGradient = KANGEKI.GRAD_KANGEKI;
                break;
            case "GEKI":
                textAllKangeki.text = "ALL GEKI";
                textAllKangeki.colorGradient = KANGEKI.GRAD_GEKI;
                break;
            case "FULLCOMBO":
                textAllKangeki.text = "FULL COMBO";
                textAllKangeki.colorGradient = KANGEKI.GRAD_HIT;
                break;
            default: 
                return;
        }

        allKangeki.SetActive(true);
        allKangeki.transform.localScale = new Vector3(0, 1, 1);
        allKangeki.transform.DOScaleX(1.0f, 0.7f).SetEase(Ease.OutBounce);

        psAllKangeki.Play();
        psAllKangekiBack.Play();

    }

    /// <summary>
    /// Hides the three result banners and stops all six particle systems, including those started
    /// by FullPudding and NoDamage.
    /// </summary>
    public void AllKangekiOff()
    { 
        allKangeki.SetActive(false);

        psAllKangeki.Stop();
        psAllKangekiBack.Stop();
        psFullPudding.Stop();
        psFullPuddingBack.Stop();
        psNoDamage.Stop();
        psNoDamageBack.Stop();

        fullPudding.SetActive(false);
        noDamage.SetActive(false);
    }

    /// <summary>
    /// Clears the same banners and particles as AllKangekiOff, hiding the objects before stopping
    /// the particles.
    /// </summary>
    public void UnFanfare()
    {
        allKangeki.SetActive(false);
        fullPudding.SetActive(false);
        noDamage.SetActive(false);

        psAllKangeki.Stop();
        psAllKangekiBack.Stop();
        psFullPudding.Stop();
        psFullPuddingBack.Stop();
        psNoDamage.Stop();
        psNoDamageBack.Stop();
    }



    void FullPuddingPlay()
    {
        psFullPudding.Play();
        psFullPuddingBack.Play();
    }

    void NoDamagePlay()
    {
        psNoDamage.Play();
        psNoDamageBack.Play();
        
    }

    public void AllGeki()
    {

    }

    public void FullCombo()
    {

    }

    /// <summary>
    /// These set the totals shown next to the live timing values that Update writes.
    /// </summary>
    public void SetMusicMaxSec(float sec)
    {
        textMusicMaxSec.text = sec.ToString("0.00");
    }


    public void SetMusicMaxBeat(float beat)
    {
        textMusicMaxBeat.text = beat.ToString("0.00");
    }


    public void SetMusicMaxTime(float time)
    {
        textMusicMaxTime.text = time.ToString("0.00");
    }

    // OD Apple
    Color GetODColor(int defeat)
    {
        string colorCode;
        switch (defeat)
        {
            case 0:
                colorCode = "#262329";
                break;
            case 1:
                colorCode = "#432A03";
                break;
            case 2:
                colorCode = "#768082";
                break;
            case 3:
                colorCode = "#907450";
                break;
            case 4:
                colorCode = "#6F6C5B";
                break;
            default:
                colorCode = "#7E7E7E";
                break;
        }

        Color color = Color.black;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    // OD Apple
    Material GetODMaterial(int defeat)
    {
        switch (defeat)
        {
            case 0:
                return materialOD0;
            case 1:
                return materialOD1;
            case 2:
                return materialOD2;
            case 3:
                return materialOD3;
            case 4:
                return materialOD4;
            default:
                return materialOD5;
        }
    }

    /// <summary>
    /// Flashes the melon red and tweens it to the dark color over 0.45 s. It also restores the
    /// damage overlay to its saved color, shows it, and fades it out over 0.3 s before deactivating
    /// it.
    /// </summary>
    public void MelonDamage()
    {
        melon.color = Color.red;
        melon.DOColor(KANGEKI.COLOR_DARK, 0.45f);
        melonBase.DOShakePosition(swingDuration, 10f);

        damagePanel.color = damagePanelDefaultColor;
        damagePanelObject.SetActive(true);
        damagePanel.DOFade(0.0f, 0.3f).OnComplete(()=>{
            damagePanelObject.SetActive(false);
        });
    }



    /// <summary>
    /// The camera labels show play option values: scroll distance with no decimals, Delay minus 1.0
    /// (so 1.0 shows "0.0"), and the two judge windows with one decimal.
    /// </summary>
    public void CameraTextUpdate()
    {
        textCameraAngle.text = GameCtrl.options.ScrollDistance.ToString("0"); ;
        textCameraPosX.text = (GameCtrl.options.Delay - 1.0f).ToString("0.0");
        textCameraPosY.text = GameCtrl.options.JudgeWindowPositive.ToString("0.0");
        textCameraPosZ.text = GameCtrl.options.JudgeWindowNegative.ToString("0.0");
    }



    /// <summary>
    /// Shifts each character up by 0xFEE0, which moves printable ASCII into the Unicode fullwidth
    /// forms block: 'A' (0x41) becomes 0xFF21. Because the result starts as null and is built by
    /// concatenation, an empty input returns null.
    /// </summary>
    public static string ConvertToFullWidth(string halfWidthStr)
    {
        string fullWidthStr = null;
        for (int i = 0; i < halfWidthStr.Length; i++)
        {
            fullWidthStr=fullWidthStr+((char)(halfWidthStr[i]+0xFEE0)).ToString();
        }
        return fullWidthStr;
    }
}
