using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// List entry for one card; each visible element has a ghost twin that UpdateCard and SetIcons fill
/// with the same data so both layers always match.
/// </summary>
public class CardListCtrl : MonoBehaviour
{

    public CardData cardProp;
    [SerializeField] private TextMeshProUGUI textName;
    [SerializeField] private TextMeshProUGUI textAtk;
    [SerializeField] private TextMeshProUGUI textType;
    [SerializeField] private RawImage faceBody;
    [SerializeField] private Image facePanel;
    [SerializeField] private Image typePanel;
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

    /// <summary>
    /// Reads cardProp without a null check, so it must be assigned before Start runs; cardType and
    /// cardAttribute index the KANGEKI colour tables and must be in range.
    /// </summary>
    public void UpdateCard() {
        textName.text = cardProp.textName;
        // Format "0" rounds attack to a whole number, e.g. 12.6 shows as "13".
        textAtk.text = cardProp.attack.ToString("0");
        textType.text = cardProp.TypeText();
        textType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        faceBody.texture = cardProp.imageBody;
        facePanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.cardAttribute];
        ghostName.text = cardProp.textName;
        ghostAtk.text = cardProp.attack.ToString("0");
        ghostType.text = cardProp.TypeText();
        ghostType.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        ghostFaceBody.texture = cardProp.imageBody;
        ghostFacePanel.color = KANGEKI.CARD_ATTRIBUTE_PANEL_COLORS[cardProp.cardAttribute];
        // Rarity display is refreshed alongside the text, so a reassigned cardProp needs another
        // UpdateCard call.
        cardRarity.Init(cardProp.rarity);
    }

    /// <summary>
    /// Icons are passed in rather than looked up here; the base colours still come from cardProp,
    /// so call this after cardProp is set.
    /// </summary>
    public void SetIcons(Sprite attr, Sprite type) {
        iconType.sprite = type;
        iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        iconAttr.sprite = attr;
        iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.cardAttribute];
        
        ighostType.sprite = type;
        ighostTypeBase.color = KANGEKI.CARD_TYPE_COLORS[cardProp.cardType];
        ighostAttr.sprite = attr;
        ighostAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[cardProp.cardAttribute];
    }
}
