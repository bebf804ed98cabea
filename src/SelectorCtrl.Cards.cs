using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


public partial class SelectorCtrl
{
    /// <summary>
    /// The cards read from KANGEKI.cardDirectory and their entries in the card list.
    /// </summary>
    private List<CardData> cards = new List<CardData>();
    private List<GameObject> cardListItems = new List<GameObject>();

    /// <summary>
    /// Reads every card file again and rebuilds the card list. A card file holds one "key=value"
    /// per line, as ExportCard writes it.
    /// </summary>
    public void UpdateCards()
    {
        foreach (GameObject item in cardListItems) Destroy(item);
        cardListItems.Clear();
        cards.Clear();
        foreach (string path in Directory.GetFiles(KANGEKI.cardDirectory, "*.ini"))
        {
            CardData card;
            // A card file that can't be read is reported and left out; the values of one that can are
            // brought into range as the card editor's are.
            try
            {
                Dictionary<string, string> ini = File.ReadAllLines(path).Select(l => l.Split('=', 2)).Where(kv => kv.Length == 2).ToDictionary(kv => kv[0], kv => kv[1]);
                card = new(ini["name"], KANGEKI.PInt(ini["atk"]), KANGEKI.PInt(ini["attribute"]), KANGEKI.PInt(ini["type"]));
                card.rarity = ini["rarity"];
                card.skillMain = KANGEKI.PInt(ini["skillMain"]);
                card.skillMainValue = KANGEKI.PInt(ini["skillMainValue"]);
                card.skillSub = KANGEKI.PInt(ini["skillSub"]);
                card.skillSubValue = KANGEKI.PInt(ini["skillSubValue"]);
                card.jewelBonus = KANGEKI.PInt(ini["jewelBonus"]);
                card.texturePath = ini["texture"];
            }
            catch (System.Exception e) { ErrorLog(path + ": " + e.Message); continue; }
            card.iniDirectory = KANGEKI.cardDirectory;
            card.iniPath = path;
            card.Validate();
            SetCardFace(card);
            cards.Add(card);

            GameObject item = Instantiate(cardList);
            item.transform.parent = cardListContent.transform;
            CardListCtrl listCtrl = item.GetComponent<CardListCtrl>();
            listCtrl.cardProp = card;
            listCtrl.selectorCtrl = this;
            listCtrl.SetIcons(GetAttributeIcon(card.attribute), GetTypeIcon(card.type));
            cardListItems.Add(item);
        }
    }

    /// <summary>
    /// Writes the card to its iniPath. Returns true when the file is new, false when an existing
    /// card was overwritten.
    /// </summary>
    public bool ExportCard(CardData card)
    {
        bool exists = File.Exists(card.iniPath);
        File.WriteAllLines(card.iniPath, new[]
        {
            "name=" + card.name,
            "atk=" + card.atk,
            "attribute=" + card.attribute,
            "type=" + card.type,
            "rarity=" + card.rarity,
            "skillMain=" + card.skillMain,
            "skillMainValue=" + card.skillMainValue,
            "skillSub=" + card.skillSub,
            "skillSubValue=" + card.skillSubValue,
            "jewelBonus=" + card.jewelBonus,
            "texture=" + card.texturePath,
        });
        return !exists;
    }

    /// <summary>
    /// The card's own image when its texturePath names a file, else a sample card face.
    /// </summary>
    public void SetCardFace(CardData card)
    {
        if (File.Exists(card.texturePath))
        {
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(File.ReadAllBytes(card.texturePath));
            card.texture = tex;
        }
        else
        {
            card.texture = samples.GetCard();
        }
    }

    /// <summary>
    /// The same choice as CardUI.GetAttributeIcon, with this screen's own sprites (SelectScene
    /// holds no CardUI).
    /// </summary>
    public Sprite GetAttributeIcon(int attr)
    {
        if (attr == CardData.RED) return iconFire;
        else if (attr == CardData.BLUE) return iconAqua;
        else if (attr == CardData.YELLOW) return iconLeaf;
        else return iconStar;
    }

    public Sprite GetTypeIcon(int type)
    {
        if (type == CardData.ATTACK) return iconAttack;
        else if (type == CardData.BOOST) return iconBoost;
        else if (type == CardData.GUARD) return iconGuard;
        else return iconAttack;
    }

    /// <summary>
    /// Puts the cards saved in the profile into the three deck slots. A slot whose card file is
    /// gone, or a new user's slot, gets the same blank card the card editor starts from.
    /// </summary>
    private void LoadDeck()
    {
        string[] deckPaths = { UserdataCtrl.playerProp.CardPathLeft, UserdataCtrl.playerProp.CardPathCenter, UserdataCtrl.playerProp.CardPathRight };
        for (int i = 0; i < deckingCards.Length; i++)
        {
            CardData card = cards.FirstOrDefault(c => c.iniPath == deckPaths[i]);
            if (card == null)
            {
                card = new("Name", 100, 0, 0);
                SetCardFace(card);
            }
            deckingCards[i].cardProp = card;
            deckingCards[i].Init();
        }
    }

    /// <summary>
    /// Keeps the deck in the profile ("CardPathLeft/Center/Right").
    /// </summary>
    public void SaveDeck()
    {
        UserdataCtrl.playerProp.CardPathLeft = deckingCards[0].cardProp.iniPath;
        UserdataCtrl.playerProp.CardPathCenter = deckingCards[1].cardProp.iniPath;
        UserdataCtrl.playerProp.CardPathRight = deckingCards[2].cardProp.iniPath;
        playerData.SavePlayerProp();
    }
}
