using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DeckingCard : MonoBehaviour {
    public CardData cardProp;
    [SerializeField] public SelectorCtrl selector;
    [SerializeField] private TextMeshProUGUI textName;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPName;
    [SerializeField] private TextMeshProUGUI textAttrName;
    [SerializeField] private TextMeshProUGUI textAtk;
    [SerializeField] private TextMeshProUGUI textType;
    [SerializeField] private TextMeshProUGUI textDescription;
    [SerializeField] private TextMeshProUGUI textJewelBonus;
    [SerializeField] public RawImage faceBody;
    [SerializeField] public Image attrPanel;
    [SerializeField] public Image iconAttr;
    [SerializeField] public Image iconAttrBase;
    [SerializeField] public Image iconType;
    [SerializeField] public Image iconTypeBase;
    [SerializeField] public CardRarity cardRarity;
    [SerializeField] public bool enableScrollName;

    public virtual void Init() {
        faceBody.texture = cardProp.imageBody;
        attrPanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.cardAttribute];
        // Only the element matching enableScrollName gets the name; the other keeps its old text.
        if (enableScrollName) {
            scrollTMPName.SetText(cardProp.textName);
        } else {
            textName.text = cardProp.textName;
        }
        textAttrName.text = cardProp.AttrText();
        textAtk.text = cardProp.attack.ToString("0");
        textType.text = cardProp.TypeText();
        textType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        textDescription.text = cardProp.textDescription;
        // Zero or negative bonus clears the label so a previous card's bonus does not linger.
        if (cardProp.jewelBonus > 0) {
            textJewelBonus.text = "ジュエルボーナス + " + cardProp.jewelBonus.ToString();
        } else {
            textJewelBonus.text = "";
        }
        // Icons come from the selector, so selector must be assigned before Init.
        iconType.sprite = selector.GetTypeIcon(cardProp.cardType);
        iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        iconAttr.sprite = selector.GetAttributeIcon(cardProp.cardAttribute);
        iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.cardAttribute];
        cardRarity.Init(cardProp.rarity);
    }

    /// <summary>
    /// Replaces the slot's card, redraws every element, then plays the apply sound; any card can be
    /// dropped in repeatedly.
    /// </summary>
    public virtual void DropCard(CardData card) {
        cardProp = card;
        Init();
        selector.PlaySEApply();
    }
}
