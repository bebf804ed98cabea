/*
 * Displays one card from a CardData in a list entry, drawing it twice: as the visible face and as
 * a ghost copy that can be dragged. Start calls UpdateCard to fill the texts, texture, panel
 * colors and rarity of both copies. The icon sprites arrive separately through SetIcons. During a
 * drag only the ghost panel moves; when the drag ends it returns to its parent's origin. A drop
 * target reads cardProp from this component.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardListCtrl : MonoBehaviour, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Must be assigned before Start runs, because UpdateCard and SetIcons read it without a null
    /// check.
    /// </summary>
    public CardData cardProp;
    [SerializeField] private TextMeshProUGUI textName;
    [SerializeField] private TextMeshProUGUI textAtk;
    [SerializeField] private TextMeshProUGUI textType;
    [SerializeField] private RawImage faceBody;
    [SerializeField] private Image facePanel;
    [SerializeField] private Image typePanel;
    /// <summary>
    /// The ghost fields repeat the face fields; each refresh writes the same card data into both
    /// sets.
    /// </summary>
    [SerializeField] private TextMeshProUGUI ghostName;
    [SerializeField] private TextMeshProUGUI ghostAtk;
    [SerializeField] private TextMeshProUGUI ghostType;
    [SerializeField] private RawImage ghostFaceBody;
    [SerializeField] private Image ghostFacePanel;
    [SerializeField] private Image ghostTypePanel;
    [SerializeField] private Image iconAttr;
    [SerializeField] private Image iconAttrBase;
    [SerializeField] private Image iconType;
    [SerializeField] private Image iconTypeBase;
    [SerializeField] private Image ighostAttr;
    [SerializeField] private Image ighostAttrBase;
    [SerializeField] private Image ighostType;
    [SerializeField] private Image ighostTypeBase;
    [SerializeField] public SelectorCtrl selectorCtrl;
    [SerializeField] public CardRarity cardRarity;

    void Start()
    {
        UpdateCard();
    }

    public void OnClick()
    {
        return;
    }

    public void UpdateCard() {
        textName.text = cardProp.name;
        // The custom format "0" shows the attack with no decimal places.
        textAtk.text = cardProp.atk.ToString("0");
        textType.text = cardProp.TypeText();
        // Colors come from KANGEKI lookup tables keyed by the card's type and attribute, so each
        // value the card can hold needs an entry.
        textType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        faceBody.texture = cardProp.texture;
        facePanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.attribute];
        ghostName.text = cardProp.name;
        ghostAtk.text = cardProp.atk.ToString("0");
        ghostType.text = cardProp.TypeText();
        ghostType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        ghostFaceBody.texture = cardProp.texture;
        ghostFacePanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.attribute];
        cardRarity.Init(cardProp.rarity);
    }

    /// <summary>
    /// Only the sprites come from the caller. The base colors are still read from cardProp, so the
    /// card must be set first. The icon bases use CARD_ATTRIBUTE_COLORS, not the panel color table.
    /// </summary>
    public void SetIcons(Sprite attr, Sprite type) {
        iconType.sprite = type;
        iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        iconAttr.sprite = attr;
        iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
        
        ighostType.sprite = type;
        ighostTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.type];
        ighostAttr.sprite = attr;
        ighostAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.attribute];
    }

    /// <summary>
    /// While the card is dragged onto a deck slot or the card editor, its ghost follows the pointer;
    /// the slot takes the card in DeckingCard.OnDrop.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        ghostFacePanel.transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // Resets the ghost to its parent's origin so that it sits back over the card and the next
        // drag starts from there.
        ghostFacePanel.transform.localPosition = Vector3.zero;
    }
}
