/*
 * Keeps the song selector's play options, note-sound clips, player profile and song-list order in
 * step with their panels, and plays a preview of the chosen chart's music. A control change lands
 * in a Change method that writes the value into playOptions or UserdataCtrl.playerProp, saves it
 * through playerData and redraws the panel from the stored values. The hi-speed is held both as
 * Speed and as Tempo, which is Speed times the chart's top BPM. With ShowNotes on, a newly chosen
 * chart keeps the tempo and gets a new Speed. InitOptions runs after the song list is built, as it
 * ends by sorting that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public partial class SelectorCtrl
{
    /// <summary>
    /// The song list's sort keys over MusicProp's fields, in the order of mainSortLabels.
    /// </summary>
    private static readonly Func<MusicProp, IComparable>[] sortKeys = { m => m.title, m => m.artist, m => m.genre, m => m.intLevel, m => m.maxBpm, m => m.designer };

    /// <summary>
    /// Shows the options, the clips, the profile and the sort that Awake loaded.
    /// </summary>
    private void InitOptions()
    {
        // ShowOptions needs only playOptions and the profile loaded in Awake, so it can run before
        // the clip toggles are collected.
        ShowOptions();
        clipToggles = new List<ChooseClipToggle>();
        // The toggles are taken in the order of clipToggleParent's children, and SetIndex gives
        // each its child position, so index 0 is the first child. A child without a
        // ChooseClipToggle adds a null entry, and SetIndex then fails on it.
        foreach (Transform child in clipToggleParent.transform) clipToggles.Add(child.GetComponent<ChooseClipToggle>());
        for (int i = 0; i < clipToggles.Count; i++) clipToggles[i].SetIndex(i);
        // ShowClips needs one toggle whose isOn is true, so the first cue is chosen before
        // anything shows the clips.
        ChooseClipTarget(0);
        ShowProfile();
        // The label order must match sortKeys, since SortMain and SortSub index both the dropdowns
        // and sortKeys. "Level" sorts by intLevel, the number, not by the level text.
        mainSortLabels = new[] { "Title", "Artist", "Genre", "Level", "BPM", "Designer" };
        // Both dropdowns share one array, so they offer the same six keys.
        subSortLabels = mainSortLabels;
        ddMainSort.options = mainSortLabels.Select(l => new Dropdown.OptionData(l)).ToList();
        ddSubSort.options = subSortLabels.Select(l => new Dropdown.OptionData(l)).ToList();
        // The dropdowns' options are filled before SortMusicList sets their values from the
        // profile, so a stored index has an entry to show.
        SortMusicList();
    }

    /// <summary>
    /// Copies every stored value back into its control, and SaveOptions and SaveProfileOptions call
    /// it after each save.
    /// </summary>
    private void ShowOptions()
    {
        PlayOptions o = playOptions;
        speedSlider.value = o.Speed;
        allPushSlider.value = o.AllPush;
        random3laneSlider.value = o.NoteScale;
        masterVolumeSlider.value = o.NoteVolume;
        masterVolumeSliderFront.value = o.NoteVolume;
        bgmVolumeSlider.value = o.HoldVolume;
        seVolumeSlider.value = o.FlickVolume;
        noteVolumeSlider.value = o.LeftVolume;
        sideVolumeSlider.value = o.RightVolume;
        holdVolumeSlider.value = o.PuddingVolume;
        holdEndVolumeSlider.value = o.DodgeVolume;
        flickVolumeSlider.value = o.DamageVolume;
        puddingVolumeSlider.value = o.LaserVolume;
        tapiocaVolumeSlider.value = o.TickVolume;
        laserVolumeSlider.value = o.ClapVolume;
        allHormingSlider.value = o.AllHorming;
        playerMouseSensitivitySlider.value = o.HitScale;
        noteSoundPanSlider.value = o.Opacity;

        // The pitch entry is found by parsing each label and testing it for exact float equality
        // with o.Pitch. With no match, or an empty dropdown, FirstOrDefault yields 0 and the first
        // entry is shown. A label that isn't a number throws here.
        pitchDD.value = Enumerable.Range(0, pitchDD.options.Count).FirstOrDefault(i => PitchOf(i) == o.Pitch);
        // These dropdowns show an enum by its integer value, so each dropdown's entries must
        // follow the enum's declared order. The Change methods cast the index back the same way.
        fieldLightnessDD.value = (int)o.Background;
        laneLightnessDD.value = (int)o.Tone;
        judgeScaleDD.value = (int)o.Judge;
        judgePositionDD.value = (int)o.Flow;
        playerControlDD.value = (int)o.Control;
        rivalControlDD.value = (int)o.Anchor;
        noteSoundDD.value = (int)o.Applause;
        // The gauge dropdown goes through StageSettings.GaugeIndex from the gauge's Id, while
        // ChangeGauge hands the index to SetGauge, so these two mappings must agree.
        gaugeDD.value = StageSettings.GaugeIndex(o.Gauge.Id);

        toggleAdjustHispeed.isOn = o.ShowNotes;
        // The help, player card, best-record and zombie toggles read the profile, not playOptions,
        // and their changes are saved with the profile.
        toggleHelp.isOn = UserdataCtrl.playerProp.SelectHint;
        toggleMirror.isOn = o.Mirror;
        toggleCross.isOn = o.Cross;
        toggleMacaron.isOn = o.RandomMacaron;
        toggleSide.isOn = o.RandomSide;
        toggleFlick.isOn = o.RandomFlick;
        togglePudding.isOn = o.RandomPudding;
        togglePuddingLevel.isOn = o.RandomPuddingType;
        toggleTapioca.isOn = o.RandomTapioca;
        toggleTapiLevel.isOn = o.RandomTapiocaType;
        toggleColor.isOn = o.RandomLaneColor;
        toggleRotation.isOn = o.RandomRotation;
        toggleScale.isOn = o.RandomScale;
        toggleSpeed.isOn = o.RandomSpeed;
        toggleColorful.isOn = o.ColorfulMacaron;
        toggleAllEX.isOn = o.AllEx;
        toggleAllNotEX.isOn = o.AllNotEx;
        togglePScore.isOn = o.Hidden;
        toggleFieldoutEffect.isOn = o.ShowLane;
        toggleSideNoticeLine.isOn = o.ShowBeat;
        togglePlayerCard.isOn = UserdataCtrl.playerProp.ShowPlayerCard;
        toggleSaveBestRecord.isOn = UserdataCtrl.playerProp.SaveBestRecord;
        toggleZombie.isOn = UserdataCtrl.playerProp.Zombie;
        toggleDistinguishSide.isOn = o.DistinguishSide;
        toggleRealMacaron.isOn = o.RealMacaron;
        toggleAutoMacaron.isOn = o.AutoMacaron;
        toggleAutoSide.isOn = o.AutoSide;
        toggleAutoFlick.isOn = o.AutoFlick;
        toggleAutoPudding.isOn = o.AutoPudding;
        toggleInvincible.isOn = o.Invincible;
        toggleAllHorming.isOn = o.AllHormingCritical;
        toggleCenterLine.isOn = o.ShowCombo;
        toggleOverCombo.isOn = o.ShowScore;
        toggleJCombo.isOn = o.ShowCounter;
        toggleJComboColor.isOn = o.ShowProgress;
        toggleJComboFull.isOn = o.ShowBar;
        toggleJPudding.isOn = o.ShowTitle;
        toggleJPuddingCount.isOn = o.ShowLaneLine;
        toggleJPuddingFull.isOn = o.ShowFlare;
        toggleJKok.isOn = o.ShowEffect;
        toggleJKangeki.isOn = o.ShowSpin;
        toggleJGeki.isOn = o.ShowShadow;
        toggleJFastLate.isOn = o.ShowCheer;
        toggleJPRate.isOn = o.HalfTime;
    }

    /// <summary>
    /// Every change is saved at once, so the next play and the next start use it, and shown.
    /// </summary>
    private void SaveOptions()
    {
        // The options are written before the panel is redrawn, so ShowOptions shows the values
        // just saved.
        playerData.SaveOption(playOptions);
        ShowOptions();
    }

    // The panel's sliders, dropdowns and toggles are wired to these with their new value.
    public void ChangeSpeed(float value)
    {
        playOptions.Speed = value;
        // The basic hi-speed is the speed at the chart's tempo, as the editor keeps it.
        if (musicProps.Any()) playOptions.Tempo = value * musicProps[currentIndex].maxBpm;
        // With no charts, the tempo is left as it was and ShowSpeed shows only the hi-speed. For
        // example, Speed 2.0 on a chart topping at 150 BPM stores Tempo 300.
        ShowSpeed();
        SaveOptions();
    }
    public void ChangeAllPush(float value) { playOptions.AllPush = value; SaveOptions(); }
    public void ChangeRandom3lane(float value) { playOptions.NoteScale = value; SaveOptions(); }
    public void ChangeMasterVolume(float value) { playOptions.NoteVolume = value; SaveOptions(); }
    public void ChangeBgmVolume(float value) { playOptions.HoldVolume = value; SaveOptions(); }
    public void ChangeSeVolume(float value) { playOptions.FlickVolume = value; SaveOptions(); }
    public void ChangeNoteVolume(float value) { playOptions.LeftVolume = value; SaveOptions(); }
    public void ChangeSideVolume(float value) { playOptions.RightVolume = value; SaveOptions(); }
    public void ChangeHoldVolume(float value) { playOptions.PuddingVolume = value; SaveOptions(); }
    public void ChangeHoldEndVolume(float value) { playOptions.DodgeVolume = value; SaveOptions(); }
    public void ChangeFlickVolume(float value) { playOptions.DamageVolume = value; SaveOptions(); }
    public void ChangePuddingVolume(float value) { playOptions.LaserVolume = value; SaveOptions(); }
    public void ChangeTapiocaVolume(float value) { playOptions.TickVolume = value; SaveOptions(); }
    public void ChangeLaserVolume(float value) { playOptions.ClapVolume = value; SaveOptions(); }
    /// <summary>
    /// AllHorming is a whole number, so the slider value is rounded. 2.6 gives 3, and
    /// Mathf.RoundToInt sends an exact half to the even neighbour, so 2.5 gives 2.
    /// </summary>
    public void ChangeAllHorming(float value) { playOptions.AllHorming = Mathf.RoundToInt(value); SaveOptions(); }
    public void ChangePlayerMouseSensitivity(float value) { playOptions.HitScale = value; SaveOptions(); }
    public void ChangeNoteSoundPan(float value) { playOptions.Opacity = value; SaveOptions(); }

    /// <summary>
    /// The pitch dropdown's labels are percentages ("125%"), as MakeEnableText shows the pitch.
    /// </summary>
    private float PitchOf(int index)
    {
        // Trailing '%' signs are stripped, and the rest is parsed with the invariant culture so
        // the decimal point is '.', then divided by 100. "150%" gives 1.5 and "87.5%" gives 0.875.
        // A label that isn't a number makes float.Parse throw.
        return float.Parse(pitchDD.options[index].text.TrimEnd('%'), CultureInfo.InvariantCulture) / 100f;
    }

    public void ChangePitch(int index) { playOptions.Pitch = PitchOf(index); SaveOptions(); }
    public void ChangeFieldLightness(int index) { playOptions.Background = (PlayOptions.BackgroundTone)index; SaveOptions(); }
    public void ChangeLaneLightness(int index) { playOptions.Tone = (PlayOptions.ColorTone)index; SaveOptions(); }
    public void ChangeJudgeScale(int index) { playOptions.Judge = (PlayOptions.JudgeScale)index; SaveOptions(); }
    public void ChangeJudgePosition(int index) { playOptions.Flow = (PlayOptions.Direction)index; SaveOptions(); }
    public void ChangePlayerControl(int index) { playOptions.Control = (PlayOptions.ControlMode)index; SaveOptions(); }
    public void ChangeRivalControl(int index) { playOptions.Anchor = (PlayOptions.ViewAnchor)index; SaveOptions(); }
    public void ChangeNoteSound(int index) { playOptions.Applause = (PlayOptions.ApplauseMode)index; SaveOptions(); }
    /// <summary>
    /// SetGauge takes the dropdown index, the reverse of the GaugeIndex lookup in ShowOptions.
    /// </summary>
    public void ChangeGauge(int index) { playOptions.SetGauge(index); SaveOptions(); }

    /// <summary>
    /// ShowNotes is the flag AdjustHispeed checks: when it is on, choosing a chart recomputes Speed
    /// from the kept Tempo.
    /// </summary>
    public void ChangeAdjustHispeed(bool isOn) { playOptions.ShowNotes = isOn; SaveOptions(); }
    public void ChangeMirror(bool isOn) { playOptions.Mirror = isOn; SaveOptions(); }
    public void ChangeCross(bool isOn) { playOptions.Cross = isOn; SaveOptions(); }
    public void ChangeMacaron(bool isOn) { playOptions.RandomMacaron = isOn; SaveOptions(); }
    public void ChangeSide(bool isOn) { playOptions.RandomSide = isOn; SaveOptions(); }
    public void ChangeFlick(bool isOn) { playOptions.RandomFlick = isOn; SaveOptions(); }
    public void ChangePudding(bool isOn) { playOptions.RandomPudding = isOn; SaveOptions(); }
    public void ChangePuddingLevel(bool isOn) { playOptions.RandomPuddingType = isOn; SaveOptions(); }
    public void ChangeTapioca(bool isOn) { playOptions.RandomTapioca = isOn; SaveOptions(); }
    public void ChangeTapiLevel(bool isOn) { playOptions.RandomTapiocaType = isOn; SaveOptions(); }
    public void ChangeColor(bool isOn) { playOptions.RandomLaneColor = isOn; SaveOptions(); }
    public void ChangeRotation(bool isOn) { playOptions.RandomRotation = isOn; SaveOptions(); }
    public void ChangeScale(bool isOn) { playOptions.RandomScale = isOn; SaveOptions(); }
    public void ChangeRandomSpeed(bool isOn) { playOptions.RandomSpeed = isOn; SaveOptions(); }
    public void ChangeColorful(bool isOn) { playOptions.ColorfulMacaron = isOn; SaveOptions(); }
    public void ChangeAllEX(bool isOn) { playOptions.AllEx = isOn; SaveOptions(); }
    public void ChangeAllNotEX(bool isOn) { playOptions.AllNotEx = isOn; SaveOptions(); }
    public void ChangePScore(bool isOn) { playOptions.Hidden = isOn; SaveOptions(); }
    public void ChangeFieldoutEffect(bool isOn) { playOptions.ShowLane = isOn; SaveOptions(); }
    public void ChangeSideNoticeLine(bool isOn) { playOptions.ShowBeat = isOn; SaveOptions(); }
    public void ChangeDistinguishSide(bool isOn) { playOptions.DistinguishSide = isOn; SaveOptions(); }
    public void ChangeRealMacaron(bool isOn) { playOptions.RealMacaron = isOn; SaveOptions(); }
    public void ChangeAutoMacaron(bool isOn) { playOptions.AutoMacaron = isOn; SaveOptions(); }
    public void ChangeAutoSide(bool isOn) { playOptions.AutoSide = isOn; SaveOptions(); }
    public void ChangeAutoFlick(bool isOn) { playOptions.AutoFlick = isOn; SaveOptions(); }
    public void ChangeAutoPudding(bool isOn) { playOptions.AutoPudding = isOn; SaveOptions(); }
    public void ChangeInvincible(bool isOn) { playOptions.Invincible = isOn; SaveOptions(); }
    public void ChangeAllHormingCritical(bool isOn) { playOptions.AllHormingCritical = isOn; SaveOptions(); }
    public void ChangeCenterLine(bool isOn) { playOptions.ShowCombo = isOn; SaveOptions(); }
    public void ChangeOverCombo(bool isOn) { playOptions.ShowScore = isOn; SaveOptions(); }
    public void ChangeJCombo(bool isOn) { playOptions.ShowCounter = isOn; SaveOptions(); }
    public void ChangeJComboColor(bool isOn) { playOptions.ShowProgress = isOn; SaveOptions(); }
    public void ChangeJComboFull(bool isOn) { playOptions.ShowBar = isOn; SaveOptions(); }
    public void ChangeJPudding(bool isOn) { playOptions.ShowTitle = isOn; SaveOptions(); }
    public void ChangeJPuddingCount(bool isOn) { playOptions.ShowLaneLine = isOn; SaveOptions(); }
    public void ChangeJPuddingFull(bool isOn) { playOptions.ShowFlare = isOn; SaveOptions(); }
    public void ChangeJKok(bool isOn) { playOptions.ShowEffect = isOn; SaveOptions(); }
    public void ChangeJKangeki(bool isOn) { playOptions.ShowSpin = isOn; SaveOptions(); }
    public void ChangeJGeki(bool isOn) { playOptions.ShowShadow = isOn; SaveOptions(); }
    public void ChangeJFastLate(bool isOn) { playOptions.ShowCheer = isOn; SaveOptions(); }
    public void ChangeJPRate(bool isOn) { playOptions.HalfTime = isOn; SaveOptions(); }

    // The toggles whose values the profile holds.
    public void ChangeHelp(bool isOn) { UserdataCtrl.playerProp.SelectHint = isOn; SaveProfileOptions(); }
    public void ChangePlayerCard(bool isOn) { UserdataCtrl.playerProp.ShowPlayerCard = isOn; SaveProfileOptions(); }
    public void ChangeSaveBestRecord(bool isOn) { UserdataCtrl.playerProp.SaveBestRecord = isOn; SaveProfileOptions(); }
    public void ChangeZombie(bool isOn) { UserdataCtrl.playerProp.Zombie = isOn; SaveProfileOptions(); }

    /// <summary>
    /// The profile toggles are saved with the profile rather than with the options, and then the
    /// options panel is redrawn. Unlike SaveProfile, this does not redraw the player card.
    /// </summary>
    private void SaveProfileOptions()
    {
        playerData.SavePlayerProp();
        ShowOptions();
    }

    /// <summary>
    /// Called when a chart is chosen: with the hi-speed adjusted, the basic hi-speed gives the
    /// speed at this chart's tempo (as the editor does).
    /// </summary>
    private void AdjustHispeed()
    {
        // With ShowNotes off, Speed stays as it was, so the new chart's speed texts change with
        // its BPM instead.
        if (playOptions.ShowNotes)
        {
            // Tempo is the value ChangeSpeed stored. Tempo 300 on a chart whose top BPM is 200
            // gives Speed 1.5, and the slider is moved to match.
            playOptions.Speed = playOptions.Tempo / musicProps[currentIndex].maxBpm;
            speedSlider.value = playOptions.Speed;
        }
        ShowSpeed();
    }

    /// <summary>
    /// The hi-speed, the basic hi-speed at the chart's top tempo and the time (ms) a note takes
    /// through the field, which is FIELD_SPACE_MAXZ long and passes hiSpeed a beat in the play.
    /// </summary>
    private void ShowSpeed()
    {
        // The hi-speed shows with one decimal, so 2 reads "2.0".
        textHiSpeed.text = playOptions.Speed.ToString("0.0");
        // With no chart in the list, only the hi-speed is shown, and the other two texts keep what
        // they held.
        if (!musicProps.Any()) return;
        float bpm = musicProps[currentIndex].maxBpm;
        // This is Speed times the chart's top BPM, shown whole. Speed 1.5 at 180 BPM shows "270",
        // the Tempo that ChangeSpeed would store.
        textWhiteSpeed.text = (playOptions.Speed * bpm).ToString("0");
        // FIELD_SPACE_MAXZ / Speed is the field's length in beats, and 60000 / bpm is one beat in
        // ms. So at 120 BPM each beat adds 500 ms, and doubling Speed halves the time shown.
        textGreenSpeed.text = (KANGEKI.FIELD_SPACE_MAXZ / playOptions.Speed * 60000f / bpm).ToString("0");
    }

    /// <summary>
    /// Copies one of the clip sets (Default, Normal, Clap) into the options' clips.
    /// </summary>
    public void ChangeClipTemplete(int index)
    {
        // Index 0 is a new, default-built ClipSet, 1 is NormalClips and 2 is ClapClips. Any other
        // index throws IndexOutOfRangeException.
        PlayOptions.ClipSet t = new[] { new PlayOptions.ClipSet(), playOptions.NormalClips, playOptions.ClapClips }[index];
        // The template's seventeen clips are passed one by one into a new set, so later ChooseClip
        // changes go to DefaultClips's own set, not to the template. A clip added to ClipSet must
        // be added here and in ShowClips.
        playOptions.DefaultClips = new PlayOptions.ClipSet(t.Macaron, t.MacaronGeki, t.MacaronEx, t.Hold, t.HoldEnd, t.Left, t.LeftEx, t.Right, t.RightEx, t.FlickLeft, t.FlickRight, t.Pudding, t.Dodge, t.Graze, t.Damage, t.Laser, t.Tick);
        ShowClips();
        SaveOptions();
    }

    /// <summary>
    /// A cue toggle of the clips panel (named by its cue) chooses the cue that ChooseClip sets.
    /// </summary>
    public void ChooseClipTarget(int index)
    {
        // Each toggle's Set gets true only when its index, given by InitOptions from its child
        // position, equals the chosen one, so one cue is chosen at a time.
        foreach (ChooseClipToggle toggle in clipToggles) toggle.Set(toggle.index == index);
        ShowClips();
    }

    /// <summary>
    /// A clip of the list (named as NotesSoundManager names it) for the chosen cue; it sounds once.
    /// </summary>
    public void ChooseClip(string clip)
    {
        // The chosen cue is the first toggle whose isOn is true, and its name is the key SetClip
        // takes. If no toggle is on, First throws InvalidOperationException.
        playOptions.DefaultClips.SetClip(clipToggles.First(t => t.isOn).name, clip);
        // The clip is played once on audioSource through notesSounds.GetClip, before the save, so
        // the choice is heard at once.
        audioSource.PlayOneShot(notesSounds.GetClip(clip));
        ShowClips();
        SaveOptions();
    }

    private void ShowClips()
    {
        PlayOptions.ClipSet clips = playOptions.DefaultClips;
        // This is the same key that ChooseClip uses: the name of the first toggle that is on.
        string target = clipToggles.First(t => t.isOn).name;
        currentClipTarget.text = target;
        // Only this text depends on the chosen cue. The texts below show all seventeen clips
        // whatever cue is chosen.
        currentClip.text = clips.GetClipName(target);
        tmpClipMacaron.text = clips.Macaron;
        tmpClipMacaronGeki.text = clips.MacaronGeki;
        tmpClipMacaronEX.text = clips.MacaronEx;
        tmpClipHold.text = clips.Hold;
        tmpClipHoldEnd.text = clips.HoldEnd;
        tmpClipLeft.text = clips.Left;
        tmpClipLeftEX.text = clips.LeftEx;
        tmpClipRight.text = clips.Right;
        tmpClipRightEX.text = clips.RightEx;
        tmpClipLFlick.text = clips.FlickLeft;
        tmpClipRFlick.text = clips.FlickRight;
        tmpClipPudding.text = clips.Pudding;
        tmpClipDodge.text = clips.Dodge;
        tmpClipGraze.text = clips.Graze;
        tmpClipDamage.text = clips.Damage;
        tmpClipLaser.text = clips.Laser;
        tmpClipTick.text = clips.Tick;
    }

    private void ShowProfile()
    {
        // Besides filling the editor's fields, the profile's values are kept in the playerName,
        // playerTitle, playerTitleGrade, playerRating and playerBattlePoint fields.
        PlayerProfile prop = UserdataCtrl.playerProp;
        playerName = prop.PlayerName;
        playerTitle = prop.Title;
        playerTitleGrade = prop.TitleGrade;
        // The decimal rating is written with the invariant culture, so 12.5 reads "12.5" on any
        // system, matching how ChangePlayerRating parses it.
        playerRating = prop.Rating.ToString(CultureInfo.InvariantCulture);
        playerBattlePoint = prop.BattlePoint;
        ifPlayerName.text = playerName;
        ifPlayerTitle.text = playerTitle;
        ifPlayerBP.text = playerBattlePoint.ToString();
        ifPlayerRating.text = playerRating;
        ddTitleGrade.value = playerTitleGrade;
        ddTitleColor.value = prop.TitleColor;
        ddTitleFontMaterial.value = prop.TitleFontMaterial;
        titleFontLightnessSlider.value = prop.TitleFontLightness;
        titleFontLightnessValue.text = prop.TitleFontLightness.ToString();
    }

    /// <summary>
    /// A profile change is saved and the player card drawn again with it.
    /// </summary>
    private void SaveProfile()
    {
        // The profile is saved first, so ShowProfile reads back what was stored. The card is
        // redrawn with GameCtrl.texturePlayer, which Start sets.
        playerData.SavePlayerProp();
        playerCard.Init(GameCtrl.texturePlayer);
        ShowProfile();
    }

    // The profile editor's fields are wired to these with their new value.
    public void ChangePlayerName(string text) { UserdataCtrl.playerProp.PlayerName = text; SaveProfile(); }
    public void ChangePlayerTitle(string text) { UserdataCtrl.playerProp.Title = text; SaveProfile(); }
    public void ChangePlayerBP(string text) { UserdataCtrl.playerProp.BattlePoint = KANGEKI.PInt(text); SaveProfile(); }
    public void ChangePlayerRating(string text)
    {
        decimal rating;
        // NumberStyles.Number with the invariant culture accepts a sign, '.' and ',' group marks,
        // so "1,234.5" gives 1234.5. Text that doesn't parse keeps the old rating, and
        // SaveProfile's ShowProfile then puts that rating back in the field.
        if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out rating)) UserdataCtrl.playerProp.Rating = rating;
        SaveProfile();
    }
    public void ChangeTitleGrade(int index) { UserdataCtrl.playerProp.TitleGrade = index; SaveProfile(); }
    public void ChangeTitleColor(int index) { UserdataCtrl.playerProp.TitleColor = index; SaveProfile(); }
    public void ChangeTitleFontMaterial(int index) { UserdataCtrl.playerProp.TitleFontMaterial = index; SaveProfile(); }
    /// <summary>
    /// The lightness is kept as a whole number, rounded the same way as in ChangeAllHorming, and
    /// ShowProfile shows that integer beside the slider.
    /// </summary>
    public void ChangeTitleFontLightness(float value) { UserdataCtrl.playerProp.TitleFontLightness = Mathf.RoundToInt(value); SaveProfile(); }

    // The sort dropdowns and the arrows' buttons; the order is kept in the profile.
    public void ChangeMainSort(int index) { UserdataCtrl.playerProp.SortMain = index; SortMusicList(); }
    /// <summary>
    /// Each sort change is stored in the profile, and SortMusicList both reorders the list and
    /// saves the profile.
    /// </summary>
    public void ChangeSubSort(int index) { UserdataCtrl.playerProp.SortSub = index; SortMusicList(); }
    /// <summary>
    /// A reverse flips only its own key's direction.
    /// </summary>
    public void ReverseMainSort() { UserdataCtrl.playerProp.SortMainIsAsc = !UserdataCtrl.playerProp.SortMainIsAsc; SortMusicList(); }
    public void ReverseSubSort() { UserdataCtrl.playerProp.SortSubIsAsc = !UserdataCtrl.playerProp.SortSubIsAsc; SortMusicList(); }

    /// <summary>
    /// Orders the list's entries by the main key, then the sub key; an arrow points down for a
    /// descending order. The chosen chart (currentIndex) stays chosen.
    /// </summary>
    private void SortMusicList()
    {
        PlayerProfile prop = UserdataCtrl.playerProp;
        // SortMain and SortSub index sortKeys directly, so a stored value outside 0 to 5 throws
        // IndexOutOfRangeException. When both name the same key, the sub key changes nothing.
        Func<MusicProp, IComparable> main = sortKeys[prop.SortMain], sub = sortKeys[prop.SortSub];
        // OrderBy and ThenBy keep ties in their input order, and musicProps is in chart-path
        // order, so entries equal on both keys stay ordered by path. Keys compare through
        // IComparable, so titles compare as strings and levels and BPMs as numbers.
        IOrderedEnumerable<MusicProp> order = prop.SortMainIsAsc ? musicProps.OrderBy(main) : musicProps.OrderByDescending(main);
        order = prop.SortSubIsAsc ? order.ThenBy(sub) : order.ThenByDescending(sub);
        int position = 0;
        // SortMusicList leaves musicProps in its order, which keeps currentIndex and the buttons'
        // captured indexes pointing at the same entries. Only sort and the sibling order change.
        foreach (MusicProp music in order.ToList())
        {
            music.sort = position;
            // position grows after each entry, so sort and sibling index stay equal. The third
            // entry in order gets 2 for both and is placed third under its parent.
            music.transform.SetSiblingIndex(position++);
        }
        ddMainSort.value = prop.SortMain;
        ddSubSort.value = prop.SortSub;
        // A descending key turns its arrow 180 degrees about z, and ascending sets it back to 0.
        mainSortArrow.transform.localEulerAngles = new Vector3(0, 0, prop.SortMainIsAsc ? 0 : 180);
        subSortArrow.transform.localEulerAngles = new Vector3(0, 0, prop.SortSubIsAsc ? 0 : 180);
        // The profile is saved on every sort, including the first one from InitOptions.
        playerData.SavePlayerProp();
    }

    /// <summary>
    /// Plays the chosen chart's music (the first .wav, .ogg or .mp3 of its folder, as Chart finds
    /// it) on previewSource from the chart's preview position. The same music is not restarted.
    /// </summary>
    private void PlayPreview(int index)
    {
        // MusicProp.index is the chart's position in chartPaths, which can differ from its list
        // position because unreadable charts are skipped. If the second chart fails, the second
        // list entry has index 2.
        string chartPath = chartPaths[musicProps[index].index];
        string directory = Path.GetDirectoryName(chartPath);
        // Only the chart's own folder is searched, and a .wav is taken before any .ogg or .mp3.
        // With no audio file, path is null.
        string path = new[] { "*.wav", "*.ogg", "*.mp3" }.SelectMany(p => Directory.GetFiles(directory, p)).FirstOrDefault();
        // A chart in the same folder finds the same file, so its music carries on. Two charts
        // without audio both give null and also return here.
        if (path == previewPath) return;
        previewPath = path;
        // The old music stops before the new one loads, and previewPath is already set so
        // LoadPreview can tell whether its load is still wanted.
        previewSource.Stop();
        if (path == null) return;
        loader = new KNGKLoader();
        // The chart is read with LoadOnlyItems, as UpdateMusicList reads it, to get previewSec,
        // the second the preview starts at.
        loader.LoadOnlyItems(chartPath, playOptions);
        StartCoroutine(LoadPreview(path, loader.previewSec));
    }

    private IEnumerator LoadPreview(string path, float sec)
    {
        // The audio type comes from the extension: .ogg is OGGVORBIS, .mp3 is MPEG, and anything
        // else is WAV.
        AudioType type = path.EndsWith(".ogg") ? AudioType.OGGVORBIS : path.EndsWith(".mp3") ? AudioType.MPEG : AudioType.WAV;
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file://" + path, type))
        {
            yield return request.SendWebRequest();
            // Another chart's music may have been chosen while this one loaded.
            if (request.isNetworkError || path != previewPath) yield break;
            // The decoded clip replaces the previous one on previewSource.
            previewSource.clip = DownloadHandlerAudioClip.GetContent(request);
            // The music's volume in the play (GameCtrl.Initialize).
            previewSource.volume = playOptions.NoteVolume * playOptions.HoldVolume;
            // time is in seconds from the clip's start, so the preview begins at the chart's
            // preview point instead of at the top.
            previewSource.time = sec;
            previewSource.Play();
            Debug.Log("Preview " + Path.GetFileName(path) + " from " + sec.ToString("0.00") + " s");
        }
    }
}
