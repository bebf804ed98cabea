/*
 * Edits a chart in the field editor: it applies easing and colour changes, resets colours to their
 * defaults, starts a new score, and runs delete, duplicate, mirror and space operations over the
 * hovered bar range. The fields modeRail and modeArt, where -1 means none, together with the
 * editUI mode queries, decide which lane, art group, side or item kind an action targets. Lookup
 * helpers map a clicked Transform back to its Point or Item. Interpolation helpers derive an x
 * from a z along a list of vertices sorted by z. Item easing edits are collected as history
 * entries, and the visibility helpers switch point handles on and off but never switch them on in
 * note mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using static Edit;

public partial class Field : MonoBehaviour{
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetEasingParams(string type, int ease){
        // Without an active item selection the call does nothing at all, so no log line or history
        // entry is written either.
        if(!itemSelecting) return;
        // Null slots are dropped and the result is turned into a list, so the loop and the logged
        // count both work from the same snapshot.
        var items = GetCurrentItems().Where(item => item != null).ToList();
        var histories = new List<TeamEntry>();

        bool changed = false;
        foreach(var item in items){
            // changed is reset for each item. Items whose value already equals ease hit continue
            // before it can be set, so only items that really change get ItemEasingUpdate.
            changed = false;
            // A type string that matches no case leaves every item untouched and records no
            // history, but the success log line below is still printed.
            switch(type){
                case "ChildEaseZ":
                    if(item.childEaseZ == ease) continue;
                    // The entry carries the difference, not the new value: childEaseZ 2 set to 5
                    // records 5 - 2 = 3.
                    histories.Add(item.CreateHistory(EditCommand.AddChildEaseZ, ease - item.childEaseZ, 0, false));
                    item.childEaseZ = ease;
                    changed = true;
                    break;

                case "ChildEaseX":
                    if(item.childEaseX == ease) continue;
                    histories.Add(item.CreateHistory(EditCommand.AddChildEaseX, ease - item.childEaseX, 0, false));
                    item.childEaseX = ease;
                    changed = true;
                    break;

                case "GrandEaseZ":
                    if(item.grandEaseZ == ease) continue;
                    histories.Add(item.CreateHistory(EditCommand.AddGrandChildEaseZ, ease - item.grandEaseZ, 0, false));
                    item.grandEaseZ = ease;
                    changed = true;
                    break;

                case "GrandEaseX":
                    if(item.grandEaseX == ease) continue;
                    histories.Add(item.CreateHistory(EditCommand.AddGrandChildEaseX, ease - item.grandEaseX, 0, false));
                    item.grandEaseX = ease;
                    changed = true;
                    break;
            }

            if(changed){
                ItemEasingUpdate(item);
            }
        }
        // The count covers every non-null selected item, including items skipped because they
        // already had this ease.
        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Item({items.Count()})", type, CurveEasing.Ease2String(ease));
        // All entries produced by this call are handed over together in one AddHistories call.
        AddHistories(histories);
        paramText.UpdateItemParamText();
    }

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetColorParams(Color newColor){
        // A selected rail takes priority over an art group, and an art group over the side fields.
        // If none of these modes is active, the colour is ignored and nothing is logged.
        if(modeRail != -1){
            laneColors[modeRail] = newColor;
            editUI.SetRailButtonColor(modeRail);
            // Picking a colour for a rail also marks that rail as enabled.
            railEnabled[modeRail] = true;
            
            // Each point is updated so that it picks up the new laneColors entry.
            foreach(Point point in railPoints[modeRail]){
                point.Update();
            }

            // Only notes that match the current note mode are recoloured.
            foreach(var note in notes.Where(MatchesNoteMode)){
                note.CubeView.InitNoteColor(newColor);
            }

            PrintLog(EditLog.MessageKey.COLORPICK_SUCCESS, $"Lane[{modeRail}]");
        } else if(modeArt != -1) {
            artColors[modeArt] = newColor;
            
            // Every rail in the selected art group has its points updated and is then redrawn with
            // the new artColors entry.
            foreach(ArtRail artRail in RailGroups[modeArt]){
                foreach(Point point in artRail.Points){
                    point.Update();
                }
                ReDrawArtRail(artRail);
            }
            editUI.SetArtButtonColor(modeArt);

            PrintLog(EditLog.MessageKey.COLORPICK_SUCCESS, $"Art lane[{modeArt}]");
        } else {
            
            // Left writes sideColors slot 0 and right writes slot 1. In both branches every note
            // for which IsSide is true gets the new colour, whichever side was picked.
            if(editUI.ModeFieldLeft()){
                sideColors[0] = newColor;
                editUI.InitSideButtons();
                foreach(var note in notes.Where(n => n.IsSide())){
                    note.CubeView.InitNoteColor(newColor);
                }
                
                PrintLog(EditLog.MessageKey.COLORPICK_SUCCESS, "Field left");
            } else if(editUI.ModeFieldRight()){
                sideColors[1] = newColor;
                editUI.InitSideButtons();
                foreach(var note in notes.Where(n => n.IsSide())){
                    note.CubeView.InitNoteColor(newColor);
                }
                PrintLog(EditLog.MessageKey.COLORPICK_SUCCESS, "Field right");
            }

        }
    }
    
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetDefaultColor(){
        //Rail
        for(var i = 0; i < RAILS; i++){
            // Lanes 24 and 25 get fixed colours. Every other lane cycles red, green, blue by i mod
            // 3: lane 7 gives 7 % 3 = 1, so it is green. Because i is never negative, the three
            // modulo branches cover all remaining indexes.
            if(i == 24){
                laneColors[i] = KANGEKI.COLOR_PRIMARY;
            } else if(i == 25) {
                laneColors[i] = KANGEKI.COLOR_NOTE_MAGENTA;
            } else if(i % 3 == 0){
                laneColors[i] = KANGEKI.COLOR_NOTE_RED;
            } else if(i % 3 == 1){
                laneColors[i] = KANGEKI.COLOR_NOTE_GREEN;
            } else if(i % 3 == 2){
                laneColors[i] = KANGEKI.COLOR_NOTE_BLUE;
            }

            // The button is refreshed for each lane inside the loop, after its colour is set.
            editUI.SetRailButtonColor(i);
        }
        
        //Art
        artColors[0] = KANGEKI.COLOR_NOTE_RED;
        artColors[1] = KANGEKI.COLOR_NOTE_GREEN;
        artColors[2] = KANGEKI.COLOR_NOTE_BLUE;
        // Only art groups 0 to 2 get default colours and redraws here. Any artColors entries above
        // index 2, and their rails, keep their current state.
        foreach(ArtRail artRail in RailGroups[0]){
            foreach(Point point in artRail.Points){
                point.Update();
            }
            ReDrawArtRail(artRail);
        }
        
        foreach(ArtRail artRail in RailGroups[1]){
            foreach(Point point in artRail.Points){
                point.Update();
            }
            ReDrawArtRail(artRail);
        }
        
        foreach(ArtRail artRail in RailGroups[2]){
            foreach(Point point in artRail.Points){
                point.Update();
            }
            ReDrawArtRail(artRail);
        }
        editUI.SetArtButtonColor(0);
        editUI.SetArtButtonColor(1);
        editUI.SetArtButtonColor(2);
        
        //Field
        sideColors[0] = KANGEKI.COLOR_NOTE_LEFT;
        // The side defaults go into slots 0 (left) and 1 (right), and the side buttons are rebuilt
        // once afterwards.
        sideColors[1] = KANGEKI.COLOR_NOTE_RIGHT;
        editUI.InitSideButtons();
    }
    
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public Color GetDefaultColor(){
        //Rail
        if(modeRail != -1){
            // Uses the same lane mapping as SetDefaultColor, so resetting one lane matches the
            // bulk reset. For example, modeRail 10 gives 10 % 3 = 1, which is green.
            if(modeRail == 24){
                return KANGEKI.COLOR_PRIMARY;
            } else if(modeRail == 25){
                return KANGEKI.COLOR_NOTE_MAGENTA;
            } else if(modeRail % 3 == 0){
                return KANGEKI.COLOR_NOTE_RED;
            } else if(modeRail % 3 == 1){
                return KANGEKI.COLOR_NOTE_GREEN;
            } else if(modeRail % 3 == 2){
                return KANGEKI.COLOR_NOTE_BLUE;
            }
        } else {
            
            //Art
            if(modeArt != -1){
                // Art indexes 0 to 8 have defaults here, and 0 to 2 agree with SetDefaultColor. An
                // index outside 0 to 8 falls through to white.
                switch(modeArt){
                    case 0:
                        return KANGEKI.COLOR_NOTE_RED;
                    case 1:
                        return KANGEKI.COLOR_NOTE_GREEN;
                    case 2:
                        return KANGEKI.COLOR_NOTE_BLUE;
                    case 3:
                        return KANGEKI.COLOR_NOTE_CYAN;
                    case 4:
                        return KANGEKI.COLOR_NOTE_MAGENTA;
                    case 5:
                        return KANGEKI.COLOR_PRIMARY;
                    case 6:
                        return Color.white;
                    case 7:
                        return Color.gray;
                    case 8:
                        return Color.black;
                }
            } else if(editUI.ModeFieldLeft()){
                return KANGEKI.COLOR_NOTE_LEFT;
            } else if(editUI.ModeFieldRight()){
                return KANGEKI.COLOR_NOTE_RIGHT;
            }
        }
        // White is the fallback when no mode applies or the art index has no case.
        return Color.white;
    }

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetUpperXByX(int value){
        if(!itemSelecting) return;
        var items = GetCurrentItems().Where(item => item != null).ToList();
        foreach(var item in items){
            // Each selected item's upper x is set to -value times its own x. With value 1 and x 3
            // the result is -3, which mirrors across x = 0; with value 0 every item gets 0. No
            // history entry is recorded for this change.
            item.SetUpperX((-1) * value * item.x);
        }
    }

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void NewScore(){
		//Score Data Init
		inputFileName.text = "";
		
		// The metadata inputs are cleared, except the designer, which is filled in with the
		// player's name.
		editUI.inputTitle.text = "";
		editUI.inputArtist.text = "";
		editUI.inputGenre.text = "";
		editUI.inputDesigner.text = UserdataCtrl.playerProp.PlayerName;
		editUI.inputScoreTitle.text = "";
		editUI.inputLv.text = "";
		editUI.inputBPM.text = "";
		editUI.SetDifficulty(0);
		
		editUI.SetBossName("");
		editUI.SetBossLv(0);
		editUI.SetBossAttr(0);

		editUI.conAudioOffset.Init(0);
		
		//Clear
		EraseField();
        // The hi-speed check runs after EraseField and before the field geometry is rebuilt.
        ValidHispeed();

        // EraseField has rebuilt the bar lines; the ground, field and lanes are then
        // re-initialised in that order.
        FixGround();
        InitField();
        InitRails();
        // After the lanes are rebuilt, barLines2 is emptied and pendingIndex goes back to 0.
        barLines2.Clear();
        pendingIndex = 0;

        // Clearing the stored path separates the new score from the file that was open before.
        currentKngkPath = "";

        PrintLog(EditLog.MessageKey.NEWSCORE);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyBarSelectDelete(){
        // Without a bar selection, only the failure sound plays.
        if(!barSelecting){
            PlaySE(SoundEffect.Failed);
            return;
        }

        // These are separate ifs, not else-ifs, so every range mode that is enabled acts on the
        // same hoveredRow to hoveredLane range in one call. With both rail and pudding enabled,
        // for example, rails and pudding items are deleted together.
        if(editUI.ModeRangeLeft() || editUI.ModeRangeRight()){
            BarDeleteField(hoveredRow, hoveredLane);
            // Side handles are hidden after deletion. Passing false gets past the note-mode guard,
            // which blocks only true.
            SetActiveFieldLeft(false); SetActiveFieldRight(false);
		}
		
		if(editUI.ModeRangeRail()){
            BarDeleteRails(hoveredRow, hoveredLane);
            SetActiveAllRails(false);
		}
		
		if(editUI.ModeRangeArt()){
            BarDeleteArts(hoveredRow, hoveredLane);
		}
		
		if(editUI.ModeRangePudding()){
            // Items are filtered by belongs code, so each item kind is handled only when its own
            // range mode is enabled.
            BarDeleteItems(hoveredRow, hoveredLane, BelongsCodes.BelongsPudding);
		}
		
		if(editUI.ModeRangeFlick()){
            BarDeleteItems(hoveredRow, hoveredLane, BelongsCodes.BelongsCode410);
		}
		
		if(editUI.ModeRangeTapioca()){
            BarDeleteItems(hoveredRow, hoveredLane, BelongsCodes.BelongsDonut);
		}

		editUI.ModeRangeLaser();
		
        // The success sound plays even when no range mode was enabled.
        PlaySE(SoundEffect.Success);
	}
	
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyBarSelectDuplicate(){
        if(!barSelecting){
            PlaySE(SoundEffect.Failed);
            return;
        }

        // Unlike delete, duplication leaves the point handles visible.
        if(editUI.ModeRangeLeft() || editUI.ModeRangeRight()){
            BarDuplicateField(hoveredRow, hoveredLane);
		}
		
		if(editUI.ModeRangeRail()){
            BarDuplicateRails(hoveredRow, hoveredLane);
		}
		
		if(editUI.ModeRangeArt()){
            BarDuplicateArts(hoveredRow, hoveredLane);
		}
		
		if(editUI.ModeRangePudding()){
            BarDuplicateItems(hoveredRow, hoveredLane, BelongsCodes.BelongsPudding);
		}
		
		if(editUI.ModeRangeFlick()){
            BarDuplicateItems(hoveredRow, hoveredLane, BelongsCodes.BelongsCode410);
		}
		
		if(editUI.ModeRangeTapioca()){
            BarDuplicateItems(hoveredRow, hoveredLane, BelongsCodes.BelongsDonut);
		}
		
		editUI.ModeRangeLaser();

        PlaySE(SoundEffect.Success);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyBarSelectMirror(){
        if(!barSelecting){
            PlaySE(SoundEffect.Failed);
            return;
        }

        // Mirroring the side field needs both the left and the right range modes, whereas delete
        // and duplicate accept either one.
        if(editUI.ModeRangeLeft() && editUI.ModeRangeRight()){
            BarMirrorField(hoveredRow, hoveredLane);
            SetActiveFieldLeft(false); SetActiveFieldRight(false);
		}
		
		if(editUI.ModeRangeRail()){
            BarMirrorRails(hoveredRow, hoveredLane);
            SetActiveAllRails(false);
		}
		
		if(editUI.ModeRangeArt()){
            BarMirrorArts(hoveredRow, hoveredLane);
		}
		
		if(editUI.ModeRangePudding()){
            BarMirrorItems(hoveredRow, hoveredLane, BelongsCodes.BelongsPudding);
		}
		
		if(editUI.ModeRangeFlick()){
            BarMirrorItems(hoveredRow, hoveredLane, BelongsCodes.BelongsCode410);
		}
		
		if(editUI.ModeRangeTapioca()){
            BarMirrorItems(hoveredRow, hoveredLane, BelongsCodes.BelongsDonut);
		}

		editUI.ModeRangeLaser();

        PlaySE(SoundEffect.Success);
	}
    
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyInsertSpace(){
        // The range start, hoveredRow, must be above zero.
        if(hoveredRow <= 0){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZZERO, "Insert space");
            PlaySE(SoundEffect.Failed);
            return;
        }

        // A range whose start equals its end has zero length and is rejected.
        if(hoveredRow == hoveredLane){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZEROSPACE);
            PlaySE(SoundEffect.Failed);
            return;
        }

		// The screen stays locked while BarInsertSpace rebuilds the chart, and it is unlocked
		// before the success sound plays.
		screenLock.Lock(true);

        BarInsertSpace();

		screenLock.Lock(false);
		PlaySE(SoundEffect.Success);
	}
    
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyDeleteSpace(){
        // The range length is subtracted from the start, so there must be at least that much room
        // before it. Row 8 to lane 12 gives 8 - 4 = 4, which passes; row 3 to lane 8 gives 3 - 5 =
        // -2, which fails.
        if(hoveredRow - (hoveredLane - hoveredRow) <= 0){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZZERO, "Delete space");
            PlaySE(SoundEffect.Failed);
            return;
        }

        if(hoveredRow == hoveredLane){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZEROSPACE);
            PlaySE(SoundEffect.Failed);
            return;
        }

		screenLock.Lock(true);

        // Delete passes true to BarClearSpace and clear passes false; apart from that flag and the
        // log label, the two handlers are the same.
        BarClearSpace(true);

		screenLock.Lock(false);
		PlaySE(SoundEffect.Success);
	}
    
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void OnApplyClearSpace(){
        if(hoveredRow - (hoveredLane - hoveredRow) <= 0){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZZERO, "Clear delete");
            PlaySE(SoundEffect.Failed);
            return;
        }

        if(hoveredRow == hoveredLane){
            PrintLog(EditLog.MessageKey.RANGE_FAILED_ZEROSPACE);
            PlaySE(SoundEffect.Failed);
            return;
        }

		screenLock.Lock(true);

        BarClearSpace(false);

		screenLock.Lock(false);
		PlaySE(SoundEffect.Success);
	}


	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public void UpdatePointScale(int value){
        // The scale applied to points is read from editUI, while the int argument is only stored
        // in the player's edit options.
        currentPointScale        = editUI.GetPointScale();
        UserdataCtrl.playerProp.EditOptions.ObjectScale = value;
        foreach(Point point in leftPoints){
            point.Scale(currentPointScale);
        }
        foreach(Point point in rightPoints){
            point.Scale(currentPointScale);
        }
        foreach(List<Point> lanePoints in railPoints){
            foreach(Point point in lanePoints){
                point.Scale(currentPointScale);
            }
        }
        foreach(List<ArtRail> artType in RailGroups){
            foreach(ArtRail rail in artType){
                foreach(Point point in rail.Points){
                    point.Scale(currentPointScale);
                }
            }
        }

		// Each item, its children and their children are scaled. Companions are visited only when
		// the item also has children, because that loop sits inside the children check.
		foreach(Item item in AllItems()){
            item.Scale(currentPointScale);
            if(item.Children.Any()){
                foreach(Item child in item.Children){
                    child.Scale(currentPointScale);
                    if(child.Children.Any()){
                        foreach(Item grand in child.Children){
                            grand.Scale(currentPointScale);
                        }
                    }
                }
                if(item.Companions.Any()){
                    foreach(Item corner in item.Companions){
                        corner.Scale(currentPointScale);
                    }
                }
            }
		}
	}


	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point[] PointObjFindByTarget(Transform pos){
        // Returns a two-element array holding the left match and the right match. List.Find yields
        // null for a side that has no point on this transform.
        var p1 = leftPoints.Find(p => p.pointCube.transform == pos);
        var p2 = rightPoints.Find(p => p.pointCube.transform == pos);
        return new Point[]{p1, p2};
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point PointArtObjFindByTarget(Transform pos){
        // Only the current art group is searched, so modeArt must be a valid index. A point
        // matches on exact float equality of x and z with the transform position, and only if its
        // cube is active. The first match is returned, or null if there is none.
        List<ArtRail> targetRails = RailGroups[modeArt];
        foreach(ArtRail rail in targetRails){
            foreach(Point point in rail.Points){
                if(point.z == pos.position.z && point.x == pos.position.x && point.pointCube.activeInHierarchy){
                    return point;
                }
            }
        }
        return null;
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point GetRailHeadPoint(Transform pos){
        // Finds the point at the clicked x and z, then walks backwards while the previous point
        // has line set. It returns the first point whose predecessor has no line. For example,
        // starting at index 4, point 3 has line so the walk moves to 3; point 2 has no line, so
        // point 3 is returned.
        foreach(Point point in CurrentRailPoints()){
            if(point.z == pos.position.z && point.x == pos.position.x){
                int index = CurrentRailPoints().IndexOf(point);
                // Reaching index 0 ends the walk, and the break then leads to the fallback that
                // returns point 0.
                while(index != 0){
                    // If the clicked point is the last point in the rail, point 0 is returned
                    // straight away.
                    if(index == CurrentRailPoints().Count - 1){
                        Debug.Log("Index is Last");
                        return railPoints[modeRail][0];
                    }
                    // Positions found in CurrentRailPoints() are used to index
                    // railPoints[modeRail], so both must describe the same list in the same order.
                    if(!railPoints[modeRail][index - 1].line){
                        return railPoints[modeRail][index];
                    } else if(railPoints[modeRail][index - 1].line){
                        index--;
                    }
                }
                break;
            }
        }
        Debug.Log("Cant find Index");
        return railPoints[modeRail][0];
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Point FindRailPoint(Transform pos){
        // With a rail mode active, the current rail is searched first, then the alpha rail and the
        // beta rail in three-rail mode. With no rail mode, every rail is searched, then the left
        // side, then the right side. Null is returned if nothing matches.
        if(fieldModeCtrl.ModeRail() != -1){
            if(CurrentRailPoints().Any(p => p.pointCube.transform == pos)){
                return CurrentRailPoints().First(p => p.pointCube.transform == pos);
            } else if(editUI.Mode3Rails()){
                if(AlphaRailPoints().Any(p => p.pointCube.transform == pos)){
                    return AlphaRailPoints().First(p => p.pointCube.transform == pos);
                } else if(BetaRailPoints().Any(p => p.pointCube.transform == pos)){
                    return BetaRailPoints().First(p => p.pointCube.transform == pos);
                }
            }
        } else {
            foreach(List<Point> lanePoints in railPoints){
                if(lanePoints.Any(p => p.pointCube.transform == pos)){
                    return lanePoints.First(p => p.pointCube.transform == pos);
                }
            }

            if(leftPoints.Any(p => p.pointCube.transform == pos)){
                return leftPoints.First(p => p.pointCube.transform == pos);
            } else if(rightPoints.Any(p => p.pointCube.transform == pos)){
                return rightPoints.First(p => p.pointCube.transform == pos);
            }
        }
        return null;
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Item FindItem(Transform pos){
        // Returns the first current item whose cube has this transform, or null. Any followed by
        // First scans the collection twice.
        if(GetCurrentItems().Any(item => item.pointCube.transform == pos)){
            return GetCurrentItems().First(item => item.pointCube.transform == pos);
        }
        return null;
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private Item FindTapioca(Transform pos){
        // Searches only SpeedItems, using the same transform match as FindItem.
        if(SpeedItems.Any(tap => tap.pointCube.transform == pos)){
            return SpeedItems.First(tap => tap.pointCube.transform == pos);
        }
        return null;
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private float GetLaneX(float z, int belongs){
        Vector3 line = Vector3.zero;
        List<Vector3> points = GetLanePositions(belongs);
        // An exact z match returns that point's x. Otherwise x is interpolated between the first
        // point beyond z and the point before it. For points (0, z 0) and (4, z 10), z 5 gives
        // upper 1, t 0.5 and x 2.
        if(points.Any(p => p.z == z)){
            return points.First(p => p.z == z).x;
        } else {
            int upper = points.IndexOf(points.FirstOrDefault(p => p.z > z));
            // When no later point is found, or the first point already lies beyond z, the last
            // segment is used instead. This needs at least two points sorted by z.
            if(upper <= 0) upper = points.Count-1;
            // Vector3.Lerp clamps its factor to the range 0 to 1, so a z outside the chosen
            // segment returns that segment's end x rather than extrapolating.
            line = Vector3.Lerp(new Vector3(points[upper-1].x, 0, 0), new Vector3(points[upper].x, 0, 0), (z - points[upper-1].z) / (points[upper].z - points[upper-1].z));
            return line.x;
        }
    }
    [NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private float GetZtoLineOnX(float z, string side = "LEFT"){
        Vector3 line = Vector3.zero;
        // Uses the same bracketing interpolation as GetLaneX, but over the left or right mesh
        // vertices. Any side other than "LEFT" or "RIGHT" returns 0.
        if(side == "LEFT"){
            int upper = leftMeshVertices.IndexOf(leftMeshVertices.FirstOrDefault(p => p.z > z));
            if(upper <= 0) upper = leftMeshVertices.Count-1;
            line = Vector3.Lerp(new Vector3(leftMeshVertices[upper-1].x, 0, 0), new Vector3(leftMeshVertices[upper].x, 0, 0), (z - leftMeshVertices[upper-1].z) / (leftMeshVertices[upper].z - leftMeshVertices[upper-1].z));
        } else if(side == "RIGHT"){
            int upper = rightMeshVertices.IndexOf(rightMeshVertices.FirstOrDefault(p => p.z > z));
            if(upper <= 0) upper = rightMeshVertices.Count-1;
            line = Vector3.Lerp(new Vector3(rightMeshVertices[upper-1].x, 0, 0), new Vector3(rightMeshVertices[upper].x, 0, 0), (z - rightMeshVertices[upper-1].z) / (rightMeshVertices[upper].z - rightMeshVertices[upper-1].z));
        }
        return line.x;
    }
    
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public static float GetXfromZ(float z, List<Vector3> points){
        // Static form of the same interpolation over a given list. The list must hold at least two
        // points in ascending z.
        int upper = points.IndexOf(points.FirstOrDefault(p => p.z > z));
        if(upper <= 0) upper = points.Count-1;
        Vector3 line = Vector3.zero;
        line = Vector3.Lerp(new Vector3(points[upper-1].x, 0, 0), new Vector3(points[upper].x, 0, 0), (z - points[upper-1].z) / (points[upper].z - points[upper-1].z));
        return line.x;
    }

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveFieldLeft(bool b){
        // Turning handles on is refused in note mode, while turning them off is always allowed.
        if(editUI.ModeNote() && b) return;
        foreach(Point point in leftPoints){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveFieldRight(bool b){
        if(editUI.ModeNote() && b) return;
        foreach(Point point in rightPoints){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveRail(int i, bool b){
        if(editUI.ModeNote() && b) return;
        foreach(Point point in railPoints[i]){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActive3Rail(bool b){
        if(editUI.ModeNote() && b) return;

		// In PB rail mode the call does nothing, whether b is true or false. Otherwise the three
		// rails from CurrentRailPoints(0) to CurrentRailPoints(2) are switched.
		if(ModePBRail()) return;

        for(int i = 0; i < 3; i++){
            foreach(Point point in CurrentRailPoints(i)){
                point.Activate(b);
            }
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public int GetModeRailAlpha(){
        if(modeRail == -1) return -1;

        // Rails are grouped in threes, and alpha and beta are the other two members of modeRail's
        // group. modeRail 4 gives alpha 3 and beta 5; modeRail 6 gives alpha 7 and beta 8;
        // modeRail 8 gives alpha 6 and beta 7.
        if(modeRail % 3 == 0){
            return modeRail - (modeRail % 3) + 1;
        } else {
            return modeRail - (modeRail % 3);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public int GetModeRailBeta(){
        if(modeRail == -1) return -1;

        if(modeRail % 3 == 2){
            return modeRail - (modeRail % 3) + 1;
        } else {
            return modeRail - (modeRail % 3) + 2;
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveAlphaRail(bool b){ 
        // The alpha setter returns early on an empty list, and the beta setter simply loops over
        // nothing. Neither checks for note mode.
        if(!AlphaRailPoints().Any()) return;
        foreach(Point point in AlphaRailPoints()){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveBetaRail(bool b){
        foreach(Point point in BetaRailPoints()){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public void SetActiveAnotherSide(bool b){
        // Switches the points from AnotherFieldPoints(), with no note-mode guard.
        foreach(Point point in AnotherFieldPoints()){
            point.Activate(b);
        }
    }
	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private void SetActiveCurrentRail(bool b){
        // Like the alpha and beta setters, this ignores note mode, so it can switch handles on
        // even while notes are being edited.
        foreach(Point point in CurrentRailPoints()){
            point.Activate(b);
        }
    }
}
