/*
 * Scrolls a TextMeshPro label sideways in a loop when its text is wider than scrollMinWidth, and
 * otherwise aligns it in place. Init lays the text out left-aligned, snapshots every vertex and
 * totals the glyph widths. Update then moves each visible character's quad by its own offset from
 * that snapshot and pushes the meshes back. A timer holds the text still for pauseTime before
 * scrolling starts and again after each full loop.
 */
using UnityEngine;
using TMPro;

public class TextMeshProInfiniteScroller : MonoBehaviour {

	public  TextMeshProUGUI textMeshPro;
	public  bool            scrollEnable;
	public  float           scrollSpeed    = 150f;
	public  float           scrollMinWidth = 490.0f;
	public  float           pauseTime		= 1.2f;
	private TMP_TextInfo    textInfo;
	private float        []	charSpeed;
	private Vector3   [][]  initialMesh;
	private float			textMeshWidth;
	private float			textMeshMargin;
	private float			sumWidth;
	private float			pauseTimer;
	private float			pauseBase		= 1.0f;

	[SerializeField] private ScrollAlign defaultAlign = ScrollAlign.Center;
	public enum ScrollAlign { Left, Center, Right };

	public void Init(string text) {
		if(textMeshPro == null) {
			textMeshPro = GetComponent<TextMeshProUGUI>();
		}

		scrollEnable	= false;
		// Update moves nothing while the timer is above pauseBase, so this gives a delay of
		// pauseTime first: 2.2 falls to 1.0 after 1.2 seconds.
		pauseTimer      = pauseBase + pauseTime;
		textMeshPro.text = text;
		textMeshPro.alignment = TextAlignmentOptions.Left;
		textMeshPro.ForceMeshUpdate();
		textInfo    = textMeshPro.textInfo;
		initialMesh = new Vector3[textInfo.meshInfo.Length][];
		charSpeed   = new float[textInfo.characterCount];
		float[] charWidth = new float[textInfo.characterCount];
		sumWidth = 0;
		for(int i = 0 ; i < textInfo.meshInfo.Length ; i++) {
			initialMesh[i] = new Vector3[textInfo.meshInfo[i].vertices.Length];
			System.Array.Copy(textInfo.meshInfo[i].vertices, initialMesh[i], textInfo.meshInfo[i].vertices.Length);
		}
		for(int i = 0 ; i < textInfo.characterCount ; i++) {
			charSpeed[i] = 0;
			charWidth[i] = textInfo.characterInfo[i].topRight.x - textInfo.characterInfo[i].topLeft.x;
			sumWidth += charWidth[i];
		}
		textMeshWidth	= textMeshPro.rectTransform.rect.width;
		textMeshMargin	= (0.5f - textMeshPro.rectTransform.pivot.x) * textMeshWidth;

		// With a positive minimum, this also keeps Update idle for empty text, whose sumWidth is
		// 0.
		scrollEnable	= scrollMinWidth < sumWidth;
		if(!scrollEnable) {
			if(defaultAlign == ScrollAlign.Left) {
				textMeshPro.alignment = TextAlignmentOptions.Left;
			}else if(defaultAlign == ScrollAlign.Right) {
				textMeshPro.alignment = TextAlignmentOptions.Right;
			} else {
				textMeshPro.alignment = TextAlignmentOptions.Center;
			}
		}
	}

	private void Update() {
		if(!scrollEnable) { return; }

		pauseTimer -= Time.deltaTime;
		if(pauseTimer > pauseBase) { return; }

		textMeshPro.ForceMeshUpdate();

		int i, j;
		int max = textInfo.characterCount;
		for(i = 0 ; i < max ; i++) {
			if(textInfo.characterInfo[i].isVisible) {
				int materialIndex	= textInfo.characterInfo[i].materialReferenceIndex;
				int vertexIndex		= textInfo.characterInfo[i].vertexIndex;
				Vector3[]	vertices = textInfo.meshInfo[materialIndex].vertices;
				// At 150 per second and 60 frames per second, each step is 2.5 units. Once a
				// character has passed its own advance plus half the box to the left, it jumps
				// right by the text width plus half the box and re-enters from the right.
				charSpeed[i] -= scrollSpeed * Time.deltaTime;
				if(charSpeed[i] < -textInfo.characterInfo[i].xAdvance - textMeshWidth / 2.0f) {
					charSpeed[i] += sumWidth + textMeshWidth / 2.0f;
				}
				for(j = 0 ; j < 4 ; j++) {
					// Rebuilding each quad from the snapshot, rather than adding to the current
					// vertices, keeps offsets from accumulating.
					vertices[vertexIndex + j] = initialMesh[materialIndex][vertexIndex + j];
					vertices[vertexIndex + j].x += charSpeed[i];
				}
			}
		}

		// The first character coming back within one step of its start marks a finished loop.
		// Requiring pauseTimer below zero means at least pauseBase seconds of scrolling since the
		// last pause, so the reset cannot fire again at the very start.
		if(Mathf.Abs(charSpeed[0]) <= scrollSpeed * Time.deltaTime && pauseTimer < 0.0f) {
			pauseTimer = pauseBase + pauseTime;
		}

		for(j = 0 ; j < textInfo.meshInfo.Length ; j++) {
			textInfo.meshInfo[j].mesh.vertices = textInfo.meshInfo[j].vertices;
			textMeshPro.UpdateGeometry(textInfo.meshInfo[j].mesh, j);
		}
	}

	private void ClearMesh() {
		if(textMeshPro != null) { textMeshPro.ClearMesh(); }
	}

	public void SetText(string newText) {
		if(textMeshPro.text == newText) { return; }

		ClearMesh();
		textMeshPro.text = "";
		Init(newText);
	}

	public void SetDefaultAlign(string text, string defaultText) {
			// Comparison ignores case. defaultText is used only when text matches none of the
			// three; if neither matches, defaultAlign is left unchanged. The result takes effect
			// at the next Init.
			if(text.ToUpper() == "LEFT")	{ defaultAlign = ScrollAlign.Left;   return; }
		else if(text.ToUpper() == "CENTER")	{ defaultAlign = ScrollAlign.Center; return; }
		else if(text.ToUpper() == "RIGHT")	{ defaultAlign = ScrollAlign.Right;  return; }

			if(defaultText.ToUpper() == "LEFT")		{ defaultAlign = ScrollAlign.Left;   return; }
		else if(defaultText.ToUpper() == "CENTER")	{ defaultAlign = ScrollAlign.Center; return; }
		else if(defaultText.ToUpper() == "RIGHT")	{ defaultAlign = ScrollAlign.Right;  return; }
	}
	
}
