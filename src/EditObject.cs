/*
 * Holds every editable value of a chart object together with its on-screen marker and lane mesh,
 * which concrete subclasses create and delete. Readers take positions and size through GetZ, GetX,
 * GetSize and GetBelongs, which add the staged drag values to the stored ones, while the Add and
 * Set mutators change the stored values directly. Every mutator ends in Update(true), which by
 * default only raises NeedsRedraw and can be overridden to redraw. CreateHistory and CreateAction
 * turn a command into an undo entry; for creation and deletion they also replay the object's state
 * as steps from a freshly built blank object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// State shared by every object of the chart editor (side, rail and art points, events, notes,
/// items and lasers). Positions are in ticks (48 per beat) on z and in field units on x. A drag
/// only stages its offsets in offsetZ, offsetX and BelongsOffset; AddZX commits them.
/// </summary>
public abstract class EditObject
{
    // Values the constructors give an object before the editor sets them.
    protected const int DefaultY = 1;
    protected const int DefaultCurve = 1;
    protected const int DefaultSpeed = 100;
    protected const int DefaultSize = 100;
    protected const int DefaultWidth = 100;
    protected const int DefaultHeight = 100;

    /// <summary>
    /// Each instance gets a new id when constructed; CreateHistory stores it as the key of the undo
    /// entry.
    /// </summary>
    public Guid id = Guid.NewGuid();
    /// <summary>Id of the group the object hangs from: art rail, laser or the head of a long note.</summary>
    public Guid belongsId;
    /// <summary>
    /// Code of the side, lane, rail or kind the object belongs to; the Is tests and MirrorBelongs
    /// below read it by numeric range.
    /// </summary>
    public int belongs;
    public int z;
    public int x;
    public int y;
    /// <summary>
    /// Drag displacement added by GetZ and GetX; Update(addZ, addX) overwrites it and AddZX folds
    /// it into z and x and zeroes it. BelongsOffset is added by GetBelongs in the same way.
    /// </summary>
    public int offsetZ;
    public int offsetX;
    public int BelongsOffset;
    public bool line;
    public bool guard;
    public int curve;
    public int relativeX;
    public int width;
    public int height;
    public int rotation;
    public int speed;
    public int upperX;
    public int type;
    public int size;
    /// <summary>
    /// Staged size change set by UpdateSize and added by GetSize; size itself is left as it is.
    /// </summary>
    public int SizeDelta;
    public int level;
    public int horming;
    public bool ignoreBpm;
    public bool ignoreSSpeed;
    public bool ex;
    /// <summary>
    /// Child copy parameters, with the children2, child2 and grand fields as a second set of the
    /// same shape. AddStateActions records these as their full value rather than as a difference
    /// from a blank object.
    /// </summary>
    public int children;
    public int childZ;
    public int childX;
    public int childSpeed;
    public int childUpperX;
    public int childSize;
    public int childEaseZ;
    public int childEaseX;
    public int children2;
    public int child2Z;
    public int child2X;
    public int child2Speed;
    public int child2UpperX;
    public int child2Size;
    public int grandEaseZ;
    public int grandEaseX;
    /// <summary>
    /// Each entry is recorded by AddStateActions as four commands: value, begin, duration and ease.
    /// </summary>
    public List<Edit.Item.ExtraParam> extra = new List<Edit.Item.ExtraParam>();
    /// <summary>
    /// The marker made by CreatePointCube; CubeView is its EditNote, fetched once there and used by
    /// Scale, SetPointColor, Select and UnSelect.
    /// </summary>
    public GameObject pointCube;
    public EditNote CubeView;
    /// <summary>
    /// Mesh drawn by DrawOneFieldLane; LanePoints holds world points of the lane drawn from this
    /// point and is emptied by DeleteLane.
    /// </summary>
    public GameObject LaneObject;
    public List<Vector3> LanePoints = new List<Vector3>();
    public bool IsSelected;
    /// <summary>
    /// Raised by every mutator through Update(true).
    /// </summary>
    public bool NeedsRedraw;
    public bool isCurveCube;
    public bool lastGuard;
    /// <summary>
    /// IsArtRail and IsArtField return true only when this is set.
    /// </summary>
    public bool art;

    public int GetZ()
    {
        // For example z 96 with a staged offsetZ of 48 gives 144, both during the drag and after
        // AddZX commits it.
        return z + offsetZ;
    }
    public int GetX()
    {
        return x + offsetX;
    }
    public int GetSize()
    {
        return size + SizeDelta;
    }
    public int GetBelongs()
    {
        return belongs + BelongsOffset;
    }

    /// <summary>
    /// The base only records the flag; subclasses can override it to react to each change.
    /// </summary>
    public virtual void Update(bool b)
    {
        NeedsRedraw = b;
    }
    public void Update()
    {
        Update(true);
    }
    /// <summary>
    /// Stages a drag: the offsets are the whole displacement since the drag began, not a step.
    /// </summary>
    public void Update(int addZ, int addX)
    {
        // The offsets are replaced, not added: two calls with (48, 0) still leave offsetZ at 48.
        offsetZ = addZ;
        offsetX = addX;
        Update(true);
    }
    public virtual void AddZX()
    {
        // Commits the drag: z 96 with offsetZ 48 becomes z 144 with offset 0, so GetZ returns the
        // same value before and after.
        z += offsetZ;
        x += offsetX;
        offsetZ = 0;
        offsetX = 0;
        Update(true);
    }
    public virtual void UpdateSize(int size)
    {
        SizeDelta = size;
        Update(true);
    }

    public virtual void CreatePointCube(GameObject prefab)
    {
        // Asks the subclass to delete any earlier marker first, so that a repeated call does not
        // leave a stale marker behind.
        DeletePointCube();
        pointCube = UnityEngine.Object.Instantiate(prefab);
        CubeView = pointCube.GetComponent<EditNote>();
        // Placed with GetZ and GetX, so a drag in progress shows at its staged position.
        PositionPointCube();
    }
    public virtual void PositionPointCube()
    {
        pointCube.transform.position = Field.GetPosition(GetZ(), GetX());
    }
    public abstract void DeletePointCube();
    public virtual void DeleteLane()
    {
        // Unity's bool test on the object is false for a destroyed or missing mesh, so a second
        // call does no harm; LanePoints is reset either way.
        if (LaneObject)
        {
            UnityEngine.Object.Destroy(LaneObject);
        }
        LanePoints = new List<Vector3>();
    }
    public abstract void Delete();
    public virtual void Activate(bool b)
    {
        if (pointCube)
        {
            pointCube.SetActive(b);
        }
    }
    /// <summary>Only objects whose marker is shown can be picked by a range selection.</summary>
    public bool Appear()
    {
        // Uses activeSelf, so a marker switched on itself counts even when a parent object is
        // inactive.
        return pointCube && pointCube.activeSelf;
    }
    public void Scale(float scale)
    {
        // CubeView is set only by CreatePointCube, so these calls need the marker to exist first.
        CubeView.SetScale(scale);
    }
    public void SetPointColor(Color color)
    {
        CubeView.InitNoteColor(color, false);
    }
    public void DrawText(string text)
    {
        // Needs a TextMesh component on the marker.
        pointCube.GetComponent<TextMesh>().text = text;
    }

    public virtual void Select()
    {
        IsSelected = true;
        CubeView.Select();
    }
    public virtual void UnSelect()
    {
        IsSelected = false;
        CubeView.UnSelect();
    }

    /// <summary>The point at the same z on the other side or on the other rails of a group.</summary>
    public bool Match(EditObject other)
    {
        // Compares effective z, so a staged drag is taken into account.
        return GetZ() == other.GetZ();
    }
    public bool IsField()
    {
        // Field sides are the two codes 100 and 101; rails run from 200 to 225 inclusive.
        return belongs == Edit.BelongsCodes.BelongsCode100 || belongs == Edit.BelongsCodes.BelongsCode101;
    }
    public bool IsRail()
    {
        return Edit.BelongsCodes.BelongsCode200 <= belongs && belongs <= Edit.BelongsCodes.BelongsCode225;
    }
    public bool IsPoint()
    {
        // Points run from 100 up to, but not including, BelongsPudding.
        return Edit.BelongsCodes.BelongsCode100 <= belongs && belongs < Edit.BelongsCodes.BelongsPudding;
    }
    public bool IsArtRail()
    {
        // Art rails are art objects with codes from 300 up; art objects below 300 count as art
        // field points.
        return art && Edit.BelongsCodes.BelongsCode300 <= belongs;
    }
    public bool IsArtField()
    {
        return art && belongs < Edit.BelongsCodes.BelongsCode300;
    }
    public void SetArt(bool b = true)
    {
        art = b;
        Update(true);
    }

    /// <summary>
    /// Left and right swap sides; lanes and rails are mirrored inside their group of three, so
    /// lane 1 and lane 3 change places and lane 2 stays.
    /// </summary>
    public int MirrorBelongs()
    {
        return MirrorBelongs(3);
    }
    /// <summary>The same as MirrorBelongs, mirrored inside groups of six lanes.</summary>
    public int Mirror6Belongs()
    {
        return MirrorBelongs(6);
    }
    private int MirrorBelongs(int group)
    {
        // The sides and the pair Lane0 and Side simply swap.
        if (belongs == Edit.BelongsCodes.BelongsCode100) return Edit.BelongsCodes.BelongsCode101;
        if (belongs == Edit.BelongsCodes.BelongsCode101) return Edit.BelongsCodes.BelongsCode100;
        if (belongs == Edit.BelongsCodes.BelongsLane0) return Edit.BelongsCodes.BelongsSide;
        if (belongs == Edit.BelongsCodes.BelongsSide) return Edit.BelongsCodes.BelongsLane0;
        int first;
        if (Edit.BelongsCodes.BelongsLane1 <= belongs && belongs <= Edit.BelongsCodes.BelongsLane24)
        {
            first = Edit.BelongsCodes.BelongsLane1;
        }
        else if (Edit.BelongsCodes.BelongsCode200 <= belongs && belongs <= Edit.BelongsCodes.BelongsCode223)
        {
            first = Edit.BelongsCodes.BelongsCode200;
        }
        else
        {
            return belongs;
        }
        // Reads belongs, not GetBelongs, so a staged BelongsOffset is ignored. The index counts
        // from the first code of the range; with groups of three, 200 becomes 202, 201 stays 201
        // and 205 becomes 203. With groups of six, 201 becomes 204. Codes above 223, such as 224
        // and 225, reach the else branch and come back unchanged.
        int index = (belongs - first) % group;
        return belongs - index + (group - 1 - index);
    }

    /// <summary>
    /// These mutators change the stored value itself, not the staged offsets, and each raises
    /// NeedsRedraw.
    /// </summary>
    public virtual void AddZ(int value)
    {
        z += value;
        Update(true);
    }
    public virtual void AddX(int value)
    {
        x += value;
        Update(true);
    }
    public void AddY(int value)
    {
        y += value;
        Update(true);
    }
    public virtual void AddSpeed(int value)
    {
        speed += value;
        Update(true);
    }
    public void AddUpperX(int value)
    {
        upperX += value;
        Update(true);
    }
    public void AddRelativeX(int value)
    {
        relativeX += value;
        Update(true);
    }
    public void AddRotation(int value)
    {
        rotation += value;
        Update(true);
    }
    public void AddType(int value)
    {
        type += value;
        Update(true);
    }
    public void AddHorming(int value)
    {
        horming += value;
        Update(true);
    }
    public void AddSize(int value)
    {
        size += value;
        Update(true);
    }
    public void AddLevel(int value)
    {
        level += value;
        Update(true);
    }
    /// <summary>
    /// Changes belongs directly; BelongsOffset is left untouched.
    /// </summary>
    public void AddBelongs(int value)
    {
        belongs += value;
        Update(true);
    }
    public void AddChildren(int value)
    {
        children += value;
        Update(true);
    }
    public void AddChildZ(int value)
    {
        childZ += value;
        Update(true);
    }
    public void AddChildX(int value)
    {
        childX += value;
        Update(true);
    }
    public void AddChildSpeed(int value)
    {
        childSpeed += value;
        Update(true);
    }
    public void AddChildUpperX(int value)
    {
        childUpperX += value;
        Update(true);
    }
    public void AddChildSize(int value)
    {
        childSize += value;
        Update(true);
    }
    public void AddGrandChildren(int value)
    {
        children2 += value;
        Update(true);
    }
    public void AddGrandZ(int value)
    {
        child2Z += value;
        Update(true);
    }
    public void AddGrandX(int value)
    {
        child2X += value;
        Update(true);
    }
    public void AddGrandSpeed(int value)
    {
        child2Speed += value;
        Update(true);
    }
    public void AddGrandUpperX(int value)
    {
        child2UpperX += value;
        Update(true);
    }
    public void AddGrandSize(int value)
    {
        child2Size += value;
        Update(true);
    }

    public void SetZ(int value)
    {
        z = value;
        Update(true);
    }
    public void SetX(int value)
    {
        x = value;
        Update(true);
    }
    public void SetY(int value)
    {
        y = value;
        Update(true);
    }
    public void SetSpeed(int value)
    {
        speed = value;
        Update(true);
    }
    public void SetUpperX(int value)
    {
        upperX = value;
        Update(true);
    }
    public void SetRelativeX(int value)
    {
        relativeX = value;
        Update(true);
    }
    public void SetRotation(int value)
    {
        rotation = value;
        Update(true);
    }
    public void SetType(int value)
    {
        type = value;
        Update(true);
    }
    public void SetHorming(int value)
    {
        horming = value;
        Update(true);
    }
    public void SetSize(int value)
    {
        size = value;
        Update(true);
    }
    public void SetLevel(int value)
    {
        level = value;
        Update(true);
    }
    public void SetChildren(int value)
    {
        children = value;
        Update(true);
    }
    public void SetChildZ(int value)
    {
        childZ = value;
        Update(true);
    }
    public void SetChildX(int value)
    {
        childX = value;
        Update(true);
    }
    public void SetChildSpeed(int value)
    {
        childSpeed = value;
        Update(true);
    }
    public void SetChildUpperX(int value)
    {
        childUpperX = value;
        Update(true);
    }
    public void SetChildSize(int value)
    {
        childSize = value;
        Update(true);
    }
    public void SetGrandChildren(int value)
    {
        children2 = value;
        Update(true);
    }
    public void SetGrandZ(int value)
    {
        child2Z = value;
        Update(true);
    }
    public void SetGrandX(int value)
    {
        child2X = value;
        Update(true);
    }
    public void SetGrandSpeed(int value)
    {
        child2Speed = value;
        Update(true);
    }
    public void SetGrandUpperX(int value)
    {
        child2UpperX = value;
        Update(true);
    }
    public void SetGrandSize(int value)
    {
        child2Size = value;
        Update(true);
    }
    public void SetCurve(int value)
    {
        curve = value;
        Update(true);
    }
    public void SetGard(bool b)
    {
        guard = b;
        Update(true);
    }
    public void SetLine(bool b)
    {
        line = b;
        Update(true);
    }
    public void ToggleLine()
    {
        // Goes through SetLine, so the redraw flag is raised as well.
        SetLine(!line);
    }
    public virtual void SetEX(bool b)
    {
        ex = b;
        Update(true);
    }
    public void SetIgnoreBPM(bool b)
    {
        ignoreBpm = b;
        Update(true);
    }
    public void SetIgnoreSSpeed(bool b)
    {
        ignoreSSpeed = b;
        Update(true);
    }
    public virtual void Mirror(int baseX)
    {
        // Reflects x about baseX: with baseX 50, x 30 becomes 70. relativeX flips sign, while
        // offsetX and belongs stay as they are.
        x = (baseX * 2) - x;
        relativeX = -relativeX;
        Update(true);
    }

    // Only items carry extra params; Edit.Item overrides these, other objects have none to change.
    public virtual void AddEXUpperXValue(int value) { }
    public virtual void AddEXUpperXBegin(int value) { }
    public virtual void AddEXUpperXDuration(int value) { }
    public virtual void AddEXUpperXEase(int value) { }
    public virtual void AddEXSpeedValue(int value) { }
    public virtual void AddEXSpeedBegin(int value) { }
    public virtual void AddEXSpeedDuration(int value) { }
    public virtual void AddEXSpeedEase(int value) { }
    public virtual void AddEXSizeValue(int value) { }
    public virtual void AddEXSizeBegin(int value) { }
    public virtual void AddEXSizeDuration(int value) { }
    public virtual void AddEXSizeEase(int value) { }
    public virtual void AddEXRandomXValue(int value) { }
    public virtual void AddEXRandomXBegin(int value) { }
    public virtual void AddEXRandomXDuration(int value) { }
    public virtual void AddEXRandomXEase(int value) { }

    /// <summary>
    /// Draws the lane from this point to next. A curved point draws the curve from prev through
    /// itself to next and takes over the lane of prev; the first point passes next as prev.
    /// </summary>
    public void DrawOneFieldLane(Edit.Point next, Edit.Point prev, Material material, Color color)
    {
        // Clears this object's own lane first, so redrawing never stacks meshes.
        DeleteLane();
        Lane lane;
        // A curve of 2 or less, or the first point where prev is the same object as next, gives a
        // straight two-point segment from this point to next, each end at its own y.
        if (curve <= 2 || prev == next)
        {
            lane = new Lane(2);
            Vector3 start = Field.GetPosition(GetZ(), GetX());
            LanePoints.Add(start);
            lane.SetPosition(0, start, KANGEKI.EDIT_RAIL_WIDTH, y, false);
            lane.SetPosition(1, Field.GetPosition(next.GetZ(), next.GetX()), KANGEKI.EDIT_RAIL_WIDTH, next.y, false);
        }
        else
        {
            // The curve replaces prev's segment. It samples curve + 1 points from t 0 to 1: curve
            // 4 gives t = 0, 0.25, 0.5, 0.75 and 1. All points use prev.y, and every point but the
            // last goes into prev.LanePoints, while the mesh is kept in this object's LaneObject.
            // The cast requires this object to be an Edit.Point.
            prev.DeleteLane();
            lane = new Lane(curve + 1);
            for (int i = 0; i <= curve; i++)
            {
                Vector3 point = Field.CurvePoints(prev, (Edit.Point)this, next, (float)i / curve);
                lane.SetPosition(i, point, KANGEKI.EDIT_RAIL_WIDTH, prev.y, false);
                if (i != curve) prev.LanePoints.Add(point);
            }
        }
        lane.SetEditMode(true);
        lane.SetMaterial(material);
        lane.SetColor(color);
        lane.SetName("EditFieldLane");
        lane.SetY(1f);
        lane.Render();
        // Kept so that DeleteLane can destroy the mesh later.
        LaneObject = lane.laneMeshs;
    }

    /// <summary>
    /// One undo step for this object: FirstId is the object, SecondId its group, Rank its belongs
    /// and Stage its index in a rail.
    /// </summary>
    public TeamEntry CreateHistory(EditCommand command, int value = 0, float delay = 0f, bool loop = false, int index = 0)
    {
        return CreateHistory(CreateAction(command, value, delay, loop), index);
    }
    public TeamEntry CreateHistory(List<EffectParams> actions, int index = 0)
    {
        // Records id, belongsId and the stored belongs; staged offsets are not part of the entry.
        return new TeamEntry(id, belongsId, belongs, actions, index);
    }
    /// <summary>
    /// Undo and redo re-create an object with the values Field.EditObjectInsert gives it, so a
    /// creation or deletion also records the steps from those values to this object's state. The
    /// head of a long note is marked with CreateParent, so that its end note is linked again.
    /// </summary>
    public List<EffectParams> CreateAction(EditCommand command, int value = 0, float delay = 0f, bool loop = false)
    {
        List<EffectParams> actions = new List<EffectParams>();
        if (command == EditCommand.CreateParent || command == EditCommand.DeleteParent)
        {
            // Both parent commands become a plain Create or Delete followed by a CreateParent
            // marker; DeleteParent is also marked with CreateParent.
            actions.Add(new EffectParams(command == EditCommand.CreateParent ? EditCommand.Create : EditCommand.Delete));
            actions.Add(new EffectParams(EditCommand.CreateParent));
        }
        else
        {
            // Any other command is a single action carrying value, delay and loop unchanged.
            actions.Add(new EffectParams(command, value, delay, loop));
        }
        if (command == EditCommand.Create || command == EditCommand.Delete || command == EditCommand.CreateParent || command == EditCommand.DeleteParent)
        {
            // Only creation and deletion carry the full state, since the object is rebuilt from
            // blank values.
            AddStateActions(actions);
        }
        return actions;
    }
    private void AddStateActions(List<EffectParams> actions)
    {
        // Numeric fields are stored as differences from the blank object: a speed of 120 against a
        // blank speed of 100 records AddSpeed 20, and a difference of zero records nothing.
        EditObject blank = CreateBlank();
        AddStep(actions, EditCommand.AddZ, z - blank.z);
        AddStep(actions, EditCommand.AddX, x - blank.x);
        AddStep(actions, EditCommand.AddY, y - blank.y);
        AddStep(actions, EditCommand.AddSpeed, speed - blank.speed);
        AddStep(actions, EditCommand.AddUpperX, upperX - blank.upperX);
        AddStep(actions, EditCommand.AddRelativeX, relativeX - blank.relativeX);
        AddStep(actions, EditCommand.AddType, type - blank.type);
        AddStep(actions, EditCommand.AddHorming, horming - blank.horming);
        AddStep(actions, EditCommand.AddSize, size - blank.size);
        AddStep(actions, EditCommand.AddLevel, level - blank.level);
        AddStep(actions, EditCommand.AddRotation, rotation - blank.rotation);
        AddStep(actions, EditCommand.AddChildren, children);
        AddStep(actions, EditCommand.AddChildZ, childZ);
        AddStep(actions, EditCommand.AddChildX, childX);
        AddStep(actions, EditCommand.AddChildSpeed, childSpeed);
        AddStep(actions, EditCommand.AddChildUpperX, childUpperX);
        AddStep(actions, EditCommand.AddChildSize, childSize);
        AddStep(actions, EditCommand.AddChildEaseZ, childEaseZ);
        AddStep(actions, EditCommand.AddChildEaseX, childEaseX);
        AddStep(actions, EditCommand.AddGrandChildren, children2);
        AddStep(actions, EditCommand.AddGrandChildZ, child2Z);
        AddStep(actions, EditCommand.AddGrandChildX, child2X);
        AddStep(actions, EditCommand.AddGrandChildSpeed, child2Speed);
        AddStep(actions, EditCommand.AddGrandChildUpperX, child2UpperX);
        AddStep(actions, EditCommand.AddGrandChildSize, child2Size);
        AddStep(actions, EditCommand.AddGrandChildEaseZ, grandEaseZ);
        AddStep(actions, EditCommand.AddGrandChildEaseX, grandEaseX);
        foreach (Edit.Item.ExtraParam param in extra)
        {
            // The four commands of a kind follow each other: Value, Begin, Duration, Ease. Redo
            // applies the random X ones negated.
            EditCommand first = param.ParamType == Edit.ExtraParamType.ExtraUpperX ? EditCommand.AddExtraUpperXValue
                : param.ParamType == Edit.ExtraParamType.ExtraSpeed ? EditCommand.AddExtraSpeedValue
                : param.ParamType == Edit.ExtraParamType.ExtraSize ? EditCommand.AddExtraSizeValue : EditCommand.AddExtraRandomXValue;
            int sign = first == EditCommand.AddExtraRandomXValue ? -1 : 1;
            // For example, a random X value of 30 is recorded as -30.
            actions.Add(new EffectParams(first, param.Value * sign));
            actions.Add(new EffectParams(first + 1, param.Begin * sign));
            actions.Add(new EffectParams(first + 2, param.Duration * sign));
            actions.Add(new EffectParams(first + 3, param.Ease * sign));
        }
        // Flags use the bool slot for their target state; for curve it only carries whether curve
        // differs from 1, not the curve count itself.
        if (curve != blank.curve) actions.Add(new EffectParams(EditCommand.ToggleCurve, 0, 0f, curve != 1));
        if (guard != blank.guard) actions.Add(new EffectParams(EditCommand.ToggleGard, 0, 0f, guard));
        if (line != blank.line) actions.Add(new EffectParams(EditCommand.ToggleLine, 0, 0f, line));
        if (ex != blank.ex) actions.Add(new EffectParams(EditCommand.ToggleEX, 0, 0f, ex));
        if (ignoreBpm != blank.ignoreBpm) actions.Add(new EffectParams(EditCommand.ToggleIgnoreBpm, 0, 0f, ignoreBpm));
        if (ignoreSSpeed != blank.ignoreSSpeed) actions.Add(new EffectParams(EditCommand.ToggleIgnoreSSpeed, 0, 0f, ignoreSSpeed));
    }
    private static void AddStep(List<EffectParams> actions, EditCommand command, int value)
    {
        // Drops zero steps, so an object equal to its blank adds no numeric actions.
        if (value != 0)
        {
            actions.Add(new EffectParams(command, value));
        }
    }
    /// <summary>The object as Field.EditObjectInsert builds it again for this belongs.</summary>
    private EditObject CreateBlank()
    {
        // The checks run in this order, and an object that matches none of the first four is built
        // as an Edit.Item.
        if (this is Edit.Event)
        {
            return new Edit.Event(0, 100, belongs);
        }
        if (this is Edit.Point)
        {
            // The blank point ignores belongs and is the same for every point.
            return new Edit.Point(0, 0, false, true, 1, 1, 0, 0);
        }
        if (this is Edit.Note)
        {
            return new Edit.Note(0, 0f, false, 100, 100, 0, belongs);
        }
        if (this is Edit.Laser)
        {
            Edit.Laser laser = new Edit.Laser(0, 0, 0, 100, belongs);
            // The blank laser's level is forced to 0 after construction.
            laser.level = 0;
            return laser;
        }
        Edit.Item item = new Edit.Item(0, 0, 100, 0, null, belongs, 0, 100, 1, belongs);
        if ((Edit.BelongsCodes.BelongsPudding <= belongs && belongs <= Edit.BelongsCodes.BelongsClover) || (Edit.BelongsCodes.BelongsDonut <= belongs && belongs <= Edit.BelongsCodes.BelongsBlossom))
        {
            // Items with belongs in the Pudding to Clover or Donut to Blossom ranges get a blank
            // type and level of 0.
            item.type = 0;
            item.level = 0;
        }
        return item;
    }
}
