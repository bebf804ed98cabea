/*
 * Configures a note's sprites, colors, rotation, arrow and draw order. For long notes SetLong must
 * be called first, because it makes the other methods also update the end pieces and look up
 * children under "Begin" and "End". SetColor only stores colors; SetDefaultColor, SetBlackColor
 * and SetArrow apply them.
 */
using UnityEngine;

public class Snote : MonoBehaviour {

	[SerializeField] private SpriteRenderer noteBody = null;
	[SerializeField] private SpriteRenderer noteEndBody = null;
	[SerializeField] private SpriteRenderer noteBorder = null;
	[SerializeField] private SpriteRenderer noteEndBorder = null;

	[SerializeField] private GameObject lightBack = null;
	[SerializeField] private GameObject arrowBase = null;
	[SerializeField] private GameObject arrowWhite = null;

	public Color colorDefault;
	private Color colorBlack;

	private bool isLong = false;

	public void SetLong() {
		isLong = true;
	}

	/// <summary>
	/// The end body and border get only the x rotation, never z. When z is nonzero, the arrows move
	/// from the left offsets (-0.6, -0.9) to the mirrored right offsets.
	/// </summary>
	public void SetRotateX(float x, float z = 0) {
		if(isLong) {
			var begin	= transform.Find("Begin").gameObject;
			var end		= transform.Find("End").gameObject;
			begin.transform.Find("Body"   ).gameObject.transform.Rotate(x, 0, z);
			begin.transform.Find("Border" ).gameObject.transform.Rotate(x, 0, z);
			begin.transform.Find("Light"  ).gameObject.transform.Rotate(x, 0, z);
			end.transform.Find("Body"     ).gameObject.transform.Rotate(x, 0, 0);
			end.transform.Find("Border"   ).gameObject.transform.Rotate(x, 0, 0);
		} else {
			transform.Find("Body"  ).gameObject.transform.Rotate(x, 0, z);
			transform.Find("Border").gameObject.transform.Rotate(x, 0, z);
			transform.Find("Light" ).gameObject.transform.Rotate(x, 0, z);
		}

		if(arrowBase) {
			arrowBase	.transform.Rotate(x, 0, z);
			arrowWhite	.transform.Rotate(x, 0, z);
			if(z == 0) {
				arrowBase	.transform.localPosition = new Vector3(-0.6f, 0, 0);
				arrowWhite	.transform.localPosition = new Vector3(-0.9f, 0, 0);
			} else {
				arrowBase	.transform.localPosition = new Vector3( 0.6f, 0, 0);
				arrowWhite	.transform.localPosition = new Vector3( 0.9f, 0, 0);
			}
		}
	}

	public void SetImage(Sprite body, Sprite border) {
		noteBody	.sprite = body;
		noteBorder	.sprite = border;

		if(isLong) {
			noteEndBody		.sprite = body;
			noteEndBorder	.sprite = border;
		}
	}

	public void SetColor(Color color) {
		colorDefault	= color;
		// colorBlack is always gray, whatever the argument.
		colorBlack		= Color.gray;
	}

	public void SetBorderColor(Color color) {
		noteBorder.color = color;
		if(isLong) {
			noteEndBorder.color = color;
		}
	}

	public void SetDefaultColor() {
		noteBody.color = colorDefault;
		if(isLong) {
			noteEndBody.color = colorDefault;
		}
	}

	public void SetBlackColor() {
		noteBody.color = colorBlack;
		if(isLong) {
			noteEndBody.color = colorBlack;
		}
	}

	public void SetEX(bool b) {
		lightBack.SetActive(b);
	}

	public void SetArrow(float value) {
		if(arrowBase) {
			// Width is 0.25 per unit of value, capped at 1.2: value 4 gives 1.0, and value 8 gives
			// 1.2 instead of 2.0.
			arrowBase.transform.localScale = new Vector3(Mathf.Min(1.2f, 0.25f * value), 0.4f, 1);
			arrowBase.GetComponent<SpriteRenderer>().color = colorDefault;
		}
	}

	public void SetLayer(int lane) {
		// Each lane pushes the renderers 6 sorting orders further back, so lane 2 subtracts 12;
		// lane 13 uses -6 instead, which raises them by 6. The subtraction is relative, so each
		// repeated call shifts them again.
		int num = lane * 6;
		if(lane == 13) {
			num = -06;
		}

		noteBody   .sortingOrder -= num;
		noteBorder .sortingOrder -= num;
		if(isLong) {
			noteEndBody    .sortingOrder -= num;
		}
		if(isLong) {
			noteEndBorder  .sortingOrder -= num;
		}
		lightBack      .GetComponent<SpriteRenderer>().sortingOrder -= num;
	}

}
