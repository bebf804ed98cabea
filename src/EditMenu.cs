/*
 * Tints the attached Image red while the pointer is over this object and back to white when it
 * leaves, through the event system's enter and exit callbacks.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class EditMenu : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Looked up with GetComponent on every access; RequireComponent keeps the Image present.
	/// </summary>
	public Image BackgroundImage => GetComponent<Image>();

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void OnPointerEnter(PointerEventData eventData)
	{
		BackgroundImage.color = Color.red;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void OnPointerExit(PointerEventData eventData)
	{
		BackgroundImage.color = Color.white;
	}
}
