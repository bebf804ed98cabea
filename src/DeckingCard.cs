/*
 * A deck slot that shows a card's full details, including name, attribute, attack, type, skill
 * text, jewel bonus, icons and rarity. Init renders cardProp and pulls the icon sprites from the
 * selector. When a card is dropped on the slot, it takes the dragged entry's CardData, re-renders,
 * plays a sound through the selector and then saves the deck. Init and DropCard are virtual so
 * that subclasses can change how a slot fills.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeckingCard : MonoBehaviour, IDropHandler {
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
        faceBody.texture = cardProp.texture;
        attrPanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.attribute];
        // Only one of the two name displays is written, so only the one chosen by enableScrollName
        // needs to be assigned.
        if (enableScrollName) {
            scrollTMPName.SetText(cardProp.name);
        } else {
            textName.text = cardProp.name;
        }
        textAttrName.text = cardProp.AttrText();
        textAtk.text = cardProp.atk.ToString("0");
        textType.text = cardProp.TypeText();
        textType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        textDescription.text = cardProp.skillDescription;
        // The bonus line appears only when the bonus is positive; zero or below leaves the label
        // empty.
        if (cardProp.jewelBonus > 0) {
            textJewelBonus.text = "ジュエルボーナス + " + cardProp.jewelBonus.ToString();
        } else {
            textJewelBonus.text = "";
        }
        iconType.sprite = selector.GetTypeIcon(cardProp.type);
        iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        iconAttr.sprite = selector.GetAttributeIcon(cardProp.attribute);
        iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
        cardRarity.Init(cardProp.rarity);
    }

    /// <summary>
    /// The order is: set the card, re-render it, then play the apply sound. Init reads cardProp, so
    /// the assignment must come first.
    /// </summary>
    public virtual void DropCard(CardData card) {
        cardProp = card;
        Init();
        selector.PlaySEApply();
    }

    /// <summary>
    /// A card dragged from the card list is put into this slot, and the deck is saved.
    /// </summary>
    public void OnDrop(PointerEventData eventData) {
        // Expects the dragged object to carry a CardListCtrl. The slot copies that entry's
        // CardData reference.
        DropCard(eventData.pointerDrag.GetComponent<CardListCtrl>().cardProp);
        // Saving after DropCard means the deck is stored with the new card already in this slot.
        selector.SaveDeck();
    }
}
