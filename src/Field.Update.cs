/*
 * Runs the chart editor's per-frame input loop. After a one-time sync of the auto-load and LimitX
 * switches, it advances two time counters and stops early while a text field has input or a
 * preview is playing. Otherwise it serves whichever drag a flag from an earlier mouse press left
 * running: each time Target changes it applies the pointer offset, and on mouse release it either
 * handles a short press as a click or commits the move as history. It then handles a new mouse
 * press, then keyboard shortcuts, then redraws requested by the steps above, then a timed
 * autosave. Everything runs inside one try block, so an exception ends only the current frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Debug = UnityEngine.Debug;

public partial class Field : MonoBehaviour{

/// <summary>
/// Unity calls this once per frame, so work that spans frames is carried in fields. A mouse press
/// raises one drag flag and calls DragBegin: isBarVisible, isLaserVisible, isItemVisible,
/// isPreviewVisible, isErrorVisible, isLocked, isPlaying or isLaneVisible. Later frames apply the
/// pointer offset while that flag stays set. The mouse-up frame commits or drops the change, clears
/// the flag and ends the drag. Redraw requests (isSelecting, endPointPlaced, railEnabled) are
/// raised during input handling and served near the end of the same frame.
/// </summary>
[NotObfuscatedCause("Because the method might be a method called through reflection.")]
[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
void Update(){
// The handler at the bottom catches any exception from this frame. The remaining steps of the
// frame, including redraws and the autosave countdown, are skipped, but the next frame starts over
// normally.
try{

/* 初回限定 */
if( onceUpdated == false ){
    
    // Load時の状態に設定
    if( autoLoad && editUI.switchAutoLoad.isOn == false ){
        // Invoking the button's click listeners runs the same code a user press would. It happens
        // only when autoLoad and the switch disagree, in either direction; a matching state
        // triggers nothing.
        editUI.btnAutoLoad.onClick.Invoke();
    }else if( autoLoad == false && editUI.switchAutoLoad.isOn ){
        editUI.btnAutoLoad.onClick.Invoke();
    }
    
    // Load時の状態に設定
    if( UserdataCtrl.playerProp.EditOptions.LimitX && editUI.switchLimitX.isOn == false ){
        // ToggleLimitX is called only when LimitX is stored as on and the switch is off. Every
        // other combination, including both on, runs OnChangeLimitX instead.
        editUI.ToggleLimitX();
    }else{
        editUI.OnChangeLimitX();
    }
    
    // Set last, so the sync above runs on the first frame only. If that block throws, the flag
    // stays false and the sync is tried again next frame.
    onceUpdated = true;
}

//// TEST //////////////
if( Input.GetKeyDown(KeyCode.H) ){
    // Debug aid: pressing H logs the current MAX_FIELD_Z.
    string printText = $"MAX_FIELD_Z[{MAX_FIELD_Z}]";
    Debug.Log(printText);
}

// The ray is built from this frame's Target.touchScreenPosition. It is only consumed by the
// laser-mode press handling, where Physics.Raycast fills hit.
var ray = EditorEye.ScreenPointToRay(Target.touchScreenPosition);
RaycastHit hit = new RaycastHit();

// Both counters advance before the early returns below, so they keep counting while text input is
// active or a preview plays.
UpdateCreationTime();
playerData.UpdatePlayTime();

// While editUI.inputing is set, the rest of the frame is skipped: no drag progress, clicks,
// shortcuts, redraws or autosave countdown.
if( editUI.inputing ){
    return;
}

// During preview playback only unmodified arrow keys act. Up and Down call SkipBeat with 4 and -4,
// and Left and Right page the preview camera. The return then skips all editing, redraws and the
// autosave countdown for the frame.
if( SimplePreview.playing ){
    if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
        if( Input.GetKeyDown(KeyCode.UpArrow) ){
            spreview.SkipBeat(4f);
        }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
            spreview.SkipBeat(-4f);
        }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
            editorCamera.PreviewPageLeft();
        }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
            editorCamera.PreviewPageRight();
        }
    }
    return;
}

// This is the first of two else-if chains, so at most one of these four drag flags is served per
// frame; a second chain starting at isErrorVisible follows. Each of the four branches adds
// Time.deltaTime to laserWidth, and its release code compares that total with 0.2 to tell a short
// press from a real drag.
if( isBarVisible ){		// フィールド（ノード、レールのドラッグ）
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        // The offset is the clamped target Z minus laneCount and the target X minus selectedLane,
        // and only Z is clamped. Example with MAX_FIELD_Z at 100 and laneCount at 10: Target.z -4
        // clamps to 0, giving addZ -10, and Target.z 150 clamps to 100, giving 90.
        int addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        int addX = Target.x - selectedLane;
        // With no rail mode, every selected EditObject moves. The distinct belongs values of the
        // selection decide what is redrawn at the end of the frame: BelongsCode100 sets
        // isSelecting and BelongsCode101 sets endPointPlaced. A value between BelongsCode200 and
        // BelongsCode225 flags the railEnabled slot at its distance from BelongsCode200, so
        // BelongsCode200 + 3 flags slot 3. Other values flag nothing.
        if( editUI.ModeField() && modeRail == -1 ){
            // EditObjectを操作
            List<int> updateRail = editObjects.Where(eo => eo.IsSelected).Select(eo => eo.belongs).Distinct().ToList();
            foreach( int r in updateRail ){
                if( r == Edit.BelongsCodes.BelongsCode100 ){
                    isSelecting = true;
                }else if( r == Edit.BelongsCodes.BelongsCode101 ){
                    endPointPlaced = true;
                }else if( Edit.BelongsCodes.BelongsCode200 <= r && r <= Edit.BelongsCodes.BelongsCode225 ){
                    railEnabled[r - Edit.BelongsCodes.BelongsCode200] = true;
                }
            }
            foreach( var eo in editObjects.Where(eo => eo.IsSelected) ){
                // Update is given the total offset, recomputed from Target on every change, not a
                // per-frame step. The move becomes permanent only through AddZX on release.
                eo.Update(addZ,addX);
            }
        }else if( editUI.ModeFieldEdit() ){
            // In field-edit mode, CurrentRedrawField(true) runs before the selected current-side
            // points are moved. In both-side mode the other side is redrawn and its selected
            // points are moved by the same offset.
            CurrentRedrawField(true);
            List<Edit.Point> currentPoints = CurrentFieldPoints().Where(p => p.IsSelected).ToList();
            foreach( var point in currentPoints ){
                point.Update(addZ,addX);
            }
            if( editUI.ModeBothSide() ){
                AnotherRedrawField(true);
                List<Edit.Point> anotherPoints = AnotherFieldPoints().Where(p => p.IsSelected).ToList();
                foreach( var point in anotherPoints ){
                    point.Update(addZ,addX);
                }
            }
        }else if( fieldModeCtrl.ModeRail() != -1 ){
            // The branch is chosen by fieldModeCtrl.ModeRail(), but the slot flagged for redraw is
            // the one held in the modeRail field.
            railEnabled[modeRail] = true;
            List<Edit.Point> curevPoints = CurrentRailPoints().Where(p => p.IsSelected).ToList();
            foreach( var point in curevPoints ){
                point.Update(addZ,addX);
            }
            // In three-rail mode, the rails given by GetModeRailAlpha and GetModeRailBeta are also
            // flagged for redraw, and their selected points move by the same offset as the current
            // rail's.
            if( editUI.Mode3Rails() ){
                railEnabled[GetModeRailAlpha()] = true;
                railEnabled[GetModeRailBeta()] = true;
                List<Edit.Point> alphaPoints = AlphaRailPoints().Where(p => p.IsSelected).ToList();
                List<Edit.Point> betaPoints = BetaRailPoints().Where(p => p.IsSelected).ToList();
                foreach( var point in alphaPoints ){
                    point.Update(addZ,addX);
                }
                foreach( var point in betaPoints ){
                    point.Update(addZ,addX);
                }
            }
        }
    }
    // Release of a field drag. A hold under 0.2 is treated as a click that may curve a point, and
    // a longer hold commits the move as history. In both cases isBarVisible is cleared and DragEnd
    // is called.
    if ( Input.GetMouseButtonUp(0) ){
        if( laserWidth < 0.2f ){
            var addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
            var addX = Target.x - selectedLane;
            // A click acts only when exactly one object is selected and the pointer is back at the
            // drag origin (both offsets 0). DoPoint resolves that object's id and belongs to its
            // Edit.Point.
            if( editUI.ModeField() && fieldModeCtrl.ModeFree() ){
                List<EditObject> eos = editObjects.Where(eo => eo.IsSelected).ToList();
                if( eos.Count() == 1 && addZ == 0 && addX == 0 ){
                    Edit.Point pt = DoPoint(eos[0].id,eos[0].belongs);
                    // For a BelongsCode100 or BelongsCode101 point, CurveFieldPoint returns the
                    // history entries for the change, and the field is marked dirty. In both-side
                    // mode the matching point on the opposite list is curved too: rightPoints for
                    // BelongsCode100, leftPoints for BelongsCode101. All entries go into one
                    // AddHistories call.
                    if( pt.belongs == Edit.BelongsCodes.BelongsCode100 || pt.belongs == Edit.BelongsCodes.BelongsCode101 ){ 
                        List<TeamEntry> addHs = new List<TeamEntry>();
                        addHs.AddRange( CurveFieldPoint(pt) );
                        isDirty = true;
                        if( editUI.ModeBothSide() ){
                            if( pt.belongs == Edit.BelongsCodes.BelongsCode100 && rightPoints.Any(p => p.Match(pt)) ){
                                Edit.Point setPoint = rightPoints.FirstOrDefault(p => p.Match(pt));
                                addHs.AddRange( CurveFieldPoint(setPoint) );
                            }else if( pt.belongs == Edit.BelongsCodes.BelongsCode101 && leftPoints.Any(p => p.Match(pt)) ){
                                Edit.Point setPoint = leftPoints.FirstOrDefault(p => p.Match(pt));
                                addHs.AddRange( CurveFieldPoint(setPoint) );
                            }
                        }
                        AddHistories(addHs);
                    }else if( Edit.BelongsCodes.BelongsCode200 <= pt.belongs && pt.belongs <= Edit.BelongsCodes.BelongsCode225 ){ 
                        // CurveRailPoint works on the rail named by modeRail, so modeRail is
                        // pointed at the clicked point's rail for the call and restored from bm
                        // afterwards. Example: with modeRail -1 and a point whose belongs is
                        // BelongsCode200 + 2, rail 2 is curved and modeRail then returns to -1.
                        int bm = modeRail;
                        modeRail = pt.belongs - Edit.BelongsCodes.BelongsCode200;   
                        List<TeamEntry> addHs = new List<TeamEntry>();
                        addHs.AddRange( CurveRailPoint(pt) );
                        if( editUI.Mode3Rails() ){
                            // mr holds the clicked point's rail. After the alpha curve and after
                            // the beta curve, modeRail is put back to it, so each lookup starts
                            // from the clicked rail. The outer restore from bm then runs last.
                            int mr = modeRail;
                            if( AlphaRailPoints().Count(p => p.Match(pt)) > 0 ){
                                Edit.Point setPoint = AlphaRailPoints().First(p => p.Match(pt));
                                modeRail = GetModeRailAlpha();
                                addHs.AddRange( CurveRailPoint(setPoint) );
                                modeRail = mr;
                            }
                            if( BetaRailPoints().Count(p => p.Match(pt)) > 0 ){
                                Edit.Point setPoint = BetaRailPoints().First(p => p.Match(pt));
                                modeRail = GetModeRailBeta();
                                addHs.AddRange( CurveRailPoint(setPoint) );
                                modeRail = mr;
                            }
                        }
                        modeRail = bm;
                        AddHistories(addHs);
                    }
                }
            }else if( editUI.ModeFieldEdit() ){
                // A field-edit click curves the single selected current-side point, plus its
                // matching point on the other side in both-side mode. Only when the current side
                // has no qualifying single point is a single selected point on the other side
                // tried, with its match on the current side curved as well.
                if( CurrentFieldPoints().Count(p => p.IsSelected) == 1 && addZ == 0 && addX == 0 ){
                    Edit.Point selectingPT = CurrentFieldPoints().First(p => p.IsSelected);
                    List<TeamEntry> addHs = new List<TeamEntry>();
                    addHs.AddRange( CurveFieldPoint(selectingPT) );
                    isDirty = true;
                    if( editUI.ModeBothSide() && AnotherFieldPoints().Any(p => p.Match(selectingPT)) ){
                        Edit.Point setPoint = AnotherFieldPoints().First(p => p.Match(selectingPT));
                        addHs.AddRange( CurveFieldPoint(setPoint) );
                    }
                    AddHistories(addHs);
                }else if( editUI.ModeBothSide() ){
                    if( AnotherFieldPoints().Count(p => p.IsSelected) == 1 && addZ == 0 && addX == 0 ){
                        Edit.Point selectingPT = AnotherFieldPoints().First(p => p.IsSelected);
                        List<TeamEntry> addHs = new List<TeamEntry>();
                        addHs.AddRange( CurveFieldPoint(selectingPT) );
                        isDirty = true;
                        if( CurrentFieldPoints().Any(p => p.Match(selectingPT)) ){
                            Edit.Point setPoint = CurrentFieldPoints().First(p => p.Match(selectingPT));
                            addHs.AddRange( CurveFieldPoint(setPoint) );
                        }
                        AddHistories(addHs);
                    }
                }
            }else if( fieldModeCtrl.ModeRail() != -1 ){
                // A rail click follows the same single-point, zero-offset rule. In three-rail
                // mode, modeRail is switched to the alpha or beta rail for each matching point's
                // curve and restored from bm after each one.
                if( CurrentRailPoints().Count(p => p.IsSelected) == 1 && addZ == 0 && addX == 0 ){
                    Edit.Point selectingPT = CurrentRailPoints().First(p => p.IsSelected);
                    List<TeamEntry> addHs = new List<TeamEntry>();
                    addHs.AddRange( CurveRailPoint(selectingPT) );
                    if( editUI.Mode3Rails() ){
                        int bm = modeRail;
                        if( AlphaRailPoints().Count(p => p.Match(selectingPT)) > 0 ){
                            Edit.Point addPoint = AlphaRailPoints().First(p => p.Match(selectingPT));
                            modeRail = GetModeRailAlpha();
                            addHs.AddRange( CurveRailPoint(addPoint) );
                            modeRail = bm;
                        }
                        if( BetaRailPoints().Count(p => p.Match(selectingPT)) > 0 ){
                            Edit.Point addPoint = BetaRailPoints().First(p => p.Match(selectingPT));
                            modeRail = GetModeRailBeta();
                            addHs.AddRange( CurveRailPoint(addPoint) );
                            modeRail = bm;
                        }
                    }
                    AddHistories(addHs);
                }
            }
            
        }else if( editUI.ModeField() && modeRail == -1 ){
            List<TeamEntry> addHs = new List<TeamEntry>();
            foreach( var eo in editObjects.Where(eo => eo.IsSelected) ){
                // The entries must be created before AddZX, because CreateHistory receives offsetZ
                // and offsetX as they stand at this moment.
                addHs.Add( eo.CreateHistory( EditCommand.AddZ , eo.offsetZ ) );
                addHs.Add( eo.CreateHistory( EditCommand.AddX , eo.offsetX ) );
                eo.AddZX();
            }
            foreach( int r in editObjects.Where(eo => eo.IsSelected).Select(eo => eo.belongs).Distinct() ){
                if( r == Edit.BelongsCodes.BelongsCode100 ){
                    isSelecting = true;
                    isDirty = true;
                }else if( r == Edit.BelongsCodes.BelongsCode101 ){
                    endPointPlaced = true;
                    isDirty = true;
                }else if( Edit.BelongsCodes.BelongsCode200 <= r && r <= Edit.BelongsCodes.BelongsCode225 ){
                    railEnabled[r - Edit.BelongsCodes.BelongsCode200] = true;
                }
            }
            AddHistories(addHs);
        }else if( editUI.ModeFieldEdit() ){
            List<TeamEntry> addHs = new List<TeamEntry>();	// カーブ自体には含まれない選択範囲前後の座標移動も記録
            foreach( var point in CurrentFieldPoints().Where(p => p.IsSelected) ){
                addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ ) );
                addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX ) );
                point.AddZX();
            }
            // The current side is redrawn after its points are committed, and then the other side
            // in both-side mode. Every entry from both sides goes into a single AddHistories call.
            CurrentRedrawField(true);
            isDirty = true;
            if( editUI.ModeBothSide() ){
                foreach( var point in AnotherFieldPoints().Where(p => p.IsSelected) ){
                    addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ ) );
                    addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX ) );
                    point.AddZX();
                }
                AnotherRedrawField(true);
            }
            AddHistories(addHs);
        }else if( fieldModeCtrl.ModeRail() != -1 ){
            // A rail release commits the current rail's selected points and, in three-rail mode,
            // those of the alpha and beta rails, all into one history batch.
            List<TeamEntry> addHs = new List<TeamEntry>();
            foreach( var point in CurrentRailPoints().Where(p => p.IsSelected) ){
                addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ ) );
                addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX ) );
                point.AddZX();
            }
            if( editUI.Mode3Rails() ){
                foreach( var point in AlphaRailPoints().Where(p => p.IsSelected) ){
                    addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ ) );
                    addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX ) );
                    point.AddZX();
                }
                foreach( var point in BetaRailPoints().Where(p => p.IsSelected) ){
                    addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ ) );
                    addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX ) );
                    point.AddZX();
                }
            }
            AddHistories(addHs);
        }
        isBarVisible = false;
        DragEnd();
    }
    
}else if( isLaserVisible ){		// アイテム（ドラッグ）
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        var addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        var addX = Target.x - selectedLane;
        // Each selected item gets the total offset, and its point cube is repositioned on every
        // Target change.
        foreach( var item in GetCurrentItems().Where(it => it.IsSelected) ){
            item.Update(addZ,addX);
            item.PositionPointCube();
        }
    }
    if ( Input.GetMouseButtonUp(0) ){
        
        int addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        int addX = Target.x - selectedLane;
        List<Edit.Item> addItems = GetCurrentItems();
        // Only a short press in flick mode, on one selected item, with zero offset counts as a
        // click: ChangeItem runs on that item and it is unselected. Every other release, including
        // a short press outside flick mode, records AddZ and AddX and commits with AddZX.
        if( laserWidth < 0.2f && editUI.ModeFlick() ){
            if( addItems.Count(it => it.IsSelected) == 1 && addZ == 0 && addX == 0 ){
                Edit.Item addItem = addItems.First(it => it.IsSelected);
                ChangeItem(addItem);
                UnSelectItem(addItem);
            }
        }else{
            List<TeamEntry> addHs = new List<TeamEntry>();
            foreach( var item in addItems.Where(it => it.IsSelected) ){
                addHs.Add( item.CreateHistory( EditCommand.AddZ , item.offsetZ ) );
                addHs.Add( item.CreateHistory( EditCommand.AddX , item.offsetX ) );
                item.AddZX();
            }
            AddHistories(addHs);
        }
        
        isLaserVisible = false;
        DragEnd();
    }
    
}else if( isItemVisible ){		// ノーツ（ドラッグ）
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        int addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        // Notes move along Z only. When isPointVisible is set, UpdateNearBelongs runs first. Each
        // note whose GetBelongs differs from defaultNoteType then gets BelongsOffset set to
        // defaultNoteType minus its belongs, and its prefab is rebuilt: the end-note prefab for a
        // child, the normal one otherwise. Example: belongs 2 with defaultNoteType 5 gives an
        // offset of 3.
        if( isPointVisible ){
            UpdateNearBelongs();
            foreach( var note in notes.Where(n => n.IsSelected) ){
                note.Update(addZ,0);		// ロングノーツを平行移動させると判定レーンからおかしなことになるので先端のみ
                if( note.GetBelongs() != defaultNoteType ){
                    note.BelongsOffset = defaultNoteType - note.belongs;
                    if( note.IsChild ){
                        InitEndNotePrefab(note);
                    }else{
                        InitNotePrefab(note);
                    }
                }
                // BaseX is taken from GetLaneX at the note's new Z and belongs, so its X position
                // follows the lane at that depth.
                note.BaseX = GetLaneX( note.GetZ() , note.GetBelongs() );
                note.PositionPointCube();
            }
        }else{
            foreach( var note in notes.Where(n => n.IsSelected) ){
                note.Update(addZ,0);		// ロングノーツを平行移動させると判定レーンからおかしなことになるので先端のみ
                note.BaseX = GetLaneX( note.GetZ() , note.GetBelongs() );
                note.PositionPointCube();
            }
        }
    }
    if ( Input.GetMouseButtonUp(0) ){
        // addSingle is fixed before the commit and validation below change anything. It is true
        // only in create mode with exactly one selected note.
        bool addSingle = editUI.ModeCreate() && notes.Count(n => n.IsSelected) == 1;
        List<TeamEntry> addHs = new List<TeamEntry>();
        // A short press records no move. A longer one gives each selected note one history entry
        // with two actions, the belongs change and the Z change, each the difference between
        // values saved before AddZX and the values after it. Example: belongs 1 and z 40 before, 3
        // and 46 after, give 2 and 6. Iteration runs over a copy of the selected notes.
        if( laserWidth < 0.2f ){
            ValidateNotes();
        }else{
            foreach( var note in notes.ToList().Where(n => n.IsSelected).ToList() ){
                List<TeamEntry> noteHs = new List<TeamEntry>();
                List<EffectParams> noteAcs = new List<EffectParams>();
                int ibelongs = note.belongs;
                int izrail = note.z;
                note.AddZX();
                noteAcs.AddRange( note.CreateAction( EditCommand.AddBelongs , note.belongs - ibelongs ) );
                noteAcs.AddRange( note.CreateAction( EditCommand.AddZ , note.z - izrail ) );
                noteHs.Add( note.CreateHistory(noteAcs) );
                addHs.AddRange(noteHs);
            }
        }
        // ValidateNotes returns entries for what it changed. An entry whose FirstId matches a move
        // entry is merged into that entry: the move entry's AddX action, if present, has its Level
        // sign flipped, and the validation members are appended. Entries with no match are added
        // on their own.
        List<TeamEntry> validate = ValidateNotes();
        foreach( var vh in validate ){
            if( addHs.Any(h => h.FirstId == vh.FirstId) ){
                if( addHs.First(h => h.FirstId == vh.FirstId).Members.Any(a => a.Actor == EditCommand.AddX) ){
                    addHs.First(h => h.FirstId == vh.FirstId).Members.First(a => a.Actor == EditCommand.AddX).Level *= -1;
                }
                addHs.First(h => h.FirstId == vh.FirstId).Members.AddRange(vh.Members);
            }else{
                addHs.Add(vh);
            }
        }
        // For a single note in create mode, any move history is discarded. With isCurveVisible, a
        // Create entry for the note and a CreateParent entry for its Parent are recorded when
        // validation changed nothing. With isSideVisible, a Create entry is recorded under the
        // same condition. The flag is cleared and the note selection dropped.
        if( addSingle ){
            if( isCurveVisible ){
                addHs.Clear();
                if( validate.Count == 0 ){
                    Edit.Note nt = notes.First(n => n.IsSelected);
                    addHs.Add( nt.CreateHistory( EditCommand.Create ) );
                    addHs.Add( nt.Parent.CreateHistory( EditCommand.CreateParent ) );
                }else{
                    // When validation changed something, the note recorded is the one that a
                    // validation entry belongs to.
                    Edit.Note nt = notes.First(n => validate.Any(h => h.FirstId == n.id || h.SecondId == n.id));
                    addHs.Add( nt.CreateHistory( EditCommand.Create ) );
                }
                isCurveVisible = false;
            }else if( isSideVisible ){
                addHs.Clear();
                if( validate.Count == 0 ){
                    Edit.Note nt = notes.First(n => n.IsSelected);
                    addHs.Add( nt.CreateHistory( EditCommand.Create ) );
                }
                isSideVisible = false;
            }
            UnSelectNotes();
        }
        AddHistories(addHs);
        // Long trails are redrawn after the histories are stored, and LongDragEnd, not DragEnd,
        // closes this drag.
        RedrawLongTrails();
        LongDragEnd();
    }
    
}else if( isPreviewVisible ){		// レーザー（ドラッグ）
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        var addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        var addX = Target.x - selectedLane;
        // With no selectLasers, the drag edits the Lasers of laser, which the create-mode press
        // assigns. isTrailVisible (press on x - size) resizes by -addX, isShortcutVisible (press
        // on x + size) resizes by addX, and otherwise the points move. The laser is reordered and
        // redrawn on every change.
        if( selectLasers.Count == 0 ){
            if( isTrailVisible ){
                foreach( var lp in laser.Lasers.Where(l => l.IsSelected) ){
                    lp.UpdateSize(-addX);
                }
            }else if( isShortcutVisible ){
                foreach( var lp in laser.Lasers.Where(l => l.IsSelected) ){
                    lp.UpdateSize(addX);
                }
            }else{
                foreach( var lp in laser.Lasers.Where(l => l.IsSelected) ){
                    lp.Update(addZ,addX);
                }
            }
            laser.OrderBy();
            laser.Draw();
        }else{
            // With a selectLasers set, each one moves by the offset and the selection drawing is
            // refreshed.
            foreach( var selectLaser in selectLasers ){
                selectLaser.Update(addZ,addX);
            }
            RedrawSelectLaser();
        }
    }
    if ( Input.GetMouseButtonUp(0) ){
        // Only a hold of at least 0.2 commits. Each laser records AddZ, AddX and AddSize from
        // offsetZ, offsetX and SizeDelta before AddZX, and is then unselected. On any release the
        // laser parameter text refreshes, laser becomes null and all three laser flags are
        // cleared.
        if( laserWidth >= 0.2f ){
            List<TeamEntry> addHs = new List<TeamEntry>();
            if( selectLasers.Count == 0 ){
                foreach( var lp in laser.Lasers.Where(l => l.IsSelected) ){
                    addHs.Add( lp.CreateHistory( EditCommand.AddZ , lp.offsetZ ) );
                    addHs.Add( lp.CreateHistory( EditCommand.AddX , lp.offsetX ) );
                    addHs.Add( lp.CreateHistory( EditCommand.AddSize , lp.SizeDelta ) );
                    lp.AddZX();
                    lp.UnSelect();
                }
                AddHistories(addHs);
                laser.OrderBy();
                laser.Draw();
            }else{
                foreach( var selectLaser in selectLasers ){
                    addHs.Add( selectLaser.CreateHistory( EditCommand.AddZ , selectLaser.offsetZ ) );
                    addHs.Add( selectLaser.CreateHistory( EditCommand.AddX , selectLaser.offsetX ) );
                    selectLaser.AddZX();
                }
                RedrawSelectLaser();
                AddHistories(addHs);
            }
        }
        paramText.UpdateLaserParamText();
        laser = null;
        isPreviewVisible = false; isTrailVisible = false; isShortcutVisible = false;
        
        DragEnd();
    }
    
}

if( isErrorVisible ){		// アートレール（ドラッグ）
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        var addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        var addX = Target.x - selectedLane;
        // Moved and dropped points get the same offset. Every current art rail that contains a
        // selected point is then redrawn.
        foreach( var point in movedPoints ){
            point.Update(addZ,addX);
        }
        foreach( var point in droppedPoints ){
            point.Update(addZ,addX);
        }
        foreach( var ds in CurrentArtRails() ){
            if( ds.Points.Any(p => p.IsSelected) ){
                ReDrawArtRail(ds);
            }
        }
    }
    if ( Input.GetMouseButtonUp(0) ){
        // A short press counts as a click only if isNoteVisible was set on the press, which only
        // the create-mode press below does. With one moved point and zero offset, ChangeArtCurve's
        // entries go to history, and the first art rail holding a selected point is redrawn.
        if( laserWidth < 0.2f && isNoteVisible ){		// moveだが実質upのみ
            var addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
            var addX = Target.x - selectedLane;
            if( movedPoints.Count == 1 && addZ == 0 && addX == 0 ){
                AddHistories(ChangeArtCurve(movedPoints.First()));
                foreach( var ds in CurrentArtRails() ){
                    if( ds.Points.Any(p => p.IsSelected) ){
                        ReDrawArtRail(ds);
                        break;
                    }
                }
            }
        }else{
            // Otherwise, each moved and dropped point records AddZ and AddX with dn. dn is the
            // point's index in DoPoints for its belongs and belongsId, read before AddZX; IndexOf
            // gives -1 for a point not in that list. Rails with a selected point are redrawn after
            // the histories are stored.
            List<TeamEntry> addHs = new List<TeamEntry>();
            foreach( var point in movedPoints ){
                int dn = DoPoints(point.belongs,point.belongsId).IndexOf(point);
                addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ , 0f, false , dn ) );
                addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX , 0f, false , dn ) );
                point.AddZX();
            }
            foreach( var point in droppedPoints ){
                int dn = DoPoints(point.belongs,point.belongsId).IndexOf(point);
                addHs.Add( point.CreateHistory( EditCommand.AddZ , point.offsetZ , 0f, false , dn ) );
                addHs.Add( point.CreateHistory( EditCommand.AddX , point.offsetX , 0f, false , dn ) );
                point.AddZX();
            }
            AddHistories(addHs);
            foreach( var ds in CurrentArtRails() ){
                if( ds.Points.Any(p => p.IsSelected) ){
                    ReDrawArtRail(ds);
                }
            }
        }
        isNoteVisible = false;
        isErrorVisible = false;
        DragEnd();
    }
}else if( isLocked ){		// イベント
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        int addZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        int addX = Target.x - selectedLane;
        // Events get both offsets while dragging. On release only an AddZ entry is recorded, and
        // SetValue receives IsNoBar for each moved event.
        foreach( var evt in events.Where(e => e.IsSelected) ){
            evt.Update(addZ,addX);
            evt.SetPosition();
        }
    }
    if ( Input.GetMouseButtonUp(0) ){
        if( laserWidth < 0.2f ){
            // A short press in create mode opens the console for the first selected event, passing
            // false, when its belongs is BelongsCode500, BelongsCode501 or BelongsCode502.
            if( editUI.ModeCreate() ){
                Edit.Event selectingEvt = events.FirstOrDefault(e => e.IsSelected);
                if( selectingEvt.belongs == Edit.BelongsCodes.BelongsCode500 || selectingEvt.belongs == Edit.BelongsCodes.BelongsCode501 || selectingEvt.belongs == Edit.BelongsCodes.BelongsCode502 ){
                    console.EventOpen(selectingEvt,false);
                }
            }
        }else{
            List<TeamEntry> addHs = new List<TeamEntry>();
            foreach( var evt in events.Where(e => e.IsSelected) ){
                addHs.Add( evt.CreateHistory( EditCommand.AddZ , evt.offsetZ ) );
                evt.AddZX();
                evt.SetPosition();
                evt.SetValue(IsNoBar(evt));
            }
            AddHistories(addHs);
        }
        
        isLocked = false;
        DragEnd();
    }
}else if( isPlaying ){	// del
    laserWidth += Time.deltaTime;
    if ( Target.onChange ){
        int touchZ = Mathf.Clamp( Target.z, 0 , MAX_FIELD_Z ) - laneCount;
        int touchX = Target.x - selectedLane;
        // The offsets go to the trace stored in del when the press began on it. On release,
        // del.DragEnd runs only after a hold of at least 0.2, but the drag flag is always cleared.
        del.DragUpdate(touchZ, touchX);
    }
    if ( Input.GetMouseButtonUp(0) ){
        if( laserWidth >= 0.2f ){
            del.DragEnd();
        }
        isPlaying = false;
        DragEnd();
    }
}else if( isLaneVisible ){		// レンジ選択
    // In range mode before barSelecting, the bar-select area is repositioned every frame with
    // false. On release it is set with true, isLaneVisible is cleared and barSelecting is raised.
    // The next range-mode press then calls BarSelectDestroy.
    if( editUI.ModeRange() && !barSelecting ){	// レンジ選択中に枠をドラッグで小節選択へ移行
        if ( Input.GetMouseButtonUp(0) ){
            SetBarSelectAreaTransform(true);
            isLaneVisible = false;
            barSelecting = true;
        }else{
            SetBarSelectAreaTransform(false);
        }
    }else{
        if ( Input.GetMouseButtonUp(0) ){
            isLaneVisible = false;
            
            // The box is read from the four corners of selectorLine and floored to integers.
            // Example: corner Z values 3.7 and 10.2 give areaZMin 3 and areaZMax 10. Lasers, notes
            // and points include areaZMax, while items and events exclude it, so an item at z 10
            // is left out.
            Vector3[] areaPositions = new Vector3[4];
            selectorLine.GetPositions(areaPositions);
            int areaZMin = (int)Mathf.FloorToInt(areaPositions.Min(v => v.z));
            int areaZMax = (int)Mathf.FloorToInt(areaPositions.Max(v => v.z));
            int areaXMin = (int)Mathf.FloorToInt(areaPositions.Min(v => v.x));
            int areaXMax = (int)Mathf.FloorToInt(areaPositions.Max(v => v.x));
            
            // Lasers from every lane with z in range are gathered, but only when items are not
            // currently selected.
            if( editUI.ModeLaser() && !itemSelecting ){	// 範囲選択レーザー
                List<Edit.Laser> areaLasers = new List<Edit.Laser>();
                foreach( var lanes in lasers ){
                    foreach( var areaLaser in lanes.Lasers.Where(l => areaZMin <= l.z && l.z <= areaZMax).ToList() ){
                        areaLasers.Add(areaLaser);
                    }
                }
                if( areaLasers.Count != 0 ){
                    SelectLasers(areaLasers);
                }
                paramText.UpdateLaserParamText();
            }else if( editUI.ModeItem() && !laserSelecting ){	// 範囲選択アイテム
                // Items must also pass Appear(), and the result is kept in selectedItems before
                // SelectItems is called.
                selectedItems = GetCurrentItems().Where(it => areaZMin <= it.z && it.z < areaZMax && it.Appear() ).ToList();
                if( selectedItems.Count != 0 ){
                    SelectItems(selectedItems);
                }
                paramText.UpdateItemParamText();
            }else if( editUI.ModeNote() ){		//範囲選択ノート
                // Notes are picked by Z alone, and the preview note is re-enabled afterwards.
                List<Edit.Note> areaNotes = notes.Where(n => areaZMin <= n.z && n.z <= areaZMax).ToList();
                if( areaNotes.Count != 0 ){
                    SelectNotes(areaNotes);
                }
                paramText.UpdateFieldParamText();
                editTarget.ActivatePreviewNote(true);
            }else if( editUI.ModeDerection() ){
                // In this mode, art rail points are selected when CanArtRailEdit holds. Otherwise
                // events are range-selected, but only in the BPM, SSpeed, Warp or ExtraBarLine
                // modes.
                if( CanArtRailEdit() ){		//範囲選択アートレールポイント
                    List<Edit.Point> areaPoints = new List<Edit.Point>();
                    foreach( var ds in CurrentArtRails() ){
                        areaPoints.AddRange( ds.Points.Where(p => areaZMin <= p.z && p.z <= areaZMax).ToList() );
                    }
                    if( areaPoints.Count != 0 ){
                        SelectPoints(areaPoints);
                    }
                }else if( editUI.ModeBPM() || editUI.ModeSSpeed() || editUI.ModeWarp() || editUI.ModeExtraBarLine() ){	// 範囲選択演出イベント（BPM、加速、ワープ、追加バーライン）
                    List<Edit.Event> areaEvents = events.Where(e => areaZMin <= e.z && e.z < areaZMax).ToList();
                    if( areaEvents.Count != 0 ){
                        SelectEvents(areaEvents);
                    }
                }
            }else if( editUI.ModeField() ){
                // In field mode, visible points are taken from the current field, the current
                // rail, or, in free mode, any visible EditObject selected one by one. The second
                // field side in both-side mode, or the alpha and beta rails in three-rail mode,
                // are added after. Free mode raises pointSelecting and plays the select sound only
                // if something was selected.
                List<Edit.Point> areaPoints = new List<Edit.Point>();
                if( editUI.ModeFieldEdit() ){	// 範囲選択フィールドポイント
                    areaPoints = CurrentFieldPoints().Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear() ).ToList();
                    if( areaPoints.Count != 0 ){
                        SelectPoints(areaPoints);
                    }
                }else if( fieldModeCtrl.ModeRail() != -1 ){	// 範囲選択レールポイント
                    areaPoints = CurrentRailPoints().Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear() ).ToList();
                    if( areaPoints.Count != 0 ){
                        SelectPoints(areaPoints);
                    }
                }else if( fieldModeCtrl.ModeFree() ){	// 範囲選択アイテム
                    Debug.Log($"add select point[{editObjects.Count(p => p.Appear())}]");
                    bool addPoint = false;
                    foreach( var eo in editObjects.Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear()).ToList() ){
                        eo.Select();
                        addPoint = true;
                    }
                    if( addPoint ){
                        pointSelecting = true;
                        PlaySE(SoundEffect.Select);
                    }
                }
                if( editUI.ModeFieldEdit() && editUI.ModeBothSide() ){ // 範囲選択フィールドポイント（両レーン編集モードなら）
                    areaPoints = AnotherFieldPoints().Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear()).ToList();
                    if( areaPoints.Count != 0 ){
                        SelectPoints(areaPoints);
                    }
                }else if( fieldModeCtrl.ModeRail() != -1 && editUI.Mode3Rails() ){	// 範囲選択レールポイント（3レール編集モードなら）
                    var alphaPoints = AlphaRailPoints().Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear()).ToList();
                    if( alphaPoints.Count != 0 ){
                        SelectPoints(alphaPoints);
                    }
                    var betaPoints = BetaRailPoints().Where(p => areaZMin <= p.z && p.z <= areaZMax && p.Appear()).ToList();
                    if( betaPoints.Count != 0 ){
                        SelectPoints(betaPoints);
                    }
                }
                paramText.UpdateFieldParamText();
            }
            // 処理を終えて削除
            Destroy(selectionMarker);
        }else if( Target.onChange ){
            // レンジ選択の変更を反映
            Vector3 mtpos = selectorLine.GetPosition(0);
            // While the box is dragged, corner 0 stays at the anchor, corner 2 sits at the target,
            // and corners 1 and 3 mix their coordinates, all at height 1.25. Example: anchor x 2,
            // z 5 and target x 6, z 9 give corners (2, 9), (6, 9) and (6, 5).
            Vector3 ttpos = targetObj.transform.position;
            Vector3 bxpos = new Vector3(mtpos.x,1.25f,ttpos.z);
            Vector3 crpos = new Vector3(ttpos.x,1.25f,ttpos.z);
            Vector3 cupos = new Vector3(ttpos.x,1.25f,mtpos.z);
            selectorLine.SetPosition(1, bxpos);
            selectorLine.SetPosition(2, crpos);
            selectorLine.SetPosition(3, cupos);
        }
    }
}else if( editUI.ModeNote() && Target.onChange && modeRail != 24 && modeRail != 25 ){
    // レンジ選択中の場合は通過レーンの判定をしてはいけない
    UpdateNearBelongs();
}

// left is 1 when the primary button went down this frame, 2 when only the secondary did, and 0
// when neither did, since FirstOrDefault returns 0 on no match. Example: only the secondary button
// pressed makes i = 2 the first match.
int left = Enumerable.Range(1, 2).FirstOrDefault(i => Input.GetMouseButtonDown(i - 1));

// フィールド之エディタ〜♪
if( left != 0 && PointerNotOnGUI() ){
    // Every mode except note mode is handled in this chain, where the first matching mode wins;
    // note mode is handled in the else branch.
    if(!editUI.ModeNote()) {
        
        // フィールド
        if ( editUI.ModeField() ) {
            // In field-edit mode, the press acts on the first selected point, on the current side
            // or else on the other side in both-side mode, whatever lies under the pointer. In
            // other field modes it uses the rail point under targetObj.
            Edit.Point selectingPoint = null;
            if( editUI.ModeFieldEdit() ){
                if( CurrentFieldPoints().Any(p => p.IsSelected) ){
                     selectingPoint = CurrentFieldPoints().First(p => p.IsSelected);
                }else if( AnotherFieldPoints().Any(p => p.IsSelected) && editUI.ModeBothSide() ){
                    selectingPoint = AnotherFieldPoints().First(p => p.IsSelected);
                }else{
                    selectingPoint = null;
                }
            }else{
                selectingPoint = FindRailPoint(targetObj.transform);
            }
            if( left == 2 ){		// rightClicked / Delete pointPrefab
                if( selectingPoint != null ){
                    // A field point's Delete entry is created after DeleteFieldPoint runs. In
                    // both-side mode the matching point on the other side is deleted too, and both
                    // entries go into one batch.
                    if( selectingPoint.IsField() ){
                        List<TeamEntry> addHs = new List<TeamEntry>();
                        DeleteFieldPoint(selectingPoint);
                        addHs.Add( selectingPoint.CreateHistory( EditCommand.Delete ) );
                        if( editUI.ModeBothSide() ){
                            List<Edit.Point> anothers = AnotherFieldPoints();
                            if( anothers.Any(ap => ap.Match(selectingPoint)) ){
                                Edit.Point removePoint = anothers.FirstOrDefault(ap => ap.Match(selectingPoint));
                                DeleteFieldPoint(removePoint);
                                addHs.Add( removePoint.CreateHistory( EditCommand.Delete ) );
                            }
                        }
                        AddHistories(addHs);
                        isDirty = true;
                    }else if( selectingPoint.IsRail() ){
                        AddHistories(DeleteClickRailPoint(selectingPoint));
                    }
                }
            } else {
                
                // With points selected, Ctrl alone toggles the clicked point. A plain press on a
                // point sets isBarVisible and drags the whole selection, first replacing the
                // selection if that point was not in it. A press on empty ground opens a range box
                // and keeps the old selection only while Ctrl is held.
                if( pointSelecting ){
                    // 範囲選択中のセレクト処理
                    if( GetKeyOnlyControl() && selectingPoint != null ) {
                        // pointを選択に追加する
                        if( selectingPoint.IsSelected ) {
                            UnSelectPoint(selectingPoint);
                        }else{
                            SelectPoint(selectingPoint);
                        }
                    }else if( selectingPoint != null ) {
                        // pointが選択下にあれば他の選択を解除してドラッグ準備
                        isBarVisible = true;
                        if( selectingPoint.IsSelected ) {
                            DragBegin();
                        }else{
                            UnSelectPoints();
                            SelectPoint(selectingPoint);
                            DragBegin();
                        }
                    }else{
                        // 範囲選択
                        if( !GetKeyControl() ){
                            UnSelectPoints();
                        }
                        CreateMultiSelector();
                    }
                }else{
                    // With nothing selected, a point under the pointer is selected and dragged
                    // unless a field drag is already running. On empty ground, outside create mode
                    // a range box opens. In create mode a field or rail point is inserted at the
                    // target only while fewer than two points are selected; with modeRail -1 the
                    // rail case logs a failure instead.
                    if( selectingPoint != null ){
                        // pointが選択下にあれば他の選択を解除してドラッグ準備
                        if( !isBarVisible ){
                            SelectPoint(selectingPoint);
                            isBarVisible = true;
                            DragBegin();
                        }
                    }else{
                        if( selectingPoint == null ){
                            if( !editUI.ModeCreate() ){
                                CreateMultiSelector();
                            }else if( editUI.ModeFieldEdit() ){
                                if( CurrentFieldPoints().Count(p => p.IsSelected) < 2 ){
                                    // Create Field Edge-Point
                                    InsertFieldPoint(Target.z, Target.x);
                                    isDirty = true;
                                }
                            }else{
                                if( modeRail == -1 ){
                                    PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTMODERAIL);
                                }else if( CurrentRailPoints().Count(p => p.IsSelected) < 2 ){
                                    // Create RAIL-Edge-Point
                                    InsertRailPoint(Target.z, Target.x);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        // アイテム
        else if( editUI.ModeItem() && !editUI.ModeLaser() ){
            // A secondary press on an item records its Delete entry first, then deletes it,
            // removes it from editObjects and plays the delete sound.
            Edit.Item selectingItem = FindItem(targetObj.transform);
            if( left == 2 && selectingItem != null ){		// 削除
                AddHistory( selectingItem.CreateHistory(EditCommand.Delete) );
                selectingItem.Delete(GetItemList(selectingItem));
                editObjects.Remove(selectingItem);
                PlaySE(SoundEffect.Delete);
            }else if( left == 1 && itemSelecting ){
                if( GetKeyOnlyControl() && selectingItem != null ){		// 複数選択
                    if( selectingItem.IsSelected ) {
                        UnSelectItem(selectingItem);
                    }else{
                        SelectItem(selectingItem);
                    }
                    paramText.UpdateItemParamText();
                }else if( selectingItem != null ){		// 新規選択
                    isLaserVisible = true;
                    if( selectingItem.IsSelected ) {
                        DragBegin();
                    }else{
                        UnSelectItems();
                        SelectItem(selectingItem);
                        DragBegin();
                        paramText.UpdateItemParamText();
                    }
                    
                }else{		// 範囲選択
                    if( !GetKeyControl() ){
                        UnSelectItems();
                    }
                    CreateMultiSelector();
                }
                
            }else if( selectingItem != null ){
                if( !isLaserVisible ){
                    SelectItem(selectingItem);
                    isLaserVisible = true;
                    DragBegin();
                    paramText.UpdateItemParamText();
                }
            }else if( selectingItem == null ){
                
                // On empty ground in create mode, flick mode creates with either button:
                // BelongsCode410 for primary, BelongsCode411 for secondary. Outside flick mode
                // only primary creates, and free item mode logs a failure instead. Outside create
                // mode a primary press opens a range box.
                if( editUI.ModeCreate() ){
                    if( editUI.ModeFlick() ){
                        int itemk = Edit.BelongsCodes.BelongsCode410;
                        if( left == 1 ){
                            itemk = Edit.BelongsCodes.BelongsCode410;
                        }else if( left == 2 ){
                            itemk = Edit.BelongsCodes.BelongsCode411;
                        }
                        Edit.Item createFlick = new Edit.Item(0, 0, 100, 0, null, 0, 0, 100, 1, 0);
                        AddHistory( CreateItem(itemk) );
                    }else if( left == 1 && itemModeCtrl.ModeFree() ){
                        PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTMODEITEM);
                    }else if( left == 1 ){
                        AddHistory( CreateItem() );
                    }
                }else if( left == 1 ){
                    CreateMultiSelector();
                }
            }
        }
        
        // アートレール
        else if( CanArtRailEdit() ){
            Edit.Point artPoint = PointArtObjFindByTarget(targetObj.transform);
            if( artPoint != null ){
                // A secondary press on a point slices the art rail there when Shift is held, and
                // otherwise deletes the point with history.
                if( left == 2 ){
                    if( GetKeyShift() ){
                        SliceArtRailPoint(artPoint);
                    }else{
                        AddHistories(DeleteArtRailPoint(artPoint));
                    }
                }else if( left == 1 ){
                    // In create mode, Shift merges rails at the point. A plain create-mode press
                    // selects the point (alone, if it was not selected) and drags with both
                    // isNoteVisible and isErrorVisible, which enables click-to-curve on release.
                    // Outside create mode, Ctrl toggles, and a plain press drags with
                    // isErrorVisible only, so its short release commits instead of curving.
                    if( editUI.ModeCreate() && GetKeyShift() ){
                        MergeArtRail(artPoint);
                    }else if( editUI.ModeCreate() ){
                        if( !artPoint.IsSelected ){
                            UnSelectArtRailAll();
                            SelectArtRailPoint(artPoint);
                        }
                        isNoteVisible = true;
                        isErrorVisible = true;
                        DragBegin();
                    }else if( GetKeyOnlyControl() ){
                        if( artPoint.IsSelected ){
                            UnSelectArtRail(artPoint);
                        }else{
                            SelectArtRailPoint(artPoint);
                        }
                    }else{
                        if( !artPoint.IsSelected ){
                            UnSelectArtRailAll();
                            SelectArtRailPoint(artPoint);
                        }
                        isErrorVisible = true;
                        DragBegin();
                    }
                }
            }else{
                // On empty ground, a secondary press clears the art selection. In create mode,
                // InsertArtRailPoint runs when artPointSelecting is set, and CreateArtRailPoint
                // otherwise. In other modes the selection is cleared and a range box opens.
                if( left == 2 ){
                    UnSelectArtRailAll();
                }else if( editUI.ModeCreate() ){
                    if( artPointSelecting ){
                        InsertArtRailPoint(Target.z, Target.x);
                    }else{
                        CreateArtRailPoint(Target.z, Target.x);
                    }
                }else{
                    UnSelectArtRailAll();
                    CreateMultiSelector();
                }
            }
        }
        
        // 演出イベント
        else if( editUI.ModeDerection() ){
            if( editUI.ModeEventNote() ){
                // The event acted on is the first one matching MatchesEventTarget. A secondary
                // press deletes through DeleteEventNote using Target.z, not the matched event
                // object.
                Edit.Event selectingEvent = events.FirstOrDefault(MatchesEventTarget);
                if( left == 2 ){
                    if( selectingEvent != null ){
                        DeleteEventNote(Target.z);
                    }
                }else if( eventSelecting ){
                    // With events selected, Ctrl toggles, and a plain press on an event starts an
                    // isLocked drag. On empty ground the selection is always cleared before the
                    // range box, with no Ctrl exception.
                    if( GetKeyOnlyControl() && selectingEvent != null ){	// 複数選択
                        if( selectingEvent.IsSelected ) {
                            UnSelectEvent(selectingEvent);
                        }else{
                            SelectEvent(selectingEvent);
                        }
                    }else if( selectingEvent != null ){		// 新規選択
                        isLocked = true;
                        if( selectingEvent.IsSelected ) {
                            DragBegin();
                        }else{
                            UnSelectEvents();
                            SelectEvent(selectingEvent);
                            DragBegin();
                        }
                    }else{		// 範囲選択
                        UnSelectEvents();
                        CreateMultiSelector();
                    }
                }else if( selectingEvent != null ){
                    if( !isLocked ){
                        SelectEvent(selectingEvent);
                        isLocked = true;
                        DragBegin();
                    }
                }else if( selectingEvent == null ){
                    // On empty ground, BelongsCode510 and BelongsCode520 call MoveEventNote in any
                    // mode, since they are checked before ModeCreate. Outside create mode a range
                    // box opens. In create mode, BelongsCode503 is inserted with
                    // SetEventParams(..., true) and no console; other kinds are inserted and
                    // opened in the console as new.
                    int tz = Target.z;
                    int creatingBelongs = CurrentEventBelongs();
                    if( creatingBelongs == Edit.BelongsCodes.BelongsCode510 || creatingBelongs == Edit.BelongsCodes.BelongsCode520 ){
                        MoveEventNote(tz, creatingBelongs);
                    }else if( !editUI.ModeCreate() ){		// 範囲選択
                        CreateMultiSelector();
                    }else if( creatingBelongs == Edit.BelongsCodes.BelongsCode503 ){		// 事前設定付き生成
                        Edit.Event addBarLine = InsertEventNote(tz, 100, creatingBelongs);
                        SetEventParams(addBarLine, true);
                    }else{		// それ以外は事前設定なし生成
                        Edit.Event createNearEvent = InsertEventNote(tz, 100, creatingBelongs);
                        console.EventOpen(createNearEvent, true);
                    }
                }
            }else if( editUI.ModeTrace() ){
                // A primary press on a trace that is neither locked nor hidden starts an isPlaying
                // drag: the trace's own DragBegin runs and the trace is kept in del. A missing,
                // locked or hidden trace is ignored.
                if( left == 1 ){
                    Trace clickTraces = traceCtrl.GetTraces(Target.z, Target.x);
                    if( clickTraces != null && !clickTraces.locked && clickTraces.view ){
                        isPlaying = true;
                        DragBegin();
                        clickTraces.DragBegin();
                        del = clickTraces;
                    }
                }
            }
        }
        
        // レーザー
        else if( editUI.ModeLaser() && Physics.Raycast( ray, out hit, 3000) ){
            Edit.Laser selectingLaser = FindLaserPoint(targetObj.transform);
            // A secondary press on a laser point stores the entries returned by
            // DeleteNewLaserPoint.
            if( left == 2 && selectingLaser != null ){		// 削除
                
                AddHistories(DeleteNewLaserPoint(selectingLaser));
                
            }else if( !editUI.ModeCreate() ){		// シーンモード
                
                // Outside create mode, lasers follow the toggle, drag or range rules, and the
                // range path clears the selection first.
                if( GetKeyOnlyControl() && selectingLaser != null ){		// 複数選択
                    if( selectingLaser.IsSelected ) {
                        UnSelectLaser(selectingLaser);
                    }else{
                        SelectLaser(selectingLaser);
                        paramText.UpdateLaserParamText();
                    }
                }else if( selectingLaser != null ){		// 新規選択
                    isPreviewVisible = true;
                    if( selectingLaser.IsSelected ) {
                        DragBegin();
                    }else{
                        UnSelectLasers();
                        SelectLaser(selectingLaser);
                        paramText.UpdateLaserParamText();
                        DragBegin();
                    }
                }else if( selectingLaser == null ){		// 範囲選択
                    UnSelectLasers();
                    paramText.UpdateLaserParamText();
                    CreateMultiSelector();
                }
                
            }else if( laserSelecting ){
                
                // In create mode, a press while lasers are selected only clears that selection.
                UnSelectLasers();
                
            }else if( left == 1 && selectingLaser != null ){	// サイズ操作
                
                // A primary press on a laser point picks the drag kind by where it lands: exactly
                // at x - size sets isTrailVisible, exactly at x + size sets isShortcutVisible, and
                // anywhere else moves. Example: x 4 with size 2 resizes from Target.x 2 or 6 and
                // moves from 4. In every case laser is set through FindEditLaser.
                isPreviewVisible = true;
                if( selectingLaser.x - selectingLaser.size == Target.x ){
                    selectingLaser.Select();
                    laser = FindEditLaser(selectingLaser);
                    DragBegin();
                    isTrailVisible = true;
                }else if( selectingLaser.x + selectingLaser.size == Target.x ){
                    selectingLaser.Select();
                    laser = FindEditLaser(selectingLaser);
                    DragBegin();
                    isShortcutVisible = true;
                }else{
                    selectingLaser.Select();
                    laser = FindEditLaser(selectingLaser);
                    DragBegin();
                }
                
            }else if( left == 1 && selectingLaser == null ){	// 作成
                
                //　レーザーラインをクリックでイージングポイント作成
                if( hit.collider.gameObject.name == "EditLaserLane" ){
                    // A hit on a collider named "EditLaserLane" inserts into the EditLaser
                    // component found two parents above it; any other hit creates a new laser at
                    // the target. hit.collider is present because Raycast returned true.
                    EditLaser efLaser = hit.collider.gameObject.transform.parent.gameObject.transform.parent.gameObject.GetComponent<EditLaser>();
                    InsertNewLaserPoint(efLaser,Target.z, Target.x);
                }else{
                    CreateNewLaser(Target.z, Target.x);
                }
                
            }
            
        }
        
        // レンジ範囲選択之エディタ♪
        else if( editUI.ModeRange() ){
            // A range-mode press destroys an existing bar selection. Otherwise, if no cursorMarker
            // exists, it opens a new box by setting isLaneVisible.
            if( barSelecting ){
                BarSelectDestroy();
            }else if( cursorMarker == null ){		// 小節選択開始
                isLaneVisible = true;
                InitBarSelectArea();
            }
        }
        
    }else{
        
        if( editUI.ModeNote() ){
            // 拡張ノート
            Edit.Note selectingNote = null;
            // Both flags are cleared on every note-mode press, so values from an earlier press
            // cannot affect this press's release.
            isCurveVisible = false;
            isSideVisible = false;
            // A note matched at the target is preferred, and a note ending at the target is the
            // fallback.
            if( notes.Any(MatchesNoteTarget) ){
                selectingNote = notes.First(IsNoteOnTarget);
            }else if( notes.Any(EndsAtTarget) ){
                selectingNote = notes.First(EndsOnTarget);
            }
            
            if( left == 2 ){		// 削除
                if( selectingNote != null ){
                    List<TeamEntry> addHs = new List<TeamEntry>();
                    // For a note with a Child, the child's Delete and the note's DeleteParent are
                    // recorded, and the child leaves notes and editObjects before the note does. A
                    // plain note records a single Delete. All entries are built before the objects
                    // are removed.
                    if( selectingNote.Child != null ){
                        addHs.Add( selectingNote.Child.CreateHistory( EditCommand.Delete ) );
                        addHs.Add( selectingNote.CreateHistory( EditCommand.DeleteParent ) );
                        notes.Remove(selectingNote.Child);
                        editObjects.Remove(selectingNote.Child);
                    }else{
                        addHs.Add( selectingNote.CreateHistory( EditCommand.Delete ) );
                    }
                    selectingNote.Delete();
                    notes.Remove(selectingNote);
                    editObjects.Remove(selectingNote);
                    AddHistories(addHs);
                    PlaySE(SoundEffect.Delete);
                }else if( noteSelecting ){
                    // A secondary press on empty ground clears the note selection if there is one.
                    UnSelectNotes();
                }
            }else if( noteSelecting ){		// シーンモード
                // With notes selected, Ctrl toggles, and a plain press drags the selection through
                // LongDragBegin. A press on empty ground clears the selection, opens a range box
                // and hides the preview note.
                if( GetKeyOnlyControl() && selectingNote != null ){		// 複数選択
                    if( selectingNote.IsSelected ) {
                        UnSelectNote(selectingNote);
                    }else{
                        SelectNote(selectingNote);
                    }
                }else if( selectingNote != null ){		// 新規選択
                    if( selectingNote.IsSelected ) {
                        LongDragBegin();
                    }else{
                        UnSelectNotes();
                        SelectNote(selectingNote);
                        LongDragBegin();
                    }
                }else if( selectingNote == null ){		// 範囲選択
                    UnSelectNotes();
                    CreateMultiSelector();
                    editTarget.ActivatePreviewNote(false);
                }
            }else if( selectingNote != null ){
                // Shift in create mode on a note with no Child that is not itself a child converts
                // it for a long-note drag. Otherwise the note is selected and dragged unless a
                // note drag is already running.
                if( GetKeyShift() && selectingNote.Child == null && !selectingNote.IsChild && editUI.ModeCreate() ){
                    SingleToLongNoteDrag( selectingNote );	// 通常ノートを選択してシフト押しながらドラッグ開始で長押し生成
                    LongDragBegin();
                }else if( !isItemVisible ){
                    SelectNote(selectingNote);
                    LongDragBegin();
                }
            }else if( selectingNote == null ){
                // Outside create mode, empty ground opens a range box and hides the preview note.
                // In create mode nothing happens if a note already starts at the target. Otherwise
                // Shift clears the selection, creates a long note and drags it, and a plain press
                // creates a single note.
                if( !editUI.ModeCreate() ){		// シーンモード
                    CreateMultiSelector();
                    editTarget.ActivatePreviewNote(false);
                }else if( !notes.Any( MatchesNoteStart ) ){		// 追加モード、選択解除中
                    if( GetKeyShift() ){		// ロングノーツの作成
                        UnSelectNotes();
                        CreateLongNote(Target.z);
                        LongDragBegin();
                    }else{	// 通常ノーツの作成
                        CreateSingleNote(Target.z);
                    }
                }
            }
        }
        
    }
    
}

// While a range box is open or any drag runs, the camera's CursorOutControl runs and every
// keyboard shortcut below is skipped for the frame.
if( isLaneVisible || AnyDraging() ) {
    editorCamera.CursorOutControl();
}else if( editUI.ModeNote() ){
    
    // 拡張ノートオペレーション
    if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
        // Unmodified arrows move the selected notes by direction. With only Ctrl held: C copies, D
        // deletes, X copies then deletes, and V pastes at Target.z. N and M paste with the flag
        // true and a diff of 3 or 6.
        if( Input.GetKeyDown(KeyCode.UpArrow) ){
            MoveNotes("UP");
        }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
            MoveNotes("DOWN");
        }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
            MoveNotes("LEFT");
        }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
            MoveNotes("RIGHT");
        }
    }else if( GetKeyOnlyControl() ){
        if( Input.GetKeyDown(KeyCode.C) ){
            CopyNotes();
        }else if( Input.GetKeyDown(KeyCode.D) ){
            DeleteNotes();
        }else if( Input.GetKeyDown(KeyCode.X) ){
            CopyNotes();
            DeleteNotes();
        }else if( Input.GetKeyDown(KeyCode.V) ){
            PasteNotes(Target.z, false);
        }else if( Input.GetKeyDown(KeyCode.N) ){
            int diff = 3;
            PasteNotes(Target.z, true, diff);
        }else if( Input.GetKeyDown(KeyCode.M) ){
            int diff = 6;
            PasteNotes(Target.z, true, diff);
        }
    }
    
}else if( editUI.ModeField() ){
    // Field shortcuts: unmodified arrows move points. With only Ctrl held: C, D and X copy, delete
    // and cut, V pastes at Target.z, and N mirrors with Target.x. M mirrors with 0 while points
    // are selected and otherwise pastes with the flag true.
    if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
        if( Input.GetKeyDown(KeyCode.UpArrow) ){
            MovePoints("UP");
        }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
            MovePoints("DOWN");
        }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
            MovePoints("LEFT");
        }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
            MovePoints("RIGHT");
        }
    }else if( GetKeyOnlyControl() ){
        if( Input.GetKeyDown(KeyCode.C) ){
            CopyPoints();
        }else if( Input.GetKeyDown(KeyCode.D) ){
            DeleteSelectingPoints();
        }else if( Input.GetKeyDown(KeyCode.X) ){
            CopyPoints();
            DeleteSelectingPoints();
        }else if( Input.GetKeyDown(KeyCode.V) ){
            PastePoints(Target.z,false);
        }else if( Input.GetKeyDown(KeyCode.N) ){
            MirrorPoints(Target.x);
        }else if( Input.GetKeyDown(KeyCode.M) ){
            if( pointSelecting ){
                MirrorPoints(0);
            }else{
                PastePoints(Target.z,true);
            }
        }
    }
    
    
}else if( CanArtRailEdit() ){
    
    // The current art rail is deactivated on the frame Alt goes down and reactivated on the frame
    // it comes up.
    if( GetKeyDownAlt() ){
        SetActiveCurrentArtRail(false);
    }else if( GetKeyUpAlt() ){
        SetActiveCurrentArtRail(true);
    }
    
    if( artPointSelecting ){
        if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
            if( Input.GetKeyDown(KeyCode.UpArrow) ){
                MoveArtRailPoint("UP");
            }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
                MoveArtRailPoint("DOWN");
            }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
                MoveArtRailPoint("LEFT");
            }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
                MoveArtRailPoint("RIGHT");
            }
        }else if( GetKeyOnlyControl() ){
            // Ctrl+A outside create mode calls QuickAllSelectArtRail when movedPoints has entries
            // and droppedPoints is empty. It calls QuickAllUnSelectArtRail when both have entries,
            // and does nothing otherwise.
            if( Input.GetKeyDown(KeyCode.A) ){
                if( !editUI.ModeCreate() && movedPoints.Count > 0 && droppedPoints.Count == 0 ){
                    QuickAllSelectArtRail();
                }else if( !editUI.ModeCreate() && movedPoints.Count > 0 && droppedPoints.Count > 0 ){
                    QuickAllUnSelectArtRail();
                }
            }else if( Input.GetKeyDown(KeyCode.C) ){
                // C copies with false and X with true; D deletes the art rail; M and N mirror with
                // 0 and with Target.x.
                CopyArtRail(false);
            }else if( Input.GetKeyDown(KeyCode.D) ){
                DeleteArtRail();
            }else if( Input.GetKeyDown(KeyCode.X) ){
                CopyArtRail(true);
            }else if( Input.GetKeyDown(KeyCode.M) ){
                MirrorArtPoints(0);
            }else if( Input.GetKeyDown(KeyCode.N) ){
                MirrorArtPoints(Target.x);
            }
        }
    }
    // Paste is available whenever something has been copied, whether or not a point is selected;
    // with points selected, M mirrors them instead of pasting.
    if( GetKeyOnlyControl() && artRailsCache.Count > 0 ){
        // The art selection is cleared before pasting.
        if( Input.GetKeyDown(KeyCode.V) ){
            UnSelectArtRailAll();
            PasteArtRail(false);
        }else if( Input.GetKeyDown(KeyCode.M) && !artPointSelecting ){
            UnSelectArtRailAll();
            PasteArtRail(true);
        }
    }
}else if( editUI.ModeLaser() ){
    // レーザー関連オペレーション
    if( laserSelecting ){
        // Laser shortcuts apply only while lasers are selected: arrows move them, and with only
        // Ctrl held, C copies, X copies with true, and D stores the entries from
        // DeleteSelectLaser. M and N mirror with 0 and Target.x.
        if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
            if( Input.GetKeyDown(KeyCode.UpArrow) ){
                MoveLasers("UP");
            }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
                MoveLasers("DOWN");
            }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
                MoveLasers("LEFT");
            }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
                MoveLasers("RIGHT");
            }
        }else if( GetKeyOnlyControl() ){
            if( Input.GetKeyDown(KeyCode.C) ){
                CopyLasers();
            }else if( Input.GetKeyDown(KeyCode.D) ){
                AddHistories( DeleteSelectLaser() );
            }else if( Input.GetKeyDown(KeyCode.X) ){
                CopyLasers(true);
            }else if( Input.GetKeyDown(KeyCode.M) ){
                MirrorLaserPoints(0);
            }else if( Input.GetKeyDown(KeyCode.N) ){
                MirrorLaserPoints(Target.x);
            }
        }
    }else if( GetKeyOnlyControl() ){
        // Without a laser selection, Ctrl+V pastes and Ctrl+M pastes with true, each after
        // clearing the selection.
        if( Input.GetKeyDown(KeyCode.V) ){
            UnSelectLasers();
            PasteLasers();
        }else if( Input.GetKeyDown(KeyCode.M) ){
            UnSelectLasers();
            PasteLasers(true);
        }
    }
    
}else if( editUI.ModeItem() && itemSelecting ){
    // アイテムオペレーション
    if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
        if( Input.GetKeyDown(KeyCode.UpArrow) ){
            MoveItems("UP");
        }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
            MoveItems("DOWN");
        }else if( Input.GetKeyDown(KeyCode.LeftArrow) ){
            MoveItems("LEFT");
        }else if( Input.GetKeyDown(KeyCode.RightArrow) ){
            MoveItems("RIGHT");
        }
    }else if( GetKeyOnlyControl() ){
        // With items selected and only Ctrl held: A selects all, C copies then unselects, X cuts,
        // D deletes, N and M mirror with Target.x and 0, and G calls GrowUpItems. Each action
        // refreshes the item parameter text.
        if( Input.GetKeyDown(KeyCode.A) ){
            SelectAllItems();
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.C) ){
            CopyItems();
            UnSelectItems();
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.X) ){
            CutItems();
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.D) ){
            DeleteItems();
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.N) ){
            MirrorItems(Target.x);
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.M) ){
            MirrorItems(0);
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.G) ){
            GrowUpItems();
            paramText.UpdateItemParamText();
        }
    }
}else if( editUI.ModeItem() && !editUI.ModeCreate() ){
    // アイテム貼り付け
    if( GetKeyControl() ){
        // This branch is reached only when no item is selected, since the branch above takes the
        // selected case, and only outside create mode. V pastes at the target, and M pastes with
        // the flag true.
        if( Input.GetKeyDown(KeyCode.V) ){
            PasteItems(Target.z, Target.x);
            paramText.UpdateItemParamText();
        }else if( Input.GetKeyDown(KeyCode.M) ){
            PasteItems(Target.z, Target.x, true);
            paramText.UpdateItemParamText();
        }
    }
}else if( editUI.ModeDerection() ){
    // 演出イベント
    if( editUI.ModeBPM() || editUI.ModeSSpeed() || editUI.ModeWarp() || editUI.ModeExtraBarLine() ){
        // Event shortcuts exist only in the BPM, SSpeed, Warp and ExtraBarLine modes: Up and Down
        // move events, and Ctrl gives copy, delete, cut and paste at Target.z.
        if( GetKeyAlt() == false && GetKeyControl() == false && GetKeyShift() == false ){
            if( Input.GetKeyDown(KeyCode.UpArrow) ){
                MoveEvents("UP");
            }else if( Input.GetKeyDown(KeyCode.DownArrow) ){
                MoveEvents("DOWN");
            }
        }else if( GetKeyOnlyControl() ){
            if( Input.GetKeyDown(KeyCode.C) ){
                CopyEvents();
            }else if( Input.GetKeyDown(KeyCode.D) ){
                DeleteSelectingEvents();
            }else if( Input.GetKeyDown(KeyCode.X) ){
                CopyEvents();
                DeleteSelectingEvents();
            }else if( Input.GetKeyDown(KeyCode.V) ){
                PasteEvents(Target.z);
            }
        }
    }
}



// Redraw requests are served after all input handling. isEditing forces a full ReDrawField("LOAD")
// in place of the per-side redraws.
if( isEditing ){		// フィールドリロード実行
    ReDrawField("LOAD");
}else{	// フィールド再描画実行
    // Each flagged side is redrawn, and ReMeshField runs once per frame when isDirty is set.
    // Example: with isSelecting, endPointPlaced and isDirty all set, LEFT is redrawn without
    // remeshing because endPointPlaced is still true; isSelecting is then cleared, so RIGHT is
    // redrawn and remeshed. With one side flagged, that side remeshes.
    if( isSelecting ){
        ReDrawCurrentField("LEFT");
        if( isDirty && !endPointPlaced ){
            ReMeshField();
        }
        isSelecting = false;
    }
    if( endPointPlaced ){
        ReDrawCurrentField("RIGHT");
        if( isDirty && !isSelecting ){
            ReMeshField();
        }
        endPointPlaced = false;
    }
}
// Every rail slot from 0 to RAILS - 1 whose railEnabled flag was raised this frame or earlier is
// redrawn.
for( int ri = 0; ri < RAILS; ri++ ){	// レール再描画実行
    if( railEnabled[ri] ){
        RedrawRail(ri);
    }
}
// AfterPastePoints runs on every frame in which copiedPoints is non-empty.
if( copiedPoints.Count != 0 ){
    AfterPastePoints();
}

// Autosave needs a positive interval, a positive file limit and a non-empty current path. The
// countdown keeps running while the edit directory is missing, so the save happens on the first
// frame the directory exists once the interval has passed.
if(KANGEKI.AUTOSAVE_INTERVAL > 0 && KANGEKI.AUTOSAVE_MAXFILE > 0 && currentKngkPath != ""){
    autosaveInterval -= Time.deltaTime;
    if( autosaveInterval < 0f && Directory.Exists(KANGEKI.editDirectory) ){
        string autoDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");			// 自動保存する日時
        string currentFilename = Path.GetFileNameWithoutExtension(currentKngkPath);		// 編集中のファイル名
        // The name is the fixed prefix, the local time as yyyyMMddHHmmss, and the edited file's
        // name. Because the fixed-width time comes straight after the same prefix, sorting the
        // names puts older saves first.
        string autoFilename = "Autosave-"+autoDateTime+"-"+currentFilename+".kngk";		// 自動保存ファイル名
        string autoPath = Path.Combine(KANGEKI.editDirectory, autoFilename);			// 自動保存ファイルの保存パス
        SaveToJson0400(autoPath);
        string[] saveFiles = Directory.GetFiles(KANGEKI.editDirectory, "Autosave-*.kngk");
        // The count covers every autosave in the directory, whatever file it came from, and at
        // most one file is removed per save. Example: a limit of 5 with six files after this save
        // deletes the first name in sorted order, leaving five. The countdown then restarts from
        // AUTOSAVE_INTERVAL.
        if( saveFiles.Length > KANGEKI.AUTOSAVE_MAXFILE ){
            Array.Sort(saveFiles);		// 自動保存ファイルが最大保存数を超えたら削除
            File.Delete(saveFiles[0]);
        }
        PrintLog( EditLog.MessageKey.AUTOSAVE_SUCCESS, autoFilename );
        autosaveInterval = KANGEKI.AUTOSAVE_INTERVAL;		// 自動保存
    }
}

// Debug aid: L logs Target.z and the camera's local Z.
if( Input.GetKeyDown(KeyCode.L) ){		// EmptyEditTargetの位置情報
    Debug.Log($"Target.z[{Target.z}] eCamera.z[{editorCamera.transform.localPosition.z}]");
}

}catch(Exception ex){
    
    // 例外を捕捉
    UnityEngine.Debug.Log(string.Format("type[{0}] StackTrace[{1}]", ex.GetType(), ex.StackTrace));

    // .PDBで、スタックトレースの最後のエントリの原因を見つける。 
    foreach( StackFrame sf in new StackTrace(ex,true).GetFrames() ){
        if( sf.GetFileLineNumber() == 0 )continue;
        string filename = Path.GetFileNameWithoutExtension(sf.GetFileName());
        string lineNumber = sf.GetFileLineNumber().ToString();		// 例外場所の行数

        // フレーム（メソッド）情報
        int iframe = sf.ToString().IndexOf(" ");
        // frameName is the frame's text up to its first space.
        string frameName = sf.ToString().Substring(0,iframe);
        PrintLog( EditLog.MessageKey.EXCEPTION_DETAIL, ex.GetType().ToString() );
        PrintLog( EditLog.MessageKey.EXCEPTION_DETAIL2, $"{filename}:{lineNumber}:{frameName}()" );
        break;
    }

    // The full exception is logged as an error at the end, whether or not a frame with a line
    // number was found.
    UnityEngine.Debug.LogError(ex);
}
}
}
