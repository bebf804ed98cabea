/*
 * Fills in and animates the result screen shown after a play. Init reads static state from Scorer,
 * GameCtrl, UICtrl and InputCtrl and writes it into the serialized text, image and material slots:
 * judgement counts with percentages, the technical score split across two texts, platinum rate,
 * best-record badges, trophies, rewards, per-side damage, judge-time rates, button counts and
 * graphs. Init also sets the root scale to zero, so it runs before Open, which tweens the root in,
 * flattens three sub-panels and starts two spinning star circles. Close restores those scales for
 * the next Open, and SwitchFrontBack flips the front and back panels.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ResultCtrl : MonoBehaviour
{
    [SerializeField] private GameCtrl gameCtrl = null;
    [SerializeField] private Scorer scorer = null;
    [SerializeField] private ResultPanelCtrl panelCtrl = null;
    [SerializeField] private RecordGraph recordGraph = null;
    [SerializeField] private TrophyCtrl trophyCtrl = null;
    [SerializeField] private GameObject baseResult = null;
    [SerializeField] private GameObject baseScores = null;
    [SerializeField] private GameObject baseOptions = null;
    [SerializeField] private GameObject baseMusicInfo = null;
    [SerializeField] private GameObject circleStar1 = null;
    [SerializeField] private GameObject circleStar2 = null;
    [SerializeField] private GameObject panelFront = null;
    [SerializeField] private GameObject panelBack = null;
    [SerializeField] private TextMeshProUGUI textTitle = null;
    [SerializeField] private TextMeshProUGUI textLevel = null;
    [SerializeField] private TextMeshProUGUI textLevelPlus = null;
    [SerializeField] private TextMeshProUGUI textScoreTitle = null;
    [SerializeField] private TextMeshProUGUI textGauge = null;
    [SerializeField] private UnityEngine.UI.Image panelScoreTitle = null;
    [SerializeField] private UnityEngine.UI.Image panelJacketBase = null;
    [SerializeField] private UnityEngine.UI.RawImage jacket = null;
    /// <summary>
    /// Fields starting with v receive counts or values in Init, while fields starting with p
    /// receive the matching bracketed percentage, such as "(45.00%)".
    /// </summary>
    [SerializeField] private TextMeshProUGUI vKoK = null;
    [SerializeField] private TextMeshProUGUI vKangeki = null;
    [SerializeField] private TextMeshProUGUI vGeki = null;
    [SerializeField] private TextMeshProUGUI vHit = null;
    [SerializeField] private TextMeshProUGUI vMiss = null;
    [SerializeField] private TextMeshProUGUI vCombo = null;
    [SerializeField] private TextMeshProUGUI vMaxCombo = null;
    [SerializeField] private TextMeshProUGUI vPudding = null;
    [SerializeField] private TextMeshProUGUI vMaxPudding = null;
    [SerializeField] private TextMeshProUGUI vDodge = null;
    [SerializeField] private TextMeshProUGUI vGraze = null;
    [SerializeField] private TextMeshProUGUI vDamage = null;
    [SerializeField] private TextMeshProUGUI vMaxTapioca = null;
    [SerializeField] private TextMeshProUGUI pKoK = null;
    [SerializeField] private TextMeshProUGUI pKangeki = null;
    [SerializeField] private TextMeshProUGUI pGeki = null;
    [SerializeField] private TextMeshProUGUI pHit = null;
    [SerializeField] private TextMeshProUGUI pMiss = null;
    [SerializeField] private TextMeshProUGUI pCombo = null;
    [SerializeField] private TextMeshProUGUI pPudding = null;
    [SerializeField] private TextMeshProUGUI pDodge = null;
    [SerializeField] private TextMeshProUGUI pGraze = null;
    [SerializeField] private TextMeshProUGUI pDamage = null;
    [SerializeField] private TextMeshProUGUI bestTScore = null;
    [SerializeField] private TextMeshProUGUI bestTScore2 = null;
    [SerializeField] private TextMeshProUGUI bestPScore = null;
    [SerializeField] private GameObject newTScore = null;
    [SerializeField] private GameObject newTScore2 = null;
    [SerializeField] private GameObject newPRate = null;
    [SerializeField] private GameObject nomalScores = null;
    [SerializeField] private GameObject platinumScores = null;
    [SerializeField] private GameObject[] pStars = null;
    [SerializeField] private TextMeshProUGUI vTechnicalScore = null;
    /// <summary>
    /// The floored technical score is split across these two texts: First3 holds the part above the
    /// last four digits, Last4 the zero-padded last four digits.
    /// </summary>
    [SerializeField] private TextMeshProUGUI vTechnicalScoreFirst3 = null;
    [SerializeField] private TextMeshProUGUI vTechnicalScoreLast4 = null;
    [SerializeField] private TextMeshProUGUI vPTechnicalScore = null;
    [SerializeField] private TextMeshProUGUI vPScore = null;
    [SerializeField] private TextMeshProUGUI vPMaxScore = null;
    [SerializeField] private TextMeshProUGUI vPScoreRate = null;
    [SerializeField] private TextMeshProUGUI vBattleScore = null;
    [SerializeField] private TextMeshProUGUI vBattleScoreBack = null;
    [SerializeField] private TextMeshProUGUI vOverDamage = null;
    [SerializeField] private TextMeshProUGUI vDefeat = null;
    [SerializeField] private Material materialEpiRainbow = null;
    [SerializeField] private Material materialTroGeki = null;
    [SerializeField] private Material materialTroFull = null;
    [SerializeField] private TRank tRank = null;
    [SerializeField] private ODRank odRank = null;
    [SerializeField] private Material materialSSS = null;
    [SerializeField] private Material materialSSSRainbow = null;
    [SerializeField] private TextMeshProUGUI vJewelDrop = null;
    [SerializeField] private TextMeshProUGUI vJewelRun = null;
    [SerializeField] private TextMeshProUGUI vJewelBonus = null;
    [SerializeField] private TextMeshProUGUI vJewelBoost = null;
    [SerializeField] private TextMeshProUGUI vGotJewel = null;
    [SerializeField] private TextMeshProUGUI vGotMoney = null;
    [SerializeField] private Transform barParent = null;
    [SerializeField] private GameObject barBase = null;
    [SerializeField] private Transform lifeChartParent = null;
    [SerializeField] private GameObject puiLine = null;
    [SerializeField] private GameObject[] judgeTimeBars = null;
    [SerializeField] private TextMeshProUGUI vJust = null;
    [SerializeField] private TextMeshProUGUI vFast = null;
    [SerializeField] private TextMeshProUGUI vLate = null;
    [SerializeField] private TextMeshProUGUI pJust = null;
    [SerializeField] private TextMeshProUGUI pFast = null;
    [SerializeField] private TextMeshProUGUI pLate = null;
    [SerializeField] private TextMeshProUGUI vAverage = null;
    [SerializeField] private UnityEngine.UI.RawImage iLeftDamage = null;
    [SerializeField] private UnityEngine.UI.RawImage iCenterDamage = null;
    [SerializeField] private UnityEngine.UI.RawImage iRightDamage = null;
    [SerializeField] private TextMeshProUGUI vLeftDamage = null;
    [SerializeField] private TextMeshProUGUI vCenterDamage = null;
    [SerializeField] private TextMeshProUGUI vRightDamage = null;
    [SerializeField] private TextMeshProUGUI pLeftDamage = null;
    [SerializeField] private TextMeshProUGUI pCenterDamage = null;
    [SerializeField] private TextMeshProUGUI pRightDamage = null;
    [SerializeField] private TextMeshProUGUI vMacaron = null;
    [SerializeField] private TextMeshProUGUI vMacaronHold = null;
    [SerializeField] private TextMeshProUGUI vSide = null;
    [SerializeField] private TextMeshProUGUI vSideHold = null;
    [SerializeField] private TextMeshProUGUI vFlick = null;
    [SerializeField] private TextMeshProUGUI vRed1 = null;
    [SerializeField] private TextMeshProUGUI vRed2 = null;
    [SerializeField] private TextMeshProUGUI vGreen1 = null;
    [SerializeField] private TextMeshProUGUI vGreen2 = null;
    [SerializeField] private TextMeshProUGUI vBlue1 = null;
    [SerializeField] private TextMeshProUGUI vBlue2 = null;
    [SerializeField] private TextMeshProUGUI vLeft = null;
    [SerializeField] private TextMeshProUGUI vRight = null;
    [SerializeField] private TextMeshProUGUI vMenu1 = null;
    [SerializeField] private TextMeshProUGUI vMenu2 = null;
    [SerializeField] private TextMeshProUGUI vLever = null;
    [SerializeField] private TextMeshProUGUI[] vJudgeTimeValues = null;
    [SerializeField] private TextMeshProUGUI textPermitted = null;
    private float lowerBound = 100f;
    private float upperBound = 250f;
    /// <summary>
    /// Read and flipped by SwitchFrontBack; Init sets it back to true for each new result.
    /// </summary>
    private bool isFrontShown = true;

    /// <summary>
    /// The win flag only affects the jewel run and bonus rows. Everything else comes from static
    /// fields on other classes, apart from the serialized scorer used for the aggregation check
    /// before the graphs.
    /// </summary>
    public void Init(bool win = true)
    {
        // Zero scale is the starting point for Open's DOScale to one, which makes the whole result
        // grow in.
        baseResult.transform.localScale = Vector3.zero;
        isFrontShown = true;
        var bsg = GameCtrl.beatmap.Headers;
        textTitle.text = bsg["TITLE"];
        textScoreTitle.text = UICtrl.scoreName;
        textScoreTitle.colorGradient = UICtrl.scoreTextGradient;
        panelScoreTitle.color = UICtrl.rankColor;
        panelJacketBase.color = UICtrl.rankColor;
        panelCtrl.SetFrameColor(UICtrl.rankColor);
        jacket.texture = GameCtrl.jacketTexture;
        iLeftDamage.texture = GameCtrl.textureLeft;
        iCenterDamage.texture = GameCtrl.textureCenter;
        iRightDamage.texture = GameCtrl.textureRight;
        textScoreTitle.text = UICtrl.scoreName;
        textLevel.text = GameCtrl.textLevel;
        textLevelPlus.text = GameCtrl.textLevelPlus;
        // Judgement counts are looked up by JudgeType, and the same table feeds both the counts
        // and the percentages below.
        var jc = Scorer.judgeCounts;
        int kangekiCount = 0;
        // With Hidden on, KoK gets its own row and the Kangeki row counts only Kangeki. With Hidden off,
        // KoK judgements are folded into Kangeki, and vKoK is left as it was.
        if (GameCtrl.options.Hidden)
        {
            kangekiCount = jc[JudgeType.Kangeki];
            vKoK.text = jc[JudgeType.Knockout].ToString("N0");
        }
        else
        {
            kangekiCount = jc[JudgeType.Knockout] + jc[JudgeType.Kangeki];
        }
        // N0 adds group separators and no decimals, so 1234 shows as "1,234" in an English
        // culture.
        vKangeki.text = kangekiCount.ToString("N0");
        vGeki.text = jc[JudgeType.Geki].ToString("N0");
        vHit.text = jc[JudgeType.Hit].ToString("N0");
        vMiss.text = jc[JudgeType.Miss].ToString("N0");
        vPudding.text = jc[JudgeType.Pudding].ToString("N0");
        vDodge.text = jc[JudgeType.Dodge].ToString("N0");
        vGraze.text = jc[JudgeType.Graze].ToString("N0");
        vDamage.text = jc[JudgeType.Damage].ToString("N0");
        vCombo.text = Scorer.maxCombo.ToString("N0");
        // The totals are shown as denominators with a "/ " prefix next to the achieved values.
        vMaxCombo.text = "/ " + Scorer.totalCombo.ToString("N0");
        vMaxPudding.text = "/ " + Scorer.totalPudding.ToString("N0");
        var tt = Scorer.totalTapioca;
        vMaxTapioca.text = "/ " + tt.ToString("N0");
        // With no combo notes, the six combo-based percentages are written as fixed zero text
        // instead of dividing by zero.
        if (Scorer.totalCombo == 0)
        {
            pKoK.text = "(0.00%)";
            pKangeki.text = "(0.00%)";
            pGeki.text = "(0.00%)";
            pHit.text = "(0.00%)";
            pMiss.text = "(0.00%)";
            pCombo.text = "(0.00%)";
        }
        else
        {
            // Each rate is count / totalCombo * 100 with two decimals, so 450 Geki out of 1000
            // gives "(45.00%)". Kangeki uses kangekiCount, so with Hidden off it includes the KoK
            // judgements.
            pKoK.text = "(" + (jc[JudgeType.Knockout] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pKangeki.text = "(" + (kangekiCount / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pGeki.text = "(" + (jc[JudgeType.Geki] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pHit.text = "(" + (jc[JudgeType.Hit] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pMiss.text = "(" + (jc[JudgeType.Miss] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pCombo.text = "(" + (Scorer.maxCombo / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pGeki.text = "(" + (jc[JudgeType.Geki] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pHit.text = "(" + (jc[JudgeType.Hit] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pMiss.text = "(" + (jc[JudgeType.Miss] / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
            pCombo.text = "(" + (Scorer.maxCombo / (float)Scorer.totalCombo * 100f).ToString("0.00") + "%)";
        }
        // Pudding rate uses its own total, with the same zero guard.
        if (Scorer.totalPudding == 0)
        {
            pPudding.text = "(0.00%)";
        }
        else
        {
            pPudding.text = "(" + (jc[JudgeType.Pudding] / (float)Scorer.totalPudding * 100f).ToString("0.00") + "%)";
        }
        // Dodge, Graze and Damage are all rates of the tapioca total tt, so they are zeroed
        // together when tt is 0.
        if (tt == 0)
        {
            pDodge.text = "(0.00%)";
            pGraze.text = "(0.00%)";
            pDamage.text = "(0.00%)";
        }
        else
        {
            pDodge.text = "(" + (jc[JudgeType.Dodge] / (float)tt * 100f).ToString("0.00") + "%)";
            pGraze.text = "(" + (jc[JudgeType.Graze] / (float)tt * 100f).ToString("0.00") + "%)";
            pDamage.text = "(" + (jc[JudgeType.Damage] / (float)tt * 100f).ToString("0.00") + "%)";
        }
        // The float score is floored once, and this integer is used for the split text, the
        // platinum panel and the best-score comparison.
        var tScore = Mathf.FloorToInt(Scorer.tScore);
        // Below 10000 the whole number goes in Last4 and First3 is blank, so 9876 shows only
        // "9876".
        if (tScore < 10000)
        {
            vTechnicalScoreLast4.text = tScore.ToString("D0");
            vTechnicalScoreFirst3.text = "";
        }
        else
        {
            // Example: 1005123 gives 5123 here and 100 in First3. D4 keeps leading zeros, so
            // 1000050 shows "100" and "0050".
            var first4Times3 = tScore % 10000;
            vTechnicalScoreLast4.text = first4Times3.ToString("D4");
            var times3 = tScore - first4Times3;
            vTechnicalScoreFirst3.text = (times3 / 10000).ToString("D0");
        }
        vBattleScore.text = Scorer.bScore.ToString("N0");
        vBattleScoreBack.text = Scorer.bScore.ToString("N0");
        vOverDamage.text = Scorer.totalOD.ToString("0.00") + "%";
        vDefeat.text = (Scorer.catDefeat + Scorer.bossDefeat).ToString("0");

        // The rank display gets the same floored score.
        tRank.Init(Mathf.FloorToInt(Scorer.tScore));
        // At 1005000 or more, both score texts get the rainbow material and the primary gradient.
        // From 1000000 up to that, they get the plain SSS material. Below 1000000, this method
        // does not touch the font materials.
        if (Scorer.tScore >= 1005000f)
        {
            vTechnicalScoreFirst3.fontMaterial = materialSSSRainbow;
            vTechnicalScoreLast4.fontMaterial = materialSSSRainbow;
            vTechnicalScoreFirst3.colorGradient = KANGEKI.GRAD_PRIMARY;
            vTechnicalScoreLast4.colorGradient = KANGEKI.GRAD_PRIMARY;
        }
        else if (Scorer.tScore >= 1000000f)
        {
            vTechnicalScoreFirst3.fontMaterial = materialSSS;
            vTechnicalScoreLast4.fontMaterial = materialSSS;
        }

        vPTechnicalScore.text = tScore.ToString("D0");
        vPScore.text = Scorer.pScore.ToString("D0");
        vPMaxScore.text = Scorer.pMaxScore.ToString("D0");
        // The rate is pScore / pMaxScore * 100, so 950 of 1000 gives 95.00. A zero maximum gives 0
        // rather than a division by zero.
        var pScoreRate = Scorer.pMaxScore > 0 ? (float)Scorer.pScore / Scorer.pMaxScore * 100f : 0f;
        vPScoreRate.text = pScoreRate.ToString("0.00") + "%";

        // Both technical best texts show the stored score with no decimals.
        if (GameCtrl.bestRecord != null)
        {
            bestTScore.text = GameCtrl.bestRecord.tScore.ToString("0");
            bestTScore2.text = GameCtrl.bestRecord.tScore.ToString("0");
            // The stored pScoreRate is a percentage times 100, so a stored 9512 displays as
            // "95.12%" and is compared as 95.12 below.
            bestPScore.text = (GameCtrl.bestRecord.pScoreRate / 100f).ToString("0.00") + "%";
            // "New record" badges show only for permitted plays that beat the stored best. The
            // platinum-rate and second technical badges also require Hidden. With no stored best,
            // every badge is hidden and the bests read zero.
            if (Scorer.permitted)
            {
                // Comparisons are strict, so tying the stored best does not show a badge.
                newPRate.SetActive(GameCtrl.options.Hidden && GameCtrl.bestRecord.pScoreRate / 100f < pScoreRate);
                newTScore.SetActive(GameCtrl.bestRecord.tScore < tScore);
                newTScore2.SetActive(GameCtrl.options.Hidden && GameCtrl.bestRecord.tScore < tScore);
            }
            else
            {
                newPRate.SetActive(false);
                newTScore.SetActive(false);
                newTScore2.SetActive(false);
            }
        }
        else
        {
            bestTScore.text = "0";
            bestTScore2.text = "0";
            bestPScore.text = "0.00%";
            newPRate.SetActive(false);
            newTScore.SetActive(false);
            newTScore2.SetActive(false);
        }
            
        // Hidden picks which score panel is shown. In the platinum panel, a rate of 95% or more
        // switches the rate text to the rainbow material.
        if (GameCtrl.options.Hidden)
        {
            nomalScores.SetActive(false);
            platinumScores.SetActive(true);
            if (pScoreRate >= 95f)
            {
                vPScoreRate.fontMaterial = materialSSSRainbow;
            }
        }
        else
        {
            nomalScores.SetActive(true);
            platinumScores.SetActive(false);
        }

        // The trophy display receives the Scorer achievement flags plus seven gauge results,
        // looked up by stage setting ids.
        trophyCtrl.Init(Scorer.allKangeki, Scorer.allGeki, Scorer.fullCombo, Scorer.fullPudding, Scorer.noDamage,
            Scorer.gaugeResult[StageSettings.IdConstants.Id201], Scorer.gaugeResult[StageSettings.IdConstants.Id205],
            Scorer.gaugeResult[StageSettings.IdConstants.Id209], Scorer.gaugeResult[StageSettings.IdConstants.Id220],
            Scorer.gaugeResult[StageSettings.IdConstants.Id300], Scorer.gaugeResult[StageSettings.IdConstants.Id301], Scorer.gaugeResult[StageSettings.IdConstants.Id302]);
        // The OD rank display is driven by the same totalOD value shown above as a percentage.
        odRank.Init(Scorer.totalOD);
        vJewelDrop.text = Scorer.jewelCount.ToString("0");
        // A win shows a fixed "+ 4" run reward and the bonus total. A loss writes plain "0" for
        // both.
        if (win)
        {
            vJewelRun.text = "+ 4";
            vJewelBonus.text = "+ " + Scorer.totalBonus.ToString("0");
        }
        else
        {
            vJewelRun.text = "0";
            vJewelBonus.text = "0";
        }
        // The multiplier is shown with no decimals.
        vJewelBoost.text = "x " + GameCtrl.options.BoostMultiplier.ToString("0");
        // The earned jewels and money are multiplied by the BoostMultiplier option, which is also shown as the
        // boost factor.
        vGotJewel.text = (Scorer.gotJewel * GameCtrl.options.BoostMultiplier).ToString("0");
        vGotMoney.text = (Scorer.gotMoney * GameCtrl.options.BoostMultiplier).ToString("0");
        // With the gauge option disabled, the gauge label is cleared.
        if (GameCtrl.options.Gauge.IsEnabled)
        {
            textGauge.text = GameCtrl.options.Gauge.Title;
        }
        else
        {
            textGauge.text = "";
        }

        // Per-side damage is rounded up for display, so 123.2 shows as "124".
        vLeftDamage.text = Mathf.CeilToInt(Scorer.bScoreLeft).ToString("N0");
        vCenterDamage.text = Mathf.CeilToInt(Scorer.bScoreCenter).ToString("N0");
        vRightDamage.text = Mathf.CeilToInt(Scorer.bScoreRight).ToString("N0");
        // Side shares are each side's damage divided by bScore, so 300 of 1200 gives "(25.00%)". A
        // zero bScore writes zero text for all three.
        if (Scorer.bScore == 0)
        {
            pLeftDamage.text = "(0.00%)"; ;
            pCenterDamage.text = "(0.00%)";
            pRightDamage.text = "(0.00%)";
        }
        else
        {
            pLeftDamage.text = "(" + (Scorer.bScoreLeft / Scorer.bScore * 100f).ToString("0.00") + "%)"; ;
            pCenterDamage.text = "(" + (Scorer.bScoreCenter / Scorer.bScore * 100f).ToString("0.00") + "%)";
            pRightDamage.text = "(" + (Scorer.bScoreRight / Scorer.bScore * 100f).ToString("0.00") + "%)";
        }

        // Each judge-time rate is count / max * 100 for its note kind, such as 42 of 50 giving
        // "84.00%". A zero max yields "0.00%" instead of a division by zero.
        vMacaron.text = Scorer.jtMacaronMax == 0 ? "0.00%" : ((float)Scorer.jtMacaronCount / Scorer.jtMacaronMax * 100f).ToString("0.00") + "%";
        vMacaronHold.text = Scorer.jtMacaronHoldMax == 0 ? "0.00%" : ((float)Scorer.jtMacaronHoldCount / Scorer.jtMacaronHoldMax * 100f).ToString("0.00") + "%";
        vSide.text = Scorer.jtSideMax == 0 ? "0.00%" : ((float)Scorer.jtSideCount / Scorer.jtSideMax * 100f).ToString("0.00") + "%";
        vSideHold.text = Scorer.jtSideHoldMax == 0 ? "0.00%" : ((float)Scorer.jtSideHoldCount / Scorer.jtSideHoldMax * 100f).ToString("0.00") + "%";
        vFlick.text = Scorer.jtFlickMax == 0 ? "0.00%" : ((float)Scorer.jtFlickCount / Scorer.jtFlickMax * 100f).ToString("0.00") + "%";

        // Input counts from InputCtrl are printed as whole numbers, except the lever value, which
        // keeps two decimals.
        vRed1.text = InputCtrl.countRed1.ToString("0");
        vRed2.text = InputCtrl.countRed2.ToString("0");
        vGreen1.text = InputCtrl.countGreen1.ToString("0");
        vGreen2.text = InputCtrl.countGreen2.ToString("0");
        vBlue1.text = InputCtrl.countBlue1.ToString("0");
        vBlue2.text = InputCtrl.countBlue2.ToString("0");
        vLeft.text = InputCtrl.countSide1.ToString("0");
        vRight.text = InputCtrl.countSide2.ToString("0");
        vMenu1.text = InputCtrl.countMenu1.ToString("0");
        vMenu2.text = InputCtrl.countMenu2.ToString("0");
        vLever.text = InputCtrl.countLever.ToString("0.00");

        // If Scorer's aggregation has not reached step 100, it is completed here so that the
        // graphs below are drawn after it.
        if (scorer.aggregateStep < 100)
        {
            scorer.CompleteAggregate();
        }
        // The judge-time graph is erased before it is drawn, so a repeated Init does not draw over
        // the previous play's graph.
        recordGraph.DrawMusicbar(Scorer.musicbarElements);
        recordGraph.DrawLifeChart(Scorer.lifeChartPoints);
        recordGraph.EraseJudgeTimeGraph();
        recordGraph.DrawJudgeTimeGraph(Scorer.judgeTimeCount, Scorer.judgeTimeAverage);

        // Unpermitted plays get a notice text, and the same flag gated the new-record badges
        // above.
        textPermitted.text = Scorer.permitted ? "" : "This record is not permitted.";
    }

    /// <summary>
    /// Expects Init to have set the root scale to zero first. The root grows to full size over 0.7
    /// s while the scores, options and music info panels shrink to zero height over the same time.
    /// </summary>
    public void Open()
    {
        baseResult.SetActive(true);
        baseResult.transform.DOScale(new Vector3(1f, 1f, 1f), 0.7f);
        baseScores.transform.DOScale(new Vector3(1f, 0f, 1f), 0.7f);
        baseOptions.transform.DOScale(new Vector3(1f, 0f, 1f), 0.7f);
        baseMusicInfo.transform.DOScale(new Vector3(1f, 0f, 1f), 0.7f);
        circleStar1.transform.localScale = Vector3.zero;
        // Each circle turns a full 360 degrees relative to its current rotation, 10 s and 13 s per
        // turn in opposite directions. It restarts endlessly (-1 loops) at a linear speed.
        circleStar1.transform.DORotate(new Vector3(0f, 0f, 360f), 10f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        // The circles start at zero scale and pop in with an elastic ease after a 1 s delay, while
        // already spinning.
        circleStar1.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetDelay(1f).SetEase(Ease.OutElastic);
        circleStar2.transform.localScale = Vector3.zero;
        circleStar2.transform.DORotate(new Vector3(0f, 0f, -360f), 13f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        circleStar2.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetDelay(1f).SetEase(Ease.OutElastic);
    }

    /// <summary>
    /// Sets the scales back without tweens: the three sub-panels go back to full size so the next
    /// Open can shrink them again. The root is left flat on Y before it is hidden.
    /// </summary>
    public void Close()
    {
        baseResult.transform.localScale = new Vector3(1f, 0f, 1f);
        baseScores.transform.localScale = Vector3.one;
        baseOptions.transform.localScale = Vector3.one;
        baseMusicInfo.transform.localScale = Vector3.one;
        baseResult.SetActive(false);
    }

    /// <summary>
    /// Exactly one of the two panels is active after each call, and isFrontShown records which one.
    /// </summary>
    public void SwitchFrontBack()
    {
        if (isFrontShown)
        {
            panelFront.SetActive(false);
            panelBack.SetActive(true);
            isFrontShown = false;
        }
        else
        {
            panelFront.SetActive(true);
            panelBack.SetActive(false);
            isFrontShown = true;
        }
    }
}
