/*
 * Fills a player card UI from the stored player profile. Init copies profile values into public
 * fields, applies name styling based on authority and sets the text alignment, then calls
 * UpdateUI. UpdateUI draws each section from those fields: the class comes from battle points, the
 * rating tint from the rating, and the title colour and materials from index lookups. The intimacy
 * section reads the profile itself, so editing the public fields and calling UpdateUI redraws
 * everything else without re-reading the profile.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


[NotObfuscated]
public class PlayerCard : MonoBehaviour
{
    [SerializeField] GameObject baseObject;
    [SerializeField] TextMeshProUGUI tmpName;
    [SerializeField] TextMeshProUGUI tmpTitle;
    [SerializeField] TextMeshProUGUI tmpRating;
    [SerializeField] TextMeshProUGUI tmpBP;
    [SerializeField] TextMeshProUGUI tmpClass;
    [SerializeField] TextMeshProUGUI tmpIntimacyLv;
    [SerializeField] Image imgTitleGrade;
    [SerializeField] Image imgNamePlate;
    [SerializeField] Sprite plateImage37;
    [SerializeField] GameObject classBackLight;
    [SerializeField] Image intimacyGauge;
    [SerializeField] Image intimacyCheck;
    [SerializeField] RawImage face;
    [SerializeField] TextMeshProInfiniteScroller scrollTMPTitle;
    [SerializeField] TextMeshProInfiniteScroller scrollTMPName;
    [SerializeField] Material materialClass0, materialClass1, materialClass2;
    [SerializeField] Material materialRating0, materialRating1, materialRating2;
    [SerializeField] Material materialRainbow1, materialRainbow37;
    [SerializeField] Material[] titleGradeMaterials;
    [SerializeField] Material[] titleFontMaterials;
    [SerializeField] GameObject intimacyLeaf;
    [SerializeField] GameObject horizontal1;
    [SerializeField] GameObject horizontal2;
    [SerializeField] GameObject[] intimacyStars;
    [SerializeField] Material materialIntimacy1000;

    /// <summary>
    /// UpdateUI reads these copies rather than the profile, so they can be changed before a redraw.
    /// </summary>
    public string name;
    public string title;
    public int titleGrade;
    public int titleColor;
    public int titleFontMaterial;
    public int titleFontLightness;
    public decimal rating;
    public int bp;

    [NotObfuscated]
    public void Init(Texture facetex)
    {
        face.texture = facetex;

        name = UserdataCtrl.playerProp.PlayerName;
        title = UserdataCtrl.playerProp.Title;
        titleGrade = UserdataCtrl.playerProp.TitleGrade;
        titleColor = UserdataCtrl.playerProp.TitleColor;
        titleFontMaterial = UserdataCtrl.playerProp.TitleFontMaterial;
        titleFontLightness = UserdataCtrl.playerProp.TitleFontLightness;
        rating = UserdataCtrl.playerProp.Rating;

        // Clamping to 0..99999 keeps the class lookup and the BP text in range. For example, -20
        // becomes 0 and gets the lowest class.
        bp = Mathf.Clamp(UserdataCtrl.playerProp.BattlePoint, 0, 99999);

        // Authority 37 or more gets the rainbow name material, the other plate sprite and the
        // ninth grade material. Authority 1 to 36 gets only its name material.
        if (UserdataCtrl.playerProp.Authority >= 37)
        {
            tmpName.fontMaterial = materialRainbow37;
            imgNamePlate.sprite = plateImage37;
            imgNamePlate.material = titleGradeMaterials[8];
        }
        else if (UserdataCtrl.playerProp.Authority >= 1)
        {
            tmpName.fontMaterial = materialRainbow1;
        }

        scrollTMPName.SetDefaultAlign(KANGEKI.SELECT_TEXTALIGN_PLAYERNAME, "CENTER");
        scrollTMPTitle.SetDefaultAlign(KANGEKI.SELECT_TEXTALIGN_PLAYERTITLE, "CENTER");

        UpdateUI();
    }

    [NotObfuscated]
    public void UpdateUI()
    {
        scrollTMPName.SetText(name);
        scrollTMPTitle.SetText(title);
        // The colour is chosen by index through GetTitleColor and then adjusted with
        // titleFontLightness. titleFontMaterial must be a valid index into titleFontMaterials.
        tmpTitle.color = KANGEKI.ColorLightness(GetTitleColor(titleColor), titleFontLightness);
        tmpTitle.fontMaterial = titleFontMaterials[titleFontMaterial];
        tmpBP.text = bp.ToString("0");

        UpdateClassName();
        UpdateRatingColor();
        UpdateTitleGrade();
        UpdateIntimacy();
    }

    [NotObfuscated]
    public void Activate(bool b)
    {
        baseObject.SetActive(b);
    }

    [NotObfuscated]
    public void UpdateClassName()
    {
        tmpClass.text = GetClassName(bp);
        tmpClass.color = GetClassColor(bp);
        tmpClass.fontMaterial = GetClassMaterial(bp);

        // The back light turns on at 15000 BP, the same point where GetClassMaterial switches to
        // its top material.
        classBackLight.SetActive(bp >= 15000);
    }

    [NotObfuscated]
    public string GetClassName(int bp)
    {
        // The first threshold met wins. For example, 12500 fails 13000 and returns the 12000
        // label, and anything under 200 gets the fallback label.
        if (bp >= 20000) return "奏星";
        if (bp >= 19000) return "奏夢";
        if (bp >= 17000) return "奏華";
        if (bp >= 15000) return "奏伝";
        if (bp >= 14000) return "十段";
        if (bp >= 13000) return "九段";
        if (bp >= 12000) return "八段";
        if (bp >= 11000) return "七段";
        if (bp >= 10000) return "六段";
        if (bp >= 9000) return "五段";
        if (bp >= 8000) return "四段";
        if (bp >= 7000) return "三段";
        if (bp >= 6000) return "二段";
        if (bp >= 5000) return "初段";
        if (bp >= 4500) return "一級";
        if (bp >= 4000) return "二級";
        if (bp >= 3500) return "三級";
        if (bp >= 3000) return "四級";
        if (bp >= 2500) return "五級";
        if (bp >= 2000) return "六級";
        if (bp >= 1500) return "七級";
        if (bp >= 1000) return "八級";
        if (bp >= 500) return "九級";
        if (bp >= 200) return "十級";
        return "新入生";
    }

    [NotObfuscated]
    public Material GetClassMaterial(int bp)
    {
        // This gives three tiers: 15000 and up, 5000 to 14999, and below 5000.
        if (bp >= 15000) return materialClass2;
        if (bp >= 5000) return materialClass1;
        return materialClass0;
    }

    [NotObfuscated]
    public Color GetClassColor(int bp)
    {
        // Only 17000 and up get a highlight colour, with separate colours for 17000 to 19999 and
        // for 20000 and up.
        if (bp >= 20000) return KANGEKI.COLOR_PRIMARY;
        if (bp >= 17000) return KANGEKI.COLOR_TEXTACCENT;
        return KANGEKI.COLOR_DARK;
    }

    [NotObfuscated]
    public void UpdateRatingColor()
    {
        tmpRating.text = rating.ToString("0.00");
        tmpRating.color = GetRatingColor(rating);
        tmpRating.fontMaterial = GetRatingMaterial(rating);
    }

    [NotObfuscated]
    public Color GetRatingColor(decimal rating)
    {
        // Every branch below writes c through its out parameter, so this starting value is never
        // what gets returned.
        Color c = KANGEKI.COLOR_TEXTACCENT;

        // The checks run highest first. For example, 14.7 fails 15 and passes 14.5, and anything
        // below 2 takes the last colour.
        if (rating >= 15) ColorUtility.TryParseHtmlString("#E7E5D5", out c);
        else if (rating >= 14.5m) ColorUtility.TryParseHtmlString("#FFF8C5", out c);
        else if (rating >= 14) ColorUtility.TryParseHtmlString("#FADC0CFF", out c);
        else if (rating >= 13) ColorUtility.TryParseHtmlString("#E0E0E0", out c);
        else if (rating >= 12) ColorUtility.TryParseHtmlString("#CF8314FF", out c);
        else if (rating >= 10) ColorUtility.TryParseHtmlString("#CA00FFFF", out c);
        else if (rating >= 7) ColorUtility.TryParseHtmlString("#FF1000FF", out c);
        else if (rating >= 4) ColorUtility.TryParseHtmlString("#FFBB00FF", out c);
        else if (rating >= 2) ColorUtility.TryParseHtmlString("#00FF22FF", out c);
        else ColorUtility.TryParseHtmlString("#00D9FFFF", out c);

        return c;
    }

    [NotObfuscated]
    public Color GetTitleColor(int value)
    {
        // Indices 0 to 8 map to fixed palette colours, and any other value, including a negative
        // one, gets the same colour as 0.
        if (value == 0) return KANGEKI.COLOR_DARK;
        if (value == 1) return KANGEKI.COLOR_TEXTACCENT;
        if (value == 2) return KANGEKI.COLOR_SECONDARY;
        if (value == 3) return KANGEKI.COLOR_NOTE_RED;
        if (value == 4) return KANGEKI.COLOR_NOTE_GREEN;
        if (value == 5) return KANGEKI.COLOR_NOTE_BLUE;
        if (value == 6) return KANGEKI.COLOR_NOTE_CYAN;
        if (value == 7) return KANGEKI.COLOR_NOTE_MAGENTA;
        if (value == 8) return KANGEKI.COLOR_PRIMARY;
        return KANGEKI.COLOR_DARK;
    }

    [NotObfuscated]
    public Material GetRatingMaterial(decimal rating)
    {
        // This gives three material tiers: 15 and up, 12 to below 15, and below 12.
        if (rating >= 15) return materialRating2;
        if (rating >= 12) return materialRating1;
        return materialRating0;
    }

    [NotObfuscated]
    public void UpdateTitleGrade()
    {
        Color color = Color.black;
        // titleGrade indexes both this colour table and titleGradeMaterials, so it must be in
        // range for both. The black start value is replaced by the parse.
        ColorUtility.TryParseHtmlString(KANGEKI.TITLE_GRADE_COLORCODES[titleGrade], out color);
        imgTitleGrade.color = color;
        imgTitleGrade.material = titleGradeMaterials[titleGrade];
    }

    [NotObfuscated]
    void UpdateIntimacy()
    {
        // These values are read from the profile directly, not from the fields copied in Init.
        float intimacyPercent = UserdataCtrl.playerProp.IntimacyProgress;
        int intimacyLevel = UserdataCtrl.playerProp.IntimacyLevel;

        // From level 1000 up, the leaf, both horizontal rows and the special level material are
        // shown.
        if(intimacyLevel >= 1000)
        {
            intimacyLeaf.SetActive(true);
            horizontal1.SetActive(true);
            horizontal2.SetActive(true);
            tmpIntimacyLv.fontMaterial = materialIntimacy1000;
            // Each whole 1000 lights one star and is taken off the level, up to nine stars. For
            // example, 2350 lights two stars and shows 350, while 10000 lights nine stars and
            // still shows 1000.
            for(int i = 0; i < 9; i++)
            {
                if (intimacyLevel < 1000) break;
                else
                {
                    intimacyStars[i].SetActive(true);
                    intimacyLevel -= 1000;
                }
            }
        }

        // Both images get the same fill, which Image.fillAmount keeps within 0 to 1.
        intimacyGauge.fillAmount = intimacyPercent;
        intimacyCheck.fillAmount = intimacyPercent;
        // The label shows the level that remains after the stars have been taken out.
        tmpIntimacyLv.text = intimacyLevel.ToString("0");
    }
}
