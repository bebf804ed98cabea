/*
 * Shows the judgement word and combo count for a hit and animates them with DOTween. Judge picks
 * the text, gradient and font material from the judge type, the hit's timing offset and the static
 * GameCtrl.options. It then places the text at the given x and plays a rise-and-fade sequence.
 * tweening stays true until that sequence completes. InitFontSize should run before Judge, because
 * it sets the Pudding lift and combo spacing that Judge's placement uses. OverComboAlpha and
 * OverComboBeta play separate slide-in combo banners through the same sequence field.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JudgeText : MonoBehaviour
{
	[SerializeField]
	private RectTransform judgeTransform;
	[SerializeField]
	private RectTransform comboTransform;
	[SerializeField]
	private TextMeshProUGUI judgeText;
	[SerializeField]
	private TextMeshProUGUI comboText;
	[SerializeField]
	private Material mJust;
	[SerializeField]
	private Material mFast;
	[SerializeField]
	private Material mLate;
	[SerializeField]
	private Material mCombo;
	[SerializeField]
	private Material mFullCombo;
	/// <summary>
	/// Base anchored Y for the judge text. Pudding judgements sit puddingOffset higher, e.g. 2 +
	/// 0.5 = 2.5 on the Tsubaki scale.
	/// </summary>
	public static float textHeight = 2f;
	public float puddingOffset = 0.4f;
	public static float doMoveValue = 0.3f;
	private static float moveDuration = 0.25f;
	private static float fadeInDuration = 0.15f;
	private static float fadeOutDuration = 0.2f;
	/// <summary>
	/// Each sequence's OnComplete clears this flag, and Init clears it directly.
	/// </summary>
	public bool tweening;
	/// <summary>
	/// Holds the last sequence started; Judge kills it if it is still active before building
	/// another.
	/// </summary>
	private Sequence sequence;
	public static Dictionary<JudgeType, string> JudgeString = new Dictionary<JudgeType, string>{
		{ JudgeType.Knockout, "KANGEKI" },
		{ JudgeType.Kangeki, "KANGEKI" },
		{ JudgeType.Geki, "GEKI" },
		{ JudgeType.Hit, "HIT" },
		{ JudgeType.Miss, "MISS" },
		{ JudgeType.Damage, "Damage" },
		{ JudgeType.Pudding, "プリン" }
	};
	/// <summary>
	/// Fades both texts out over 0.2 s without moving them.
	/// </summary>
	public void Init(){
		tweening = false;
		judgeText.DOFade(0f, fadeOutDuration);
		comboText.DOFade(0f, fadeOutDuration);
	}
	/// <summary>
	/// Each known scale sets both font sizes, places the combo text one combo font size below the
	/// judge text, and sets the Pudding lift. Any other scale leaves the current values.
	/// </summary>
	public void InitFontSize(){
		if(GameCtrl.options.Judge == PlayOptions.JudgeScale.Kaede){
			judgeText.fontSize = 0.28f;
			comboText.fontSize = 0.36f;
			comboTransform.localPosition = new Vector3(0f, -0.36f, 0f);
			puddingOffset = 0.75f;
		}
		else if(GameCtrl.options.Judge == PlayOptions.JudgeScale.Tsubaki){
			judgeText.fontSize = 0.17f;
			comboText.fontSize = 0.22f;
			comboTransform.localPosition = new Vector3(0f, -0.22f, 0f);
			puddingOffset = 0.5f;
		}
		else if(GameCtrl.options.Judge == PlayOptions.JudgeScale.Tsumugi){
			judgeText.fontSize = 0.1f;
			comboText.fontSize = 0.15f;
			comboTransform.localPosition = new Vector3(0f, -0.15f, 0f);
			puddingOffset = 0.35f;
		}
	}
	/// <summary>
	/// A combo of "0" is blanked so an empty count is never shown. The judge text rises 2 ×
	/// doMoveValue in all, 0.3 up over moveDuration then 0.3 more over fadeOutDuration while
	/// fading. A new call stops the earlier sequence.
	/// </summary>
	public void Judge(JudgeType type, string combo, float x, float judgeTime){
		tweening = true;
		judgeText.text = GetJudgeName(type);
		judgeText.colorGradient = GetTextColorGra(type);
		if(combo == "0"){
			combo = "";
		}
		// Pudding ignores the timing offset, so its judge text always uses mJust. Its combo is
		// pudding-coloured unless ShowFlare is on without a full pudding run.
		if(type == JudgeType.Pudding){
			judgeTransform.anchoredPosition = new Vector3(x, textHeight + puddingOffset, 0f);
			if(GameCtrl.options.ShowFlare){
				if(Scorer.isFullPudding){
					comboText.colorGradient = KANGEKI.GRAD_PUDDING;
				} else {
					comboText.colorGradient = KANGEKI.GRAD_COMBO;
				}
			} else {
				comboText.colorGradient = KANGEKI.GRAD_PUDDING;
			}
			// With ShowLaneLine off, the Pudding combo count is hidden.
			if(!GameCtrl.options.ShowLaneLine){
				combo = "";
			}
			comboText.fontMaterial = mCombo;
			judgeText.fontMaterial = mJust;
		} else {
			judgeTransform.anchoredPosition = new Vector3(x, textHeight, 0f);
			// A ±16 ms window picks the material: judgeTime 0.02 is late, −0.02 is fast and 0.01
			// is just. With ShowCheer off, the material from the previous call stays.
			if(GameCtrl.options.ShowCheer){
				if(judgeTime > 16f/1000){
					judgeText.fontMaterial = mLate;
				} else if(judgeTime < -16f/1000){
					judgeText.fontMaterial = mFast;
				} else {
					judgeText.fontMaterial = mJust;
				}
			}
			// The combo shows only with ShowCounter on, or with Hidden and HalfTime both on;
			// otherwise it is blanked.
			if(GameCtrl.options.ShowCounter || (GameCtrl.options.Hidden && GameCtrl.options.HalfTime)){
				if(GameCtrl.options.ShowProgress){
					comboText.colorGradient = GetTextColorGra(Scorer.currentJudging);
				} else if(GameCtrl.options.HalfTime && GameCtrl.options.Hidden){
					comboText.colorGradient = KANGEKI.GRAD_KOK;
				} else {
					comboText.colorGradient = KANGEKI.GRAD_COMBO;
				}
				// Without ShowBar, the combo material also stays as last set.
				if(GameCtrl.options.ShowBar){
					if(Scorer.isFullCombo){
						comboText.fontMaterial = mFullCombo;
					} else {
						comboText.fontMaterial = mCombo;
					}
				}
			} else {
				combo = "";
			}
		}
		comboText.text = combo;
		if(sequence != null && sequence.IsActive()){
			sequence.Kill();
		}
		// SetRelative makes both rises start from the position set above, so the text ends 0.6
		// higher after 0.25 + 0.2 = 0.45 s.
		sequence = DOTween.Sequence().Append(judgeTransform.DOAnchorPosY(doMoveValue, moveDuration, false).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.OutQuart)).Join(judgeText.DOFade(1f, fadeInDuration)).Join(comboText.DOFade(1f, fadeInDuration))
			.Append(judgeTransform.DOAnchorPosY(doMoveValue, fadeOutDuration, false).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.InQuart)).Join(judgeText.DOFade(0f, fadeOutDuration)).Join(comboText.DOFade(0f, fadeOutDuration)).OnComplete<Sequence>(delegate
		{
			tweening = false;
		});
	}
	public void OverComboAlpha(int combo){
		tweening = true;
		comboText.text = combo.ToString();
		// The text starts 6 to the right and slides back to x 0 over 0.75 s with an elastic
		// overshoot. The whole sequence first waits 0.45 − 0.25 = 0.2 s.
		judgeTransform.anchoredPosition = new Vector3(6f, 5f, 0f);
		sequence = DOTween.Sequence().Append(judgeTransform.DOAnchorPosX(-6f, moveDuration * 3f, false).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.OutElastic)).Join(judgeText.DOFade(1f, moveDuration)).SetDelay(fadeInDuration * 3f - moveDuration)
			.Join(comboText.DOFade(1f, fadeInDuration))
			.Append(judgeTransform.DOAnchorPosY(doMoveValue, fadeOutDuration * 4f, false).SetDelay(0.5f).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.InQuart)).Join(judgeText.DOFade(0f, fadeOutDuration * 4f)).Join(comboText.DOFade(0f, fadeOutDuration * 4f)).OnComplete<Sequence>(delegate
		{
			tweening = false;
		});
	}
	public void OverComboBeta(int combo){
		tweening = true;
		comboText.text = combo.ToString();
		judgeTransform.anchoredPosition = new Vector3(-6f, 5f, 0f);
		// Scale is reset because this sequence grows the transform to 1.6, which would otherwise
		// carry over into the next banner.
		judgeTransform.localScale = Vector3.one;
		// Mirrors OverComboAlpha from the left, but fades in only the combo text. At 0.75 s, when
		// the slide ends, the combo colour is set to opaque white.
		sequence = DOTween.Sequence().Append(judgeTransform.DOAnchorPosX(6f, moveDuration * 3f, false).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.OutElastic))
			.Join(comboText.DOFade(1f, fadeInDuration))
			.Append(judgeTransform.DOAnchorPosY(doMoveValue, fadeOutDuration * 4f, false).SetDelay(0.5f).SetRelative().SetEase<TweenerCore<Vector2, Vector2, VectorOptions>>(Ease.OutQuint)).Join(judgeTransform.DOScale(1.6f, fadeOutDuration * 2f)).SetEase(Ease.OutCirc).Join(comboText.DOFade(0f, fadeOutDuration * 4f)).InsertCallback(moveDuration * 3f, delegate
		{
			comboText.color = Color.white;
		})
			.OnComplete<Sequence>(delegate
		{
			tweening = false;
		});
	}
	/// <summary>
	/// The top grades show only when their own option is on, and return an empty string otherwise.
	/// Hit always shows, and Miss, Damage or any other type reads MISS.
	/// </summary>
	public string GetJudgeName(JudgeType type){
		switch(type){
		case JudgeType.Knockout:
			if(GameCtrl.options.ShowEffect){
				return "KANGEKI";
			}
			return "";
		case JudgeType.Kangeki:
			if(GameCtrl.options.ShowSpin){
				return "KANGEKI";
			}
			return "";
		case JudgeType.Geki:
			if(GameCtrl.options.ShowShadow){
				return "GEKI";
			}
			return "";
		case JudgeType.Pudding:
			if(GameCtrl.options.ShowTitle){
				return "プリン";
			}
			return "";
		case JudgeType.Hit:
			return "HIT";
		default:
			return "MISS";
		}
	}
	public VertexGradient GetTextColorGra(JudgeType type){
		switch(type){
		case JudgeType.Knockout:
			return KANGEKI.GRAD_KOK;
		case JudgeType.Kangeki:
			return KANGEKI.GRAD_KANGEKI;
		case JudgeType.Pudding:
			return KANGEKI.GRAD_PUDDING;
		case JudgeType.Geki:
			return KANGEKI.GRAD_GEKI;
		case JudgeType.Hit:
			return KANGEKI.GRAD_HIT;
		default:
			return KANGEKI.GRAD_MISS;
		}
	}
	/// <summary>
	/// Gives the same colours keyed by the scorer's running rank, which Judge uses for the combo
	/// when ShowProgress is on.
	/// </summary>
	public VertexGradient GetTextColorGra(Scorer.JudgeRank type){
		switch(type){
		case Scorer.JudgeRank.KoK:
			return KANGEKI.GRAD_KOK;
		case Scorer.JudgeRank.Kangeki:
			return KANGEKI.GRAD_KANGEKI;
		case Scorer.JudgeRank.Geki:
			return KANGEKI.GRAD_GEKI;
		case Scorer.JudgeRank.Hit:
			return KANGEKI.GRAD_HIT;
		default:
			return KANGEKI.GRAD_MISS;
		}
	}
}
