/*
 * Edits one card through Unity UI controls and saves it as an ini file. All edits go to cardProp,
 * a working copy: Init copies its fields into the text boxes and dropdowns, and the dropdown and
 * text-end handlers write user changes back, clamping numbers and regenerating the skill title and
 * description. The card type decides which of three main/sub skill dropdown pairs is shown, and
 * switching pairs re-reads their selections into the card. ExportIni builds a fresh CardData from
 * the working copy and hands it to selector, then either refreshes the card list or reloads the
 * editor from the exported card.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System;

public class CardEditor : DeckingCard
{
    [SerializeField] private Dropdown ddAttr = default;
    [SerializeField] private Dropdown ddType = default;
    [SerializeField] private Dropdown ddRarity = default;
    /// <summary>
    /// Each card type has its own main/sub skill dropdown pair; only the pair for the current type
    /// is active at a time.
    /// </summary>
    [SerializeField] private Dropdown ddMain = default, ddSub = default;
    [SerializeField] private Dropdown ddAttackMain = default, ddAttackSub = default;
    [SerializeField] private Dropdown ddBoostMain = default, ddBoostSub = default;
    [SerializeField] private Dropdown ddGuardMain = default, ddGuardSub = default;
    [SerializeField] private TMP_InputField ifName = default, ifAtk = default, ifJewelBonus = default;
    [SerializeField] private TMP_InputField ifMain = default;
    [SerializeField] private TMP_InputField ifSub = default;
    [SerializeField] private TMP_InputField ifSkillTitle = default;
    [SerializeField] private TMP_InputField ifDescription = default;
    [SerializeField] private TMP_InputField ifFilename = default;
    [SerializeField] private TextMeshProUGUI textExportLabel = default, textExportNormal = default, textExportActive = default;
    public CardData cardProp = default;
    /// <summary>
    /// Set by TextEndFileName and read by UpdateExistsIni to choose between Export and Update
    /// labels; Init reuses whatever value was last computed.
    /// </summary>
    private bool existsIni = false;

    void Start()
    {
        // The editor opens on a new card built with name "Name", atk 100, attribute 0 and type 0,
        // then renamed, shown on the selector face and loaded into the controls.
        CardData card = new("Name", 100, 0, 0);
        card.name = "Card name";
        cardProp = card;
        selector.SetCardFace(card);
        Init();
    }

    public override void Init()
    {
        ifName.text = cardProp.name;
        ifAtk.text = cardProp.atk.ToString("0");
        ifJewelBonus.text = cardProp.jewelBonus.ToString("0");
        ifMain.text = cardProp.skillMainValue.ToString("0");
        ifSub.text = cardProp.skillSubValue.ToString("0");
        // Title and description are derived from the skill fields, so they are regenerated before
        // being copied into the text boxes.
        cardProp.SetSkillTitle();
        cardProp.SetDescription();
        ifSkillTitle.text = cardProp.skillTitle;
        ifDescription.text = cardProp.skillDescription;
        // Shows only the bare file name, so a path ending in "foo.ini" puts "foo" in the box;
        // ExportIni adds the directory and extension back.
        ifFilename.text = Path.GetFileNameWithoutExtension(cardProp.iniPath);
        ddAttr.value = cardProp.attribute;
        ddType.value = cardProp.type;
        ddRarity.value = RarityDDValue(cardProp.rarity);
        // Only the dropdown pair for the card's type is set; the SetDD call then activates that
        // pair and runs its change handlers, which read the selected options back into skillMain
        // and skillSub, so a skill id absent from the list becomes option 0's skill.
        if (cardProp.type == CardData.GUARD)
        {
            ddGuardMain.value = SkillDDValue(ddGuardMain, cardProp.skillMain);
            ddGuardSub.value = SkillDDValue(ddGuardSub, cardProp.skillSub);
            SetDDGard();
        }
        else if (cardProp.type == CardData.BOOST)
        {
            ddBoostMain.value = SkillDDValue(ddBoostMain, cardProp.skillMain);
            ddBoostSub.value = SkillDDValue(ddBoostSub, cardProp.skillSub);
            SetDDBosst();
        }
        else
        {
            ddAttackMain.value = SkillDDValue(ddAttackMain, cardProp.skillMain);
            ddAttackSub.value = SkillDDValue(ddAttackSub, cardProp.skillSub);
            SetDDAttack();
        }
        faceBody.texture = cardProp.texture;
        // The attribute indexes the shared colour table; alpha 0.4 makes the panel a translucent
        // tint of that colour.
        Color attrColor = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
        attrColor.a = .4f;
        attrPanel.color = attrColor;
        cardRarity.Init(cardProp.rarity);
        UpdateExistsIni();
        UpdateIcon();
    }

    public void Init(CardData card)
    {
        cardProp = card;
        Init();
    }

    public void UpdateIcon()
    {
        iconType.sprite = selector.GetTypeIcon(cardProp.type);
        iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        iconAttr.sprite = selector.GetAttributeIcon(cardProp.attribute);
        iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
    }

    public override void DropCard(CardData card)
    {
        selector.PlaySEApply();
        // The dropped card is duplicated so later edits change a new CardData object rather than
        // the dropped one.
        cardProp = DuplicateCard(card);
        Init();
    }

    private CardData DuplicateCard(CardData card)
    {
        // Copies the stored fields; skillTitle and skillDescription are left for Init to
        // regenerate.
        return new(card.name, card.atk, card.attribute, card.type)
        {
            skillMain = card.skillMain,
            skillMainValue = card.skillMainValue,
            skillSub = card.skillSub,
            skillSubValue = card.skillSubValue,
            jewelBonus = card.jewelBonus,
            iniDirectory = card.iniDirectory,
            iniPath = card.iniPath,
            texturePath = card.texturePath,
            rarity = card.rarity,
            texture = card.texture
        };
    }

    public void ExportIni()
    {
        // Export is ignored while the selector log is animating.
        if (SelectLogger.tweening) return;
        // With no file name there is nowhere to write, so the user is prompted and nothing is
        // exported.
        if (ifFilename.text == "")
        {
            selector.Log("iniファイル名を入力してください。");
            return;
        }
        // The export copy starts without texture, texturePath or directory; the directory and path
        // are derived below.
        CardData card = new(cardProp.name, cardProp.atk, cardProp.attribute, cardProp.type);
        card.skillMain = cardProp.skillMain;
        card.skillMainValue = cardProp.skillMainValue;
        card.skillSub = cardProp.skillSub;
        card.skillSubValue = cardProp.skillSubValue;
        card.jewelBonus = cardProp.jewelBonus;
        card.rarity = cardProp.rarity;
        // An empty directory falls back to the shared card directory, the same rule
        // TextEndFileName uses.
        if (cardProp.iniDirectory == "")
            card.iniDirectory = KANGEKI.cardDirectory;
        else
            card.iniDirectory = cardProp.iniDirectory;
        // For example, directory D and file name "foo" give the path D combined with "foo.ini".
        card.iniPath = Path.Combine(card.iniDirectory, ifFilename.text + ".ini");
        card.Validate();
        try
        {
            // When ExportCard returns true the card list is refreshed; otherwise the editor is
            // reloaded from the exported card, with the working copy's original directory and
            // texture path restored so an empty directory stays empty.
            if (selector.ExportCard(card))
                selector.UpdateCards();
            else
            {
                card.iniDirectory = cardProp.iniDirectory;
                card.texturePath = cardProp.texturePath;
                selector.SetCardFace(card);
                cardProp = DuplicateCard(card);
                Init();
            }
            // Logged after either branch; an exception skips this message and goes to the error
            // log instead.
            selector.Log(ifFilename.text + ".iniを保存しました。");
        }
        catch (Exception e) { selector.ErrorLog(e.ToString()); }
    }

    public void UpdateDescription()
    {
        cardProp.SetDescription();
        cardProp.SetSkillTitle();
        ifSkillTitle.text = cardProp.skillTitle;
        ifDescription.text = cardProp.skillDescription;
    }

    /// <summary>
    /// Relabels the export button and its label to Update when the target ini already exists,
    /// otherwise to Export.
    /// </summary>
    private void UpdateExistsIni()
    {
        if (existsIni)
        {
            textExportLabel.text = "Update";
            textExportNormal.text = "Update";
            textExportActive.text = "Update";
        }
        else
        {
            textExportLabel.text = "Export to";
            textExportNormal.text = "Export";
            textExportActive.text = "Export";
        }
    }

    /// <summary>
    /// After showing the attack pair and hiding the others, both handlers run so skillMain and
    /// skillSub match the now-visible dropdowns; the boost and guard versions below do the same for
    /// their pairs.
    /// </summary>
    private void SetDDAttack()
    {
        ddAttackMain.gameObject.SetActive(true);
        ddAttackSub.gameObject.SetActive(true);
        ddBoostMain.gameObject.SetActive(false);
        ddBoostSub.gameObject.SetActive(false);
        ddGuardMain.gameObject.SetActive(false);
        ddGuardSub.gameObject.SetActive(false);
        DDChangeAttackMain();
        DDChangeAttackSub();
    }

    private void SetDDBosst()
    {
        ddAttackMain.gameObject.SetActive(false);
        ddAttackSub.gameObject.SetActive(false);
        ddBoostMain.gameObject.SetActive(true);
        ddBoostSub.gameObject.SetActive(true);
        ddGuardMain.gameObject.SetActive(false);
        ddGuardSub.gameObject.SetActive(false);
        DDChangeBoostMain();
        DDChangeBoostSub();
    }

    private void SetDDGard()
    {
        ddAttackMain.gameObject.SetActive(false);
        ddAttackSub.gameObject.SetActive(false);
        ddBoostMain.gameObject.SetActive(false);
        ddBoostSub.gameObject.SetActive(false);
        ddGuardMain.gameObject.SetActive(true);
        ddGuardSub.gameObject.SetActive(true);
        DDChangeGuardMain();
        DDChangeGuardSub();
    }

    public void DDChangeAttr()
    {
        cardProp.attribute = ddAttr.value;
        Color attrColor = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
        attrColor.a = .4f;
        attrPanel.color = attrColor;
        UpdateDescription();
        UpdateIcon();
    }

    public void DDChangeRarity()
    {
        // Rarity is stored as the option's text, not its index; RarityDDValue performs the reverse
        // lookup.
        cardProp.rarity = ddRarity.options[ddRarity.value].text;
        cardRarity.Init(cardProp.rarity);
    }

    /// <summary>
    /// Returns the index of the first option whose text equals the rarity, or 0 when none matches.
    /// </summary>
    public int RarityDDValue(string rarity)
    {
        for (int i = 0; i < ddRarity.options.Count; i++)
            if (rarity == ddRarity.options[i].text)
                return i;
        return 0;
    }

    /// <summary>
    /// Compares skill ids rather than texts, so each option's text is passed through SkillIDOf; the
    /// first match wins and no match gives 0.
    /// </summary>
    public int SkillDDValue(Dropdown dd, int id)
    {
        for (int i = 0; i < dd.options.Count; i++)
            if (id == SkillIDOf(dd.options[i].text))
                return i;
        return 0;
    }

    /// <summary>
    /// A value matching none of the three type constants switches no dropdown pair, but is still
    /// stored as the type.
    /// </summary>
    public void DDChangeType()
    {
        if (ddType.value == CardData.GUARD)
            SetDDGard();
        else if (ddType.value == CardData.BOOST)
            SetDDBosst();
        else if (ddType.value == CardData.ATTACK)
            SetDDAttack();
        // The type is stored only after the pair switch, so the skill handlers run while cardProp
        // still holds the old type; the icons are refreshed with the new one.
        cardProp.type = ddType.value;
        UpdateIcon();
    }

    /// <summary>
    /// Maps a dropdown option's text to a skill constant; any unlisted text maps to SKILL_HEAL, the
    /// same value as the last listed case.
    /// </summary>
    public int SkillIDOf(string input)
    {
        switch (input)
        {
            case "アタック": return CardData.SKILL_ATTACK;
            case "ボスアタック": return CardData.SKILL_ATTACK_BOSS;
            case "先制アタック": return CardData.SKILL_ATTACK_FIRST;
            case "追撃アタック": return CardData.SKILL_ATTACK_AFTER;
            case "トラストアタック": return CardData.SKILL_ATTACK_TRUST;
            case "グレイズアタック": return CardData.SKILL_ATTACK_GRAZE;
            case "背水アタック": return CardData.SKILL_ATTACK_SURROUND;
            case "スラッシュ": return CardData.SKILL_ATTACK_SLASH;
            case "ブースト": return CardData.SKILL_BOOST;
            case "ボスブースト": return CardData.SKILL_BOOST_BOSS;
            case "ブーストオール": return CardData.SKILL_BOOST_ALL;
            case "ボスブーストオール": return CardData.SKILL_BOOST_BOSS_ALL;
            case "トラストブースト": return CardData.SKILL_BOOST_TRUST;
            case "グレイズブースト": return CardData.SKILL_BOOST_GRAZE;
            case "背水ブースト": return CardData.SKILL_BOOST_SURROUND;
            case "ガード": return CardData.SKILL_GUARD;
            case "ボスガード": return CardData.SKILL_GUARD_BOSS;
            case "バリア": return CardData.SKILL_GUARD_BARRIOR;
            case "イージス": return CardData.SKILL_GUARD_DELUSION;
            case "ヒール": return CardData.SKILL_HEAL;
            default: return CardData.SKILL_HEAL;
        }
    }

    public void DDChangeAttackMain()
    {
        cardProp.skillMain = SkillIDOf(ddAttackMain.options[ddAttackMain.value].text);
        UpdateDescription();
    }

    public void DDChangeAttackSub()
    {
        cardProp.skillSub = SkillIDOf(ddAttackSub.options[ddAttackSub.value].text);
        UpdateDescription();
    }

    public void DDChangeBoostMain()
    {
        cardProp.skillMain = SkillIDOf(ddBoostMain.options[ddBoostMain.value].text);
        UpdateDescription();
    }

    public void DDChangeBoostSub()
    {
        cardProp.skillSub = SkillIDOf(ddBoostSub.options[ddBoostSub.value].text);
        UpdateDescription();
    }

    public void DDChangeGuardMain()
    {
        cardProp.skillMain = SkillIDOf(ddGuardMain.options[ddGuardMain.value].text);
        UpdateDescription();
    }

    public void DDChangeGuardSub()
    {
        cardProp.skillSub = SkillIDOf(ddGuardSub.options[ddGuardSub.value].text);
        UpdateDescription();
    }

    public void TextEndName()
    {
        // Newlines are stripped and the cleaned name is written back so the field shows what was
        // stored.
        cardProp.name = ifName.text.Replace("\n", "");
        ifName.text = cardProp.name;
    }

    public void TextEndAtk()
    {
        // Parsed text is clamped to 1..999, so "1500" becomes 999 and "0" becomes 1.
        cardProp.atk = Mathf.Clamp(KANGEKI.PInt(ifAtk.text), 1, 999);
    }

    public void TextEndJewelBonus()
    {
        // Jewel bonus is kept within 0..9.
        cardProp.jewelBonus = Mathf.Clamp(KANGEKI.PInt(ifJewelBonus.text), 0, 9);
    }

    public void TextEndMain()
    {
        // Skill values are kept within 0..99, and the description is rebuilt because it is derived
        // from them; TextEndSub does the same for the sub value.
        cardProp.skillMainValue = Mathf.Clamp(KANGEKI.PInt(ifMain.text), 0, 99);
        UpdateDescription();
    }

    public void TextEndSub()
    {
        cardProp.skillSubValue = Mathf.Clamp(KANGEKI.PInt(ifSub.text), 0, 99);
        UpdateDescription();
    }

    public void TextEndFileName()
    {
        // Uses the same directory fallback as ExportIni, so the Update label appears exactly when
        // exporting would target an existing file.
        existsIni = File.Exists(Path.Combine(cardProp.iniDirectory == "" ? KANGEKI.cardDirectory : cardProp.iniDirectory, ifFilename.text + ".ini"));
        UpdateDescription();
        UpdateExistsIni();
    }
}
