/*
 * Fills one card panel from CardData with the position, attribute and type labels, a scrolling
 * name, the skill title and the attack value. The type and attribute icons and colors are chosen
 * from the card's numeric type and attribute. The rarity label is styled by CardRarity.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardUI : MonoBehaviour
{
    [SerializeField] CardRarity cardRarity;
    [SerializeField] private Image iconAttr;
    [SerializeField] private Image iconAttrBase;
    [SerializeField] private Image iconType;
    [SerializeField] private Image iconTypeBase;
    [SerializeField] private TextMeshProUGUI tPosition;
    [SerializeField] private TextMeshProUGUI tAttrName;
    [SerializeField] private TextMeshProUGUI tName;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPName;
    [SerializeField] private TextMeshProUGUI tSkill;
    [SerializeField] private TextMeshProUGUI tAtk;
    [SerializeField] private TextMeshProUGUI tType;
    [SerializeField] private Sprite iconFire;
    [SerializeField] private Sprite iconAqua;
    [SerializeField] private Sprite iconLeaf;
    [SerializeField] private Sprite iconStar;
    [SerializeField] private Sprite iconAttack;
    [SerializeField] private Sprite iconBoost;
    [SerializeField] private Sprite iconGuard;

    public void Init(CardData card, string position)
    {
        this.tPosition.text = position;
        this.tAttrName.text = card.AttrText();
        scrollTMPName.SetText(card.name);
        this.tSkill.text = card.skillTitle;
        // Format "0" shows atk as a whole number without separators, so a value of 1234.6 displays
        // as 1235.
        this.tAtk.text = card.atk.ToString("0");
        this.tType.text = card.TypeText();
        // card.type and card.attribute are used directly as indices into the color tables, whereas
        // the icon lookups below fall back for unknown values.
        this.tType.color = KANGEKI.CARD_TYPE_COLORS[card.type];
        this.iconType.sprite = GetTypeIcon(card.type);
        this.iconTypeBase.color = KANGEKI.CARD_TYPE_COLORS[card.type];
        this.iconAttr.sprite = GetAttributeIcon(card.attribute);
        this.iconAttrBase.color = KANGEKI.CARD_ATTRIBUTE_COLORS[card.attribute];
        cardRarity.Init(card.rarity);
    }

    /// <summary>
    /// Any attribute other than RED, BLUE or YELLOW gets the star icon.
    /// </summary>
    public Sprite GetAttributeIcon(int attr)
    {
        if (attr == CardData.RED) return iconFire;
        else if (attr == CardData.BLUE) return iconAqua;
        else if (attr == CardData.YELLOW) return iconLeaf;
        else return iconStar;
    }

    /// <summary>
    /// Any type other than BOOST or GUARD, whether ATTACK or unknown, gets the attack icon.
    /// </summary>
    public Sprite GetTypeIcon(int type)
    {
        if (type == CardData.ATTACK) return iconAttack;
        else if (type == CardData.BOOST) return iconBoost;
        else if (type == CardData.GUARD) return iconGuard;
        else return iconAttack;
    }
}
