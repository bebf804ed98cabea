/*
 * Styles a rarity label by showing the rarity string and picking its color and font material from
 * it. SR and SR+ share the primary color but use different materials. SSR, SSR+, UR, L and LR
 * share one material. Any other string falls back to the secondary color and the mN material.
 */
using TMPro;
using UnityEngine;

public class CardRarity : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tmp;
    [SerializeField] private Material mN;
    [SerializeField] private Material mR;
    [SerializeField] private Material mSR;
    [SerializeField] private Material mSRP;
    [SerializeField] private Material mSSR;

    public void Init(string rarity)
    {
        tmp.text = rarity;
        if (rarity == "R")
        {
            tmp.color = KANGEKI.COLOR_TEXTACCENT;
            tmp.fontMaterial = mR;
        }
        else if (rarity == "SR")
        {
            tmp.color = KANGEKI.COLOR_PRIMARY;
            tmp.fontMaterial = mSR;
        }
        else if (rarity == "SR+")
        {
            tmp.color = KANGEKI.COLOR_PRIMARY;
            tmp.fontMaterial = mSRP;
        }
        else if (rarity == "SSR" || rarity == "SSR+" || rarity == "UR" || rarity == "L" || rarity == "LR")
        {
            tmp.color = KANGEKI.COLOR_PRIMARY;
            tmp.fontMaterial = mSSR;
        }
        else
        {
            tmp.color = KANGEKI.COLOR_SECONDARY;
            tmp.fontMaterial = mN;
        }
    }
}
