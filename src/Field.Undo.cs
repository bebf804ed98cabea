/*
 * Undoes and redoes edits on the field editor. EditObjectInsert re-creates an editable object from
 * its Guid and numeric category code (belongs), EditObjectRemove takes one away, and UndoAction
 * reverses a single property edit. The code ranges select the object kind: 100–199 field points,
 * 200–299 rail points, 300–399 art-rail points grouped by a parent id, 400–449 items, 450 laser
 * points, 500–503 events and 600–799 notes. editObjects is the shared index of live objects:
 * insert adds to it, and both remove and UndoAction look objects up in it by id. Insert and remove
 * handle the same ranges in opposite directions.
 */
using DG.Tweening;
using static Edit;
using OPS.Obfuscator.Attribute;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Builds an object at default values, then overwrites its id with the given Guid so later undo
    /// steps that look it up by id find this same object. bid names the owner (art rail, laser
    /// group or parent note), and index is used only for art points.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void EditObjectInsert(Guid id, int belongs, Guid bid, int index = 0)
    {
        // Field points and rail points share one constructor call at the origin. They are told
        // apart only by the range check below.
        if (belongs >= 100 && belongs < 300)
        {
            Point newPoint = new Point(0, 0, false, true, 1, 1, 0, 0);
            newPoint.id = id;
            newPoint.belongs = belongs;
            // DoPoints(belongs) picks the point list that matches the code, and the point is also
            // registered in editObjects for id lookups.
            this.DoPoints(belongs).Add(newPoint);
            editObjects.Add(newPoint);

            // Codes 100–199 mark the field dirty. 100 also sets isSelecting and 101 sets
            // endPointPlaced; any other code in this range just falls out of the method.
            if (belongs < 200)
            {
                isDirty = true;

                if (belongs == BelongsCodes.BelongsCode100)
                {
                    isSelecting = true;
                    return;
                }

                if (belongs == BelongsCodes.BelongsCode101)
                {
                    endPointPlaced = true;
                    return;
                }
            }
            else
            {
                // Rail codes map to a rail index by subtracting 200, so code 203 redraws rail 3.
                RedrawRail(belongs - 200);
                return;
            }
        }
        else if (belongs >= 300 && belongs < 400)
        {
            // Art points record their owning rail in belongsId and are flagged as art before they
            // go into a lane.
            Point newArtPoint = new Point(0, 0, false, true, 1, 1, 0, 0);
            newArtPoint.id = id;
            newArtPoint.belongs = belongs;
            newArtPoint.belongsId = bid;
            newArtPoint.SetArt(true);

            // If a rail with id bid already exists, the point goes into its lane at index.
            // Otherwise a new rail is created around it.
            if (DoArtRail(belongs, bid).Any(arp => arp.Id == bid))
            {
                List<Point> artLane = DoPoints(belongs, bid);
                // A lane holding a single point keeps that point selected in movedPoints. Going
                // from one point to two unselects the old point, and going from zero to one
                // selects the new one.
                if (artLane.Count == 1)
                {
                    artLane[0].UnSelect();
                    movedPoints.Remove(artLane[0]);
                }
                artLane.Insert(index, newArtPoint);
                editObjects.Add(newArtPoint);
                if (artLane.Count == 1)
                {
                    newArtPoint.Select();
                    movedPoints.Add(newArtPoint);
                }
            }
            else
            {
                // The rail colour comes from the code offset, so code 302 uses artColors[2]. The
                // new rail gets its own empty GameObject, and its first point is not selected
                // here.
                ArtRail newArtRailObj = new ArtRail(artColors[belongs - 300], new GameObject());

                newArtRailObj.Id = bid;
                newArtRailObj.Points.Add(newArtPoint);

                editObjects.Add(newArtPoint);
                DoArtRail(belongs, bid).Add(newArtRailObj);
                return;
            }
        }
        else if (belongs >= 400 && belongs < 450)
        {
            // Belongs2ItemType turns the code into the item type belj, and CreateItem places the
            // new item into the list that DoItems(belongs) returns.
            int belj = this.Belongs2ItemType(belongs);
            Item newItem = new Item(0, 0, 100, 0, null, belj, 0, 100, 1, belongs);
            newItem.id = id;

            this.CreateItem(newItem, belj, this.DoItems(belongs));

            // An item is hidden when the view for its group is off: pudding through clover and
            // their shapes follow viewingPuddings, 410/411 follow viewingFlicks, and donut through
            // blossom follow viewingTapiocas.
            if ((belj == BelongsCodes.BelongsPudding && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsTriangle && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsSquare && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsStar && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsSpade && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsHeart && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsDia && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsClover && !viewingPuddings) ||
                (belj == BelongsCodes.BelongsCode410 && !viewingFlicks) ||
                (belj == BelongsCodes.BelongsCode411 && !viewingFlicks) ||
                (belj == BelongsCodes.BelongsDonut && !viewingTapiocas) ||
                (belj == BelongsCodes.BelongsCrepe && !viewingTapiocas) ||
                (belj == BelongsCodes.BelongsCastella && !viewingTapiocas) ||
                (belj == BelongsCodes.BelongsBlossom && !viewingTapiocas))
            {
                newItem.Activate(false);
            }

            // This check tests belongs, not belj. For the pudding and donut groups, type and level
            // are reset to 0; every other item is left as CreateItem built it.
            if ((belongs >= BelongsCodes.BelongsPudding && belongs <= BelongsCodes.BelongsClover) ||
                (belongs >= BelongsCodes.BelongsDonut && belongs <= BelongsCodes.BelongsBlossom))
            {
                newItem.type = 0;
                newItem.level = 0;
                return;
            }
            else
            {
                return;
            }
        }
        else if (belongs == BelongsCodes.BelongsCode450)
        {
            // Laser points are grouped into EditLaser objects keyed by laserId. If a group for bid
            // exists, the new laser is appended to it through DoLaser.
            if (lasers.Any(lo => lo.laserId == bid))
            {
                EditLaser editLaser = DoLaser(id, belongs, bid);
                Laser newLaser = new Laser(0, 0, 0, 100, belongs);

                newLaser.id = id;
                newLaser.belongsId = bid;
                newLaser.level = 0;

                editLaser.Lasers.Add(newLaser);

                editObjects.Add(newLaser);

                if (!viewingLasers)
                {
                    editLaser.Activate(false);
                }
            }
            else
            {
                // With no matching group, a new one is instantiated from laserPointPrefab, given
                // the id bid, initialised with a one-element list and added to lasers. In both
                // branches it is hidden while viewingLasers is false.
                EditLaser editLaser = Instantiate<GameObject>(laserPointPrefab).GetComponent<EditLaser>();

                editLaser.laserId = bid;

                Laser newLaser = new Laser(0, 0, 0, 100, belongs);

                newLaser.id = id;
                newLaser.belongsId = bid;
                newLaser.level = 0;

                List<Laser> La = new List<Laser>();
                La.Add(newLaser);

                editObjects.Add(newLaser);

                editLaser.Init(La);

                lasers.Add(editLaser);

                if (!viewingLasers)
                {
                    editLaser.Activate(false);
                }
            }

            return;
        }
        else if (belongs == BelongsCodes.BelongsCode500 || belongs == BelongsCodes.BelongsCode501
            || belongs == BelongsCodes.BelongsCode502 || belongs == BelongsCodes.BelongsCode503)
        {
            // Events are created by InsertEventNote with the fixed arguments 0 and 100 plus the
            // code. The returned object's id is then replaced before it is stored in events and
            // editObjects.
            Edit.Event obj = this.InsertEventNote(0, 100, belongs);
            obj.id = id;
            this.events.Add(obj);

            editObjects.Add(obj);
            return;
        }
        else if (belongs >= 600 && belongs < 800)
        {
            // A note with a non-NULLID owner is a child (end) note: it gets the end-note prefab
            // and IsChild is set. Otherwise it gets the normal note prefab.
            Edit.Note note = new Edit.Note(0, 0f, false, 100, 100, 0, belongs);
            note.id = id;
            note.belongsId = bid;
            notes.Add(note);
            editObjects.Add(note);
            if (bid != NULLID)
            {
                this.InitEndNotePrefab(note);
                note.IsChild = true;
                return;
            }
            else
            {
                this.InitNotePrefab(note, false);
                return;
            }
        }
    }

    /// <summary>
    /// Mirror of EditObjectInsert, removing an object together with its scene representation. The
    /// id must name an object in editObjects with the same code, or nothing happens.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void EditObjectRemove(Guid id, int belongs, Guid bid, int index = 0)
    {
        // The guard returns early for unknown ids, for ids stored under a different code, and for
        // codes outside the handled ranges. No branch below runs for such input.
        if (!editObjects.Any(eo => eo.id == id && eo.belongs == belongs &&
        ((eo.belongs >= 100 && eo.belongs < 200) ||
        (eo.belongs >= 200 && eo.belongs < 300) ||
        (eo.belongs >= 300 && eo.belongs < 400) ||
        (eo.belongs >= 400 && eo.belongs < 450) ||
        (eo.belongs == BelongsCodes.BelongsCode450) ||
        (eo.belongs == BelongsCodes.BelongsCode500 || eo.belongs == BelongsCodes.BelongsCode501 || eo.belongs == BelongsCodes.BelongsCode502 || eo.belongs == BelongsCodes.BelongsCode503) ||
        (eo.belongs >= 600 && eo.belongs < 800))))
        {
            return;
        }

        if (belongs >= 100 && belongs < 200)
        {
            // DeleteFieldPoint does the removal of a field point, and the field is marked dirty
            // just as on insert.
            Point point = this.DoPoint(id, belongs);

            this.DeleteFieldPoint(point);
            isDirty = true;
            return;
        }
        else if (belongs >= 200 && belongs < 300)
        {
            // The passed index is replaced by the point's actual position in the rail. Only
            // interior points are removed: the first point, the last point, or a point that is not
            // found (index -1) leaves the rail unchanged.
            var rails = DoPoints(belongs);
            Point point = DoPoint(id, belongs);
            index = rails.IndexOf(point);

            if (index > 0 && index < rails.Count - 1)
            {
                // Example: on a 4-point rail, removing index 2 uses front = 1 and next = 3. The
                // next point's curve is reset to 1, and front is updated so its segment
                // reconnects.
                Point front = rails[index - 1];
                Point next = rails[index + 1];

                if (next.curve != 1)
                {
                    next.SetCurve(1);
                }

                if (point.IsSelected)
                {
                    // The point is unselected before Delete so that no selection refers to a
                    // destroyed point.
                    UnSelectPoint(point);
                }

                point.Delete();
                front.Update();

                rails.RemoveAt(index);
                editObjects.Remove(point);

                RedrawRail(belongs - 200);
            }
        }
        else if (belongs >= 300 && belongs < 400)
        {
            // Art points are found by index in the lane of rail bid, not by id. The id only has to
            // pass the guard above.
            List<Point> artLane = DoPoints(belongs, bid);

            Point artPoint = artLane[index];
            ArtRail artRailObj = DoRailObj(belongs, bid);

            if (index > 0)
            {
                // The previous point's lane segment led to the removed point, so it is cleared and
                // refreshed.
                artLane[index - 1].DeleteLane();
                artLane[index - 1].Update();
            }

            artPoint.Delete();
            artLane.RemoveAt(index);
            (editObjects).Remove(artPoint);

            // An emptied lane resets the selection state and removes its rail from the rail list
            // entirely.
            if (artLane.Count == 0)
            {
                movedPoints.Clear();
                droppedPoints.Clear();
                artPointSelecting = false;

                DoArtRail(belongs, bid).Remove(artRailObj);
            }
            else if (artLane.Count == 1)
            {
                // With one point left, its lane is cleared. It is reselected only while modeArt
                // equals that rail's colour index (belongs - 300), which restores the single-point
                // selection rule used on insert.
                movedPoints.Clear();
                droppedPoints.Clear();
                artLane[0].DeleteLane();

                if (modeArt == artLane[0].belongs - 300)
                {
                    artLane[0].Select();
                    movedPoints.Add(artLane[0]);
                    artPointSelecting = true;
                }

                ReDrawArtRail(artRailObj);
            }
            else if (artLane.Any(p => p.IsSelected))
            {
                movedPoints.Clear();
                droppedPoints.Clear();
                artPointSelecting = false;

                ReDrawArtRail(artRailObj);
            }
            else
            {
                ReDrawArtRail(artRailObj);
            }

            return;
        }
        else if (belongs >= 400 && belongs < 450)
        {
            Item itemPoint = this.DoItem(id, belongs);
            // The item's cube GameObject is destroyed, and the item is removed from both its list
            // and editObjects.
            Destroy(itemPoint.pointCube);
            this.DoItems(belongs).Remove(itemPoint);
            editObjects.Remove(itemPoint);
            return;
        }
        else if (belongs == BelongsCodes.BelongsCode450)
        {
            if (editObjects.Any(eo => eo.id == id && eo.belongs == belongs))
            {
                // DoLaserPoint finds the laser inside group bid, and DeleteNewLaserPoint takes it
                // out of the scene before it leaves editObjects.
                Laser laserPoint = this.DoLaserPoint(id, belongs, bid);
                this.DeleteNewLaserPoint(laserPoint);
                editObjects.Remove(laserPoint);
            }

            return;
        }
        else if (belongs == BelongsCodes.BelongsCode500 || belongs == BelongsCodes.BelongsCode501
            || belongs == BelongsCodes.BelongsCode502 || belongs == BelongsCodes.BelongsCode503)
        {
            Edit.Event evnt = this.events.FirstOrDefault(el => el.id == id);
            evnt.Delete();
            this.events.Remove(evnt);
            editObjects.Remove(evnt);
            return;
        }
        else if (belongs >= 600 && belongs < 800)
        {
            // A child note's parent lane is cleared first, because that lane leads to the note
            // being deleted.
            Edit.Note note = this.DoNote(id);

            if (note.IsChild)
            {
                note.Parent.DeleteLane();
            }

            this.DeleteNote(note);

            return;
        }
    }

    /// <summary>
    /// Reverses one property edit on the object with the given id. Add commands apply
    /// -action.Level, so an AddZ of 3 is undone by AddZ(-3). Toggle commands set the opposite of
    /// action.Loop. First throws InvalidOperationException if no object has the id.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UndoAction(EffectParams action, Guid id)
    {
        switch (action.Actor)
        {
            case EditCommand.AddZ:
                editObjects.First(eo => eo.id == id).AddZ(-action.Level);
                return;

            case EditCommand.AddX:
                editObjects.First(eo => eo.id == id).AddX(-action.Level);
                return;

            case EditCommand.AddY:
                editObjects.First(eo => eo.id == id).AddY(-action.Level);
                return;

            case EditCommand.AddSpeed:
                editObjects.First(eo => eo.id == id).AddSpeed(-action.Level);
                return;

            case EditCommand.AddUpperX:
                editObjects.First(eo => eo.id == id).AddUpperX(-action.Level);
                return;

            case EditCommand.AddRelativeX:
                editObjects.First(eo => eo.id == id).AddRelativeX(-action.Level);
                return;

            case EditCommand.AddType:
                // Type changes that involve the flick codes 410/411 on either side need a rebuilt
                // view. Example: type 411 undone by Level 1 gives 410, so the object is deleted
                // and re-instantiated through InstantiateItem, and hidden unless flick mode is on.
                EditObject obj = editObjects.First(eo => eo.id == id);

                if (obj.belongs == BelongsCodes.BelongsCode410 || obj.belongs == BelongsCodes.BelongsCode411 ||
                    obj.type - action.Level == BelongsCodes.BelongsCode410 || obj.type - action.Level == BelongsCodes.BelongsCode411)
                {
                    obj.AddType(-action.Level);
                    obj.Delete();
                    this.InstantiateItem(this.DoItem(id, obj.belongs));

                    if (!editUI.ModeFlick())
                        obj.Activate(false);
                }
                else if ((obj.belongs >= BelongsCodes.BelongsPudding && obj.belongs <= BelongsCodes.BelongsClover) ||
                         (obj.belongs >= BelongsCodes.BelongsDonut && obj.belongs <= BelongsCodes.BelongsBlossom))
                {
                    obj.AddType(-action.Level);
                    obj.CubeView.Init(sprites.GetSprite(obj.type, obj.level, obj.ex), obj.type);
                }

                return;

            case EditCommand.AddHorming:
                editObjects.First(eo => eo.id == id).AddHorming(-action.Level);
                return;

            case EditCommand.AddSize:
                editObjects.First(eo => eo.id == id).AddSize(-action.Level);
                return;

            case EditCommand.AddLevel:
                // Level undo refreshes the sprite for the pudding and donut groups, changes only
                // the value for lasers (450), and does nothing for other kinds.
                obj = editObjects.First(eo => eo.id == id);

                if ((obj.belongs >= BelongsCodes.BelongsPudding && obj.belongs <= BelongsCodes.BelongsClover) ||
                    (obj.belongs >= BelongsCodes.BelongsDonut && obj.belongs <= BelongsCodes.BelongsBlossom))
                {
                    obj.AddLevel(-action.Level);
                    obj.CubeView.Init(sprites.GetSprite(obj.type, obj.level, obj.ex), obj.type);
                }
                else if (obj.belongs == BelongsCodes.BelongsCode450)
                {
                    obj.AddLevel(-action.Level);
                }

                return;

            // Child and grandchild properties are reversed the same way as the top-level ones,
            // through their own Add methods.
            case EditCommand.AddChildren:
                editObjects.First(eo => eo.id == id).AddChildren(-action.Level);
                return;

            case EditCommand.AddChildZ:
                editObjects.First(eo => eo.id == id).AddChildZ(-action.Level);
                return;

            case EditCommand.AddChildX:
                editObjects.First(eo => eo.id == id).AddChildX(-action.Level);
                return;

            case EditCommand.AddChildSpeed:
                editObjects.First(eo => eo.id == id).AddChildSpeed(-action.Level);
                return;

            case EditCommand.AddChildUpperX:
                editObjects.First(eo => eo.id == id).AddChildUpperX(-action.Level);
                return;

            case EditCommand.AddChildSize:
                editObjects.First(eo => eo.id == id).AddChildSize(-action.Level);
                return;

            case EditCommand.AddChildEaseZ:
                // The ease offsets are plain fields, so the negated step is added to them
                // directly.
                editObjects.First(eo => eo.id == id).childEaseZ += -action.Level;
                return;

            case EditCommand.AddChildEaseX:
                editObjects.First(eo => eo.id == id).childEaseX += -action.Level;
                return;

            case EditCommand.AddGrandChildren:
                editObjects.First(eo => eo.id == id).AddGrandChildren(-action.Level);
                return;

            case EditCommand.AddGrandChildZ:
                editObjects.First(eo => eo.id == id).AddGrandZ(-action.Level);
                return;

            case EditCommand.AddGrandChildX:
                editObjects.First(eo => eo.id == id).AddGrandX(-action.Level);
                return;

            case EditCommand.AddGrandChildSpeed:
                editObjects.First(eo => eo.id == id).AddGrandSpeed(-action.Level);
                return;

            case EditCommand.AddGrandChildUpperX:
                editObjects.First(eo => eo.id == id).AddGrandUpperX(-action.Level);
                return;

            case EditCommand.AddGrandChildSize:
                editObjects.First(eo => eo.id == id).AddGrandSize(-action.Level);
                return;

            case EditCommand.AddGrandChildEaseZ:
                editObjects.First(eo => eo.id == id).grandEaseZ += -action.Level;
                return;

            case EditCommand.AddGrandChildEaseX:
                editObjects.First(eo => eo.id == id).grandEaseX += -action.Level;
                return;

            // The extra (EX) settings for upper X, speed, size and random X each undo their value,
            // begin, duration and ease separately.
            case EditCommand.AddExtraUpperXValue:
                editObjects.First(eo => eo.id == id).AddEXUpperXValue(-action.Level);
                return;

            case EditCommand.AddExtraUpperXBegin:
                editObjects.First(eo => eo.id == id).AddEXUpperXBegin(-action.Level);
                return;

            case EditCommand.AddExtraUpperXDuration:
                editObjects.First(eo => eo.id == id).AddEXUpperXDuration(-action.Level);
                return;

            case EditCommand.AddExtraUpperXEase:
                editObjects.First(eo => eo.id == id).AddEXUpperXEase(-action.Level);
                return;

            case EditCommand.AddExtraSpeedValue:
                editObjects.First(eo => eo.id == id).AddEXSpeedValue(-action.Level);
                return;

            case EditCommand.AddExtraSpeedBegin:
                editObjects.First(eo => eo.id == id).AddEXSpeedBegin(-action.Level);
                return;

            case EditCommand.AddExtraSpeedDuration:
                editObjects.First(eo => eo.id == id).AddEXSpeedDuration(-action.Level);
                return;

            case EditCommand.AddExtraSpeedEase:
                editObjects.First(eo => eo.id == id).AddEXSpeedEase(-action.Level);
                return;

            case EditCommand.AddExtraSizeValue:
                editObjects.First(eo => eo.id == id).AddEXSizeValue(-action.Level);
                return;

            case EditCommand.AddExtraSizeBegin:
                editObjects.First(eo => eo.id == id).AddEXSizeBegin(-action.Level);
                return;

            case EditCommand.AddExtraSizeDuration:
                editObjects.First(eo => eo.id == id).AddEXSizeDuration(-action.Level);
                return;

            case EditCommand.AddExtraSizeEase:
                editObjects.First(eo => eo.id == id).AddEXSizeEase(-action.Level);
                return;

            case EditCommand.AddExtraRandomXValue:
                editObjects.First(eo => eo.id == id).AddEXRandomXValue(-action.Level);
                return;

            case EditCommand.AddExtraRandomXBegin:
                editObjects.First(eo => eo.id == id).AddEXRandomXBegin(-action.Level);
                return;

            case EditCommand.AddExtraRandomXDuration:
                editObjects.First(eo => eo.id == id).AddEXRandomXDuration(-action.Level);
                return;

            case EditCommand.AddExtraRandomXEase:
                editObjects.First(eo => eo.id == id).AddEXRandomXEase(-action.Level);
                return;

            case EditCommand.ToggleCurve:
                // Undoing a curve toggle sets curve 1 when Loop is true and 5 otherwise. This
                // lookup uses FirstOrDefault, not First.
                editObjects.FirstOrDefault(eo => eo.id == id).SetCurve(action.Loop ? 1 : 5);
                return;

            case EditCommand.ToggleGard:
                editObjects.First(eo => eo.id == id).SetGard(!action.Loop);
                return;

            case EditCommand.ToggleLine:
                editObjects.First(eo => eo.id == id).SetLine(!action.Loop);
                return;

            case EditCommand.ToggleEX:
                editObjects.First(eo => eo.id == id).SetEX(!action.Loop);
                return;

            case EditCommand.ToggleIgnoreBpm:
                editObjects.First(eo => eo.id == id).SetIgnoreBPM(!action.Loop);
                return;

            case EditCommand.AddRotation:
                editObjects.First(eo => eo.id == id).AddRotation(-action.Level);
                return;

            case EditCommand.ToggleIgnoreSSpeed:
                editObjects.First(eo => eo.id == id).SetIgnoreSSpeed(!action.Loop);
                return;

            // Commands without a case here are ignored, so they cannot be undone through this
            // method.
            default:
                return;
        }
    }
}
