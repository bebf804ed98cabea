/*
 * Maps an item type code and level to one of the sprites assigned in the Inspector. GetSprite
 * checks the type against BelongsCodes constants in order. Eight types have three levels, donut,
 * crepe, castella and blossom have four, and codes 410 and 411 pick a plain or EX sprite instead
 * of a level. A level outside a type's range falls back to that type's level-1 sprite, and an
 * unknown type returns the itemPudding sprite.
 */
using static Edit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpriteManager : MonoBehaviour {
	/// <summary>
	/// Fallback for type codes that match no branch; separate from itemPudding1, which the pudding
	/// type returns at level 1.
	/// </summary>
	[SerializeField] private Sprite itemPudding;
	/// <summary>
	/// Left and right sprites for codes 410 and 411, each with an EX variant chosen by the ex flag.
	/// </summary>
	[SerializeField] private Sprite itemLeft;
	[SerializeField] private Sprite itemLeftEX;
	[SerializeField] private Sprite itemRight;
	[SerializeField] private Sprite itemRightEX;
	
	/// <summary>
	/// Four-level sets, picked by level 1 to 4 in GetSprite.
	/// </summary>
	[SerializeField] private Sprite itemDonut1;
	[SerializeField] private Sprite itemDonut2;
	[SerializeField] private Sprite itemDonut3;
	[SerializeField] private Sprite itemDonut4;
	
	[SerializeField] private Sprite itemCrepe1;
	[SerializeField] private Sprite itemCrepe2;
	[SerializeField] private Sprite itemCrepe3;
	[SerializeField] private Sprite itemCrepe4;
	
	[SerializeField] private Sprite itemCastella1;
	[SerializeField] private Sprite itemCastella2;
	[SerializeField] private Sprite itemCastella3;
	[SerializeField] private Sprite itemCastella4;
	
	[SerializeField] private Sprite itemBlossom1;
	[SerializeField] private Sprite itemBlossom2;
	[SerializeField] private Sprite itemBlossom3;
	[SerializeField] private Sprite itemBlossom4;
	
	
	/// <summary>
	/// Three-level sets, picked by level 1 to 3 in GetSprite.
	/// </summary>
	[SerializeField] private Sprite itemPudding1;
	[SerializeField] private Sprite itemPudding2;
	[SerializeField] private Sprite itemPudding3;
	[SerializeField] private Sprite itemTriangle1;
	[SerializeField] private Sprite itemTriangle2;
	[SerializeField] private Sprite itemTriangle3;
	[SerializeField] private Sprite itemSquare1;
	[SerializeField] private Sprite itemSquare2;
	[SerializeField] private Sprite itemSquare3;
	[SerializeField] private Sprite itemStar1;
	[SerializeField] private Sprite itemStar2;
	[SerializeField] private Sprite itemStar3;
	[SerializeField] private Sprite itemSpade1;
	[SerializeField] private Sprite itemSpade2;
	[SerializeField] private Sprite itemSpade3;
	[SerializeField] private Sprite itemHeart1;
	[SerializeField] private Sprite itemHeart2;
	[SerializeField] private Sprite itemHeart3;
	[SerializeField] private Sprite itemDia1;
	[SerializeField] private Sprite itemDia2;
	[SerializeField] private Sprite itemDia3;
	[SerializeField] private Sprite itemClover1;
	[SerializeField] private Sprite itemClover2;
	[SerializeField] private Sprite itemClover3;
	

	/// <summary>
	/// level defaults to 1 and ex to false; ex matters only for codes 410 and 411, which ignore
	/// level. Example: GetSprite(BelongsCodes.BelongsDonut, 4) returns itemDonut4, while
	/// GetSprite(BelongsCodes.BelongsStar, 4) falls back to itemStar1.
	/// </summary>
	public Sprite GetSprite(int type, int level = 1, bool ex = false) {
		// Branches are tested in sequence, so if two BelongsCodes constants share a value, the
		// earlier branch wins.
		if (type == BelongsCodes.BelongsPudding) {
			if (level == 1) return itemPudding1;
			if (level == 2) return itemPudding2;
			if (level == 3) return itemPudding3;
			
			// Any level outside 1 to 3, including 0 and negatives, gets the level-1 sprite.
			return itemPudding1;
		}
		if (type == BelongsCodes.BelongsTriangle) {
			if (level == 1) return itemTriangle1;
			if (level == 2) return itemTriangle2;
			if (level == 3) return itemTriangle3;
			
			return itemTriangle1;
		}
		if (type == BelongsCodes.BelongsSquare) {
			if (level == 1) return itemSquare1;
			if (level == 2) return itemSquare2;
			if (level == 3) return itemSquare3;

			return itemSquare1;
		}
		if (type == BelongsCodes.BelongsStar) {
			if (level == 1) return itemStar1;
			if (level == 2) return itemStar2;
			if (level == 3) return itemStar3;

			return itemStar1;
		}
		if (type == BelongsCodes.BelongsSpade) {
			if (level == 1) return itemSpade1;
			if (level == 2) return itemSpade2;
			if (level == 3) return itemSpade3;

			return itemSpade1;
		}
		if (type == BelongsCodes.BelongsHeart) {
			if (level == 1) return itemHeart1;
			if (level == 2) return itemHeart2;
			if (level == 3) return itemHeart3;

			return itemHeart1;
		}
		if (type == BelongsCodes.BelongsDia) {
			if (level == 1) return itemDia1;
			if (level == 2) return itemDia2;
			if (level == 3) return itemDia3;

			return itemDia1;
		}
		if (type == BelongsCodes.BelongsClover) {
			if (level == 1) return itemClover1;
			if (level == 2) return itemClover2;
			if (level == 3) return itemClover3;
			
			return itemClover1;
		}
		// These two codes choose only by the ex flag.
		if (type == BelongsCodes.BelongsCode410) {
			if (ex) return itemLeftEX;
			return itemLeft;
		}
		if (type == BelongsCodes.BelongsCode411) {
			if (ex) return itemRightEX;
			return itemRight;
		}
		
		if (type == BelongsCodes.BelongsDonut) {
			if (level == 1) return itemDonut1;
			if (level == 2) return itemDonut2;
			if (level == 3) return itemDonut3;
			if (level == 4) return itemDonut4;

			// Any level outside 1 to 4 gets the first sprite.
			return itemDonut1;
		}
		if (type == BelongsCodes.BelongsCrepe) {
			if (level == 1) return itemCrepe1;
			if (level == 2) return itemCrepe2;
			if (level == 3) return itemCrepe3;
			if (level == 4) return itemCrepe4;

			return itemCrepe1;
		}
		if (type == BelongsCodes.BelongsCastella) {
			if (level == 1) return itemCastella1;
			if (level == 2) return itemCastella2;
			if (level == 3) return itemCastella3;
			if (level == 4) return itemCastella4;

			return itemCastella1;
		}
		if (type == BelongsCodes.BelongsBlossom) {
			if (level == 1) return itemBlossom1;
			if (level == 2) return itemBlossom2;
			if (level == 3) return itemBlossom3;
			if (level == 4) return itemBlossom4;

			return itemBlossom1;
		}

		// Unknown type codes get the itemPudding sprite rather than null.
		return itemPudding;
	}
}
