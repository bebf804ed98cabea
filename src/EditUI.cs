using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's panels: the four tabs (field, derection, item, range) opened by the stars, the file menu,
/// the header inputs, the rail, art, item and event buttons and the switches that Field asks for its modes.
/// </summary>
public class EditUI : MonoBehaviour
{
    [SerializeField] Field field;
    [SerializeField] EditorCamera editorCamera;
    [SerializeField] SimplePreview spreview;
    [SerializeField] Target target;
    [SerializeField] UserdataCtrl playerData;
    [SerializeField] HoverMessageCtrl hoverMessageCtrl;

    // Rail buttons 0..25, left 100 and right 101; art groups 0..8; item kinds; events 0..5 and trace 6.
    [SerializeField] FieldModeCtrl fieldModeCtrl;
    [SerializeField] FieldModeCtrl artModeCtrl;
    [SerializeField] FieldModeCtrl itemModeCtrl;
    [SerializeField] FieldModeCtrl eventModeCtrl;

    [SerializeField] GameObject[] tabPanels;
    [SerializeField] GameObject fileMenu;
    [SerializeField] GameObject railPage1, railPage2;
    [SerializeField] GameObject pointParamList, noteParamList;
    [SerializeField] GameObject helpHeader, helpMain;

    public TMP_InputField inputTitle, inputArtist, inputGenre, inputDesigner, inputScoreTitle, inputLv, inputBPM;
    public TMP_Dropdown ddDifficulty;
    public ConconOffset conAudioOffset;
    [SerializeField] TMP_InputField inputBossName, inputBossLv;
    [SerializeField] TMP_Dropdown ddBossAttr;

    public Button btnAutoLoad;
    public Toggle switchAutoLoad, switchLimitX, switchHint, switchHelp1, switchHelp2, switch3Rails, switchBothSide;
    [SerializeField] Toggle switchInsert, switchFieldGard, switchRailInvisible, switchEX, switchIgnoreBPM, switchIgnoreSSpeed, switchPrehorming;
    [SerializeField] Toggle switchRangeLeft, switchRangeRight, switchRangeRail, switchRangeArt, switchRangePudding, switchRangeFlick, switchRangeTapioca, switchRangeLaser;
    [SerializeField] Toggle switchViewNotes, switchViewPuddings, switchViewFlicks, switchViewTapiocas, switchViewLasers;
    [SerializeField] Concon conDistance, conSideDistance;

    [SerializeField] TMP_Dropdown ddGridZ, ddGridX, ddPointScale, ddCursorThickness;
    [SerializeField] Slider slVolume;

    // Test play options, kept in Field.editSession.
    [SerializeField] Slider slHispeed;
    [SerializeField] TextMeshProUGUI textHispeed;
    [SerializeField] Toggle switchInvincible, switchCenterLine, switchZombie;
    [SerializeField] TMP_Dropdown ddPlayerControl, ddRivalControl;

    /// <summary>
    /// True while a header text field has the focus, so no key reaches the editor.
    /// </summary>
    public bool inputing;
    /// <summary>
    /// 1 shows rail buttons 0-11, 2 shows 12-23; the rail keys of EditSC follow it.
    /// </summary>
    public static int railPage = 1;

    // Grid steps in ticks (48 a beat) and in x units (4 a displayed unit).
    static readonly int[] GRID_Z = { 48, 24, 12, 16, 8, 6, 4, 3, 1 };
    static readonly int[] GRID_X = { 4, 2, 1, 8 };
    static readonly float[] POINT_SCALES = { 0.5f, 1f, 1.5f, 2f };
    static readonly float[] CURSOR_THICKNESS = { 0.5f, 1f, 2f };
    static readonly int[] ITEM_TYPES = { Edit.BelongsCodes.BelongsPudding, Edit.BelongsCodes.BelongsCode410, Edit.BelongsCodes.BelongsDonut, Edit.BelongsCodes.BelongsCrepe, Edit.BelongsCodes.BelongsCastella, Edit.BelongsCodes.BelongsBlossom, Edit.BelongsCodes.BelongsCode450 };
    static readonly int[] EVENT_TYPES = { Edit.BelongsCodes.BelongsCode500, Edit.BelongsCodes.BelongsCode501, Edit.BelongsCodes.BelongsCode502, Edit.BelongsCodes.BelongsCode503, Edit.BelongsCodes.BelongsCode510, Edit.BelongsCodes.BelongsCode520 };
    const int EVENT_TRACE = 6;

    int star = 0;
    bool noteMode = false;
    bool fileOpen = false;

    void Awake()
    {
        // Field's first Update clicks this button to bring the switch in line with the loaded setting.
        btnAutoLoad.onClick.AddListener(ToggleAutoLoad);
    }

    public void InitComplete()
    {
        OnChangeGridZ();
        OnChangeGridX();
        switchHint.isOn = UserdataCtrl.playerProp.EditOptions.Hint;
        switchHelp1.isOn = UserdataCtrl.playerProp.EditOptions.ShortcutHeader;
        switchHelp2.isOn = UserdataCtrl.playerProp.EditOptions.ShortcutMain;
        OnChangeHint();
        OnChangeHelp();
        for (int i = 0; i < tabPanels.Length; i++)
        {
            tabPanels[i].SetActive(i == star);
        }
        fileMenu.SetActive(fileOpen);
        railPage1.SetActive(railPage == 1);
        railPage2.SetActive(railPage == 2);
        UpdateFieldParamList();
    }

    #region モード
    public bool ModeFile() { return fileOpen; }
    public bool ModeField() { return star == 0; }
    public bool ModeNote() { return ModeField() && noteMode; }
    public bool ModePoint() { return ModeField() && !noteMode; }
    public bool ModeFieldLeft() { return ModeField() && fieldModeCtrl.leftButton.isOn; }
    public bool ModeFieldRight() { return ModeField() && fieldModeCtrl.rightButton.isOn; }
    public bool ModeFieldEdit() { return ModeFieldLeft() || ModeFieldRight(); }
    public bool ModeBothSide() { return ModeFieldEdit() && switchBothSide.isOn; }
    // Rails 24 and 25 have no group of three.
    public bool Mode3Rails() { return ModeField() && 0 <= field.modeRail && field.modeRail < 24 && switch3Rails.isOn; }
    public bool ModeFieldGard() { return switchFieldGard.isOn; }
    public bool ModeRailInvisible() { return switchRailInvisible.isOn; }
    public bool ModeCreate() { return switchInsert.isOn; }

    public bool ModeDerection() { return star == 1; }
    public bool ModeEventNote() { return ModeDerection() && 0 <= eventModeCtrl.ModeRail() && eventModeCtrl.ModeRail() < EVENT_TYPES.Length; }
    public bool ModeBPM() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode500; }
    public bool ModeSSpeed() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode501; }
    public bool ModeWarp() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode502; }
    public bool ModeExtraBarLine() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode503; }
    public bool ModeBossTiming() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode510; }
    public bool ModePreview() { return CurrentEvent() == Edit.BelongsCodes.BelongsCode520; }
    public bool ModeTrace() { return ModeDerection() && eventModeCtrl.ModeRail() == EVENT_TRACE; }

    public bool ModeItem() { return star == 2; }
    public bool ModePudding() { return GetCurrentItemType() == Edit.BelongsCodes.BelongsPudding; }
    public bool ModeFlick() { return GetCurrentItemType() == Edit.BelongsCodes.BelongsCode410; }
    public bool ModeTapioca()
    {
        int type = GetCurrentItemType();
        return type == Edit.BelongsCodes.BelongsDonut || type == Edit.BelongsCodes.BelongsCrepe || type == Edit.BelongsCodes.BelongsCastella || type == Edit.BelongsCodes.BelongsBlossom;
    }
    public bool ModeLaser() { return GetCurrentItemType() == Edit.BelongsCodes.BelongsCode450; }
    public bool ModeEX() { return switchEX.isOn; }
    public bool ModeIgnoreBPM() { return switchIgnoreBPM.isOn; }
    public bool ModeIgnoreSSpeed() { return switchIgnoreSSpeed.isOn; }
    public bool ModePrehorming() { return switchPrehorming.isOn; }

    public bool ModeRange() { return star == 3; }
    public bool ModeRangeLeft() { return switchRangeLeft.isOn; }
    public bool ModeRangeRight() { return switchRangeRight.isOn; }
    public bool ModeRangeRail() { return switchRangeRail.isOn; }
    public bool ModeRangeArt() { return switchRangeArt.isOn; }
    public bool ModeRangePudding() { return switchRangePudding.isOn; }
    public bool ModeRangeFlick() { return switchRangeFlick.isOn; }
    public bool ModeRangeTapioca() { return switchRangeTapioca.isOn; }
    public bool ModeRangeLaser() { return switchRangeLaser.isOn; }

    int CurrentEvent()
    {
        return ModeEventNote() ? EVENT_TYPES[eventModeCtrl.ModeRail()] : -1;
    }

    /// <summary>
    /// The item kind whose button is on, or -1 when none is (or the item tab is closed).
    /// </summary>
    public int GetCurrentItemType()
    {
        int index = itemModeCtrl.ModeRail();
        return ModeItem() && 0 <= index && index < ITEM_TYPES.Length ? ITEM_TYPES[index] : -1;
    }
    #endregion

    #region タブ、ボタン
    /// <summary>
    /// F1-F4 and the star buttons: 0 field, 1 derection, 2 item, 3 range. The handles of the tab left
    /// are hidden and those of the tab opened are shown again.
    /// </summary>
    public void OnClickStar(int index)
    {
        field.UnSelectObjects();
        ActivateTab(false);
        star = index;
        for (int i = 0; i < tabPanels.Length; i++)
        {
            tabPanels[i].SetActive(i == star);
        }
        ActivateTab(true);
        UpdateFieldParamList();
        field.PlaySE(Field.SoundEffect.Star);
    }

    void ActivateTab(bool b)
    {
        if (ModeField())
        {
            if (noteMode)
            {
                if (b) field.StartNoteMode(); else field.EndNoteMode();
            }
            else
            {
                ActivateFieldSelection(b);
            }
        }
    }

    void ActivateFieldSelection(bool b)
    {
        if (ModeFieldLeft() || ModeBothSide())
        {
            field.SetActiveFieldLeft(b);
        }
        if (ModeFieldRight() || ModeBothSide())
        {
            field.SetActiveFieldRight(b);
        }
        if (0 <= field.modeRail && field.modeRail <= 23)
        {
            if (Mode3Rails())
            {
                field.SetActive3Rail(b);
            }
            else
            {
                field.SetActiveRail(field.modeRail, b);
            }
        }
    }

    /// <summary>
    /// The hamburger button: while the file menu is open no shortcut is handled.
    /// </summary>
    public void ToggleFileMenu()
    {
        fileOpen = !fileOpen;
        fileMenu.SetActive(fileOpen);
        field.PlaySE(fileOpen ? Field.SoundEffect.Open : Field.SoundEffect.Close);
    }

    /// <summary>
    /// A rail button (0-25) or a side button (100 left, 101 right). Pressing the button that is on
    /// turns it off, which leaves the field in free mode.
    /// </summary>
    public void OnClickRail(int index)
    {
        field.UnSelectObjects();
        bool on = !fieldModeCtrl.Button(index).isOn;
        if (!noteMode)
        {
            ActivateFieldSelection(false);
        }
        fieldModeCtrl.OffAllButtons();
        field.modeRail = -1;
        // One colour target at a time: a rail or side clears the art group.
        artModeCtrl.OffAllButtons();
        field.modeArt = -1;
        if (on)
        {
            fieldModeCtrl.On(index);
            if (index < 100)
            {
                field.modeRail = index;
            }
        }
        if (!noteMode)
        {
            ActivateFieldSelection(true);
        }
        field.PlaySE(Field.SoundEffect.Button);
    }

    public void SetModeNote()
    {
        if (!noteMode) ToggleNoteMode();
    }

    public void SetModePoint()
    {
        if (noteMode) ToggleNoteMode();
    }

    /// <summary>
    /// The point/note button; Field shows or hides the handles for the new mode.
    /// </summary>
    public void ToggleNoteMode()
    {
        noteMode = !noteMode;
        field.UnSelectObjects();
        field.ButtonPointNote();
    }

    public void UpdateFieldParamList()
    {
        pointParamList.SetActive(ModeField() && !noteMode);
        noteParamList.SetActive(ModeNote());
    }

    public void ToggleRailPage()
    {
        railPage = railPage == 1 ? 2 : 1;
        railPage1.SetActive(railPage == 1);
        railPage2.SetActive(railPage == 2);
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void Toggle3Rails()
    {
        switch3Rails.isOn = !switch3Rails.isOn;
        if (ModeField() && !noteMode && 0 <= field.modeRail && field.modeRail < 24)
        {
            field.SetActiveAlphaRail(switch3Rails.isOn);
            field.SetActiveBetaRail(switch3Rails.isOn);
        }
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void ToggleBothSide()
    {
        switchBothSide.isOn = !switchBothSide.isOn;
        if (ModeFieldEdit() && !noteMode)
        {
            field.SetActiveAnotherSide(switchBothSide.isOn);
        }
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void ActivateBothSideDistance(bool b)
    {
        conSideDistance.ActivateSlider(b);
    }

    public int GetConDistance()
    {
        return conDistance.value;
    }

    public int GetConSideDistance()
    {
        return conSideDistance.value;
    }

    /// <summary>
    /// Space: insert (create) mode or select mode.
    /// </summary>
    public void ToggleInsert()
    {
        switchInsert.isOn = !switchInsert.isOn;
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void ToggleFieldGard() { Switch(switchFieldGard); }
    public void ToggleRailInvisible() { Switch(switchRailInvisible); }
    public void ToggleEX() { Switch(switchEX); }
    public void ToggleIgnoreBPM() { Switch(switchIgnoreBPM); }
    public void ToggleIgnoreSSpeed() { Switch(switchIgnoreSSpeed); }
    /// <summary>
    /// On, the speed items' homing paths are shown as a preview; off, the preview is removed.
    /// </summary>
    public void TogglePrehorming()
    {
        Switch(switchPrehorming);
        if (switchPrehorming.isOn) field.CreatePrehomingTapioca(); else field.ClearPrehorming();
    }

    void Switch(Toggle toggle)
    {
        toggle.isOn = !toggle.isOn;
        field.PlaySE(Field.SoundEffect.Switch);
    }

    /// <summary>
    /// Art group buttons 0-8; they and the event buttons exclude each other.
    /// </summary>
    public void OnClickArt(int index)
    {
        field.UnSelectObjects();
        bool on = !artModeCtrl.Button(index).isOn;
        artModeCtrl.OffAllButtons();
        eventModeCtrl.OffAllButtons();
        field.modeArt = -1;
        fieldModeCtrl.OffAllButtons();
        field.modeRail = -1;
        if (on)
        {
            artModeCtrl.On(index);
            field.modeArt = index;
        }
        field.PlaySE(Field.SoundEffect.Button);
    }

    /// <summary>
    /// Event buttons: 0 BPM, 1 scroll speed, 2 warp, 3 extra bar line, 4 boss timing, 5 preview, 6 trace.
    /// </summary>
    public void OnClickEvent(int index)
    {
        field.UnSelectObjects();
        bool on = !eventModeCtrl.Button(index).isOn;
        artModeCtrl.OffAllButtons();
        eventModeCtrl.OffAllButtons();
        field.modeArt = -1;
        if (on)
        {
            eventModeCtrl.On(index);
        }
        field.PlaySE(Field.SoundEffect.Button);
    }

    /// <summary>
    /// Item buttons in ITEM_TYPES order: pudding, flick, donut, crepe, castella, blossom, laser.
    /// </summary>
    public void OnClickItem(int index)
    {
        field.UnSelectObjects();
        bool on = !itemModeCtrl.Button(index).isOn;
        itemModeCtrl.OffAllButtons();
        if (on)
        {
            itemModeCtrl.On(index);
        }
        field.PlaySE(Field.SoundEffect.Button);
    }

    /// <summary>
    /// After Space in the item tab: a selection is not carried into create mode.
    /// </summary>
    public void OnChangeItemEditMode()
    {
        if (ModeCreate())
        {
            field.UnSelectObjects();
        }
    }

    public void InitRailButtons()
    {
        for (int i = 0; i < Field.RAILS; i++)
        {
            SetRailButtonColor(i);
        }
    }

    public void SetRailButtonColor(int index)
    {
        RailButton button = fieldModeCtrl.Button(index);
        if (button != null)
        {
            button.ChangeColor(field.GetRailColor(index));
        }
    }

    public void InitArtButtons()
    {
        for (int i = 0; i < field.artColors.Length; i++)
        {
            SetArtButtonColor(i);
        }
    }

    public void SetArtButtonColor(int index)
    {
        RailButton button = artModeCtrl.Button(index);
        if (button != null)
        {
            button.ChangeColor(field.GetArtColor(index));
        }
    }

    public void InitSideButtons()
    {
        fieldModeCtrl.leftButton.ChangeColor(field.sideColors[0]);
        fieldModeCtrl.rightButton.ChangeColor(field.sideColors[1]);
    }
    #endregion

    #region グリッド、表示
    /// <summary>
    /// Keys 1-3 pick the first three z grids (1/4, 1/8, 1/16).
    /// </summary>
    public void ChangeGridZ(int number)
    {
        InitGridZ(number - 1);
        field.PlaySE(Field.SoundEffect.Switch);
    }

    /// <summary>
    /// Shift+1 and Shift+2 pick the first two x grids.
    /// </summary>
    public void ChangeGridX(int number)
    {
        InitGridX(number - 1);
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void InitGridZ(int index)
    {
        ddGridZ.value = index;
        OnChangeGridZ();
    }

    public void InitGridX(int index)
    {
        ddGridX.value = index;
        OnChangeGridX();
    }

    public void OnChangeGridZ()
    {
        Target.gridZ = GRID_Z[Mathf.Clamp(ddGridZ.value, 0, GRID_Z.Length - 1)];
    }

    public void OnChangeGridX()
    {
        Target.gridX = GRID_X[Mathf.Clamp(ddGridX.value, 0, GRID_X.Length - 1)];
    }

    public void InitViewNotes(bool b) { switchViewNotes.isOn = b; OnChangeViewNotes(); }
    public void InitViewPuddings(bool b) { switchViewPuddings.isOn = b; OnChangeViewPuddings(); }
    public void InitViewFlicks(bool b) { switchViewFlicks.isOn = b; OnChangeViewFlicks(); }
    public void InitViewTapiocas(bool b) { switchViewTapiocas.isOn = b; OnChangeViewTapiocas(); }
    public void InitViewLasers(bool b) { switchViewLasers.isOn = b; OnChangeViewLasers(); }

    /// <summary>
    /// The view switches: in note mode the notes stay shown whatever the switch says.
    /// </summary>
    public void OnChangeViewNotes()
    {
        Field.viewingNotes = switchViewNotes.isOn;
        field.SetActiveNotes(Field.viewingNotes || ModeNote());
    }

    public void OnChangeViewPuddings()
    {
        Field.viewingPuddings = switchViewPuddings.isOn;
        field.SetActivePuddings(Field.viewingPuddings);
    }

    public void OnChangeViewFlicks()
    {
        Field.viewingFlicks = switchViewFlicks.isOn;
        field.SetActiveFlicks(Field.viewingFlicks);
    }

    public void OnChangeViewTapiocas()
    {
        Field.viewingTapiocas = switchViewTapiocas.isOn;
        field.SetActiveTapiocas(Field.viewingTapiocas);
    }

    public void OnChangeViewLasers()
    {
        Field.viewingLasers = switchViewLasers.isOn;
        field.SetActiveLasers(Field.viewingLasers);
    }

    public void SetDDPointScale(int value)
    {
        ddPointScale.value = value;
    }

    public float GetPointScale()
    {
        return POINT_SCALES[Mathf.Clamp(ddPointScale.value, 0, POINT_SCALES.Length - 1)];
    }

    public void OnChangePointScale()
    {
        field.UpdatePointScale(ddPointScale.value);
    }

    public void SetDDCursorThickness(int value)
    {
        ddCursorThickness.value = value;
        target.SetThickness(CURSOR_THICKNESS[Mathf.Clamp(value, 0, CURSOR_THICKNESS.Length - 1)]);
    }

    public void OnChangeCursorThickness()
    {
        UserdataCtrl.playerProp.EditOptions.CursorThickness = ddCursorThickness.value;
        SetDDCursorThickness(ddCursorThickness.value);
    }

    public void SetVolumeSlider(float value)
    {
        slVolume.value = value;
        SliderChangeVolume();
    }

    /// <summary>
    /// The editor's sound volume; also restores it after a preview.
    /// </summary>
    public void SliderChangeVolume()
    {
        field.SetSEVolume(slVolume.value);
    }
    #endregion

    #region スイッチ
    public void ToggleAutoLoad()
    {
        switchAutoLoad.isOn = !switchAutoLoad.isOn;
        field.PlaySE(Field.SoundEffect.Switch);
    }

    public void ToggleLimitX()
    {
        switchLimitX.isOn = !switchLimitX.isOn;
        OnChangeLimitX();
        field.PlaySE(Field.SoundEffect.Switch);
    }

    /// <summary>
    /// Limit X keeps the cursor between the field's outer x values.
    /// </summary>
    public void OnChangeLimitX()
    {
        Target.limitX = switchLimitX.isOn;
    }

    public void OnChangeHint()
    {
        hoverMessageCtrl.SetEnable(switchHint.isOn);
    }

    public void OnChangeHelp()
    {
        helpHeader.SetActive(switchHelp1.isOn);
        helpMain.SetActive(switchHelp2.isOn);
    }

    public void InputBegin()
    {
        inputing = true;
    }

    public void InputEnd()
    {
        inputing = false;
    }
    #endregion

    #region ヘッダー
    public void SetDifficulty(int value)
    {
        ddDifficulty.value = value;
    }

    /// <summary>
    /// BMS #RANK runs from 0 (very hard) to 3 (easy); 3 becomes BASIC and 0 MASTER.
    /// </summary>
    public void SetDDDifficultyByRank(string rank)
    {
        int value;
        if (int.TryParse(rank.Trim(), out value))
        {
            SetDifficulty(Mathf.Clamp(3 - value, 0, 3));
        }
    }

    public void SetBossName(string value)
    {
        inputBossName.text = value;
    }

    public void SetBossLv(int value)
    {
        inputBossLv.text = value.ToString();
    }

    public void SetBossAttr(int value)
    {
        ddBossAttr.value = value;
    }

    public string GetBossName()
    {
        return inputBossName.text;
    }

    public int GetBossLv()
    {
        int value;
        return int.TryParse(inputBossLv.text, out value) ? value : 1;
    }

    public int GetBossAttr()
    {
        return ddBossAttr.value;
    }

    float GetBPM()
    {
        float bpm;
        return float.TryParse(inputBPM.text, out bpm) && bpm > 0 ? bpm : 120f;
    }
    #endregion

    #region ファイル
    /// <summary>
    /// Returns the chosen path, or "" when the dialog was cancelled.
    /// </summary>
    public string OpenFile(string extension)
    {
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Open File", GetDirectory(), extension, false);
        return paths.Length == 0 ? "" : paths[0];
    }

    public string SaveFile(string extension)
    {
        string name = field.currentKngkPath == "" ? inputTitle.text : Path.GetFileNameWithoutExtension(field.currentKngkPath);
        return StandaloneFileBrowser.SaveFilePanel("Save File", GetDirectory(), name, extension);
    }

    string GetDirectory()
    {
        return field.currentKngkPath == "" ? KANGEKI.musicDirectory : Path.GetDirectoryName(field.currentKngkPath);
    }
    #endregion

    #region プレビュー、テストプレイ
    /// <summary>
    /// F5: plays the music in the chart's folder from the camera's position, with the BPM of the
    /// header and of the BPM events.
    /// </summary>
    public void StartPreview()
    {
        if (field.currentKngkPath == "" || !File.Exists(field.currentKngkPath))
        {
            field.PrintLog(EditLog.MessageKey.PREVIEW_FILE_NOTEFOUND);
            field.PlaySE(Field.SoundEffect.Failed);
            return;
        }
        if (field.AnyDraging())
        {
            field.PrintLog(EditLog.MessageKey.PREVIEW_ONDRAGING);
            field.PlaySE(Field.SoundEffect.Failed);
            return;
        }
        string directory = Path.GetDirectoryName(field.currentKngkPath);
        if (!spreview.ExistsAudioFile(directory))
        {
            field.PrintLog(EditLog.MessageKey.PREVIEW_NOAUDIO);
            field.PlaySE(Field.SoundEffect.Failed);
            return;
        }
        List<BpmChange> bpms = new List<BpmChange>();
        bpms.Add(new BpmChange(0, GetBPM(), 1f));
        foreach (Edit.Event e in field.events.Where(e => e.belongs == Edit.BelongsCodes.BelongsCode500 && e.z > 0).OrderBy(e => e.z))
        {
            bpms.Add(new BpmChange(e.z / 48f, e.speed, 1f));
        }
        spreview.UpdateBpmChanges(bpms);
        // The camera sits 96 ticks (2 beats) ahead of the judge line while previewing.
        spreview.StartPreview(directory, Mathf.Max(0f, (editorCamera.GetCameraPositionZ() - 96f) / 48f));
    }

    /// <summary>
    /// F6: saves the chart, keeps the view for the way back and plays the chart in GameScene with the
    /// editor's play options. The editor reopens the chart on the way back (Field.Start).
    /// </summary>
    public void TestPlay()
    {
        if (field.currentKngkPath == "" || !File.Exists(field.currentKngkPath))
        {
            field.PrintLog(EditLog.MessageKey.PREVIEW_FILE_NOTEFOUND);
            field.PlaySE(Field.SoundEffect.Failed);
            return;
        }
        field.QuickSaveKngk();

        Field.ViewOptions.IsCursorLocked = true;
        Field.ViewOptions.CursorPosition = editorCamera.GetCameraPosition();
        Field.ViewOptions.ActiveIndex = ddGridZ.value;
        Field.ViewOptions.PreviousIndex = ddGridX.value;
        Field.ViewOptions.SelectedIndex = star;
        Field.ViewOptions.ShowGrid = Field.viewingNotes;
        Field.ViewOptions.ShowLabels = Field.viewingPuddings;
        Field.ViewOptions.ShowHandles = Field.viewingFlicks;
        Field.ViewOptions.ShowRulers = Field.viewingTapiocas;
        Field.ViewOptions.ShowGuides = Field.viewingLasers;

        field.SaveEditProp();
        playerData.SavePlayerProp();

        try
        {
            GameCtrl.options = Field.editSession;
            GameCtrl.beatmap = new Chart(field.currentKngkPath, Field.editSession);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            field.PrintLog(EditLog.MessageKey.LOAD_FAILED, Path.GetFileName(field.currentKngkPath));
            field.PlaySE(Field.SoundEffect.Failed);
            return;
        }
        GameCtrl.fromEditMode = true;
        field.PlaySE(Field.SoundEffect.Success);
        FadeManager.Instance.LoadScene("GameScene", 1f);
    }

    /// <summary>
    /// Speed is the hi-speed itself; Tempo (the basic hi-speed) is the speed times the chart BPM.
    /// </summary>
    public void SetHispeedSlider(float value)
    {
        slHispeed.value = value;
        OnChangeHiSpeed();
    }

    /// <summary>
    /// With the hi-speed adjusted to the chart, the same basic hi-speed gives the speed for this BPM.
    /// </summary>
    public void AdjustHispeed(float tempo)
    {
        SetHispeedSlider(tempo / GetBPM());
    }

    public void OnChangeHiSpeed()
    {
        Field.editSession.Speed = slHispeed.value;
        Field.editSession.Tempo = slHispeed.value * GetBPM();
        textHispeed.text = slHispeed.value.ToString("0.0");
    }

    public void SetInvincible(bool b) { switchInvincible.isOn = b; OnChangeInvincible(); }
    public void SetCenterLine(bool b) { switchCenterLine.isOn = b; OnChangeCenterLine(); }
    public void SetZombie(bool b) { switchZombie.isOn = b; OnChangeZombie(); }
    public void SetPlayerControlDDValue(PlayOptions.ControlMode mode) { ddPlayerControl.value = (int)mode; OnChangePlayerControl(); }
    public void SetRivalControlDDValue(PlayOptions.ViewAnchor anchor) { ddRivalControl.value = (int)anchor; OnChangeRivalControl(); }

    public void OnChangeInvincible() { Field.editSession.Invincible = switchInvincible.isOn; }
    public void OnChangeCenterLine() { Field.editSession.ShowCombo = switchCenterLine.isOn; }
    public void OnChangeZombie() { UserdataCtrl.playerProp.Zombie = switchZombie.isOn; }
    public void OnChangePlayerControl() { Field.editSession.Control = (PlayOptions.ControlMode)ddPlayerControl.value; }
    public void OnChangeRivalControl() { Field.editSession.Anchor = (PlayOptions.ViewAnchor)ddRivalControl.value; }
    #endregion
}
