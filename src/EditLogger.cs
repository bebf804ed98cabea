/*
 * Shows editor messages as stacked on-screen entries, picking localized text with a language
 * dropdown and filtering with a logging dropdown. Each keyed Log overload gets a template from
 * GetMessage, fills it with string.Format (action words come from GetAction), takes the level from
 * EditLog.messagesLevel and passes both to Log(string, level). That method spawns an entry from
 * the log prefab and keeps at most five entries in logStack. Init must run before any logging,
 * since it creates logStack, and OnChangeDDLogging does nothing until InitComplete has been
 * called.
 */
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
public class EditLogger : MonoBehaviour
{
	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Dropdown ddLogging;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Dropdown ddLanguage;

	[SerializeField, NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject log;

	/// <summary>
	/// Shown entries, oldest at index 0 and newest last.
	/// </summary>
	private List<EditLog> logStack;

	/// <summary>
	/// Set by InitComplete; until then OnChangeDDLogging ignores dropdown changes, so they neither
	/// clear entries nor overwrite the saved option.
	/// </summary>
	private bool isInitComplete;

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Init()
	{
		logStack = new List<EditLog>();
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void InitComplete()
	{
		isInitComplete = true;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id)
	{
		Log(GetMessage(id), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, int num0)
	{
		Log(string.Format(GetMessage(id), num0), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, int num0, int num1)
	{
		Log(string.Format(GetMessage(id), num0, num1), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, int num0, int num1, int num2)
	{
		Log(string.Format(GetMessage(id), num0, num1, num2), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0)
	{
		Log(string.Format(GetMessage(id), str0), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, string str1)
	{
		Log(string.Format(GetMessage(id), str0, str1), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, int num1, string str2)
	{
		Log(string.Format(GetMessage(id), str0, num1, str2), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, string str1, int int2)
	{
		Log(string.Format(GetMessage(id), str0, str1, int2), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, string str1, string str2)
	{
		Log(string.Format(GetMessage(id), str0, str1, str2), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, EditLog.ActionKind aid1)
	{
		Log(string.Format(GetMessage(id), str0, GetAction(aid1)), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(EditLog.MessageKey id, string str0, int num1, EditLog.ActionKind aid2)
	{
		Log(string.Format(GetMessage(id), str0, num1, GetAction(aid2)), EditLog.messagesLevel[id]);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public string GetMessage(EditLog.MessageKey id)
	{
		// Value 1 selects the Japanese table and any other value the English one. A key missing
		// from the chosen table gives an empty string with no fallback to the other language, and
		// the keyed Log overloads still show an entry for it.
		if (ddLanguage.value == 1)
		{
			if (EditLog.messagesJA.ContainsKey(id))
			{
				return EditLog.messagesJA[id];
			}
		}
		else if (EditLog.messagesEN.ContainsKey(id))
		{
			return EditLog.messagesEN[id];
		}
		return "";
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public string GetAction(EditLog.ActionKind aid)
	{
		// Same language choice as GetMessage: value 1 reads actionsJA, otherwise actionsEN, and a
		// missing kind gives an empty string.
		if (ddLanguage.value == 1)
		{
			if (EditLog.actionsJA.ContainsKey(aid))
			{
				return EditLog.actionsJA[aid];
			}
		}
		else if (EditLog.actionsEN.ContainsKey(aid))
		{
			return EditLog.actionsEN[aid];
		}
		return "";
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void Log(string str, EditLog.MessageLevel level)
	{
		// Value 2 drops every message and value 1 keeps only ERROR level. These checks come before
		// Instantiate, so a filtered message creates no object.
		if (ddLogging.value == 2)
		{
			return;
		}

		if (ddLogging.value == 1 && level != EditLog.MessageLevel.ERROR)
		{
			return;
		}

		//ログオブジェクトを生成
		GameObject logObj = Object.Instantiate(log);
		EditLog el = logObj.GetComponent<EditLog>();

		//親オブジェクトを更新する
		logObj.transform.parent = transform;

		//Listが満杯であればListから削除する
		if (logStack.Count > 4)
		{
			logStack[0].Delete();
			logStack.RemoveAt(0);
		}

		//登録されているすべてのログを高くする
		foreach (EditLog l in logStack)
		{
			l.MoveUp();
		}

		//ログを初期化してListに格納する
		el.Init(str, level);
		logStack.Add(el);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void ClearLog()
	{
		// Deletes each entry first and empties the list only after the loop, since removing items
		// from a List while a foreach walks it throws.
		foreach (EditLog el in logStack)
		{
			el.Delete();
		}
		logStack.Clear();
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void OnChangeDDLogging()
	{
		if (isInitComplete == false)
		{
			return;
		}

		// Switching logging off clears what is already shown, and the selected value is stored in
		// the player's edit options in every case.
		if (ddLogging.value >= 2)
		{
			ClearLog();
		}

		UserdataCtrl.playerProp.EditOptions.Logging = ddLogging.value;
	}
}
