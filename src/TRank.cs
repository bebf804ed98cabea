/*
 * Turns an integer value into a rank label and sets that label's text, colour and font material.
 * Three separate threshold ladders are checked in turn against the same value. Their cut points
 * don't match, so a value can cross a colour or material boundary without its label changing.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using OPS.Obfuscator.Attribute;

public class TRank : MonoBehaviour
{
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	[SerializeField]
	private TextMeshProUGUI rankTechnical;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	[SerializeField]
	private Material materialDefault;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	[SerializeField]
	private Material materialS;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	[SerializeField]
	private Material materialSSS;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	[SerializeField]
	private Material materialSSSRainbow;

	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public void Init(int value)
	{
		string txt ="";
		
		// This is the only strict comparison, so exactly 1010000 falls to the next step and shows
		// SSS+.
		if (value > 1010000)
		{
			txt = "SSS++";
		}
		else if (value >= 1007500)
		{
			txt = "SSS+";
			
		}
		else if (value >= 1000000)
		{
			txt = "SSS";
			
		}
		else if (value >= 990000)
		{
			txt = "SS";
			
		}
		else if (value >= 970000)
		{
			txt = "S";
			
		}
		else if (value >= 940000)
		{
			txt = "AAA";
			
		}
		else if (value >= 900000)
		{
			txt = "AA";
			
		}
		else if (value >= 850000)
		{
			txt = "A";
			
		}
		else if (value >= 800000)
		{
			txt = "B";
		}
		else if (value >= 700000)
		{
			txt = "C";
		}
		else if (value >= 0)
		{
			txt = "D";
		}
		else
		{
			// A negative value leaves the label blank, but the steps below still apply: it gets
			// the final else colour and the default material.
			txt = "";
		}

		rankTechnical.text = txt;

		Color color = Color.white;
		// Colour steps differ from the label steps. For example, 940000 reads AAA but gets the
		// orange of the 850000 step.
		if(value >= 970000)
		{
			color = KANGEKI.COLOR_PRIMARY;
		}
		else if(value >= 850000)
		{
			color = KANGEKI.COLOR_ORANGE;
		}
		else if(value >= 800000)
		{
			color = KANGEKI.COLOR_RANKB;
		}
		else if(value >= 700000)
		{
			color = KANGEKI.COLOR_RANKC;
		}
		else
		{
			color = KANGEKI.COLOR_MASTER;
		}
		rankTechnical.color = color;

		// Material steps fall between label steps. For example, 1005000 shows SSS yet gets the
		// rainbow material, and 950000 shows AAA with the S material.
		if ((value >= 1005000))
		{
			rankTechnical.fontMaterial = materialSSSRainbow;
		}
		else if ((value >= 1000000))
		{
			rankTechnical.fontMaterial = materialSSS;
		}
		else if ((value >= 950000))
		{
			rankTechnical.fontMaterial = materialS;
		}
		else
		{
			rankTechnical.fontMaterial = materialDefault;
		}
	}
}
