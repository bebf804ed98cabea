using System;
using System.Collections.Generic;
using System.Linq;
using static Edit;
using OPS.Obfuscator.Attribute;
using UnityEngine;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Reapplies one recorded edit to the EditObject whose id matches, picking the action from
    /// action.Actor and applying it with action.Level (for numeric edits) or action.Loop (for
    /// toggles). Every lookup uses LINQ First, so an id with no match in editObjects throws
    /// InvalidOperationException rather than being skipped. The caller must make sure the object
    /// still exists before replaying.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void RedoAction(EffectParams action, Guid id)
	{
		switch (action.Actor)
		{
		// These commands fall through to a bare return, so redoing them through this method
		// changes nothing; any replay for them has to happen elsewhere.
		case EditCommand.Create:
		case EditCommand.CreateParent:
		case EditCommand.Delete:
		case EditCommand.DeleteParent:
		case EditCommand.Select:
		case EditCommand.Merge:
		case EditCommand.Slice:
		case EditCommand.AddWidth:
		case EditCommand.AddHeight:
		case EditCommand.AddCurve:
		case EditCommand.AddBelongs:
		case EditCommand.ColorChangeRed:
		case EditCommand.ColorChangeGreen:
		case EditCommand.ColorChangeBlue:
		case EditCommand.AddBarLength:
			return;
		// From here on, each simple case finds the object by id and passes action.Level to the
		// matching Add method, so the same stored value is reapplied as a change.
		case EditCommand.AddZ:
			editObjects.First((EditObject a) => a.id == id).AddZ(action.Level);
			return;
		case EditCommand.AddX:
			editObjects.First((EditObject a) => a.id == id).AddX(action.Level);
			return;
		case EditCommand.AddY:
			editObjects.First((EditObject a) => a.id == id).AddY(action.Level);
			return;
		case EditCommand.AddSpeed:
			editObjects.First((EditObject a) => a.id == id).AddSpeed(action.Level);
			return;
		case EditCommand.AddUpperX:
			editObjects.First((EditObject a) => a.id == id).AddUpperX(action.Level);
			return;
		case EditCommand.AddRelativeX:
			editObjects.First((EditObject a) => a.id == id).AddRelativeX(action.Level);
			return;
		// A type change either rebuilds the item or only refreshes its sprite, depending on the
		// resulting type and the item's belongs code. Objects matching neither test are left
		// unchanged.
		case EditCommand.AddType:
		{
			var item = editObjects.First((EditObject a) => a.id == id);
			// The test uses the type after the change: for example, a type one below
			// BelongsCode410 with Level 1 sums to BelongsCode410 and takes this branch.
			if (item.type + action.Level == BelongsCodes.BelongsCode410 || item.type + action.Level == BelongsCodes.BelongsCode411)
			{
				// AddType runs before Delete so the item already carries its new type. The item is
				// then deleted and instantiated again from the Item found by DoItem with the same
				// id and the item's belongs value. DoItem throws if that list has no Item with
				// this id.
				item.AddType(action.Level);
				item.Delete();
				InstantiateItem(DoItem(id, item.belongs));
				// When ModeFlick returns false, the rebuilt item is deactivated right away.
				if (!editUI.ModeFlick())
				{
					item.Activate(false);
				}
			}
			else if (BelongsCodes.BelongsPudding <= item.belongs && item.belongs <= BelongsCodes.BelongsClover || BelongsCodes.BelongsDonut <= item.belongs && item.belongs <= BelongsCodes.BelongsBlossom)
			{
				item.AddType(action.Level);
				// The cube view is re-initialised from the sprite for the new type, level and ex
				// values. Without this the object would keep showing its old sprite.
				item.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
			}
			return;
		}
		case EditCommand.AddHorming:
			editObjects.First((EditObject a) => a.id == id).AddHorming(action.Level);
			return;
		case EditCommand.AddSize:
			editObjects.First((EditObject a) => a.id == id).AddSize(action.Level);
			return;
		// A level change re-initialises the sprite only for codes in the two item ranges.
		// BelongsCode450 gets the level change with no view refresh, and any other code is
		// ignored.
		case EditCommand.AddLevel:
		{
			var item = editObjects.First((EditObject a) => a.id == id);
			if (BelongsCodes.BelongsPudding <= item.belongs && item.belongs <= BelongsCodes.BelongsClover || BelongsCodes.BelongsDonut <= item.belongs && item.belongs <= BelongsCodes.BelongsBlossom)
			{
				item.AddLevel(action.Level);
				item.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
			}
			else if (item.belongs == BelongsCodes.BelongsCode450)
			{
				item.AddLevel(action.Level);
			}
			return;
		}
		case EditCommand.AddChildren:
			editObjects.First((EditObject a) => a.id == id).AddChildren(action.Level);
			return;
		case EditCommand.AddChildZ:
			editObjects.First((EditObject a) => a.id == id).AddChildZ(action.Level);
			return;
		case EditCommand.AddChildX:
			editObjects.First((EditObject a) => a.id == id).AddChildX(action.Level);
			return;
		case EditCommand.AddChildSpeed:
			editObjects.First((EditObject a) => a.id == id).AddChildSpeed(action.Level);
			return;
		case EditCommand.AddChildUpperX:
			editObjects.First((EditObject a) => a.id == id).AddChildUpperX(action.Level);
			return;
		case EditCommand.AddChildSize:
			editObjects.First((EditObject a) => a.id == id).AddChildSize(action.Level);
			return;
		// The ease cases add Level straight to the public field with no method call, so no
		// clamping or view update runs here.
		case EditCommand.AddChildEaseZ:
			editObjects.First((EditObject a) => a.id == id).childEaseZ += action.Level;
			return;
		case EditCommand.AddChildEaseX:
			editObjects.First((EditObject a) => a.id == id).childEaseX += action.Level;
			return;
		case EditCommand.AddGrandChildren:
			editObjects.First((EditObject a) => a.id == id).AddGrandChildren(action.Level);
			return;
		case EditCommand.AddGrandChildZ:
			editObjects.First((EditObject a) => a.id == id).AddGrandZ(action.Level);
			return;
		case EditCommand.AddGrandChildX:
			editObjects.First((EditObject a) => a.id == id).AddGrandX(action.Level);
			return;
		case EditCommand.AddGrandChildSpeed:
			editObjects.First((EditObject a) => a.id == id).AddGrandSpeed(action.Level);
			return;
		case EditCommand.AddGrandChildUpperX:
			editObjects.First((EditObject a) => a.id == id).AddGrandUpperX(action.Level);
			return;
		case EditCommand.AddGrandChildSize:
			editObjects.First((EditObject a) => a.id == id).AddGrandSize(action.Level);
			return;
		case EditCommand.AddGrandChildEaseZ:
			editObjects.First((EditObject a) => a.id == id).grandEaseZ += action.Level;
			return;
		case EditCommand.AddGrandChildEaseX:
			editObjects.First((EditObject a) => a.id == id).grandEaseX += action.Level;
			return;
		case EditCommand.AddExtraUpperXValue:
			editObjects.First((EditObject a) => a.id == id).AddEXUpperXValue(action.Level);
			return;
		case EditCommand.AddExtraUpperXBegin:
			editObjects.First((EditObject a) => a.id == id).AddEXUpperXBegin(action.Level);
			return;
		case EditCommand.AddExtraUpperXDuration:
			editObjects.First((EditObject a) => a.id == id).AddEXUpperXDuration(action.Level);
			return;
		case EditCommand.AddExtraUpperXEase:
			editObjects.First((EditObject a) => a.id == id).AddEXUpperXEase(action.Level);
			return;
		case EditCommand.AddExtraSpeedValue:
			editObjects.First((EditObject a) => a.id == id).AddEXSpeedValue(action.Level);
			return;
		case EditCommand.AddExtraSpeedBegin:
			editObjects.First((EditObject a) => a.id == id).AddEXSpeedBegin(action.Level);
			return;
		case EditCommand.AddExtraSpeedDuration:
			editObjects.First((EditObject a) => a.id == id).AddEXSpeedDuration(action.Level);
			return;
		case EditCommand.AddExtraSpeedEase:
			editObjects.First((EditObject a) => a.id == id).AddEXSpeedEase(action.Level);
			return;
		case EditCommand.AddExtraSizeValue:
			editObjects.First((EditObject a) => a.id == id).AddEXSizeValue(action.Level);
			return;
		case EditCommand.AddExtraSizeBegin:
			editObjects.First((EditObject a) => a.id == id).AddEXSizeBegin(action.Level);
			return;
		case EditCommand.AddExtraSizeDuration:
			editObjects.First((EditObject a) => a.id == id).AddEXSizeDuration(action.Level);
			return;
		case EditCommand.AddExtraSizeEase:
			editObjects.First((EditObject a) => a.id == id).AddEXSizeEase(action.Level);
			return;
		// Unlike the other Add cases, these four random-X cases pass the negated Level, so
		// changing the sign here reverses the direction in which the redo moves the value.
		case EditCommand.AddExtraRandomXValue:
			editObjects.First((EditObject a) => a.id == id).AddEXRandomXValue(-action.Level);
			return;
		case EditCommand.AddExtraRandomXBegin:
			editObjects.First((EditObject a) => a.id == id).AddEXRandomXBegin(-action.Level);
			return;
		case EditCommand.AddExtraRandomXDuration:
			editObjects.First((EditObject a) => a.id == id).AddEXRandomXDuration(-action.Level);
			return;
		case EditCommand.AddExtraRandomXEase:
			editObjects.First((EditObject a) => a.id == id).AddEXRandomXEase(-action.Level);
			return;
		// Loop picks the curve value: true passes 5, false passes 1.
		case EditCommand.ToggleCurve:
			editObjects.First((EditObject a) => a.id == id).SetCurve(action.Loop ? 5 : 1);
			return;
		// Toggle cases pass action.Loop as the new state, so the redo sets that stored flag rather
		// than flipping the current value.
		case EditCommand.ToggleGard:
			editObjects.First((EditObject a) => a.id == id).SetGard(action.Loop);
			return;
		case EditCommand.ToggleLine:
			editObjects.First((EditObject a) => a.id == id).SetLine(action.Loop);
			return;
		case EditCommand.ToggleEX:
			editObjects.First((EditObject a) => a.id == id).SetEX(action.Loop);
			return;
		case EditCommand.ToggleIgnoreBpm:
			editObjects.First((EditObject a) => a.id == id).SetIgnoreBPM(action.Loop);
			return;
		case EditCommand.AddRotation:
			editObjects.First((EditObject a) => a.id == id).AddRotation(action.Level);
			return;
		case EditCommand.ToggleIgnoreSSpeed:
			editObjects.First((EditObject a) => a.id == id).SetIgnoreSSpeed(action.Loop);
			return;
		}
	}

    /// <summary>
    /// Looks up a point by id in the list that DoPoints picks for a belongs code. It returns null
    /// both for a code with no list and for an id that is absent. The manual loop never throws on a
    /// miss, unlike the three-argument overload.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point DoPoint(Guid id, int belongs)
	{
		var list = DoPoints(belongs);
		if (list != null)
		{
			foreach (var item in list)
			{
				if (item.id == id)
				{
					return item;
				}
			}
		}
		// Reached when the code maps to no list or when no point has the id.
		return null;
	}
	
    /// <summary>
    /// Looks up a point by id on one art rail, chosen by belongs code and rail id bid. It returns
    /// null only when DoPoints gives null, that is, for an unknown code or a missing rail. If the
    /// rail exists but holds no point with this id, First throws.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point DoPoint(Guid id, int belongs, Guid bid)
	{
		var list = DoPoints(belongs, bid);
		if (list != null)
		{
			return list.First((Point a) => a.id == id);
		}
		return null;
	}
	
    /// <summary>
    /// Maps a belongs code to the point list it refers to: BelongsCode100 to leftPoints,
    /// BelongsCode101 to rightPoints, and BelongsCode200 to BelongsCode225 to railPoints[0] to
    /// railPoints[25] in order. For example, BelongsCode207 returns railPoints[7]. The list
    /// returned is the field's own List reference, so changes made through it affect the field's
    /// contents. Any other code returns null.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private List<Point> DoPoints(int belongs)
	{
		if (belongs == BelongsCodes.BelongsCode100)
		{
			return leftPoints;
		}
		if (belongs == BelongsCodes.BelongsCode101)
		{
			return rightPoints;
		}
		// Each rail code indexes railPoints directly, so railPoints must hold at least one more
		// entry than the highest index used, or the lookup throws ArgumentOutOfRangeException.
		if (belongs == BelongsCodes.BelongsCode200)
		{
			return railPoints[0];
		}
		if (belongs == BelongsCodes.BelongsCode201)
		{
			return railPoints[1];
		}
		if (belongs == BelongsCodes.BelongsCode202)
		{
			return railPoints[2];
		}
		if (belongs == BelongsCodes.BelongsCode203)
		{
			return railPoints[3];
		}
		if (belongs == BelongsCodes.BelongsCode204)
		{
			return railPoints[4];
		}
		if (belongs == BelongsCodes.BelongsCode205)
		{
			return railPoints[5];
		}
		if (belongs == BelongsCodes.BelongsCode206)
		{
			return railPoints[6];
		}
		if (belongs == BelongsCodes.BelongsCode207)
		{
			return railPoints[7];
		}
		if (belongs == BelongsCodes.BelongsCode208)
		{
			return railPoints[8];
		}
		if (belongs == BelongsCodes.BelongsCode209)
		{
			return railPoints[9];
		}
		if (belongs == BelongsCodes.BelongsCode210)
		{
			return railPoints[10];
		}
		if (belongs == BelongsCodes.BelongsCode211)
		{
			return railPoints[11];
		}
		if (belongs == BelongsCodes.BelongsCode212)
		{
			return railPoints[12];
		}
		if (belongs == BelongsCodes.BelongsCode213)
		{
			return railPoints[13];
		}
		if (belongs == BelongsCodes.BelongsCode214)
		{
			return railPoints[14];
		}
		if (belongs == BelongsCodes.BelongsCode215)
		{
			return railPoints[15];
		}
		if (belongs == BelongsCodes.BelongsCode216)
		{
			return railPoints[16];
		}
		if (belongs == BelongsCodes.BelongsCode217)
		{
			return railPoints[17];
		}
		if (belongs == BelongsCodes.BelongsCode218)
		{
			return railPoints[18];
		}
		if (belongs == BelongsCodes.BelongsCode219)
		{
			return railPoints[19];
		}
		if (belongs == BelongsCodes.BelongsCode220)
		{
			return railPoints[20];
		}
		if (belongs == BelongsCodes.BelongsCode221)
		{
			return railPoints[21];
		}
		if (belongs == BelongsCodes.BelongsCode222)
		{
			return railPoints[22];
		}
		if (belongs == BelongsCodes.BelongsCode223)
		{
			return railPoints[23];
		}
		if (belongs == BelongsCodes.BelongsCode224)
		{
			return railPoints[24];
		}
		if (belongs == BelongsCodes.BelongsCode225)
		{
			return railPoints[25];
		}
		// Unmapped codes, including the item and laser codes, end here.
		return null;
	}
	
    /// <summary>
    /// Maps BelongsCode300 to BelongsCode308 to RailGroups[0] to RailGroups[8], then returns the
    /// Points list of the first ArtRail in that group whose Id equals bid. For example,
    /// BelongsCode302 searches RailGroups[2].
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private List<Point> DoPoints(int belongs, Guid bid)
	{
		if (belongs == BelongsCodes.BelongsCode300)
		{
			// FirstOrDefault with ?. yields null when no rail in the group has the id, so a
			// missing rail gives null instead of an exception.
			return RailGroups[0].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode301)
		{
			return RailGroups[1].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode302)
		{
			return RailGroups[2].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode303)
		{
			return RailGroups[3].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode304)
		{
			return RailGroups[4].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode305)
		{
			return RailGroups[5].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode306)
		{
			return RailGroups[6].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode307)
		{
			return RailGroups[7].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		if (belongs == BelongsCodes.BelongsCode308)
		{
			return RailGroups[8].FirstOrDefault((ArtRail a) => a.Id == bid)?.Points;
		}
		return null;
	}
	
    /// <summary>
    /// Returns the ArtRail itself for the same code-to-group mapping as the two-argument DoPoints.
    /// It gives the first rail whose Id equals bid, or null when the code is outside BelongsCode300
    /// to BelongsCode308 or no rail matches.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private ArtRail DoRailObj(int belongs, Guid bid)
	{
		if (belongs == BelongsCodes.BelongsCode300)
		{
			foreach (var item in RailGroups[0])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode301)
		{
			foreach (var item in RailGroups[1])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode302)
		{
			foreach (var item in RailGroups[2])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode303)
		{
			foreach (var item in RailGroups[3])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode304)
		{
			foreach (var item in RailGroups[4])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode305)
		{
			foreach (var item in RailGroups[5])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode306)
		{
			foreach (var item in RailGroups[6])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode307)
		{
			foreach (var item in RailGroups[7])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		else if (belongs == BelongsCodes.BelongsCode308)
		{
			foreach (var item in RailGroups[8])
			{
				if (item.Id == bid)
				{
					return item;
				}
			}
		}
		// Reached after an unmatched search in the chosen group, or when no branch applied.
		return null;
	}
	
    /// <summary>
    /// Returns the whole RailGroups entry for BelongsCode300 to BelongsCode308 (index 0 to 8), or
    /// null for any other code. The list is the live group, not a filtered copy.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private List<ArtRail> DoArtRail(int belongs, Guid bid)
	{
		if (belongs == BelongsCodes.BelongsCode300)
		{
			return RailGroups[0];
		}
		if (belongs == BelongsCodes.BelongsCode301)
		{
			return RailGroups[1];
		}
		if (belongs == BelongsCodes.BelongsCode302)
		{
			return RailGroups[2];
		}
		if (belongs == BelongsCodes.BelongsCode303)
		{
			return RailGroups[3];
		}
		if (belongs == BelongsCodes.BelongsCode304)
		{
			return RailGroups[4];
		}
		if (belongs == BelongsCodes.BelongsCode305)
		{
			return RailGroups[5];
		}
		if (belongs == BelongsCodes.BelongsCode306)
		{
			return RailGroups[6];
		}
		if (belongs == BelongsCodes.BelongsCode307)
		{
			return RailGroups[7];
		}
		if (belongs == BelongsCodes.BelongsCode308)
		{
			return RailGroups[8];
		}
		return null;
	}
	
    /// <summary>
    /// Finds a note by its own id, or returns null. Any runs first so that First is never called on
    /// a miss. As a result the list is scanned twice when the note exists.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Note DoNote(Guid id)
	{
		if (notes.Any((Note a) => a.id == id))
		{
			return notes.First((Note a) => a.id == id);
		}
		return null;
	}
	
    /// <summary>
    /// Finds the first note whose belongsId equals bid, or null if none does. When several notes
    /// share the same belongsId, only the earliest in list order is returned.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Note DoEndNote(Guid bid)
	{
		if (notes.Any((Note a) => a.belongsId == bid))
		{
			return notes.First((Note a) => a.belongsId == bid);
		}
		return null;
	}
	
    /// <summary>
    /// Finds an Item by id in the list that DoItems picks for the belongs code. It returns null
    /// only for a code with no list. A known code whose list lacks the id makes First throw.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Item DoItem(Guid id, int belongs)
	{
		var list = DoItems(belongs);
		if (list != null)
		{
			return list.First((Item a) => a.id == id);
		}
		return null;
	}
	
    /// <summary>
    /// Sorts the item belongs codes into three lists. Pudding, Triangle, Square, Star, Spade,
    /// Heart, Dia and Clover go to NormalItems; BelongsCode410 and BelongsCode411 go to BonusItems;
    /// Donut, Crepe, Castella and Blossom go to SpeedItems.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private List<Item> DoItems(int belongs)
	{
		if (belongs == BelongsCodes.BelongsPudding)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsTriangle)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsSquare)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsStar)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsSpade)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsHeart)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsDia)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsClover)
		{
			return NormalItems;
		}
		if (belongs == BelongsCodes.BelongsCode410)
		{
			return BonusItems;
		}
		if (belongs == BelongsCodes.BelongsCode411)
		{
			return BonusItems;
		}
		if (belongs == BelongsCodes.BelongsDonut)
		{
			return SpeedItems;
		}
		if (belongs == BelongsCodes.BelongsCrepe)
		{
			return SpeedItems;
		}
		if (belongs == BelongsCodes.BelongsCastella)
		{
			return SpeedItems;
		}
		if (belongs == BelongsCodes.BelongsBlossom)
		{
			return SpeedItems;
		}
		// BelongsCode450 is not listed, so it and every other code get null here, even though the
		// type conversions below accept BelongsCode450.
		return null;
	}
	
    /// <summary>
    /// Returns the input unchanged when it is one of fifteen known codes: the fourteen item codes
    /// from DoItems plus BelongsCode450. Otherwise it returns -1. For example, BelongsStar returns
    /// BelongsStar, while BelongsCode100 returns -1.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private int Belongs2ItemType(int belongs)
	{
		if (belongs == BelongsCodes.BelongsPudding)
		{
			return BelongsCodes.BelongsPudding;
		}
		if (belongs == BelongsCodes.BelongsTriangle)
		{
			return BelongsCodes.BelongsTriangle;
		}
		if (belongs == BelongsCodes.BelongsSquare)
		{
			return BelongsCodes.BelongsSquare;
		}
		if (belongs == BelongsCodes.BelongsStar)
		{
			return BelongsCodes.BelongsStar;
		}
		if (belongs == BelongsCodes.BelongsSpade)
		{
			return BelongsCodes.BelongsSpade;
		}
		if (belongs == BelongsCodes.BelongsHeart)
		{
			return BelongsCodes.BelongsHeart;
		}
		if (belongs == BelongsCodes.BelongsDia)
		{
			return BelongsCodes.BelongsDia;
		}
		if (belongs == BelongsCodes.BelongsClover)
		{
			return BelongsCodes.BelongsClover;
		}
		if (belongs == BelongsCodes.BelongsCode410)
		{
			return BelongsCodes.BelongsCode410;
		}
		if (belongs == BelongsCodes.BelongsCode411)
		{
			return BelongsCodes.BelongsCode411;
		}
		if (belongs == BelongsCodes.BelongsDonut)
		{
			return BelongsCodes.BelongsDonut;
		}
		if (belongs == BelongsCodes.BelongsCrepe)
		{
			return BelongsCodes.BelongsCrepe;
		}
		if (belongs == BelongsCodes.BelongsCastella)
		{
			return BelongsCodes.BelongsCastella;
		}
		if (belongs == BelongsCodes.BelongsBlossom)
		{
			return BelongsCodes.BelongsBlossom;
		}
		if (belongs == BelongsCodes.BelongsCode450)
		{
			return BelongsCodes.BelongsCode450;
		}
		// -1 marks an unrecognised code, so callers must check for it before using the result as a
		// type.
		return -1;
	}
	
    /// <summary>
    /// Accepts and rejects the same fifteen values as Belongs2ItemType, so the two are inverses on
    /// that set and both map everything else to -1. A code added to one should be added to the
    /// other to keep them matched.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private int ItemType2Belongs(int type)
	{
		if (type == BelongsCodes.BelongsPudding)
		{
			return BelongsCodes.BelongsPudding;
		}
		if (type == BelongsCodes.BelongsTriangle)
		{
			return BelongsCodes.BelongsTriangle;
		}
		if (type == BelongsCodes.BelongsSquare)
		{
			return BelongsCodes.BelongsSquare;
		}
		if (type == BelongsCodes.BelongsStar)
		{
			return BelongsCodes.BelongsStar;
		}
		if (type == BelongsCodes.BelongsSpade)
		{
			return BelongsCodes.BelongsSpade;
		}
		if (type == BelongsCodes.BelongsHeart)
		{
			return BelongsCodes.BelongsHeart;
		}
		if (type == BelongsCodes.BelongsDia)
		{
			return BelongsCodes.BelongsDia;
		}
		if (type == BelongsCodes.BelongsClover)
		{
			return BelongsCodes.BelongsClover;
		}
		if (type == BelongsCodes.BelongsCode410)
		{
			return BelongsCodes.BelongsCode410;
		}
		if (type == BelongsCodes.BelongsCode411)
		{
			return BelongsCodes.BelongsCode411;
		}
		if (type == BelongsCodes.BelongsDonut)
		{
			return BelongsCodes.BelongsDonut;
		}
		if (type == BelongsCodes.BelongsCrepe)
		{
			return BelongsCodes.BelongsCrepe;
		}
		if (type == BelongsCodes.BelongsCastella)
		{
			return BelongsCodes.BelongsCastella;
		}
		if (type == BelongsCodes.BelongsBlossom)
		{
			return BelongsCodes.BelongsBlossom;
		}
		if (type == BelongsCodes.BelongsCode450)
		{
			return BelongsCodes.BelongsCode450;
		}
		return -1;
	}
	
    /// <summary>
    /// Only BelongsCode450 is searched. It returns the first laser whose laserId equals bid, and
    /// null for any other code or when no laser matches.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private EditLaser DoLaser(Guid id, int belongs, Guid bid)
	{
		if (belongs == BelongsCodes.BelongsCode450)
		{
			foreach (var item in lasers)
			{
				if (item.laserId == bid)
				{
					return item;
				}
			}
		}
		return null;
	}
}
