/*
 * Keeps the player's persistent profile in the static playerProp and moves it to and from one
 * password-protected QuickSave file named by defaultFileName. InitPlayTime, UpdatePlayTime and the
 * Add methods build up play time and per-play statistics in playerProp. LoadPlayerProp and
 * SavePlayerProp read and write that profile key by key. InitPlayerOption and SaveOption do the
 * same for a PlayOptions value the caller passes in. Loading reads some groups of keys only when a
 * marker key of the group exists, so a file without a group leaves those values as they were.
 * InitPlayTime must run before UpdatePlayTime so the scene name and whole-second baseline are set.
 */
using CI.QuickSave;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using static KANGEKI;

public class UserdataCtrl : MonoBehaviour {

	/// <summary>
	/// セーブデータのパスワード
	/// </summary>
	[SerializeField]
	string qsp;

	//再生時間
	public float playTime;
	/// <summary>
	/// 再生時間（整数秒）
	/// </summary>
	public int totalPlaySecond;

	/// <summary>
	/// Set by InitPlayTime and read by UpdatePlayTime to choose which playerProp time field gets
	/// the seconds. While it is empty or names any other scene, no time field is written.
	/// </summary>
	string nowSceneName = "";


	// プレイ時間の初期化
	public void InitPlayTime()
	{
		nowSceneName = SceneManager.GetActiveScene().name;

		// Only these three scene names seed playTime from the profile. In any other scene playTime
		// keeps whatever value it already held.
		switch (nowSceneName)
		{
			case ("SelectScene"):
				playTime = playerProp.PlayTimeInSelect;
				break;
			case ("GameScene"):
				playTime = playerProp.PlayTimeInMain;
				break;
			case ("EditScene"):
				playTime = playerProp.PlayTimeInEdit;
				break;
		}

		// Baseline for UpdatePlayTime. A stored 125 gives playTime 125.0 and totalPlaySecond 125,
		// so nothing is written back until playTime moves past 125.
		totalPlaySecond = Mathf.FloorToInt(playTime);
	}

	// プレイ時間の更新
	public int UpdatePlayTime()
	{
		// Meant to be called once per frame. It adds the last frame's duration, so elapsed time
		// keeps its fractional part here between calls.
		playTime += Time.deltaTime;

		// Because totalPlaySecond is the floor of playTime, this test passes on nearly every
		// frame. With totalPlaySecond 125 and playTime 125.02 it floors to 125 again and returns
		// 125. It fails only while playTime equals the stored whole second, for example right
		// after InitPlayTime or while Time.deltaTime is 0.
		if (playTime > totalPlaySecond)
		{
			// Only whole seconds reach the profile. The fraction stays in playTime and counts
			// toward the next second.
			totalPlaySecond = Mathf.FloorToInt(playTime);

			switch (nowSceneName)
			{
				case "SelectScene":
					// Each scene writes back only to the field it was seeded from in InitPlayTime,
					// so time spent in one scene never adds to another scene's total.
					playerProp.PlayTimeInSelect = totalPlaySecond;
					break;
				case "GameScene":
					playerProp.PlayTimeInMain = totalPlaySecond;
					break;
				case "EditScene":
					playerProp.PlayTimeInEdit = totalPlaySecond;
					break;
			}
			// Callers can tell a written value from the -1 below, because a real value is never
			// negative when the stored times start at zero or above.
			return totalPlaySecond;
		}

		// インクリしてない
		return -1;
	}

	// プレイトラック数の加算
	public void AddPlayTrack(int value = 1)
	{
		// Defaults to one track per call. A negative value subtracts, and no range is checked.
		playerProp.Track += value;
	}

	// プレイマネーの加算
	public void AddPlayMoney(int value)
	{
		// Adds the value directly with no lower or upper bound. Passing a negative amount lowers
		// the stored money.
		playerProp.Money += value;
	}

	// プレイジュエルの加算
	public void AddPlayJuwel(int value)
	{
		playerProp.Jewel += value;
	}

	// プレイしてたまった親密度
	public void AddIntimacy(int value)
	{
		// Only Intimacy changes here. EditIntimacy, which also feeds the level computed at load,
		// is not touched by any method shown.
		playerProp.Intimacy += value;
	}

	// 現在プレイ回数の加算
	public void AddTotalGP(int value)
	{
		// Adds to the running total with no bound. Like the other Add methods it changes only the
		// in-memory profile, and nothing is stored until SavePlayerProp runs.
		playerProp.TotalGP += value;
	}

	// プレイ回数の統計
	public void AddCounts()
	{
		// Adds rather than assigns, so calling this twice for the same play counts that play's
		// inputs twice. The InputCtrl counters are read but not reset here.
		playerProp.Counters.Red1 += InputCtrl.countRed1;
		playerProp.Counters.Red2 += InputCtrl.countRed2;
		playerProp.Counters.Green1 += InputCtrl.countGreen1;
		playerProp.Counters.Green2 += InputCtrl.countGreen2;
		playerProp.Counters.Blue1 += InputCtrl.countBlue1;
		playerProp.Counters.Blue2 += InputCtrl.countBlue2;
		playerProp.Counters.Side1 += InputCtrl.countSide1;
		playerProp.Counters.Side2 += InputCtrl.countSide2;
		playerProp.Counters.Menu1 += InputCtrl.countMenu1;
		playerProp.Counters.Menu2 += InputCtrl.countMenu2;
		playerProp.Counters.Menu3 += InputCtrl.countMenu3;
		playerProp.Counters.Menu4 += InputCtrl.countMenu4;
		// The lever counter is the one input total LoadPlayerProp reads back as a float rather
		// than an int.
		playerProp.Counters.Lever += InputCtrl.countLever;

		// Knockout judgments are added to the PKangeki counter, so a Knockout key feeds a counter
		// with a different name.
		playerProp.Counters.PKangeki += Scorer.judgeCounts[JudgeType.Knockout];
		playerProp.Counters.Kangeki += Scorer.judgeCounts[JudgeType.Kangeki];
		playerProp.Counters.Geki += Scorer.judgeCounts[JudgeType.Geki];
		playerProp.Counters.Hit += Scorer.judgeCounts[JudgeType.Hit];
		playerProp.Counters.Miss += Scorer.judgeCounts[JudgeType.Miss];
		playerProp.Counters.Pudding += Scorer.judgeCounts[JudgeType.Pudding];
		playerProp.Counters.Dodge += Scorer.judgeCounts[JudgeType.Dodge];
		playerProp.Counters.Graze += Scorer.judgeCounts[JudgeType.Graze];
		playerProp.Counters.Damage += Scorer.judgeCounts[JudgeType.Damage];
		playerProp.Counters.Macaron += Scorer.kangekiMacaron;
		// Cat and boss defeats are summed into one Defeat counter, so the two cannot be told apart
		// after saving.
		playerProp.Counters.Defeat += Scorer.catDefeat + Scorer.bossDefeat;
		playerProp.Counters.PScore += Scorer.pScore;
	}

	// QS形式初期設定
	SaveSettings QuickSetting()
	{
		// Each reader and writer gets a fresh settings object with the serialized password, so
		// loads and saves use the same password.
		return new SaveSettings
		{
			Password = qsp,
		};
	}

	// プレイヤーデータ読み込む
	public void LoadPlayerProp()
	{
		// The existence check uses SaveLocation.SaveFolder combined with the file name. When the
		// file is absent, the else branch writes a default profile instead of reading.
		if (File.Exists(Path.Combine(SaveLocation.SaveFolder, defaultFileName)))
		{
			SaveReader reader = SaveReader.Create(defaultFileName, QuickSetting());

			// Keys read outside any marker check are expected in every file this method loads, so
			// they form the oldest, always-present part of the profile.
			playerProp.PlayerName = reader.Read<string>("Name");

			playerProp.Title = reader.Read<string>("Title");
			playerProp.TitleGrade = reader.Read<int>("TitleGrade");
			playerProp.BattlePoint = reader.Read<int>("BattlePoint");

			playerProp.Rating = reader.Read<decimal>("Rating");

			playerProp.Money = reader.Read<int>("Money");
			playerProp.Jewel = reader.Read<int>("Jewel");
			playerProp.Intimacy = reader.Read<int>("Intimacy");
			playerProp.EditIntimacy = reader.Read<int>("EditIntimacy");
			// The level is derived from Intimacy plus one third of EditIntimacy, rounded down. For
			// example, Intimacy 10 and EditIntimacy 7 give 10 + 2 = 12. Both fields must be loaded before
			// this call.
			playerProp.CalcIntimacyLv(playerProp.Intimacy + Mathf.FloorToInt(playerProp.EditIntimacy / 3f));

			playerProp.Track = reader.Read<int>("Track");
			playerProp.TotalGP = reader.Read<int>("TotalGP");

			playerProp.PlayTimeInMain = reader.Read<int>("PlayTimeInMain");
			playerProp.PlayTimeInSelect = reader.Read<int>("PlayTimeInSelect");
			playerProp.PlayTimeInEdit = reader.Read<int>("PlayTimeInEdit");

			playerProp.CardPathLeft = reader.Read<string>("CardPathLeft");
			playerProp.CardPathCenter = reader.Read<string>("CardPathCenter");
			playerProp.CardPathRight = reader.Read<string>("CardPathRight");

			playerProp.Authority = reader.Read<int>("Authority");

			playerProp.EditOptions.AutoLoadKngk = reader.Read<bool>("Edit AutoLoadKngk");
			playerProp.EditOptions.AutoLoadKngkPath = reader.Read<string>("Edit AutoLoadKngkPath");
			playerProp.EditOptions.Volume = reader.Read<float>("Edit Volume");
			playerProp.EditOptions.LimitX = reader.Read<bool>("Edit LimitX");

			playerProp.EditOptions.ObjectScale = reader.Read<int>("Edit ObjectScale");
			playerProp.EditOptions.Logging = reader.Read<int>("Edit Logging");

			// Edit CursorThickness marks this group. When it is absent, the sort settings and
			// cursor thickness keep the values playerProp already holds.
			if (reader.Exists("Edit CursorThickness")) {
				playerProp.SortMain = reader.Read<int>("Sort Main");
				playerProp.SortMainIsAsc = reader.Read<bool>("Sort MainIsAsc");
				playerProp.SortSub = reader.Read<int>("Sort Sub");
				playerProp.SortSubIsAsc = reader.Read<bool>("Sort SubIsAsc");

				playerProp.EditOptions.CursorThickness = reader.Read<int>("Edit CursorThickness");
			}

			// Preview PositionAtStop marks the preview group. Without it, all eight preview values
			// keep their current values.
			if (reader.Exists("Preview PositionAtStop")) {
				playerProp.PreviewBGMVolume = reader.Read<float>("Preview BGMVolume");
				playerProp.PreviewTickVolume = reader.Read<float>("Preview TickVolume");
				playerProp.PreviewNoteVolume = reader.Read<float>("Preview NoteVolume");
				playerProp.PreviewPuddingVolume = reader.Read<float>("Preview PuddingVolume");
				playerProp.PreviewJudgeOrange = reader.Read<float>("Preview JudgeOrange");
				playerProp.PreviewJudgeBlue = reader.Read<float>("Preview JudgeBlue");
				playerProp.PreviewPitch = reader.Read<float>("Preview Pitch");
				playerProp.PreviewPositionAtStop = reader.Read<int>("Preview PositionAtStop");
			}

			// FieldOffset marks both offsets, so JudgeOffset is read only when FieldOffset exists.
			if (reader.Exists("FieldOffset")) {
				playerProp.FieldOffset = reader.Read<float>("FieldOffset");
				playerProp.JudgeOffset = reader.Read<float>("JudgeOffset");
			}


			// Count FlyingMacaron is the last counter SavePlayerProp writes. Its presence decides
			// whether language, display, controller and all counter values load; otherwise every
			// one of them keeps its current value.
			if (reader.Exists("Count FlyingMacaron"))
			{
				playerProp.Language = reader.Read<string>("Language");
				playerProp.LanguageUI = reader.Read<string>("LanguageUI");
				
				playerProp.EditOptions.CameraSensitivityX = reader.Read<int>("Edit CameraSensitivityX");
				playerProp.EditOptions.CameraSensitivityY = reader.Read<int>("Edit CameraSensitivityY");
				playerProp.EditOptions.CameraSensitivityZ = reader.Read<int>("Edit CameraSensitivityZ");

				playerProp.ShowPlayerCard = reader.Read<bool>("PlayerCard");
				playerProp.SaveBestRecord = reader.Read<bool>("SaveBestRecord");

				playerProp.TitleColor = reader.Read<int>("TitleColor");
				playerProp.TitleFontMaterial = reader.Read<int>("TitleFontMaterial");
				playerProp.TitleFontLightness = reader.Read<int>("TitleFontLightness");

				// The key is spelled SelcetHint both here and in SavePlayerProp. Changing one
				// spelling alone would stop this value from loading.
				playerProp.SelectHint = reader.Read<bool>("SelcetHint");
				playerProp.EditOptions.Hint = reader.Read<bool>("Edit Hint");
				playerProp.EditOptions.ShortcutHeader = reader.Read<bool>("Edit ShortcutHeader");
				playerProp.EditOptions.ShortcutMain = reader.Read<bool>("Edit ShortcutMain");

				playerProp.OntrollerLeverMin = reader.Read<int>("OntrollerLeverMin");
				playerProp.OntrollerLeverMax = reader.Read<int>("OntrollerLeverMax");

				playerProp.Zombie = reader.Read<bool>("Zombie");

				playerProp.Counters.Red1 = reader.Read<int>("Count Red1");
				playerProp.Counters.Red2 = reader.Read<int>("Count Red2");
				playerProp.Counters.Green1 = reader.Read<int>("Count Green1");
				playerProp.Counters.Green2 = reader.Read<int>("Count Green2");
				playerProp.Counters.Blue1 = reader.Read<int>("Count Blue1");
				playerProp.Counters.Blue2 = reader.Read<int>("Count Blue2");
				playerProp.Counters.Side1 = reader.Read<int>("Count Side1");
				playerProp.Counters.Side2 = reader.Read<int>("Count Side2");
				playerProp.Counters.Menu1 = reader.Read<int>("Count Menu1");
				playerProp.Counters.Menu2 = reader.Read<int>("Count Menu2");
				playerProp.Counters.Menu3 = reader.Read<int>("Count Menu3");
				playerProp.Counters.Menu4 = reader.Read<int>("Count Menu4");
				// Read as float, unlike every other counter, which matches the float input count
				// that AddCounts adds into it.
				playerProp.Counters.Lever = reader.Read<float>("Count Lever");

				playerProp.Counters.PKangeki = reader.Read<int>("Count PKangeki");
				playerProp.Counters.Kangeki = reader.Read<int>("Count Kangeki");
				playerProp.Counters.Geki = reader.Read<int>("Count Geki");
				playerProp.Counters.Hit = reader.Read<int>("Count Hit");
				playerProp.Counters.Miss = reader.Read<int>("Count Miss");
				playerProp.Counters.Pudding = reader.Read<int>("Count Pudding");
				playerProp.Counters.Dodge = reader.Read<int>("Count Dodge");
				playerProp.Counters.Graze = reader.Read<int>("Count Graze");
				playerProp.Counters.Damage = reader.Read<int>("Count Damage");
				playerProp.Counters.Macaron = reader.Read<int>("Count Macaron");
				playerProp.Counters.Defeat = reader.Read<int>("Count Defeat");
				// The key uses a lower-case "s" in Pscore, the same as the writer, while the field
				// is PScore.
				playerProp.Counters.PScore = reader.Read<int>("Count Pscore");
				playerProp.Counters.FlyingMacaron = reader.Read<int>("Count FlyingMacaron");

			}

			// Key bindings overwrite InputCtrl.keys directly. Only these ten entries are touched,
			// and all of them load together when Keys MENU2 exists.
			if (reader.Exists("Keys MENU2"))
			{
				InputCtrl.keys[ButtonId.RED1] = reader.Read<KeyCode>("Keys RED1");
				InputCtrl.keys[ButtonId.RED2] = reader.Read<KeyCode>("Keys RED2");
				InputCtrl.keys[ButtonId.GREEN1] = reader.Read<KeyCode>("Keys GREEN1");
				InputCtrl.keys[ButtonId.GREEN2] = reader.Read<KeyCode>("Keys GREEN2");
				InputCtrl.keys[ButtonId.BLUE1] = reader.Read<KeyCode>("Keys BLUE1");
				InputCtrl.keys[ButtonId.BLUE2] = reader.Read<KeyCode>("Keys BLUE2");
				InputCtrl.keys[ButtonId.SIDE1] = reader.Read<KeyCode>("Keys SIDE1");
				InputCtrl.keys[ButtonId.SIDE2] = reader.Read<KeyCode>("Keys SIDE2");
				InputCtrl.keys[ButtonId.MENU1] = reader.Read<KeyCode>("Keys MENU1");
				InputCtrl.keys[ButtonId.MENU2] = reader.Read<KeyCode>("Keys MENU2");

			}

			// Stored as an int and cast back to Setting.FrameRateMode. A C# cast does not check
			// the value, so a number outside the enum's members still loads.
			if(reader.Exists("VSync")) playerProp.VSyncMode = (Setting.FrameRateMode)reader.Read<int>("VSync");

		}
		else
		{
			// A missing file resets the shared profile to defaults and writes it at once. Later
			// loads then take the read branch.
			playerProp = new PlayerProfile();
			SavePlayerProp();
		}
	}

	// プレイヤーデータ書き出す
	public void SavePlayerProp()
	{
		// Writes every marker key that LoadPlayerProp checks (Edit CursorThickness, Preview
		// PositionAtStop, FieldOffset, Count FlyingMacaron, Keys MENU2, VSync). A file saved here
		// therefore loads all groups next time.
		SaveWriter writer = SaveWriter.Create(defaultFileName, QuickSetting());

		writer.Write("Name", playerProp.PlayerName);

		writer.Write("Title", playerProp.Title);
		writer.Write("TitleGrade", playerProp.TitleGrade);
		writer.Write("TitleColor", playerProp.TitleColor);
		writer.Write("TitleFontMaterial", playerProp.TitleFontMaterial);
		writer.Write("TitleFontLightness", playerProp.TitleFontLightness);
		writer.Write("BattlePoint", playerProp.BattlePoint);

		// Rating is stored as a decimal and read back with Read<decimal>, so the two types must
		// change together.
		writer.Write("Rating", playerProp.Rating);

		writer.Write("Money", playerProp.Money);
		writer.Write("Jewel", playerProp.Jewel);

		writer.Write("Intimacy", playerProp.Intimacy);
		writer.Write("EditIntimacy", playerProp.EditIntimacy);

		writer.Write("Track", playerProp.Track);
		writer.Write("TotalGP", playerProp.TotalGP);

		writer.Write("PlayTimeInMain", playerProp.PlayTimeInMain);
		writer.Write("PlayTimeInSelect", playerProp.PlayTimeInSelect);
		writer.Write("PlayTimeInEdit", playerProp.PlayTimeInEdit);

		writer.Write("CardPathLeft", playerProp.CardPathLeft);
		writer.Write("CardPathCenter", playerProp.CardPathCenter);
		writer.Write("CardPathRight", playerProp.CardPathRight);

		writer.Write("Authority", playerProp.Authority);

		// Bindings come from the static InputCtrl.keys, not from playerProp, so they are saved
		// even though the profile object does not hold them.
		writer.Write("Keys RED1", InputCtrl.keys[ButtonId.RED1]);
		writer.Write("Keys RED2", InputCtrl.keys[ButtonId.RED2]);
		writer.Write("Keys GREEN1", InputCtrl.keys[ButtonId.GREEN1]);
		writer.Write("Keys GREEN2", InputCtrl.keys[ButtonId.GREEN2]);
		writer.Write("Keys BLUE1", InputCtrl.keys[ButtonId.BLUE1]);
		writer.Write("Keys BLUE2", InputCtrl.keys[ButtonId.BLUE2]);
		writer.Write("Keys SIDE1", InputCtrl.keys[ButtonId.SIDE1]);
		writer.Write("Keys SIDE2", InputCtrl.keys[ButtonId.SIDE2]);
		writer.Write("Keys MENU1", InputCtrl.keys[ButtonId.MENU1]);
		writer.Write("Keys MENU2", InputCtrl.keys[ButtonId.MENU2]);

		writer.Write("Edit AutoLoadKngk", playerProp.EditOptions.AutoLoadKngk);
		writer.Write("Edit AutoLoadKngkPath", playerProp.EditOptions.AutoLoadKngkPath);
		writer.Write("Edit Volume", playerProp.EditOptions.Volume);
		writer.Write("Edit LimitX", playerProp.EditOptions.LimitX);

		writer.Write("Edit ObjectScale", playerProp.EditOptions.ObjectScale);
		writer.Write("Edit CursorThickness", playerProp.EditOptions.CursorThickness);
		writer.Write("Edit Logging", playerProp.EditOptions.Logging);

		writer.Write("Edit CameraSensitivityX", playerProp.EditOptions.CameraSensitivityX);
		writer.Write("Edit CameraSensitivityY", playerProp.EditOptions.CameraSensitivityY);
		writer.Write("Edit CameraSensitivityZ", playerProp.EditOptions.CameraSensitivityZ);

		writer.Write("Sort Main", playerProp.SortMain);
		writer.Write("Sort MainIsAsc", playerProp.SortMainIsAsc);
		writer.Write("Sort Sub", playerProp.SortSub);
		writer.Write("Sort SubIsAsc", playerProp.SortSubIsAsc);

		writer.Write("Preview BGMVolume", playerProp.PreviewBGMVolume);
		writer.Write("Preview TickVolume", playerProp.PreviewTickVolume);
		writer.Write("Preview NoteVolume", playerProp.PreviewNoteVolume);
		writer.Write("Preview PuddingVolume", playerProp.PreviewPuddingVolume);
		writer.Write("Preview JudgeOrange", playerProp.PreviewJudgeOrange);
		writer.Write("Preview JudgeBlue", playerProp.PreviewJudgeBlue);
		writer.Write("Preview Pitch", playerProp.PreviewPitch);
		writer.Write("Preview PositionAtStop", playerProp.PreviewPositionAtStop);

		writer.Write("FieldOffset", playerProp.FieldOffset);
		writer.Write("JudgeOffset", playerProp.JudgeOffset);

		writer.Write("Language", playerProp.Language);
		writer.Write("LanguageUI", playerProp.LanguageUI);

		writer.Write("PlayerCard", playerProp.ShowPlayerCard);
		writer.Write("SaveBestRecord", playerProp.SaveBestRecord);

		writer.Write("SelcetHint", playerProp.SelectHint);
		writer.Write("Edit Hint", playerProp.EditOptions.Hint);
		writer.Write("Edit ShortcutHeader", playerProp.EditOptions.ShortcutHeader);
		writer.Write("Edit ShortcutMain", playerProp.EditOptions.ShortcutMain);

		writer.Write("OntrollerLeverMin", playerProp.OntrollerLeverMin);
		writer.Write("OntrollerLeverMax", playerProp.OntrollerLeverMax);

		writer.Write("Zombie", playerProp.Zombie);

		writer.Write("Count Red1", playerProp.Counters.Red1);
		writer.Write("Count Red2", playerProp.Counters.Red2);
		writer.Write("Count Green1", playerProp.Counters.Green1);
		writer.Write("Count Green2", playerProp.Counters.Green2);
		writer.Write("Count Blue1", playerProp.Counters.Blue1);
		writer.Write("Count Blue2", playerProp.Counters.Blue2);
		writer.Write("Count Side1", playerProp.Counters.Side1);
		writer.Write("Count Side2", playerProp.Counters.Side2);
		writer.Write("Count Menu1", playerProp.Counters.Menu1);
		writer.Write("Count Menu2", playerProp.Counters.Menu2);
		writer.Write("Count Menu3", playerProp.Counters.Menu3);
		writer.Write("Count Menu4", playerProp.Counters.Menu4);
		writer.Write("Count Lever", playerProp.Counters.Lever);

		writer.Write("Count PKangeki", playerProp.Counters.PKangeki);
		writer.Write("Count Kangeki", playerProp.Counters.Kangeki);
		writer.Write("Count Geki", playerProp.Counters.Geki);
		writer.Write("Count Hit", playerProp.Counters.Hit);
		writer.Write("Count Miss", playerProp.Counters.Miss);
		writer.Write("Count Pudding", playerProp.Counters.Pudding);
		writer.Write("Count Dodge", playerProp.Counters.Dodge);
		writer.Write("Count Graze", playerProp.Counters.Graze);
		writer.Write("Count Damage", playerProp.Counters.Damage);
		writer.Write("Count Macaron", playerProp.Counters.Macaron);
		writer.Write("Count Defeat", playerProp.Counters.Defeat);
		writer.Write("Count Pscore", playerProp.Counters.PScore);
		writer.Write("Count FlyingMacaron", playerProp.Counters.FlyingMacaron);

		// The enum is written as its int value, the form LoadPlayerProp casts back from.
		writer.Write("VSync", (int)playerProp.VSyncMode);

		// The values written above are kept by the writer and stored when Commit runs.
		writer.Commit();
	}

	/// <summary>
	/// Shared static profile that every instance and other classes read and change. LoadPlayerProp
	/// and InitPlayerOption may replace it with a new PlayerProfile, so a reference kept elsewhere
	/// can become stale.
	/// </summary>
	public static PlayerProfile playerProp = new PlayerProfile();
	/// <summary>
	/// The name is relative to SaveLocation.SaveFolder. It is used both in File.Exists and as the
	/// QuickSave file name, so the two refer to the same file.
	/// </summary>
	public static readonly string defaultFileName = "userdata";

	//プレイヤーオプション初期化
	public void InitPlayerOption(ref PlayOptions option)
	{
		// Becomes true only when the file exists and holds Option RandomRotation. It alone decides
		// whether the reset below runs.
		bool Loaded = false;

		if (File.Exists(Path.Combine(SaveLocation.SaveFolder, defaultFileName)))
		{
			SaveReader reader = SaveReader.Create(defaultFileName, QuickSetting());

			// プレイヤーオプションが不具合に対応できていなければロードしない
			if (reader.Exists("Option RandomRotation"))
			{
				// Stored key names differ from the fields they fill, for example Option
				// SelectedIndex into BaseOffset and Option MasterVolume into NoteVolume.
				// SaveOption uses the same pairing, so a rename must change both methods together.
				option.BaseOffset = reader.Read<int>("Option SelectedIndex");
				option.BoostMultiplier = reader.Read<int>("Option GPBoost");

				// The volume keys shift against the field names: MasterVolume goes to NoteVolume,
				// BGMVolume to HoldVolume, and so on down to LaserVolume into ClapVolume.
				option.NoteVolume = reader.Read<float>("Option MasterVolume");
				option.HoldVolume = reader.Read<float>("Option BGMVolume");
				option.FlickVolume = reader.Read<float>("Option SEVolume");
				option.LeftVolume = reader.Read<float>("Option NoteVolume");
				option.RightVolume = reader.Read<float>("Option SideVolume");
				option.PuddingVolume = reader.Read<float>("Option HoldVolume");
				option.DamageVolume = reader.Read<float>("Option FlickVolume");
				option.LaserVolume = reader.Read<float>("Option PuddingVolume");
				option.TickVolume = reader.Read<float>("Option TapiocaVolume");
				option.ClapVolume = reader.Read<float>("Option LaserVolume");

				option.Pitch = reader.Read<float>("Option Pitch");

				option.ScrollDistance = reader.Read<float>("Option CameraAngleX");
				option.Delay = reader.Read<float>("Option CameraPositionX");
				option.JudgeWindowPositive = reader.Read<float>("Option CameraPositionY");
				option.JudgeWindowNegative = reader.Read<float>("Option CameraPositionZ");
				option.Speed = reader.Read<float>("Option HiSpeed");

				option.Mirror = reader.Read<bool>("Option Mirror");
				option.Cross = reader.Read<bool>("Option Cross");

				option.RandomMacaron = reader.Read<bool>("Option RandomMacaron");
				option.RandomSide = reader.Read<bool>("Option RandomSide");
				option.RandomFlick = reader.Read<bool>("Option RandomFlick");
				option.RandomPudding = reader.Read<bool>("Option RandomPudding");
				//誤削除してあったため、if文内に置くように細工、またv0.6.2のバージョンにする場合false入力推奨。
				if(reader.Exists("Option RandomPuddingLevel"))
				{
					// When Option RandomPuddingLevel is missing, RandomPuddingType keeps the value
					// the caller passed in.
					option.RandomPuddingType = reader.Read<bool>("Option RandomPuddingLevel");
				}
				option.RandomTapioca = reader.Read<bool>("Option RandomTapioca");
				option.RandomTapiocaType = reader.Read<bool>("Option RandomTapiLevel");
				option.RandomLaneColor = reader.Read<bool>("Option RandomColor");
				option.RandomRotation = reader.Read<bool>("Option RandomRotation");
				option.RandomScale = reader.Read<bool>("Option RandomScale");

				option.AllEx = reader.Read<bool>("Option AllEX");
				option.AllHorming = reader.Read<int>("Option AllHorming");
				option.AllHormingCritical = reader.Read<bool>("Option AllHormingCritical");

				option.ShowCombo = reader.Read<bool>("Option CenterLine");
				option.ShowScore = reader.Read<bool>("Option OverCombo");

				// System.Enum.ToObject accepts an int that matches no named member. Such a stored
				// number comes back as an unnamed enum value instead of failing.
				option.Background = (PlayOptions.BackgroundTone)System.Enum.ToObject(typeof(PlayOptions.BackgroundTone), reader.Read<int>("Option FieldLightness"));
				option.Tone = (PlayOptions.ColorTone)System.Enum.ToObject(typeof(PlayOptions.ColorTone), reader.Read<int>("Option LaneLightness"));

				option.Judge = (PlayOptions.JudgeScale)System.Enum.ToObject(typeof(PlayOptions.JudgeScale), reader.Read<int>("Option JudgeScale"));
				option.Flow = (PlayOptions.Direction)System.Enum.ToObject(typeof(PlayOptions.Direction), reader.Read<int>("Option JudgePosition"));

				option.Control = (PlayOptions.ControlMode)System.Enum.ToObject(typeof(PlayOptions.ControlMode), reader.Read<int>("Option PlayerControl"));
				option.Anchor = (PlayOptions.ViewAnchor)System.Enum.ToObject(typeof(PlayOptions.ViewAnchor), reader.Read<int>("Option RivalControl"));

				option.AutoPudding = reader.Read<bool>("Option AutoPudding");
				option.Invincible = reader.Read<bool>("Option Invincible");

				option.Applause = (PlayOptions.ApplauseMode)System.Enum.ToObject(typeof(PlayOptions.ApplauseMode), reader.Read<int>("Option NoteSound"));

				//オプションが不具合に対応できていればロードする
				if (reader.Exists("Option AutoMacaron"))
				{
					// Option AutoMacaron marks this group. AutoPudding and Invincible are read
					// above with no check, even though SaveOption writes them beside these keys.
					option.AutoMacaron = reader.Read<bool>("Option AutoMacaron");
					option.AutoSide = reader.Read<bool>("Option AutoSide");
					option.AutoFlick = reader.Read<bool>("Option AutoFlick");

					option.Hidden = reader.Read<bool>("Option PScore");

					option.ShowLane = reader.Read<bool>("Option FieldoutEffect");
				}

				//v0.6.8以降で利用できる機能
				if (reader.Exists("Option JudgePRate"))
				{
					//玅力ゲージ
					option.SetGauge(StageSettings.GaugeIndex(reader.Read<int>("Option Gauge")));
					//カラフルマカロン
					option.ColorfulMacaron = reader.Read<bool>("Option ColorfulMacaron");
					//ランダムスピード
					option.RandomSpeed = reader.Read<bool>("Option RandomSpeed");

					// SideNoticeLine fills ShowBeat. As with the other keys here, the stored name
					// and the field name differ, and SaveOption pairs them the same way.
					option.ShowBeat = reader.Read<bool>("Option SideNoticeLine");

					//全部のEXマカロンをREALにする
					option.AllNotEx = reader.Read<bool>("Option AllNotEX");

					// The clip values are plain strings stored under Clip keys. All seventeen load
					// only when Option JudgePRate exists.
					option.DefaultClips.Macaron = reader.Read<string>("Clip Macaron");
					option.DefaultClips.MacaronGeki = reader.Read<string>("Clip MacaronGeki");
					option.DefaultClips.MacaronEx = reader.Read<string>("Clip MacaronEX");

					option.DefaultClips.Hold = reader.Read<string>("Clip Hold");
					option.DefaultClips.HoldEnd = reader.Read<string>("Clip HoldEnd");

					option.DefaultClips.Left = reader.Read<string>("Clip Left");
					option.DefaultClips.LeftEx = reader.Read<string>("Clip LeftEX");

					option.DefaultClips.Right = reader.Read<string>("Clip Right");
					option.DefaultClips.RightEx = reader.Read<string>("Clip RightEX");

					option.DefaultClips.FlickLeft = reader.Read<string>("Clip FlickLeft");
					option.DefaultClips.FlickRight = reader.Read<string>("Clip FlickRight");

					option.DefaultClips.Pudding = reader.Read<string>("Clip Pudding");

					option.DefaultClips.Dodge = reader.Read<string>("Clip Dodge");
					option.DefaultClips.Graze = reader.Read<string>("Clip Graze");

					option.DefaultClips.Damage = reader.Read<string>("Clip Damage");

					option.DefaultClips.Laser = reader.Read<string>("Clip Laser");

					option.DefaultClips.Tick = reader.Read<string>("Clip Tick");

					//パン・レベル
					option.Opacity = reader.Read<float>("Option PanLevel");

					// Option HoldEndVolume is read only inside this group. In files without Option
					// JudgePRate, DodgeVolume keeps the caller's value.
					option.DodgeVolume = reader.Read<float>("Option HoldEndVolume");
					option.AllPush = reader.Read<float>("Option AllPushLevel");

					option.NoteScale = reader.Read<float>("Option RandomIn3Lane");

					option.HitScale = reader.Read<float>("Option PlayerMouseSensitivity");

					//上下行きする高さ上昇
					option.Tempo = reader.Read<float>("Option BasicHispeed");

					//アジャストHi-Speed
					option.ShowNotes = reader.Read<bool>("Option AdjustHispeed");
					//コンボ数判定
					option.ShowCounter = reader.Read<bool>("Option JudgeCombo");
					// These judge-named keys fill Show flags: JudgeComboColor into ShowProgress,
					// JudgeComboFull into ShowBar, and so on to JudgeFastLate into ShowCheer.
					option.ShowProgress = reader.Read<bool>("Option JudgeComboColor");
					option.ShowBar = reader.Read<bool>("Option JudgeComboFull");

					option.ShowTitle = reader.Read<bool>("Option JudgePudding");
					option.ShowLaneLine = reader.Read<bool>("Option JudgePuddingCount");
					option.ShowFlare = reader.Read<bool>("Option JudgePuddingFull");

					option.ShowEffect = reader.Read<bool>("Option JudgePKangeki");
					option.ShowSpin = reader.Read<bool>("Option JudgeKangeki");
					option.ShowShadow = reader.Read<bool>("Option JudgeGeki");

					//FastとLate
					option.ShowCheer = reader.Read<bool>("Option JudgeFastLate");
					//玅力ゲージ
					option.HalfTime = reader.Read<bool>("Option JudgePRate");
				}

				//v0.6.10以降で利用できる機能
				if (reader.Exists("Option DistinguishSide"))
				{
					// Option DistinguishSide marks the last group. Both values keep the caller's
					// settings when it is absent.
					option.DistinguishSide = reader.Read<bool>("Option DistinguishSide");
					option.RealMacaron = reader.Read<bool>("Option RealMacaron");
				}

				// Set whenever the Option RandomRotation marker exists, no matter which inner
				// groups were found.
				Loaded = true;
			}
		}

		if (Loaded) return;
		
		// この動作が一番あかん
		// オプションがない＝プレイヤーデータが壊れている
		{
			// With no file, or a file without Option RandomRotation, option has not been read
			// into. SaveOption therefore stores the caller's values as passed, and the shared
			// profile is replaced by a new PlayerProfile.
			playerProp = new PlayerProfile();
			SaveOption(option);
		}
		
	}

	//プレイヤーオプションセーブ
	public void SaveOption(PlayOptions option)
	{
		// Uses a new writer on the same file name. It writes each marker that InitPlayerOption
		// checks (Option RandomRotation, Option AutoMacaron, Option JudgePRate, Option
		// DistinguishSide), so a file saved here loads every option group.
		SaveWriter writer = SaveWriter.Create(defaultFileName, QuickSetting());

		writer.Write("Option SelectedIndex", option.BaseOffset);
		writer.Write("Option GPBoost", option.BoostMultiplier);

		writer.Write("Option MasterVolume", option.NoteVolume);
		writer.Write("Option BGMVolume", option.HoldVolume);
		writer.Write("Option SEVolume", option.FlickVolume);
		writer.Write("Option NoteVolume", option.LeftVolume);
		writer.Write("Option SideVolume", option.RightVolume);
		writer.Write("Option HoldVolume", option.PuddingVolume);
		writer.Write("Option HoldEndVolume", option.DodgeVolume);
		writer.Write("Option FlickVolume", option.DamageVolume);
		writer.Write("Option PuddingVolume", option.LaserVolume);
		writer.Write("Option TapiocaVolume", option.TickVolume);
		writer.Write("Option LaserVolume", option.ClapVolume);

		writer.Write("Option Pitch", option.Pitch);

		writer.Write("Option CameraAngleX", option.ScrollDistance);
		writer.Write("Option CameraPositionX", option.Delay);
		writer.Write("Option CameraPositionY", option.JudgeWindowPositive);
		writer.Write("Option CameraPositionZ", option.JudgeWindowNegative);
		writer.Write("Option HiSpeed", option.Speed);

		writer.Write("Option Mirror", option.Mirror);
		writer.Write("Option Cross", option.Cross);

		writer.Write("Option RandomMacaron", option.RandomMacaron);
		writer.Write("Option RandomSide", option.RandomSide);
		writer.Write("Option RandomFlick", option.RandomFlick);
		writer.Write("Option RandomPudding", option.RandomPudding);
		// Option RandomPuddingLevel is always written here, although loading treats it as
		// optional.
		writer.Write("Option RandomPuddingLevel", option.RandomPuddingType);
		writer.Write("Option RandomTapioca", option.RandomTapioca);
		writer.Write("Option RandomTapiLevel", option.RandomTapiocaType);
		writer.Write("Option RandomColor", option.RandomLaneColor);
		writer.Write("Option RandomRotation", option.RandomRotation);
		writer.Write("Option RandomScale", option.RandomScale);
		writer.Write("Option RandomSpeed", option.RandomSpeed);

		writer.Write("Option ColorfulMacaron", option.ColorfulMacaron);
		writer.Write("Option AllEX", option.AllEx);
		writer.Write("Option AllNotEX", option.AllNotEx);
		writer.Write("Option AllPush", option.AllPush);
		writer.Write("Option AllHorming", option.AllHorming);
		writer.Write("Option AllHormingCritical", option.AllHormingCritical);

		writer.Write("Option CenterLine", option.ShowCombo);

		writer.Write("Option OverCombo", option.ShowScore);

		writer.Write("Option AutoMacaron", option.AutoMacaron);
		writer.Write("Option AutoSide", option.AutoSide);
		writer.Write("Option AutoFlick", option.AutoFlick);
		writer.Write("Option AutoPudding", option.AutoPudding);
		writer.Write("Option Invincible", option.Invincible);

		writer.Write("Option PScore", option.Hidden);

		writer.Write("Option FieldoutEffect", option.ShowLane);

		writer.Write("Option SideNoticeLine", option.ShowBeat);

		// Only the gauge id is stored. Loading turns it back into SetGauge's index instead of
		// assigning the field.
		writer.Write("Option Gauge", option.Gauge.Id);

		// Enums are written as ints and turned back by System.Enum.ToObject on load. Reordering
		// enum members would change what a stored number loads as.
		writer.Write("Option FieldLightness", (int)option.Background);
		writer.Write("Option LaneLightness", (int)option.Tone);

		writer.Write("Option JudgeScale", (int)option.Judge);
		writer.Write("Option JudgePosition", (int)option.Flow);

		writer.Write("Option PlayerControl", (int)option.Control);
		writer.Write("Option RivalControl", (int)option.Anchor);

		writer.Write("Option NoteSound", (int)option.Applause);

		writer.Write("Clip Macaron", option.DefaultClips.Macaron);
		writer.Write("Clip MacaronGeki", option.DefaultClips.MacaronGeki);
		writer.Write("Clip MacaronEX", option.DefaultClips.MacaronEx);
		writer.Write("Clip Hold", option.DefaultClips.Hold);
		writer.Write("Clip HoldEnd", option.DefaultClips.HoldEnd);
		writer.Write("Clip Left", option.DefaultClips.Left);
		writer.Write("Clip LeftEX", option.DefaultClips.LeftEx);
		writer.Write("Clip Right", option.DefaultClips.Right);
		writer.Write("Clip RightEX", option.DefaultClips.RightEx);
		writer.Write("Clip FlickLeft", option.DefaultClips.FlickLeft);
		writer.Write("Clip FlickRight", option.DefaultClips.FlickRight);
		writer.Write("Clip Pudding", option.DefaultClips.Pudding);
		writer.Write("Clip Dodge", option.DefaultClips.Dodge);
		writer.Write("Clip Graze", option.DefaultClips.Graze);
		writer.Write("Clip Damage", option.DefaultClips.Damage);
		writer.Write("Clip Laser", option.DefaultClips.Laser);
		writer.Write("Clip Tick", option.DefaultClips.Tick); 

		writer.Write("Option PanLevel", option.Opacity);

		writer.Write("Option AllPushLevel", option.AllPush);

		writer.Write("Option RandomIn3Lane", option.NoteScale);

		writer.Write("Option PlayerMouseSensitivity", option.HitScale);

		writer.Write("Option BasicHispeed", option.Tempo);

		writer.Write("Option AdjustHispeed", option.ShowNotes);

		writer.Write("Option JudgeCombo", option.ShowCounter);
		writer.Write("Option JudgeComboColor", option.ShowProgress);
		writer.Write("Option JudgeComboFull", option.ShowBar);

		writer.Write("Option JudgePudding", option.ShowTitle);
		writer.Write("Option JudgePuddingCount", option.ShowLaneLine);
		writer.Write("Option JudgePuddingFull", option.ShowFlare);

		writer.Write("Option JudgePKangeki", option.ShowEffect);
		writer.Write("Option JudgeKangeki", option.ShowSpin);
		writer.Write("Option JudgeGeki", option.ShowShadow);

		writer.Write("Option JudgeFastLate", option.ShowCheer);

		writer.Write("Option JudgePRate", option.HalfTime);

		writer.Write("Option DistinguishSide", option.DistinguishSide);
		writer.Write("Option RealMacaron", option.RealMacaron);

		// Options are stored at Commit, as with the profile writer.
		writer.Commit();

	}
}
