/*
 * Switches every TextMeshProUGUI on active objects tagged "VarFont" to the serialized memoir font
 * when the scene starts.
 */
using UnityEngine;
using TMPro;
using OPS.Obfuscator.Attribute;

[NotObfuscated]
public class FontCtrl : MonoBehaviour
{
    [NotObfuscated]
    [SerializeField] private TMP_FontAsset logotypeGothic;

    [NotObfuscated]
    [SerializeField] private TMP_FontAsset memoir;

    [NotObfuscated]
	void Start()
	{
		TextMeshProUGUI title = GetComponent<TextMeshProUGUI>();

		var Tp = GameObject.FindGameObjectsWithTag("VarFont");
		foreach (GameObject obj in Tp)
		{
			var compos = obj.GetComponents<MonoBehaviour>();
			foreach (var comp in compos)
			{
				var type = comp.GetType();
				var name = type.Name;
				// Matching is by exact type name, so a subclass is skipped, and the font goes to
				// the first TextMeshProUGUI on that object.
				if (name == "TextMeshProUGUI")
				{
					var text = comp.GetComponent<TextMeshProUGUI>();
					text.font = memoir;
				}
			}
		}
	}
}
