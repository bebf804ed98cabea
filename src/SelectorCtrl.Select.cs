using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;


public partial class SelectorCtrl
{
    /// <summary>
    /// Every chart found under KANGEKI.musicDirectory. A MusicProp's index is its position here.
    /// </summary>
    private string[] chartPaths;
    private List<MusicProp> musicProps = new List<MusicProp>();

    private void Awake()
    {
        // The profile and options are read before any Start of this scene, so Setting, PlayerCard
        // and AuthorityCtrl see the saved values.
        playerData.LoadPlayerProp();
        playOptions = new PlayOptions(5f);
        playerData.InitPlayerOption(ref playOptions);
    }

    private void Start()
    {
        playerData.InitPlayTime();
        inputCtrl.InitButtonLabel();
        GameCtrl.texturePlayer = samples.GetProfile();
        playerCard.Init(GameCtrl.texturePlayer);
        UpdateMusicList();
        InitOptions();
        UpdateCards();
        LoadDeck();
        ShowStatistics();
        ApplyLocale();
    }

    private void Update()
    {
        playerData.UpdatePlayTime();
        if (KeyConfig.waiting)
        {
            keyConfig.DownKeyCheck();
            // A key is saved as soon as it is bound, so the next play and the next start use it.
            if (!KeyConfig.waiting) playerData.SavePlayerProp();
        }
    }

    /// <summary>
    /// Reads the headers of every chart and its best record (the .krc beside it, if any) into one
    /// list entry each.
    /// </summary>
    private void UpdateMusicList()
    {
        chartPaths = Directory.GetFiles(KANGEKI.musicDirectory, "*.kngk", SearchOption.AllDirectories).OrderBy(p => p).ToArray();
        for (int i = 0; i < chartPaths.Length; i++)
        {
            loader = new KNGKLoader();
            // A chart that can't be read is reported and left out of the list.
            try { loader.LoadOnlyItems(chartPaths[i], playOptions); }
            catch (System.Exception e) { ErrorLog(chartPaths[i] + ": " + e.Message); continue; }

            GameObject content = Instantiate(musicList);
            content.transform.parent = musicListContent.transform;
            MusicProp prop = content.GetComponent<MusicProp>();
            prop.index = i;
            prop.title = loader.headerData["TITLE"];
            prop.artist = loader.headerData["ARTIST"];
            prop.genre = loader.headerData["GENRE"];
            prop.designer = loader.headerData["DESIGNER"];
            prop.scoreName = loader.headerData["SUBTITLE"];
            prop.level = loader.headerData["PLAYLEVEL"];
            prop.SetIntLevel();
            prop.minBpm = loader.bpmJusticeChanges.Min(b => b.Bpm);
            prop.maxBpm = loader.bpmJusticeChanges.Max(b => b.Bpm);
            prop.jacket = samples.GetJacket();
            SetDetails(prop, loader);
            // The record is written by GameCtrl.SaveJSON under the same name; one that can't be read is left out.
            string recordPath = chartPaths[i].Replace(".kngk", ".krc");
            try { if (File.Exists(recordPath)) prop.bestRecord = JsonUtility.FromJson<BestRecord>(File.ReadAllText(recordPath)); }
            catch (System.Exception e) { ErrorLog(recordPath + ": " + e.Message); }
            int index = musicProps.Count;
            musicProps.Add(prop);

            content.GetComponentInChildren<TextMeshProUGUI>().text = prop.title;
            content.GetComponent<Button>().onClick.AddListener(() => SelectMusic(index));
        }
        if (musicProps.Any()) SelectMusic(currentIndex);
    }

    /// <summary>
    /// Called by a song's list button: shows the song's headers and its best record.
    /// </summary>
    public void SelectMusic(int index)
    {
        currentIndex = index;
        MusicProp prop = musicProps[index];
        AdjustHispeed();
        PlayPreview(index);
        scrollTMPTitle.SetText(prop.title);
        scrollTMPArtist.SetText(prop.artist);
        scrollTMPGenre.SetText(prop.genre);
        scrollTMPDesigner.SetText(prop.designer);
        scrollTMPScoreTitle.SetText(prop.scoreName);
        // "13+" is shown as level "13" with the plus apart, as in GameScene.
        textLevel.text = prop.level.Replace("+", "");
        textLevelPlus.text = prop.level.EndsWith("+") ? "+" : "";
        textMinBpm.text = prop.minBpm == prop.maxBpm ? prop.minBpm.ToString("0") : prop.minBpm.ToString("0") + "-" + prop.maxBpm.ToString("0");
        jacketBodyAlpha.texture = prop.jacket;
        ShowDetails(prop);

        BestRecord record = prop.bestRecord;
        bestRecordUI.bestRecord = record;
        bestRecordUI.tmpTitle.text = prop.title;
        frontBestRecordCover.SetActive(record == null);
        WriteFrontRecord(record);
        if (record == null)
        {
            bestRecordUI.WriteBestRecordNull();
        }
        else
        {
            bestRecordUI.WriteBestRecord();
            brTRank.Init(record.tScore);
            // OverdriveScore is kept x100 (Record.cs), ODRank takes the percent.
            brODRank.Init(record.OverdriveScore / 100f);
            trophyCtrl.Init(record.TrophyRecord(StageSettings.IdConstants.Id12) > 0, record.TrophyRecord(StageSettings.IdConstants.Id11) > 0,
                record.TrophyRecord(StageSettings.IdConstants.Id10) > 0, record.TrophyRecord(StageSettings.IdConstants.Id20) > 0,
                record.TrophyRecord(StageSettings.IdConstants.Id30) > 0, record.TrophyRecord(StageSettings.IdConstants.Id201) > 0,
                record.TrophyRecord(StageSettings.IdConstants.Id205) > 0, record.TrophyRecord(StageSettings.IdConstants.Id209) > 0,
                record.TrophyRecord(StageSettings.IdConstants.Id220) > 0, record.TrophyRecord(StageSettings.IdConstants.Id300) > 0,
                record.TrophyRecord(StageSettings.IdConstants.Id301) > 0, record.TrophyRecord(StageSettings.IdConstants.Id302) > 0);
        }
        // The record pages start at the newest play; a chart played only with help has none.
        if (record?.records?.Length > 0)
            bestRecordUI.WriteRecord(0);
        else
            bestRecordUI.WriteRecordNull();
    }

    /// <summary>
    /// Hands the chosen chart, its best record, the options and the deck to GameScene and loads it.
    /// </summary>
    public void StartGame()
    {
        if (!musicProps.Any()) return;
        MusicProp prop = musicProps[currentIndex];
        GameCtrl.options = playOptions;
        GameCtrl.beatmap = new Chart(chartPaths[prop.index], playOptions);
        GameCtrl.bestRecord = prop.bestRecord;
        GameCtrl.jacketTexture = prop.jacket;
        GameCtrl.textureBoss = samples.GetRival();
        GameCtrl.cardProps = deckingCards.Select(d => d.cardProp).ToArray();
        GameCtrl.textureLeft = GameCtrl.cardProps[0].texture;
        GameCtrl.textureCenter = GameCtrl.cardProps[1].texture;
        GameCtrl.textureRight = GameCtrl.cardProps[2].texture;
        GameCtrl.fromEditMode = false;
        GameCtrl.useOntroller = toggleUseOntroller.isOn;
        previewSource.Stop();
        // GameScene reads the profile from disk again, so the play time of this scene is saved first.
        playerData.SavePlayerProp();
        sceneCtrl.LoadScene("GameScene");
    }

    public void OpenEditor()
    {
        previewSource.Stop();
        playerData.SavePlayerProp();
        GameCtrl.cardProps = deckingCards.Select(d => d.cardProp).ToArray();
        sceneCtrl.LoadScene("EditScene");
    }

    /// <summary>
    /// Keeps the choices of the settings panel in the profile and applies the UI language (the
    /// frame rate is applied by Setting.ChangeVSync as soon as it is chosen).
    /// </summary>
    public void SaveSettings()
    {
        setting.SaveVSync();
        setting.SaveLanguages();
        playerData.SavePlayerProp();
        ApplyLocale();
    }

    /// <summary>
    /// The same order as Setting.Awake: the other language first, Japanese second.
    /// </summary>
    private void ApplyLocale()
    {
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[UserdataCtrl.playerProp.LanguageUI == "ja" ? 1 : 0];
    }

    public void Log(string message)
    {
        logger.Log(message);
    }

    public void ErrorLog(string message)
    {
        errorPanel.SetActive(true);
        errorLog.text = message;
        errorLog2.text += message + "\n";
    }

    public void PlaySEApply()
    {
        audioSource.PlayOneShot(seApply1);
    }
}
