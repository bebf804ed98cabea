/*
 * Displays a single line of an on-screen edit log and holds the static tables the log draws its
 * wording from. Each MessageKey maps to an English and a Japanese format string, with placeholders
 * such as {0} in the string.Format style, and to a MessageLevel. Each ActionKind maps to a verb in
 * both languages. Init sets the text, picks a color from the level, resets the position and scales
 * the entry in; MoveUp then lifts it 30 units at a time, and Delete lifts and collapses it before
 * destroying the GameObject. The three share the tweening flag and all animate the same
 * RectTransform, so each later step finishes pending tweens before starting its own.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

	public class EditLog : MonoBehaviour
	{

		/// <summary>
		/// TextMeshPro label whose string and color Init sets; nothing else here writes to it.
		/// </summary>
		[SerializeField] public TextMeshProUGUI text;

		/// <summary>
		/// RectTransform that every tween in this class runs on; it must be assigned in the
		/// Inspector or Init, MoveUp and Delete throw on first use.
		/// </summary>
		[SerializeField] RectTransform thisTransform;
		Sequence ctf;

		/// <summary>
		/// True from the moment a tween starts until unlockTweening runs on its completion. MoveUp
		/// and Delete read it to decide whether to force pending tweens to finish. Delete never
		/// clears it, because its tweens end by destroying the object.
		/// </summary>
		public bool tweening;

		/// <summary>
		/// Only the first four members have explicit values; the rest count on from 3, so
		/// UNIMPLEMENTED is 4 and AUTOLOAD_SUCCESS is 5. Inserting a member in the middle shifts
		/// the numeric value of every later one.
		/// </summary>
		public enum MessageKey
		{
			MESSAGE = 0,
			EXCEPTION = 1,
			EXCEPTION_DETAIL = 2,
			EXCEPTION_DETAIL2 = 3,
			UNIMPLEMENTED,
			AUTOLOAD_SUCCESS,
			NOTE_MOVE_FAILED,
			NOTE_CREATE_FAILED_PLANE,
			NOTE_CREATE_FAILED_RLANE,

			MOVE_EVENT_FAILED,
			ACTION_FAILED_NONSELECT,
			ACTION_FAILED_NONCOPY,
			ACTION_FAILED_ZZERO,
			ACTION_FAILED_MINUSZ,
			ACTION_FAILED_LIMITZ,
			ACTION_FAILED_NOTFOUND,
			ACTION_FAILED_NOTONLANE,
			ACTION_FAILED_NOTMODERAIL,
			ACTION_FAILED_NOTMODEITEM,
			ACTION_FAILED_CHANGETYPE,
			ACTION_FAILED_EVENTDELETE,
			ACTION_SUCCESS,

			TRACE_FAILED_NOKNGK,
			
			RANGE_FAILED_ZZERO,
			RANGE_FAILED_ZEROSPACE,
			CURVE_FAILED_EDGE,
			
			MERGE_FAILED_NOTONE,
			MERGE_FAILED_SAMEPOINT,
			MERGE_FAILED_NOTEDGE,
			MERGE_SUCCESS,
			SPLIT_FAILED_EDGE,
			SPLIT_SUCCESS,
			UNDO_LIMIT,
			UNDO_SUCCESS,
			REDO_LIMIT,
			REDO_SUCCESS,
			COLORPICK_FAILED_NONSELECT,
			COLORPICK_FAILED_CODE,
			COLORPICK_SUCCESS,
			NEWSCORE,
			SAVE_SUCCESS,
			AUTOSAVE_SUCCESS,
			SAVE_FAILED,
			LOAD_SUCCESS,
			LOAD_FAILED,
			LOAD_PNG_FAILED,
			PREVIEW_FILE_NOTEFOUND,
			PREVIEW_ONDRAGING,
			PREVIEW_NOAUDIO,

			SET_PARAM_SUCCESS,
			ADD_PARAM_SUCCESS,
			SET_TYPE_SUCCESS,
			EXTEND_BAR,
			CONTRACT_FAILED,
			CONTRACT_LIMIT,

		}

		/// <summary>
		/// Actions named inside messages; the text for each kind comes from actionsEN or actionsJA.
		/// </summary>
		public enum ActionKind
		{
			MOVE = 0,
			COPY = 1,
			PASTE = 2,
			DELETE = 3,
			CURVE = 4,
			MIRROR = 5,
			INSERT = 6,
			GROW = 7,
		}

		/// <summary>
		/// English format strings keyed by MessageKey. The collection initializer calls Add, so a
		/// duplicated key throws when the class is first initialized. A key missing from a table
		/// makes the indexer throw KeyNotFoundException, so a new enum member needs an entry here,
		/// in messagesJA and in messagesLevel.
		/// </summary>
		[SerializeField] public static readonly Dictionary<MessageKey, string> messagesEN = new Dictionary<MessageKey, string>() {
			{ MessageKey.MESSAGE , "This is test {0} message." },
			{ MessageKey.EXCEPTION , "EXCEPTION." },
			{ MessageKey.EXCEPTION_DETAIL , "【{0}】Error." },
			{ MessageKey.EXCEPTION_DETAIL2 , "{0}" },
			{ MessageKey.UNIMPLEMENTED , "Not implemented." },
			{ MessageKey.AUTOLOAD_SUCCESS , "KNGK file was automatically loaded." },
			{ MessageKey.NOTE_MOVE_FAILED , "Note cannot be moved left or right." },
			{ MessageKey.NOTE_CREATE_FAILED_PLANE , "Note cannot be created in P lane." },
			{ MessageKey.NOTE_CREATE_FAILED_RLANE , "Note cannot be created in R lane." },
			
			{ MessageKey.MOVE_EVENT_FAILED , "Event note cannot be moved left or right." },
			{ MessageKey.ACTION_FAILED_NONSELECT , "Cannot create {1} because {0} is not selected." },
			{ MessageKey.ACTION_FAILED_NONCOPY , "Cannot paste {0} because it has not been copied." },
			{ MessageKey.ACTION_FAILED_ZZERO , "Cannot {1} {0} in Z less than or equal to 0." },
			{ MessageKey.ACTION_FAILED_MINUSZ , "Cannot {0} in Z:0 {1}." },
			{ MessageKey.ACTION_FAILED_LIMITZ , "Cannot {0} on Z greater than {1}." },
			{ MessageKey.ACTION_FAILED_NOTFOUND , "{0} on Z:0 cannot be {1} because {0} cannot be found." },
			{ MessageKey.ACTION_FAILED_NOTONLANE , "Cannot {0} to {1} in a location with no lanes." },
			{ MessageKey.ACTION_FAILED_NOTMODERAIL , "Point cannot be created with no lanes selected." },
			{ MessageKey.ACTION_FAILED_NOTMODEITEM , "Item cannot be created with no item type selected." },
			{ MessageKey.ACTION_FAILED_CHANGETYPE , "Type and Level cannot be changed for a selected Item." },
			{ MessageKey.ACTION_FAILED_EVENTDELETE , "{0} cannot be deleted." },
			{ MessageKey.ACTION_SUCCESS , "{0}({1}) is {2}." },

		   { MessageKey.TRACE_FAILED_NOKNGK , "You must save the kngk file to add a trace." },
		   
			{ MessageKey.RANGE_FAILED_ZZERO , "Cannot {0} for Z:0." },
			{ MessageKey.RANGE_FAILED_ZEROSPACE , "There is no target range." },

			{ MessageKey.CURVE_FAILED_EDGE , "Cannot curve if {0} is an edge." },
			{ MessageKey.MERGE_FAILED_NOTONE , "Merging Art points requires only 1 point to be selected." },
			{ MessageKey.MERGE_FAILED_SAMEPOINT , "Art points cannot be merged into the same Art point." },
			{ MessageKey.MERGE_FAILED_NOTEDGE , "Art points cannot be merged unless they are edge-to-edge." },
			{ MessageKey.MERGE_SUCCESS , "Art points merged" },
			{ MessageKey.SPLIT_FAILED_EDGE , "Art points at the ends cannot be split." },
			{ MessageKey.SPLIT_SUCCESS , "Art point has been split." },
			{ MessageKey.UNDO_LIMIT , "Cannot undo any more." },
			{ MessageKey.UNDO_SUCCESS , "Undo is done." },
			{ MessageKey.REDO_LIMIT , "Cannot Redo any more." },
			{ MessageKey.REDO_SUCCESS , "Redo is done." },
			{ MessageKey.COLORPICK_FAILED_NONSELECT , "Please select the lane you want to change color." },
			{ MessageKey.COLORPICK_FAILED_CODE , "Color code conversion failed." },
			{ MessageKey.COLORPICK_SUCCESS , "Changed color of {0}." },

			{ MessageKey.NEWSCORE , "Initialized the score." },
			
			{ MessageKey.SAVE_SUCCESS, "Saved {0}." },
			{ MessageKey.AUTOSAVE_SUCCESS, "Auto-saved {0}." },
			{ MessageKey.SAVE_FAILED, "Failed to save." },
			{ MessageKey.LOAD_SUCCESS, "Loaded {0}." },
			{ MessageKey.LOAD_FAILED, "LFailed to load {0}." },
			{ MessageKey.LOAD_PNG_FAILED, "Failed to load PNG file." },
			{ MessageKey.PREVIEW_FILE_NOTEFOUND, "Cannot preview because the kngk file cannot be found." },
			{ MessageKey.PREVIEW_ONDRAGING, "Cannot preview while dragging." },
			{ MessageKey.PREVIEW_NOAUDIO, "Sound file not found." },
			
			{ MessageKey.SET_PARAM_SUCCESS , "Set {1} of {0} to {2}." },
			{ MessageKey.ADD_PARAM_SUCCESS , "{2} to {1} of {0}." },
			{ MessageKey.SET_TYPE_SUCCESS , "Set {0} to Type:{1} and Level:{2}." },
			{ MessageKey.EXTEND_BAR, "{0} bars extended to a total of {1} bars." },
			{ MessageKey.CONTRACT_FAILED, "The object remains and cannot be contracted." },
			{ MessageKey.CONTRACT_LIMIT, "It cannot be contracted any further." },
		};
		/// <summary>
		/// Japanese counterparts of messagesEN. Entry order differs between the two tables but does
		/// not matter for lookup. The same arguments are formatted into whichever language is
		/// chosen, so a placeholder index must refer to the same value in both tables.
		/// </summary>
		[SerializeField] public static readonly Dictionary<MessageKey, string> messagesJA = new Dictionary<MessageKey, string>() {
			{ MessageKey.MESSAGE , "テストメッセージ." },
			{ MessageKey.EXCEPTION , "予期せぬエラーが発生しました。" },
			{ MessageKey.EXCEPTION_DETAIL , "【{0}】エラーが発生しました。" },
			{ MessageKey.EXCEPTION_DETAIL2 , "{0}" },
			{ MessageKey.UNIMPLEMENTED , "未実装です。" },
			{ MessageKey.AUTOLOAD_SUCCESS , "KNGKファイルを自動ロードしました。" },
			{ MessageKey.NOTE_MOVE_FAILED , "Noteは左右に移動できません。" },
			{ MessageKey.NOTE_CREATE_FAILED_PLANE , "PレーンにNoteは作成できません。" },
			{ MessageKey.NOTE_CREATE_FAILED_RLANE , "RレーンにNoteは作成できません。" },
			
			{ MessageKey.MOVE_EVENT_FAILED , "Event noteは左右に移動できません。" },
			{ MessageKey.ACTION_FAILED_NONSELECT , "{0}を選択していないので{1}できません。" },
			{ MessageKey.ACTION_FAILED_NONCOPY , "{0}をコピーしていないのでペーストできません。" },
			{ MessageKey.ACTION_FAILED_MINUSZ , "0以下のZに{0}は{1}できません。" },
			{ MessageKey.ACTION_FAILED_ZZERO , "Z:0の{0}は{1}できません。" },
			{ MessageKey.ACTION_FAILED_LIMITZ , "{1}以上のZに{0}は{2}できません。" },
			{ MessageKey.ACTION_FAILED_NOTFOUND , "{0}が見つからないので{1}できません。" },
			{ MessageKey.ACTION_FAILED_NOTONLANE , "レーンのない場所に{0}は{1}できません。" },
			{ MessageKey.ACTION_FAILED_NOTMODERAIL , "レーンを選択してない状態ではPointを作成できません。" },
			{ MessageKey.ACTION_FAILED_NOTMODEITEM , "アイテム種類を選択してない状態ではItemを作成できません。" },
			{ MessageKey.ACTION_FAILED_CHANGETYPE , "選択しているItemはType、Levelの変更ができません。" },
			{ MessageKey.ACTION_FAILED_EVENTDELETE , "{0}は削除できません。" },
			{ MessageKey.ACTION_SUCCESS , "{0}({1})を{2}しました。" },

		   { MessageKey.TRACE_FAILED_NOKNGK , "トレースを追加するにはkngkファイルを保存する必要があります。" },
		   
			{ MessageKey.RANGE_FAILED_ZZERO , "Z:0には{0}できません。" },
			{ MessageKey.RANGE_FAILED_ZEROSPACE , "対象範囲がありません。" },

			{ MessageKey.CURVE_FAILED_EDGE , "{0}が端の場合カーブできません。" },
			{ MessageKey.MERGE_FAILED_NOTONE , "Art pointのマージは1pointのみを選択する必要があります。" },
			{ MessageKey.MERGE_FAILED_SAMEPOINT , "同じArt pointに結合はできません。" },
			{ MessageKey.MERGE_FAILED_NOTEDGE , "端同士のArt pointでないと結合はできません。" },
			{ MessageKey.MERGE_SUCCESS , "Art pointを結合しました" },
			{ MessageKey.SPLIT_FAILED_EDGE , "端のArt pointは分割はできません。" },
			{ MessageKey.SPLIT_SUCCESS , "Art pointを分割しました。" },
			{ MessageKey.UNDO_LIMIT , "これ以上Undoできません。" },
			{ MessageKey.UNDO_SUCCESS , "Undoしました。" },
			{ MessageKey.REDO_LIMIT , "これ以上Redoできません。" },
			{ MessageKey.REDO_SUCCESS , "Redoしました。" },
			{ MessageKey.COLORPICK_FAILED_NONSELECT , "色変更したいレーンモードにしてください。" },
			{ MessageKey.COLORPICK_FAILED_CODE , "カラーコード変換に失敗しました。" },
			{ MessageKey.COLORPICK_SUCCESS , "{0}の色を変更しました。" },

			{ MessageKey.NEWSCORE , "譜面を初期化しました。" },
			
			{ MessageKey.SAVE_SUCCESS, "{0}をセーブしました。" },
			{ MessageKey.AUTOSAVE_SUCCESS, "{0}をオートセーブしました。" },
			{ MessageKey.SAVE_FAILED, "セーブに失敗しました。" },
			{ MessageKey.LOAD_SUCCESS, "{0}をロードしました。" },
			{ MessageKey.LOAD_FAILED, "ロードに失敗しました。" },
			{ MessageKey.LOAD_PNG_FAILED, "PNGファイルのロードに失敗しました。" },
			{ MessageKey.PREVIEW_FILE_NOTEFOUND, "kngkファイルが見つからないのでプレビューできません。" },
			{ MessageKey.PREVIEW_ONDRAGING, "ドラッグ中はプレビューできません。" },
			{ MessageKey.PREVIEW_NOAUDIO, "音源ファイルが見つかりません。" },
			
			{ MessageKey.SET_PARAM_SUCCESS , "{0}の{1}を{2}にしました。" },
			{ MessageKey.ADD_PARAM_SUCCESS , "{0}の{1}に{2}しました。" },
			{ MessageKey.SET_TYPE_SUCCESS , "{0}をType:{1}、Level:{2}にしました。" },
			{ MessageKey.EXTEND_BAR, "{0}小節延長して、合計{1}小節にしました。" },
			{ MessageKey.CONTRACT_FAILED, "オブジェクトが残っているため縮小できません。" },
			{ MessageKey.CONTRACT_LIMIT, "これ以上縮小できません。" },
		};

		/// <summary>
		/// Japanese verb for each ActionKind, for filling action placeholders in the Japanese
		/// messages.
		/// </summary>
		[SerializeField] public static readonly Dictionary<ActionKind, string> actionsJA = new Dictionary<ActionKind, string>(){
			{ ActionKind.MOVE, "移動" },
			{ ActionKind.COPY, "コピー" },
			{ ActionKind.PASTE, "ペースト" },
			{ ActionKind.DELETE, "削除" },
			{ ActionKind.CURVE, "カーブ" },
			{ ActionKind.MIRROR, "ミラー" },
			{ ActionKind.INSERT, "追加" },
			{ ActionKind.GROW, "成長" },
		};
		/// <summary>
		/// English verb for each ActionKind; INSERT appears as "add" rather than "insert".
		/// </summary>
		[SerializeField] public static readonly Dictionary<ActionKind, string> actionsEN = new Dictionary<ActionKind, string>(){
			{ ActionKind.MOVE, "move" },
			{ ActionKind.COPY, "copy" },
			{ ActionKind.PASTE, "paste" },
			{ ActionKind.DELETE, "delete" },
			{ ActionKind.CURVE, "curve" },
			{ ActionKind.MIRROR, "mirror" },
			{ ActionKind.INSERT, "add" },
			{ ActionKind.GROW, "grow" },
		};

		/// <summary>
		/// Severity that selects the text color in Init.
		/// </summary>
		public enum MessageLevel
		{
			NORMAL,
			INFO,
			WARNING,
			ERROR,
			EXCEPTION,
		}

		/// <summary>
		/// Severity for each MessageKey. The exception keys map to ERROR, and no entry maps to
		/// MessageLevel.EXCEPTION. Init therefore shows the EXCEPTION color only when a caller
		/// passes that level directly rather than looking it up here.
		/// </summary>
		[SerializeField] public static readonly Dictionary<MessageKey, MessageLevel> messagesLevel = new Dictionary<MessageKey, MessageLevel>() {
			{ MessageKey.MESSAGE , MessageLevel.NORMAL },
			{ MessageKey.EXCEPTION , MessageLevel.ERROR },
			{ MessageKey.EXCEPTION_DETAIL , MessageLevel.ERROR },
			{ MessageKey.EXCEPTION_DETAIL2 , MessageLevel.ERROR },
			{ MessageKey.UNIMPLEMENTED , MessageLevel.WARNING },
			{ MessageKey.AUTOLOAD_SUCCESS , MessageLevel.INFO },
			{ MessageKey.NOTE_MOVE_FAILED , MessageLevel.WARNING },
			{ MessageKey.NOTE_CREATE_FAILED_PLANE , MessageLevel.WARNING },
			{ MessageKey.NOTE_CREATE_FAILED_RLANE , MessageLevel.WARNING },
			
			{ MessageKey.MOVE_EVENT_FAILED , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_NONSELECT , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_NONCOPY , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_ZZERO , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_MINUSZ , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_LIMITZ , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_NOTFOUND , MessageLevel.ERROR },
			{ MessageKey.ACTION_FAILED_NOTONLANE , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_NOTMODERAIL , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_NOTMODEITEM , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_CHANGETYPE , MessageLevel.WARNING },
			{ MessageKey.ACTION_FAILED_EVENTDELETE , MessageLevel.WARNING },
			{ MessageKey.ACTION_SUCCESS , MessageLevel.NORMAL },

		   { MessageKey.TRACE_FAILED_NOKNGK , MessageLevel.WARNING },
		   
			{ MessageKey.RANGE_FAILED_ZZERO , MessageLevel.WARNING },
			{ MessageKey.RANGE_FAILED_ZEROSPACE , MessageLevel.WARNING },

			{ MessageKey.CURVE_FAILED_EDGE , MessageLevel.WARNING },
			{ MessageKey.MERGE_FAILED_NOTONE , MessageLevel.WARNING },
			{ MessageKey.MERGE_FAILED_SAMEPOINT , MessageLevel.WARNING },
			{ MessageKey.MERGE_FAILED_NOTEDGE , MessageLevel.WARNING },
			{ MessageKey.MERGE_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.SPLIT_FAILED_EDGE , MessageLevel.WARNING },
			{ MessageKey.SPLIT_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.UNDO_LIMIT , MessageLevel.WARNING },
			{ MessageKey.UNDO_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.REDO_LIMIT , MessageLevel.WARNING },
			{ MessageKey.REDO_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.COLORPICK_FAILED_NONSELECT , MessageLevel.WARNING },
			{ MessageKey.COLORPICK_FAILED_CODE , MessageLevel.WARNING },
			{ MessageKey.COLORPICK_SUCCESS , MessageLevel.NORMAL },

			{ MessageKey.NEWSCORE , MessageLevel.INFO },
			
			{ MessageKey.SAVE_SUCCESS , MessageLevel.INFO },
			{ MessageKey.AUTOSAVE_SUCCESS , MessageLevel.INFO },
			{ MessageKey.SAVE_FAILED , MessageLevel.ERROR },
			{ MessageKey.LOAD_SUCCESS , MessageLevel.INFO },
			{ MessageKey.LOAD_FAILED , MessageLevel.ERROR },
			{ MessageKey.LOAD_PNG_FAILED , MessageLevel.ERROR },
			{ MessageKey.PREVIEW_FILE_NOTEFOUND , MessageLevel.WARNING },
			{ MessageKey.PREVIEW_ONDRAGING , MessageLevel.WARNING },
			{ MessageKey.PREVIEW_NOAUDIO , MessageLevel.WARNING },
			
			{ MessageKey.SET_PARAM_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.ADD_PARAM_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.SET_TYPE_SUCCESS , MessageLevel.NORMAL },
			{ MessageKey.EXTEND_BAR , MessageLevel.NORMAL },
			{ MessageKey.CONTRACT_FAILED , MessageLevel.WARNING },
			{ MessageKey.CONTRACT_LIMIT , MessageLevel.WARNING },
		};


		/// <summary>
		/// Shows str in the color for level, places the entry at its anchor origin and animates its
		/// scale to 1. A level outside the five listed leaves the previous color in place. The
		/// start scale is not set here, so the scale-in is only visible if the object begins at a
		/// scale other than 1.
		/// </summary>
		public void Init(string str, MessageLevel level) {
			// str is shown as given; any formatting of the message tables has already happened by
			// this point.
			text.text = str;
			if(level == MessageLevel.NORMAL) text.color = KANGEKI.COLOR_TEXTACCENT;
			else if(level == MessageLevel.INFO) text.color = KANGEKI.COLOR_NOTE_CYAN;
			else if (level == MessageLevel.WARNING) text.color = KANGEKI.COLOR_ORANGE;
			else if (level == MessageLevel.ERROR) text.color = KANGEKI.COLOR_HEART;
			else if (level == MessageLevel.EXCEPTION) text.color = KANGEKI.COLOR_NOTE_RED;

			// Resets the position, so relative moves from MoveUp are measured from the anchor
			// origin.
			thisTransform.anchoredPosition = Vector3.zero;
			// Set before the tween starts, so a MoveUp or Delete in the same frame sees the
			// scale-in as pending.
			tweening = true;
			// InOutBack overshoots slightly at both ends over 0.3 seconds. unlockTweening clears
			// the flag once the entry reaches full size.
			thisTransform.DOScale(1f, .3f).SetEase(Ease.InOutBack).OnComplete(unlockTweening);
		}

		/// <summary>
		/// Lifts the entry 30 units over 0.5 seconds, on top of wherever earlier moves put it.
		/// </summary>
		public void MoveUp() {
			// DOComplete jumps every running tween on the transform to its end value and fires its
			// OnComplete. Moves therefore stack exactly: an entry caught at +12 of a previous
			// 30-unit rise snaps to +30, and this call carries it on to +60.
			if(tweening) thisTransform.DOComplete();

			tweening = true;
			// SetRelative makes 30 an offset added to the current Y rather than an absolute
			// target.
			thisTransform.DOAnchorPosY(30, 0.5f).SetRelative().SetEase(Ease.OutQuart).OnComplete(unlockTweening);
		}

		/// <summary>
		/// Animates the entry out and destroys its GameObject when the animation ends.
		/// </summary>
		public void Delete() {
			// Finishes any scale-in or rise first, so the exit starts from the final position and
			// full size.
			if(tweening) thisTransform.DOComplete();

			tweening = true;
			// Runs alongside the scale tween below with the same 0.5-second duration, so the entry
			// rises by 30 while it collapses.
			thisTransform.DOAnchorPosY(30, .5f).SetEase(Ease.OutQuart).SetRelative();
			// Squashing Y to 0 makes the line fold away. Only this tween carries the callback,
			// because both tweens end at the same moment.
			thisTransform.DOScaleY(0f, .5f).SetEase(Ease.OutQuart).OnComplete(destroySelf);
		}

		/// <summary>
		/// OnComplete callback for Init and MoveUp; it marks the entry as idle.
		/// </summary>
		void unlockTweening() {
			tweening = false;
		}

		/// <summary>
		/// OnComplete callback for Delete. Destroy removes the whole GameObject with its children
		/// at the end of the current frame.
		/// </summary>
		void destroySelf() {
			Destroy(gameObject);
		}
	}
