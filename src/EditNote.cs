/*
 * Drives the look of one editor note. It uses a child image showing a sprite, an inner mesh tinted
 * with the note color, an outer mesh whose SpriteRenderer serves as mainSprite, and an optional
 * object that is scaled on its own. Init must run first, because it sizes and places the image by
 * type and assigns mainSprite, which SetEx, UnSetEx and the selection methods use. Selection is a
 * DOTween color pulse that the matching unselect method rewinds. The ex image is turned on and off
 * by InitNoteColor, NoteEx and NoteUnEx.
 */
using DG.Tweening;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
public class EditNote : MonoBehaviour
{
	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private GameObject image;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private GameObject insideMesh;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private GameObject outsideMesh;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private GameObject scalableObject;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private Material materialDefault;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	private Material materialSelect;

	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public SpriteRenderer mainSprite;

	[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float currentScale = 1f;

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Init(Sprite sprite, int type)
	{
		image.transform.localScale = ImageScale(type);
		image.transform.localPosition = ImagePosition(type);

		image.GetComponent<SpriteRenderer>().sprite = sprite;
		mainSprite = outsideMesh.GetComponent<SpriteRenderer>();
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void InitNoteColor(Color color, bool ex = false)
	{
		insideMesh.GetComponent<SpriteRenderer>().color = color;
		// The ex image is shown only when ex is true, so the default hides it.
		image.SetActive(ex);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SideNoteRotate(bool isLeft)
	{
		// Left notes face angle 0 and right notes 180 around Y, with X fixed at 90. The whole
		// local rotation is replaced, so a Z angle set earlier by SetImageRotate or a turn from
		// SetFlickRotate is lost.
		float angle = 0;
		if (!isLeft) angle = 180f;

		outsideMesh.transform.localRotation = Quaternion.Euler(90, angle, 0);
		image.transform.localRotation = Quaternion.Euler(90, angle, 0);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void HideOutsideMesh()
	{
		outsideMesh.SetActive(false);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetChildMaterial()
	{
		// Hides the outer mesh and draws the image white at a quarter opacity.
		outsideMesh.SetActive(false);
		image.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.25f);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetImageRotate(float angle)
	{
		// Only Z is changed; X and Y are written back as they were read.
		Vector3 vector3 = image.transform.localEulerAngles;
		vector3.z = angle;
		image.transform.localEulerAngles = vector3;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public int GetImageRotationZ()
	{
		// Unity reports localEulerAngles.z in the 0 to 360 range and the value is then floored, so
		// 44.9999 reads back as 44.
		return Mathf.FloorToInt(image.transform.localEulerAngles.z);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetFlickRotate(float angle)
	{
		// Rotate adds to the current rotation instead of setting it, so two calls with 90 leave
		// the image turned 180 about local Y from where it began.
		image.transform.Rotate(0, angle, 0);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	private Vector3 ImageScale(int type)
	{
		// Crepe and Castella get a 3.5 by 3 image, Blossom 2 by 2, BelongsCode410 and
		// BelongsCode411 8 by 8, and any other type 7.5 by 7.5; Z stays 1.
		if (type == Edit.BelongsCodes.BelongsCrepe)
		{
			return new Vector3(3.5f, 3f, 1);
		}

		if (type == Edit.BelongsCodes.BelongsCastella)
		{
			return new Vector3(3.5f, 3f, 1);
		}

		if (type == Edit.BelongsCodes.BelongsBlossom)
		{
			return new Vector3(2f, 2, 1);
		}

		if (type == Edit.BelongsCodes.BelongsCode410)
		{
			return new Vector3(8, 8, 1);
		}

		if (type == Edit.BelongsCodes.BelongsCode411)
		{
			return new Vector3(8, 8, 1);
		}

		return new Vector3(7.5f, 7.5f, 1);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	private Vector3 ImagePosition(int type)
	{
		// The same two codes also shift the image 7 along local Z, and every type keeps the 0.01 Y
		// offset.
		if (type == Edit.BelongsCodes.BelongsCode410 || type == Edit.BelongsCodes.BelongsCode411)
		{
			return new Vector3(0, 0.01f, 7);
		}

		return new Vector3(0, 0.01f, 0);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetOutsideColor(Color color)
	{
		outsideMesh.GetComponent<SpriteRenderer>().color = color;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetEx()
	{
		// This and UnSetEx change the color at once. While a selection pulse runs, the tween keeps
		// writing mainSprite's color, and a later rewind restores the color captured when the
		// pulse began.
		mainSprite.color = KANGEKI.COLOR_PRIMARY;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void UnSetEx()
	{
		mainSprite.color = KANGEKI.COLOR_SECONDARY;
	}

	[NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Select()
	{
		// Fades toward white over 0.1 seconds and back without end (-1 loops, yoyo). A second call
		// before UnSelect starts another tween on the same sprite.
		mainSprite.DOColor(Color.white, 0.1f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void UnSelect()
	{
		// Rewinds every tween whose target is mainSprite, so it also stops pulses started by
		// NoteSelect. The color goes back to its start value and the tween is left paused, not
		// killed.
		mainSprite.DORewind();
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void NoteEx()
	{
		image.SetActive(true);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void NoteUnEx()
	{
		image.SetActive(false);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void NoteSelect()
	{
		mainSprite.DOColor(Color.white, 0.1f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void NoteUnSelect()
	{
		mainSprite.DORewind();
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void ZoomIn()
	{
		transform.localScale = new Vector3(currentScale, currentScale, currentScale);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void SetScale(float scale)
	{
		// Notes without a scalable object ignore the call.
		if (scalableObject != null)
		{
			scalableObject.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
