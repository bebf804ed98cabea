/*
 * Shows three numbers as floating popup text. Damage and Slash each place the alpha, beta and
 * gamma labels, set their text, and start one DOTween sequence per label that rises while fading
 * in, then sinks while fading out. Damage scatters the group around a random point, with wider
 * gaps and larger text when ex is set, while Slash centres it at the origin and blanks any "0"
 * label. The public tweening flag is set when either starts and cleared by the callback on the
 * alpha sequence alone, which is enough because all three sequences share the same timing.
 * SetTextColor picks each label's gradient from its value relative to 1, and Init clears the flag
 * and fades every label out.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
public class DamageText : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private RectTransform alphaTransform;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private TextMeshProUGUI alphaText;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private RectTransform betaTransform;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private TextMeshProUGUI betaText;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private RectTransform gammaTransform;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private TextMeshProUGUI gammaText;

    /// <summary>
    /// Last sequence started for each label; every call to Damage or Slash replaces the reference
    /// with a new one.
    /// </summary>
    private Sequence alphaSeq;

    private Sequence betaSeq;

    private Sequence gammaSeq;

    /// <summary>
    /// True from the start of Damage or Slash until the alpha sequence completes or Init runs;
    /// nothing in this class reads it, so callers poll it.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool tweening;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private VertexGradient yellowGra;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private VertexGradient blueGra;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private VertexGradient whiteGra;

    /// <summary>
    /// Distance each label rises in the first phase; the second phase moves it down by mag * mag,
    /// so with 0.5 it rises 0.5, then sinks 0.25, ending 0.25 above where it started.
    /// </summary>
    private static float mag = 0.5f;

    /// <summary>
    /// Used as the duration of the rise in seconds, not as a distance; the fade-in over fadeTime
    /// (0.2) runs alongside it, so the label is fully opaque before the rise ends.
    /// </summary>
    private static float upMag = 0.35f;

    private static float fadeTime = 0.2f;

    /// <summary>
    /// Duration of the sink-and-fade-out phase and of the fades in Init; with upMag each sequence
    /// lasts 0.35 + 0.3 = 0.65 seconds.
    /// </summary>
    private static float hideTime = 0.3f;

    /// <summary>
    /// Font sizes Damage chooses between for normal and ex hits; Slash uses 1 instead.
    /// </summary>
    private static float defaultFontSize = 0.3f;

    private static float exFontSize = 0.8f;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void Init()
    {
        // The flag is cleared at once rather than when the fades finish; the labels reach full
        // transparency only after hideTime.
        tweening = false;
        alphaText.DOFade(0f, hideTime);
        betaText.DOFade(0f, hideTime);
        gammaText.DOFade(0f, hideTime);
    }

    /// <summary>
    /// Places the three labels around a random point and animates them; ex makes the text larger
    /// and spreads the labels further apart.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
    public void Damage(string alpha, string beta, string gamma, bool ex)
    {
        tweening = true;
        // Only alphaText's size is checked, so the three labels must be kept at the same size;
        // after Slash sets all of them to 1, the branch for the current ex value always applies,
        // since 1 differs from both 0.8 and 0.3.
        if (ex && alphaText.fontSize != exFontSize)
        {
            alphaText.fontSize = exFontSize;
            betaText.fontSize = exFontSize;
            gammaText.fontSize = exFontSize;
        }
        else if (!ex && alphaText.fontSize != defaultFontSize)
        {
            alphaText.fontSize = defaultFontSize;
            betaText.fontSize = defaultFontSize;
            gammaText.fontSize = defaultFontSize;
        }

        // Horizontal gap of alpha and gamma from the centre and vertical lift of beta: 0.7 and
        // 0.25 normally, 1.4 and 0.6 for ex.
        var num = 0.7f;
        var num2 = 0.25f;
        if (ex)
        {
            num = 1.4f;
            num2 = 0.6f;
        }

        // Example: a random point of (1, 0) without ex puts alpha at (0.3, 0), beta at (1, 0.25)
        // and gamma at (1.7, 0); the z of 0 is dropped because anchoredPosition is
        // two-dimensional.
        Vector3 randomPosition = GetRandomPosition();
        alphaTransform.anchoredPosition = new Vector3(randomPosition.x - num, randomPosition.y, 0f);
        alphaText.text = alpha;
        // The relative moves start from the position set just above; only this sequence gets a
        // completion callback, which works because all three sequences have the same 0.65-second
        // length.
        alphaSeq = DOTween.Sequence().Append(alphaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(alphaText.DOFade(1f, fadeTime))
            .Append(alphaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(alphaText.DOFade(0f, hideTime))
            .OnComplete(AlphaTextReset);
        betaTransform.anchoredPosition = new Vector3(randomPosition.x, randomPosition.y + num2, 0f);
        betaText.text = beta;
        betaSeq = DOTween.Sequence().Append(betaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(betaText.DOFade(1f, fadeTime))
            .Append(betaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(betaText.DOFade(0f, hideTime));
        gammaTransform.anchoredPosition = new Vector3(randomPosition.x + num, randomPosition.y, 0f);
        gammaText.text = gamma;
        gammaSeq = DOTween.Sequence().Append(gammaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(gammaText.DOFade(1f, fadeTime))
            .Append(gammaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(gammaText.DOFade(0f, hideTime));
    }

    /// <summary>
    /// Same animation as Damage, but centred on the origin with wider gaps (1.8 across, 0.9 up) and
    /// font size 1; a label whose text is exactly "0" is shown empty, so a zero value leaves its
    /// slot blank.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void Slash(string alpha, string beta, string gamma)
    {
        tweening = true;
        alphaText.fontSize = 1f;
        betaText.fontSize = 1f;
        gammaText.fontSize = 1f;
        var num = 1.8f;
        var num2 = 0.9f;
        Vector3 zero = Vector3.zero;
        if (alpha == "0")
        {
            alpha = "";
        }

        alphaTransform.anchoredPosition = new Vector3(zero.x - num, zero.y, 0f);
        alphaText.text = alpha;
        // SlashReset clears tweening in the same way as AlphaTextReset when this sequence ends.
        alphaSeq = DOTween.Sequence().Append(alphaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(alphaText.DOFade(1f, fadeTime))
            .Append(alphaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(alphaText.DOFade(0f, hideTime))
            .OnComplete(SlashReset);
        if (beta == "0")
        {
            beta = "";
        }

        betaTransform.anchoredPosition = new Vector3(zero.x, zero.y + num2, 0f);
        betaText.text = beta;
        betaSeq = DOTween.Sequence().Append(betaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(betaText.DOFade(1f, fadeTime))
            .Append(betaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(betaText.DOFade(0f, hideTime));
        if (gamma == "0")
        {
            gamma = "";
        }

        gammaTransform.anchoredPosition = new Vector3(zero.x + num, zero.y, 0f);
        gammaText.text = gamma;
        gammaSeq = DOTween.Sequence().Append(gammaTransform.DOAnchorPosY(mag, upMag).SetEase(Ease.OutQuart).SetRelative())
            .Join(gammaText.DOFade(1f, fadeTime))
            .Append(gammaTransform.DOAnchorPosY(0f - mag * mag, hideTime).SetEase(Ease.InQuart).SetRelative())
            .Join(gammaText.DOFade(0f, hideTime));
    }

    /// <summary>
    /// Completion callback of the alpha sequence started in Damage.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private void AlphaTextReset()
    {
        tweening = false;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private void SlashReset()
    {
        tweening = false;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void Activate(bool b)
    {
        gameObject.SetActive(b);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Vector3 GetRandomPosition()
    {
        // x is drawn from -3 to 3 and y from -0.8 to 0.7; with the ex offsets the outer labels can
        // sit up to 4.4 from the centre horizontally.
        return new Vector3(Random.Range(-3f, 3f), Random.Range(-0.8f, 0.7f), 0f);
    }

    /// <summary>
    /// Colours each label by its own value: above 1 gives the yellow gradient, exactly 1 the white
    /// one, and anything else the blue one; for example 1.5, 1 and 0.8 give yellow, white and blue.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetTextColor(float alpha, float beta, float gamma)
    {
        alphaText.colorGradient = GetTextColorGra(alpha);
        betaText.colorGradient = GetTextColorGra(beta);
        gammaText.colorGradient = GetTextColorGra(gamma);
    }

    /// <summary>
    /// Same thresholds as GetTextColorGra, returning plain colours from KANGEKI instead of
    /// gradients.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Color GetTextColor(float value)
    {
        if (value > 1f)
        {
            return KANGEKI.COLOR_PRIMARY;
        }

        if (value == 1f)
        {
            return KANGEKI.COLOR_BASE;
        }

        return KANGEKI.COLOR_NOTE_CYAN;
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private VertexGradient GetTextColorGra(float value)
    {
        if (value > 1f)
        {
            return yellowGra;
        }

        // Exact float comparison: a value such as 1.0000001 falls on the yellow side and 0.9999999
        // on the blue side, and NaN fails both tests, so it gets blue.
        if (value == 1f)
        {
            return whiteGra;
        }

        return blueGra;
    }

    /// <summary>
    /// Asks DOTween whether any tween with alphaText as its target is playing; this is a separate
    /// check from the tweening flag.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public bool IsTweening()
    {
        return DOTween.IsTweening(alphaText);
    }
}
