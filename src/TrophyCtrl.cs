using UnityEngine;

/// <summary>
/// Shows the trophies of one play (ResultCtrl) or of a chart's best record (SelectorCtrl): each
/// trophy object is active when its flag is set.
/// </summary>
public class TrophyCtrl : MonoBehaviour
{
    [SerializeField] private GameObject trophyAllKangeki;
    [SerializeField] private GameObject trophyAllGeki;
    [SerializeField] private GameObject trophyFullCombo;
    [SerializeField] private GameObject trophyFullPudding;
    [SerializeField] private GameObject trophyNoDamage;
    [SerializeField] private GameObject trophyFlareI;
    [SerializeField] private GameObject trophyFlareV;
    [SerializeField] private GameObject trophyFlareIX;
    [SerializeField] private GameObject trophyFlareEX;
    [SerializeField] private GameObject trophyEmblem;
    [SerializeField] private GameObject trophyAbsolute;
    [SerializeField] private GameObject trophyCatastrophe;

    /// <summary>
    /// Every flag is applied, false ones too, so a trophy left from an earlier record is hidden
    /// again.
    /// </summary>
    public void Init(bool allKangeki, bool allGeki, bool fullCombo, bool fullPudding, bool noDamage,
        bool flareI, bool flareV, bool flareIX, bool flareEX, bool emblem, bool absolute, bool catastrophe)
    {
        // All twelve objects must be assigned in the Inspector. An unassigned one throws here, and
        // the trophies after it keep their old state.
        trophyAllKangeki.SetActive(allKangeki);
        trophyAllGeki.SetActive(allGeki);
        trophyFullCombo.SetActive(fullCombo);
        trophyFullPudding.SetActive(fullPudding);
        trophyNoDamage.SetActive(noDamage);
        trophyFlareI.SetActive(flareI);
        trophyFlareV.SetActive(flareV);
        trophyFlareIX.SetActive(flareIX);
        trophyFlareEX.SetActive(flareEX);
        trophyEmblem.SetActive(emblem);
        trophyAbsolute.SetActive(absolute);
        trophyCatastrophe.SetActive(catastrophe);
    }
}
