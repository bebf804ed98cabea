// Stand-in for TextMesh Pro (TMPro): texts, input fields and dropdowns keep their state; a text's layout is a plain
// row of glyphs, half the font size wide each, so measuring code gets sizes that grow with the text.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { Left = 0x201, Center = 0x202, Right = 0x204 }

	public class TMP_FontAsset : ScriptableObject { }

	// Only colours what is drawn: the corners are not kept.
	public struct VertexGradient
	{
		public VertexGradient(Color color0, Color color1, Color color2, Color color3) { }
	}

	public struct TMP_CharacterInfo
	{
		public Vector3 topLeft, topRight;
		public bool isVisible;
		public float xAdvance;
		public int materialReferenceIndex, vertexIndex;
	}

	public struct TMP_MeshInfo
	{
		public Mesh mesh;
		public Vector3[] vertices;
	}

	public class TMP_TextInfo
	{
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
		public int characterCount;
	}

	public abstract class TMP_Text : Graphic
	{
		string textValue = "";
		TMP_TextInfo info = new TMP_TextInfo();
		Material fontMaterialValue;
		public string text { get => textValue; set => textValue = value ?? ""; }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public Material fontMaterial { get => fontMaterialValue ??= material; set => fontMaterialValue = value; }
		public VertexGradient colorGradient { get; set; }
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
		public TMP_TextInfo textInfo => info;

		string[] Lines => textValue.Split('\n');
		public float preferredWidth { get { float w = 0; foreach (string l in Lines) w = Math.Max(w, l.Length * fontSize / 2f); return w; } }
		public float preferredHeight => Lines.Length * fontSize * 1.2f;

		// Lays the glyphs out in one row: four vertices each, in one mesh.
		public void ForceMeshUpdate()
		{
			int n = textValue.Length;
			float w = fontSize / 2f, x = -rectTransform.pivot.x * rectTransform.sizeDelta.x;
			var chars = new TMP_CharacterInfo[n];
			var verts = new Vector3[n * 4];
			for (int i = 0; i < n; i++)
			{
				float left = x + i * w;
				chars[i] = new TMP_CharacterInfo
				{
					topLeft = new Vector3(left, fontSize, 0), topRight = new Vector3(left + w, fontSize, 0),
					isVisible = !char.IsWhiteSpace(textValue[i]), xAdvance = left + w, vertexIndex = i * 4,
				};
				verts[i * 4] = new Vector3(left, 0, 0);
				verts[i * 4 + 1] = chars[i].topLeft;
				verts[i * 4 + 2] = chars[i].topRight;
				verts[i * 4 + 3] = new Vector3(left + w, 0, 0);
			}
			Mesh mesh = info.meshInfo.Length > 0 && info.meshInfo[0].mesh is not null ? info.meshInfo[0].mesh : new Mesh();
			info.characterInfo = chars;
			info.characterCount = n;
			info.meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = verts } };
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
		public void ClearMesh() { }
		public void UpdateGeometry(Mesh mesh, int index) { }
	}

	// Its end of edit (a person leaving the box) runs what the scene wired to onEndEdit.
	public class TMP_InputField : UIBehaviour
	{
		string textValue = "";
		public string text { get => textValue; set => textValue = value ?? ""; }
		public UnityEngine.Events.UnityEvent<string> onEndEdit { get; set; } = new UnityEngine.Events.UnityEvent<string>();
	}

	// Its options are the scene's: any value is kept.
	public class TMP_Dropdown : UIBehaviour
	{
		public int value { get; set; }
	}
}
