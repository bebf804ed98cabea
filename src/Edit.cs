/*
 * Defines the editor's in-memory model of placeable objects: guide points, events, notes, items
 * and lasers, each placed on the field by z and x and shown through an instantiated GameObject.
 * Each object follows the same cycle: a CreatePointCube call builds its cube, Position… methods
 * move that cube with Field.GetPosition, and Delete, DeletePointCube and DeleteLane destroy the
 * cube and any lane mesh. Objects are linked in several ways: notes into parent–child pairs, items
 * into child, grandchild and companion lists, and lasers into owned left and right Points. Edits
 * are staged in offset and delta fields, then folded into z, x, size or belongs by AddZX, which
 * also sets NeedsRedraw so lanes get redrawn. The belongs codes and ExtraParamType ids are plain
 * ints that the rest of the file compares against.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Its body holds only one static lookup table and the nested model types; none of them reads or
/// writes per-instance MonoBehaviour state.
/// </summary>
public class Edit : MonoBehaviour
{
    /// <summary>
    /// Gives display names for twelve belongs codes: the eight shape codes 400–407 and the four
    /// codes 420, 421, 422 and 424. A code with no entry here, such as 410 or any lane code, makes
    /// the indexer throw KeyNotFoundException, so callers with arbitrary codes should use
    /// TryGetValue or ContainsKey.
    /// </summary>
    public static readonly Dictionary<int, string> BelongsName = new Dictionary<int, string>
    {
        { BelongsCodes.BelongsPudding, "Pudding" },
        { BelongsCodes.BelongsTriangle, "Triangle" },
        { BelongsCodes.BelongsSquare, "Square" },
        { BelongsCodes.BelongsStar, "Star" },
        { BelongsCodes.BelongsSpade, "Spade" },
        { BelongsCodes.BelongsHeart, "Heart" },
        { BelongsCodes.BelongsDia, "Dia" },
        { BelongsCodes.BelongsClover, "Clover" },
        { BelongsCodes.BelongsDonut, "Donut" },
        { BelongsCodes.BelongsCrepe, "Crepe" },
        { BelongsCodes.BelongsCastella, "Castella" },
        { BelongsCodes.BelongsBlossom, "Blossom" },
    };

    /// <summary>
    /// The codes are static readonly ints rather than const, so they cannot be used as case labels.
    /// That is why code comparing a belongs value against them, such as Note.Lane, uses if/else
    /// chains instead of a switch.
    /// </summary>
    public class BelongsCodes
    {
        public static readonly int BelongsCode100 = 100;
        public static readonly int BelongsCode101 = 101;
        public static readonly int BelongsCode200 = 200;
        public static readonly int BelongsCode201 = 201;
        public static readonly int BelongsCode202 = 202;
        public static readonly int BelongsCode203 = 203;
        public static readonly int BelongsCode204 = 204;
        public static readonly int BelongsCode205 = 205;
        public static readonly int BelongsCode206 = 206;
        public static readonly int BelongsCode207 = 207;
        public static readonly int BelongsCode208 = 208;
        public static readonly int BelongsCode209 = 209;
        public static readonly int BelongsCode210 = 210;
        public static readonly int BelongsCode211 = 211;
        public static readonly int BelongsCode212 = 212;
        public static readonly int BelongsCode213 = 213;
        public static readonly int BelongsCode214 = 214;
        public static readonly int BelongsCode215 = 215;
        public static readonly int BelongsCode216 = 216;
        public static readonly int BelongsCode217 = 217;
        public static readonly int BelongsCode218 = 218;
        public static readonly int BelongsCode219 = 219;
        public static readonly int BelongsCode220 = 220;
        public static readonly int BelongsCode221 = 221;
        public static readonly int BelongsCode222 = 222;
        public static readonly int BelongsCode223 = 223;
        public static readonly int BelongsCode224 = 224;
        public static readonly int BelongsCode225 = 225;
        public static readonly int BelongsCode300 = 300;
        public static readonly int BelongsCode301 = 301;
        public static readonly int BelongsCode302 = 302;
        public static readonly int BelongsCode303 = 303;
        public static readonly int BelongsCode304 = 304;
        public static readonly int BelongsCode305 = 305;
        public static readonly int BelongsCode306 = 306;
        public static readonly int BelongsCode307 = 307;
        public static readonly int BelongsCode308 = 308;
        public static readonly int BelongsCode309 = 309;
        /// <summary>
        /// The named codes 400–407, 420–422 and 424 are the only ones that appear in BelongsName.
        /// Code 423 is not defined here.
        /// </summary>
        public static readonly int BelongsPudding = 400;
        public static readonly int BelongsTriangle = 401;
        public static readonly int BelongsSquare = 402;
        public static readonly int BelongsStar = 403;
        public static readonly int BelongsSpade = 404;
        public static readonly int BelongsHeart = 405;
        public static readonly int BelongsDia = 406;
        public static readonly int BelongsClover = 407;
        public static readonly int BelongsCode410 = 410;
        public static readonly int BelongsCode411 = 411;
        public static readonly int BelongsDonut = 420;
        public static readonly int BelongsCrepe = 421;
        public static readonly int BelongsCastella = 422;
        public static readonly int BelongsBlossom = 424;
        public static readonly int BelongsCode450 = 450;
        public static readonly int BelongsCode500 = 500;
        public static readonly int BelongsCode501 = 501;
        public static readonly int BelongsCode502 = 502;
        public static readonly int BelongsCode503 = 503;
        public static readonly int BelongsCode504 = 504;
        public static readonly int BelongsCode505 = 505;
        public static readonly int BelongsCode510 = 510;
        public static readonly int BelongsCode520 = 520;
        /// <summary>
        /// Lane codes fall into two ranges. BelongsLane0 is 600 and BelongsSide is 601, while
        /// BelongsLane1 through BelongsLane27 run from 700 up. The numbering is not a fixed offset:
        /// BelongsLane24 is 723, and the next code, 724, is named BelongsLane26. Note.Lane and
        /// Note.LaneToBelongs hold the actual mapping, with lane 25 going to BelongsSide.
        /// </summary>
        public static readonly int BelongsLane0 = 600;
        public static readonly int BelongsSide = 601;
        public static readonly int BelongsLane1 = 700;
        public static readonly int BelongsLane2 = 701;
        public static readonly int BelongsLane3 = 702;
        public static readonly int BelongsLane4 = 703;
        public static readonly int BelongsLane5 = 704;
        public static readonly int BelongsLane6 = 705;
        public static readonly int BelongsLane7 = 706;
        public static readonly int BelongsLane8 = 707;
        public static readonly int BelongsLane9 = 708;
        public static readonly int BelongsLane10 = 709;
        public static readonly int BelongsLane11 = 710;
        public static readonly int BelongsLane12 = 711;
        public static readonly int BelongsLane13 = 712;
        public static readonly int BelongsLane14 = 713;
        public static readonly int BelongsLane15 = 714;
        public static readonly int BelongsLane16 = 715;
        public static readonly int BelongsLane17 = 716;
        public static readonly int BelongsLane18 = 717;
        public static readonly int BelongsLane19 = 718;
        public static readonly int BelongsLane20 = 719;
        public static readonly int BelongsLane21 = 720;
        public static readonly int BelongsLane22 = 721;
        public static readonly int BelongsLane23 = 722;
        public static readonly int BelongsLane24 = 723;
        public static readonly int BelongsLane26 = 724;
        public static readonly int BelongsLane27 = 725;
    }
    /// <summary>
    /// These ids serve as ParamType keys in Item's extra list; GetExtraParam looks entries up by
    /// them and creates an entry when one is missing.
    /// </summary>
    public class ExtraParamType
    {
        public static readonly int ExtraUpperX = 100;
        public static readonly int ExtraSpeed = 110;
        public static readonly int ExtraSize = 120;
        public static readonly int ExtraRandomX = 200;
    }
    /// <summary>
    /// A guide point that can own child points and a list of lane vertices. Laser also uses Point
    /// for its two end markers.
    /// </summary>
    public class Point : Ground
    {
        /// <summary>
        /// Delete and Activate act on the first child only when this list holds exactly one entry;
        /// with zero or several children, they leave child cubes alone.
        /// </summary>
        private List<Point> childPoints;

        public List<Point> ChildPoints
        {
            get
            {
                return childPoints;
            }
            set
            {
                childPoints = value;
            }
        }

        /// <summary>
        /// Every field is set explicitly. This includes the child/child2 counters and offsets
        /// inherited from the base, so a new Point never carries stale values. NeedsRedraw starts
        /// true, so a fresh point is drawn on the next redraw pass.
        /// </summary>
        public Point(int z = 0, int x = 0, bool gard = false, bool line = true, int curve = 1, int y = 1, int relX = 0, int belongs = 0)
        {
            this.belongs = belongs;
            this.z = z;
            this.x = x;
            this.offsetZ = 0;
            this.offsetX = 0;
            this.guard = gard;
            this.line = line;
            this.curve = curve;
            this.y = y;
            this.relativeX = relX;
            this.lastGuard = false;
            this.isCurveCube = false;
            this.IsSelected = false;
            this.NeedsRedraw = true;
            // New empty lists, not shared ones, so adding a child or lane vertex to one point
            // never affects another.
            this.ChildPoints = new List<Point>();
            this.LanePoints = new List<Vector3>();
            this.type = 0;
            this.upperX = 0;
            this.horming = 0;
            this.size = DefaultSize;
            this.level = 0;
            this.speed = DefaultSpeed;
            this.width = DefaultWidth;
            this.height = DefaultHeight;
            this.children = 0;
            this.childZ = 0;
            this.childX = 0;
            this.childUpperX = 0;
            this.childSpeed = 0;
            this.childSize = 0;
            this.children2 = 0;
            this.child2Z = 0;
            this.child2X = 0;
            this.child2UpperX = 0;
            this.child2Speed = 0;
            this.child2Size = 0;
        }
        /// <summary>
        /// Any previous cube is destroyed first, so repeated calls leave only one cube. Scale comes
        /// from Field.currentPointScale when the cube is created; a later change to that value does
        /// not rescale existing cubes.
        /// </summary>
        public override void CreatePointCube(GameObject prefab)
        {
            DeletePointCube();
            this.pointCube = Instantiate(prefab);
            this.CubeView = this.pointCube.GetComponent<EditNote>();
            this.CubeView.SetScale(Field.currentPointScale);
        }
        public override void DeletePointCube()
        {
            if (this.pointCube)
            {
                Destroy(this.pointCube);
            }
        }
        /// <summary>
        /// A single child's cube is destroyed together with this point's cube and lane. The child
        /// Point object itself stays in ChildPoints.
        /// </summary>
        public override void Delete()
        {
            if (this.ChildPoints.Count == 1 && this.ChildPoints[0].pointCube)
            {
                Destroy(this.ChildPoints[0].pointCube);
            }
            DeletePointCube();
            DeleteLane();
        }
        /// <summary>
        /// LanePoints is replaced with a new empty list rather than cleared, so any other holder of
        /// the old list keeps its contents.
        /// </summary>
        public override void DeleteLane()
        {
            if (this.LaneObject != null)
            {
                Destroy(this.LaneObject);
            }
            this.LanePoints = new List<Vector3>();
        }
        /// <summary>
        /// Shows or hides the cube, and also a sole child's cube through that child's own Activate.
        /// </summary>
        public override void Activate(bool b)
        {
            if (this.pointCube)
            {
                this.pointCube.SetActive(b);
            }
            if (this.ChildPoints.Count == 1 && this.ChildPoints[0].pointCube)
            {
                this.ChildPoints[0].Activate(b);
            }
        }
    }
    /// <summary>
    /// A timeline event drawn as a point cube whose x column depends on belongs or speed. Its
    /// EditEvent component must be fetched through Init before Select, UnSelect or SetValue are
    /// used.
    /// </summary>
    public class Event : Point
    {
        private EditEvent behaviour;
        private int order;

        public EditEvent Behaviour
        {
            get
            {
                return behaviour;
            }
            set
            {
                behaviour = value;
            }
        }
        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        /// <summary>
        /// The base constructor runs first with default values, then z, speed and belongs are
        /// overwritten. Because the base sets belongs to 0, the event's belongs is whatever is
        /// passed here.
        /// </summary>
        public Event(int z = 0, int zSpeed = 100, int belongs = 0) : base(0, 0, false, true, 1, 1, 0, 0)
        {
            this.z = z;
            this.speed = zSpeed;
            this.belongs = belongs;
            this.Order = 0;
        }
        /// <summary>
        /// Must run after a cube has been created. If it runs before, pointCube is null and the
        /// GetComponent call throws.
        /// </summary>
        public void Init()
        {
            this.Behaviour = this.pointCube.GetComponent<EditEvent>();
        }
        public override void AddSpeed(int value)
        {
            this.speed += value;
        }
        /// <summary>
        /// Both Select and UnSelect dereference Behaviour without a null check, so Init must
        /// already have run.
        /// </summary>
        public override void Select()
        {
            this.Behaviour.ActivateSelectBorder(true);
            this.IsSelected = true;
        }
        public override void UnSelect()
        {
            this.Behaviour.ActivateSelectBorder(false);
            this.IsSelected = false;
        }

        /// <summary>
        /// Places the cube in local space, with z from GetZ() and x taken from a column table. The
        /// whole method does nothing while Behaviour is null, that is, before Init.
        /// </summary>
        public void SetPosition()
        {
            if (this.Behaviour != null)
            {
                float x = 0f;
                // The five belongs codes 500, 502, 503, 510 and 520 each have a fixed positive
                // column. Codes 501, 504, 505 and all others go to the speed-based branch below.
                if (this.belongs == BelongsCodes.BelongsCode500)
                {
                    x = 120f;
                }
                else if (this.belongs == BelongsCodes.BelongsCode502)
                {
                    x = 120f;
                }
                else if (this.belongs == BelongsCodes.BelongsCode503)
                {
                    x = 180f;
                }
                else if (this.belongs == BelongsCodes.BelongsCode510)
                {
                    x = 160f;
                }
                else if (this.belongs == BelongsCodes.BelongsCode520)
                {
                    x = 140f;
                }
                else
                {
                    // Speed picks a negative column. A speed of 1000 or more gives -120, a speed
                    // from 300 to 999 gives -130, and lower speeds follow the formula below.
                    if (this.speed >= 1000)
                    {
                        x = -120f;
                    }
                    else if (this.speed >= 300)
                    {
                        x = -130f;
                    }
                    else
                    {
                        // For example, speed 100 gives -160 + 10 = -150 and speed 0 gives -160.
                        // Speed -500 would give -210, which Max raises to the floor of -200.
                        x = Mathf.Max(-160f + this.speed / 10, -200f);
                    }
                }
                // The localPosition is relative to the cube's parent transform, if it has one, and
                // not world space.
                Vector3 vec = new Vector3(x, 0f, GetZ());
                this.pointCube.transform.localPosition = vec;
            }
        }
        public void SetValue(bool noLine = false)
        {
            this.Behaviour.SetValue(this, noLine);
        }
    }
    /// <summary>
    /// An editable note. A note can be paired with one other Note: the Parent holds the start and
    /// the Child, marked IsChild, holds the end. The pair shares one lane, which the parent owns.
    /// </summary>
    public class Note : EditObject
    {
        /// <summary>
        /// The field x of the note as a float. Pending horizontal drags stay in offsetX until GetFX
        /// adds them in.
        /// </summary>
        private float baseX;
        private bool isChild;
        private Note child;
        private Note parent;

        public float BaseX
        {
            get
            {
                return baseX;
            }
            set
            {
                baseX = value;
            }
        }
        public bool IsChild
        {
            get
            {
                return isChild;
            }
            set
            {
                isChild = value;
            }
        }
        public Note Child
        {
            get
            {
                return child;
            }
            set
            {
                child = value;
            }
        }
        public Note Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Unlike Point, a new Note starts with NeedsRedraw false and no cube, and it takes a float
        /// x (fx) instead of an int. Width and height default to 100 but are not clamped here; only
        /// SetWidth, SetHeight, AddWidth and AddHeight clamp them.
        /// </summary>
        public Note(int z = 0, float fx = 0f, bool ex = false, int width = 100, int height = 100, int rotation = 0, int belongs = 0)
        {
            this.belongs = belongs;
            // Field.NULLID marks a note that is not linked to another object by id.
            // CreateChildCube overwrites it on the child.
            this.belongsId = Field.NULLID;
            this.z = z;
            this.BaseX = fx;
            this.width = width;
            this.height = height;
            this.rotation = rotation;
            this.x = 0;
            this.y = DefaultY;
            this.speed = DefaultSpeed;
            this.upperX = 0;
            this.pointCube = null;
            this.type = 0;
            this.horming = 0;
            this.ignoreBpm = false;
            this.ex = ex;
            this.size = DefaultSize;
            this.curve = DefaultCurve;
            this.level = 0;
            this.IsSelected = false;
            this.IsChild = false;
            this.NeedsRedraw = false;
            this.Child = null;
            this.Parent = null;
            this.LanePoints = new List<Vector3>();
            this.children = 0;
            this.childZ = 0;
            this.childX = 0;
            this.childUpperX = 0;
            this.childSpeed = 0;
            this.childSize = 0;
            this.childEaseZ = 0;
            this.childEaseX = 0;
            this.children2 = 0;
            this.child2Z = 0;
            this.child2X = 0;
            this.child2UpperX = 0;
            this.child2Speed = 0;
            this.child2Size = 0;
            this.grandEaseZ = 0;
            this.grandEaseX = 0;
        }
        /// <summary>
        /// True for the two side codes, 600 (BelongsLane0) and 601 (BelongsSide). Note that Lane()
        /// maps these to lanes 0 and 25.
        /// </summary>
        public bool IsSide()
        {
            return this.GetBelongs() == BelongsCodes.BelongsLane0 || this.GetBelongs() == BelongsCodes.BelongsSide;
        }
        /// <summary>
        /// The cube is placed before its EditNote is fetched. PositionPointCube only touches the
        /// transform, so this order needs no view. Unlike Point, no scale is applied.
        /// </summary>
        public override void CreatePointCube(GameObject prefab)
        {
            DeletePointCube();
            this.pointCube = Instantiate(prefab);
            PositionPointCube();
            this.CubeView = this.pointCube.GetComponent<EditNote>();
        }
        /// <summary>
        /// Builds the end note of a pair at the parent's z and BaseX, with the same belongs. The
        /// new child starts exactly on top of the parent until it is moved.
        /// </summary>
        public void CreateChildCube(GameObject prefab)
        {
            DeleteChildCube();
            this.Child = new Note(this.z, this.BaseX, false, 100, 100, 0, this.belongs);
            this.Child.IsChild = true;
            // The id link points from child to parent. The parent's own belongsId is reset to
            // NULLID, so only the child carries the link.
            this.Child.belongsId = this.id;
            this.belongsId = Field.NULLID;
            this.Child.pointCube = Instantiate(prefab);
            this.Child.PositionPointCube();
            this.Child.CubeView = this.Child.pointCube.GetComponent<EditNote>();
            // Parent is set last. Until this runs, the new child's Update would mark its own
            // NeedsRedraw instead of the parent's.
            this.Child.Parent = this;
        }
        public override void DeletePointCube()
        {
            if (this.pointCube)
            {
                Destroy(this.pointCube);
            }
        }
        /// <summary>
        /// Destroys only the child's cube; the Child reference stays set. Delete and
        /// CreateChildCube rely on this, and CreateChildCube then replaces Child with a new Note.
        /// </summary>
        public void DeleteChildCube()
        {
            if (this.Child == null)
            {
                return;
            }
            if (this.Child.pointCube)
            {
                Destroy(this.Child.pointCube);
            }
        }
        /// <summary>
        /// When a child is deleted, the parent first forgets it, so the parent's HasAnother and
        /// EndZis stop seeing it. Deleting a parent destroys the child's cube, and through
        /// DeleteLane the shared lane.
        /// </summary>
        public override void Delete()
        {
            if (IsChild)
            {
                this.Parent.Child = null;
            }
            DeletePointCube();
            DeleteChildCube();
            DeleteLane();
        }
        /// <summary>
        /// The position comes from GetZ() and GetFX(), so pending offsets are shown before AddZX
        /// commits them.
        /// </summary>
        public override void PositionPointCube()
        {
            this.pointCube.transform.position = Field.GetPosition(GetZ(), GetFX());
        }
        /// <summary>
        /// Answers false for a note without a child, so a lone note never matches an end z.
        /// </summary>
        public bool EndZis(int z)
        {
            return this.Child != null && this.Child.z == z;
        }
        public float GetFX()
        {
            return this.BaseX + this.offsetX;
        }
        /// <summary>
        /// Commits the pending z and belongs offsets and then zeroes them along with offsetX. After
        /// that, Update(true) flags a redraw; for a child, the flag is set on the parent that owns
        /// the lane.
        /// </summary>
        public override void AddZX()
        {
            this.z += this.offsetZ;
            this.offsetZ = 0;
            this.offsetX = 0;
            this.belongs += this.BelongsOffset;
            this.BelongsOffset = 0;
            Update(true);
        }
        public bool HasAnother()
        {
            if (this.Child != null || this.Parent != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The child is preferred over the parent. Because CreateChildCube never gives a child its
        /// own child, in practice a note has at most one of the two.
        /// </summary>
        public Note Another()
        {
            if (this.Child != null)
            {
                return this.Child;
            }
            if (this.Parent != null)
            {
                return this.Parent;
            }
            return null;
        }
        /// <summary>
        /// CubeView must already be set by CreatePointCube or CreateChildCube, or this throws.
        /// </summary>
        public override void Select()
        {
            this.IsSelected = true;
            this.CubeView.NoteSelect();
        }
        public override void UnSelect()
        {
            this.IsSelected = false;
            this.CubeView.NoteUnSelect();
        }
        /// <summary>
        /// Stores the flag and updates the cube's look at the same time, so the model and the view
        /// stay in step.
        /// </summary>
        public override void SetEX(bool b)
        {
            this.ex = b;
            if (b)
            {
                this.CubeView.NoteEx();
            }
            else
            {
                this.CubeView.NoteUnEx();
            }
        }
        /// <summary>
        /// Width and height are held to 1–1000, so a value of 0 or below becomes 1 and 5000 becomes
        /// 1000.
        /// </summary>
        public void SetWidth(int v)
        {
            this.width = Mathf.Clamp(v, 1, 1000);
        }
        public void SetHeight(int v)
        {
            this.height = Mathf.Clamp(v, 1, 1000);
        }
        /// <summary>
        /// For example, width 3 plus -5 gives -2, which is clamped to 1; width 998 plus 10 gives
        /// 1008, which is clamped to 1000.
        /// </summary>
        public void AddWidth(int value)
        {
            int num = Mathf.Clamp(this.width + value, 1, 1000);
            this.width = num;
        }
        public void AddHeight(int value)
        {
            int num = Mathf.Clamp(this.height + value, 1, 1000);
            this.height = num;
        }
        /// <summary>
        /// A child forwards the redraw flag to its parent because the parent draws the pair's lane.
        /// A child without a Parent sets its own flag.
        /// </summary>
        public override void Update(bool b)
        {
            if (IsChild && Parent != null)
            {
                this.Parent.NeedsRedraw = b;
            }
            else
            {
                this.NeedsRedraw = b;
            }
        }
        /// <summary>
        /// A lone note is never valid. A parent is valid when its z is not below the child's z, and
        /// a child is valid when its z does not exceed the parent's z, so both ends of a pair give
        /// the same answer. For example, parent z 500 and child z 300 give true from both ends.
        /// </summary>
        public bool Validate()
        {
            if (!HasAnother())
            {
                return false;
            }
            if (this.Child != null)
            {
                return this.z >= this.Child.z;
            }
            else if (this.Parent != null)
            {
                return !(this.z > this.Parent.z);
            }
            return false;
        }
        /// <summary>
        /// Only selected notes qualify. A paired note qualifies only when its partner is selected
        /// too. An unpaired note qualifies only if it is not marked IsChild, which excludes a child
        /// whose parent link was cleared.
        /// </summary>
        public bool CanAddBelongs()
        {
            if (this.IsSelected)
            {
                Note note = Another();
                if (note != null && note.IsSelected)
                {
                    return true;
                }
                if (note == null && !this.IsChild)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// The parent's lane is destroyed as well, because the lane of a pair hangs on the parent.
        /// Deleting or redrawing either end removes it.
        /// </summary>
        public override void DeleteLane()
        {
            if (this.LaneObject != null)
            {
                Destroy(this.LaneObject);
            }
            if (this.Parent?.LaneObject)
            {
                Destroy(this.Parent.LaneObject);
            }
        }
        /// <summary>
        /// Rebuilds the trail mesh from LanePoints, with one lane vertex for each stored point, in
        /// list order. An empty list still builds and renders a Lane with zero points.
        /// </summary>
        public void DrawOneFieldLane(Material material, Color color)
        {
            DeleteLane();
            int num = this.LanePoints.Count;
            var lane = new Lane(num);
            lane.SetEditMode(true);
            lane.SetMaterial(material);
            lane.SetColor(color);
            lane.SetName("EditTrail");
            lane.SetY(1f);
            lane.isTrail = true;
            int i = 0;
            foreach (Vector3 pos in this.LanePoints)
            {
                // Each vertex gets a fixed width of 12 and the other fixed arguments shown. Only
                // the position comes from the note.
                lane.SetPosition(i, pos, 12f, 0, false, 0f, 2400);
                i++;
            }
            lane.Render();
            // The rendered mesh object is kept, so a later DeleteLane can destroy it.
            this.LaneObject = lane.laneMeshs;
        }
        /// <summary>
        /// Maps a belongs code back to a lane index; LaneToBelongs does the reverse. BelongsSide
        /// gives 25, and BelongsLane26 (724) gives 26.
        /// </summary>
        public int Lane()
        {
            if (this.belongs == BelongsCodes.BelongsLane0)
            {
                return 0;
            }
            else if (this.belongs == BelongsCodes.BelongsLane1)
            {
                return 1;
            }
            else if (this.belongs == BelongsCodes.BelongsLane2)
            {
                return 2;
            }
            else if (this.belongs == BelongsCodes.BelongsLane3)
            {
                return 3;
            }
            else if (this.belongs == BelongsCodes.BelongsLane4)
            {
                return 4;
            }
            else if (this.belongs == BelongsCodes.BelongsLane5)
            {
                return 5;
            }
            else if (this.belongs == BelongsCodes.BelongsLane6)
            {
                return 6;
            }
            else if (this.belongs == BelongsCodes.BelongsLane7)
            {
                return 7;
            }
            else if (this.belongs == BelongsCodes.BelongsLane8)
            {
                return 8;
            }
            else if (this.belongs == BelongsCodes.BelongsLane9)
            {
                return 9;
            }
            else if (this.belongs == BelongsCodes.BelongsLane10)
            {
                return 10;
            }
            else if (this.belongs == BelongsCodes.BelongsLane11)
            {
                return 11;
            }
            else if (this.belongs == BelongsCodes.BelongsLane12)
            {
                return 12;
            }
            else if (this.belongs == BelongsCodes.BelongsLane13)
            {
                return 13;
            }
            else if (this.belongs == BelongsCodes.BelongsLane14)
            {
                return 14;
            }
            else if (this.belongs == BelongsCodes.BelongsLane15)
            {
                return 15;
            }
            else if (this.belongs == BelongsCodes.BelongsLane16)
            {
                return 16;
            }
            else if (this.belongs == BelongsCodes.BelongsLane17)
            {
                return 17;
            }
            else if (this.belongs == BelongsCodes.BelongsLane18)
            {
                return 18;
            }
            else if (this.belongs == BelongsCodes.BelongsLane19)
            {
                return 19;
            }
            else if (this.belongs == BelongsCodes.BelongsLane20)
            {
                return 20;
            }
            else if (this.belongs == BelongsCodes.BelongsLane21)
            {
                return 21;
            }
            else if (this.belongs == BelongsCodes.BelongsLane22)
            {
                return 22;
            }
            else if (this.belongs == BelongsCodes.BelongsLane23)
            {
                return 23;
            }
            else if (this.belongs == BelongsCodes.BelongsLane24)
            {
                return 24;
            }
            else if (this.belongs == BelongsCodes.BelongsSide)
            {
                return 25;
            }
            else if (this.belongs == BelongsCodes.BelongsLane26)
            {
                return 26;
            }
            else if (this.belongs == BelongsCodes.BelongsLane27)
            {
                return 27;
            }
            // Any code that is not a lane code, including 0, also returns 0. This cannot be told
            // apart from BelongsLane0.
            return 0;
        }
        /// <summary>
        /// The inverse of Lane(). For lanes 0–27 the round trip holds: LaneToBelongs(25) is 601 and
        /// Lane() on 601 gives 25 again.
        /// </summary>
        public static int LaneToBelongs(int lane)
        {
            switch (lane)
            {
                case 0:
                    return BelongsCodes.BelongsLane0;
                case 1:
                    return BelongsCodes.BelongsLane1;
                case 2:
                    return BelongsCodes.BelongsLane2;
                case 3:
                    return BelongsCodes.BelongsLane3;
                case 4:
                    return BelongsCodes.BelongsLane4;
                case 5:
                    return BelongsCodes.BelongsLane5;
                case 6:
                    return BelongsCodes.BelongsLane6;
                case 7:
                    return BelongsCodes.BelongsLane7;
                case 8:
                    return BelongsCodes.BelongsLane8;
                case 9:
                    return BelongsCodes.BelongsLane9;
                case 10:
                    return BelongsCodes.BelongsLane10;
                case 11:
                    return BelongsCodes.BelongsLane11;
                case 12:
                    return BelongsCodes.BelongsLane12;
                case 13:
                    return BelongsCodes.BelongsLane13;
                case 14:
                    return BelongsCodes.BelongsLane14;
                case 15:
                    return BelongsCodes.BelongsLane15;
                case 16:
                    return BelongsCodes.BelongsLane16;
                case 17:
                    return BelongsCodes.BelongsLane17;
                case 18:
                    return BelongsCodes.BelongsLane18;
                case 19:
                    return BelongsCodes.BelongsLane19;
                case 20:
                    return BelongsCodes.BelongsLane20;
                case 21:
                    return BelongsCodes.BelongsLane21;
                case 22:
                    return BelongsCodes.BelongsLane22;
                case 23:
                    return BelongsCodes.BelongsLane23;
                case 24:
                    return BelongsCodes.BelongsLane24;
                case 25:
                    return BelongsCodes.BelongsSide;
                case 26:
                    return BelongsCodes.BelongsLane26;
                case 27:
                    return BelongsCodes.BelongsLane27;
                // Indexes outside 0–27 fall back to BelongsLane1 (700), not BelongsLane0, so a bad
                // index lands on lane 1.
                default:
                    return BelongsCodes.BelongsLane1;
            }
        }
    }
    /// <summary>
    /// An editable item. It may own child items, each with its own children, and companion items,
    /// all of which follow it when it is mirrored or restyled. Optional timed parameters are kept
    /// in extra.
    /// </summary>
    public class Item : EditObject
    {
        /// <summary>
        /// The PositionChildren and UpdateSprites methods walk Children and Companions.
        /// PositionChildren indexes them by the children and children2 counters rather than by list
        /// size.
        /// </summary>
        private List<Item> childItems;
        private List<Item> companions;
        /// <summary>
        /// An extra x shift used only by PositionPreCube. No other placement adds it.
        /// </summary>
        private float preOffset;

        public List<Item> Children
        {
            get
            {
                return childItems;
            }
            set
            {
                childItems = value;
            }
        }
        public List<Item> Companions
        {
            get
            {
                return companions;
            }
            set
            {
                companions = value;
            }
        }
        public float PreOffset
        {
            get
            {
                return preOffset;
            }
            set
            {
                preOffset = value;
            }
        }

        /// <summary>
        /// The cube may be passed in as o, so an Item can wrap an existing GameObject without
        /// CreatePointCube.
        /// </summary>
        public Item(int z = 0, int x = 0, int zSpeed = 100, int upperX = 0, GameObject o = null, int type = 0, int horming = 0, int size = 100, int damage = 1, int belongs = 0)
        {
            this.belongs = belongs;
            this.z = z;
            this.x = x;
            this.y = DefaultY;
            this.speed = zSpeed;
            this.upperX = upperX;
            this.pointCube = o;
            this.type = type;
            this.horming = horming;
            this.ignoreBpm = false;
            this.ex = false;
            this.size = size;
            // The damage argument is stored in the inherited level field.
            this.level = damage;
            this.PreOffset = 0;
            this.curve = DefaultCurve;
            this.width = DefaultWidth;
            this.height = DefaultHeight;
            this.Children = new List<Item>();
            this.Companions = new List<Item>();
            this.children = 0;
            this.childZ = 0;
            this.childX = 0;
            this.childUpperX = 0;
            this.childSpeed = 0;
            this.childSize = 0;
            this.children2 = 0;
            this.child2Z = 0;
            this.child2X = 0;
            this.child2UpperX = 0;
            this.child2Speed = 0;
            this.child2Size = 0;
            // The list starts empty. Entries are added lazily by GetExtraParam, the first time an
            // AddEX… method touches a given type.
            this.extra = new List<ExtraParam>();
        }
        public override void CreatePointCube(GameObject prefab)
        {
            DeletePointCube();
            this.pointCube = Instantiate(prefab);
            PositionPointCube();
            this.CubeView = this.pointCube.GetComponent<EditNote>();
        }
        /// <summary>
        /// Calls Destroy with no check on pointCube, unlike DeletePointCube.
        /// </summary>
        public override void Delete()
        {
            Destroy(this.pointCube);
        }
        /// <summary>
        /// Destroys the cube, then removes this instance from the list if any entry shares its id.
        /// Remove itself matches by Equals, so another instance with the same id stays in the list.
        /// </summary>
        public void Delete(List<Item> list)
        {
            Destroy(this.pointCube);
            if (list.Any(i => i.id == this.id))
            {
                list.Remove(this);
            }
        }
        public override void DeletePointCube()
        {
            if (this.pointCube)
            {
                Destroy(this.pointCube);
            }
        }
        /// <summary>
        /// Destroys the cubes of direct children and companions only; grandchildren's cubes are not
        /// visited. The lists are not emptied.
        /// </summary>
        public void DeleteChildren()
        {
            foreach (var item in this.Children)
            {
                item.Delete();
            }
            foreach (var item in this.Companions)
            {
                item.Delete();
            }
        }
        /// <summary>
        /// A move that would take z below 0 is ignored as a whole rather than clamped, and there is
        /// no upper bound here. The cube follows at once.
        /// </summary>
        public override void AddZ(int value)
        {
            if (z + value < 0)
                return;
            this.z = z + value;
            this.pointCube.transform.position = Field.GetPosition(z, x);
        }
        /// <summary>
        /// x is held to ±1920. For example, x 1900 plus 50 gives 1920.
        /// </summary>
        public override void AddX(int value)
        {
            int num = Mathf.Clamp(this.x + value, -1920, 1920);
            this.x = num;
            this.pointCube.transform.position = Field.GetPosition(z, x);
        }
        /// <summary>
        /// A negative resulting z rejects the whole move, x included. Otherwise x is clamped to
        /// ±1920 and z to 0–Field.MAX_FIELD_Z, then the cube is moved.
        /// </summary>
        public void SumZX(int extraZ, int extraX)
        {
            if (this.z + extraZ < 0)
                return;
            int x = Mathf.Clamp(this.x + extraX, -1920, 1920);
            this.x = x;
            int z = Mathf.Clamp(this.z + extraZ, 0, Field.MAX_FIELD_Z);
            this.z = z;
            this.pointCube.transform.position = Field.GetPosition(z, x);
        }
        /// <summary>
        /// Moves only the cube by a temporary offset, for previewing, and leaves z and x unchanged.
        /// As in SumZX, a negative z cancels the preview.
        /// </summary>
        public void PositionItem(int extraZ, int extraX)
        {
            if (z + extraZ < 0)
                return;
            int x = Mathf.Clamp(this.x + extraX, -1920, 1920);
            Vector3 pos = Field.GetPosition(this.z + extraZ, x);
            this.pointCube.transform.position = pos;
        }
        /// <summary>
        /// Reflects the item's children, their grandchildren and its companions around baseX, also
        /// negating each upperX and refreshing cube position and image rotation. Nothing happens
        /// unless the children counter is above 0.
        /// </summary>
        public void PositionChildren(int baseX = 0)
        {
            if (this.children > 0)
            {
                for (int i = 0; i < this.children + 1; i++)
                {
                    // For example, with baseX 100 a child at x 160 moves to 40, and one at x -20
                    // moves to 220.
                    this.Children[i].x = (baseX * 2) - this.Children[i].x;
                    this.Children[i].upperX = this.Children[i].upperX * -1;
                    this.Children[i].pointCube.transform.position = Field.GetPosition(this.Children[i].z, this.Children[i].x);
                    this.Children[i].SetImageRotateZ();
                    if (this.children2 > 0)
                    {
                        for (int j = 0; j < this.children2; j++)
                        {
                            this.Children[i].Children[j].x = (baseX * 2) - this.Children[i].Children[j].x;
                            this.Children[i].Children[j].upperX = this.Children[i].Children[j].upperX * -1;
                            this.Children[i].Children[j].pointCube.transform.position = Field.GetPosition(this.Children[i].Children[j].z, this.Children[i].Children[j].x);
                            this.Children[i].Children[j].SetImageRotateZ();
                        }
                    }
                }
                if (this.children2 > 0)
                {
                    for (int i = 0; i < this.children2; i++)
                    {
                        this.Companions[i].x = (baseX * 2) - this.Companions[i].x;
                        this.Companions[i].upperX = this.Companions[i].upperX * -1;
                        this.Companions[i].pointCube.transform.position = Field.GetPosition(this.Companions[i].z, this.Companions[i].x);
                        this.Companions[i].SetImageRotateZ();
                    }
                }
            }
        }
        /// <summary>
        /// Adds PreOffset to GetX() for placement only; the stored x is unchanged.
        /// </summary>
        public void PositionPreCube()
        {
            this.pointCube.transform.position = Field.GetPosition(GetZ(), GetX() + this.PreOffset);
        }
        /// <summary>
        /// Mirrors around x = 0, negating x, upperX and both child x offsets. If an ExtraUpperX
        /// entry exists, its Value is negated too; Any is checked first so that no entry is
        /// created.
        /// </summary>
        public void Mirror()
        {
            this.x = this.x * -1;
            this.upperX = this.upperX * -1;
            this.childX = this.childX * -1;
            this.childUpperX = this.childUpperX * -1;
            this.child2X = this.child2X * -1;
            this.child2UpperX = this.child2UpperX * -1;
            if (this.extra.Any((ExtraParam e) => e.ParamType == ExtraParamType.ExtraUpperX))
            {
                this.extra.First<ExtraParam>((ExtraParam e) => e.ParamType == ExtraParamType.ExtraUpperX).Value *= -1;
            }
            this.pointCube.transform.position = Field.GetPosition(z, x);
            this.NeedsRedraw = true;
        }
        /// <summary>
        /// Reflects x around baseX while negating the offsets, as PositionChildren does for
        /// children. Unlike the zero-based Mirror, this one leaves extra untouched.
        /// </summary>
        public override void Mirror(int baseX)
        {
            this.x = (baseX * 2) - this.x;
            this.upperX = this.upperX * -1;
            this.childX = this.childX * -1;
            this.childUpperX = this.childUpperX * -1;
            this.child2X = this.child2X * -1;
            this.child2UpperX = this.child2UpperX * -1;
            this.pointCube.transform.position = Field.GetPosition(z, x);
            this.NeedsRedraw = true;
        }
        /// <summary>
        /// For the three codes 420–422, found in either belongs or type, a nonzero upperX tilts the
        /// image along the item's drift. Codes 410 and 411 use the stored rotation instead; the
        /// view is updated only when the rotation differs.
        /// </summary>
        public void SetImageRotateZ()
        {
            if (this.upperX != 0)
            {
                if (this.belongs == BelongsCodes.BelongsDonut || this.belongs == BelongsCodes.BelongsCrepe || this.belongs == BelongsCodes.BelongsCastella || this.type == BelongsCodes.BelongsDonut || this.type == BelongsCodes.BelongsCrepe || this.type == BelongsCodes.BelongsCastella)
                {
                    // Gives the angle of a slope of -upperX over 288 units, in degrees. For
                    // example, upperX 288 gives Atan2(-288, 288), which is -45°.
                    float num = Mathf.Atan2(-this.upperX, 288f) * Mathf.Rad2Deg;
                    this.CubeView.SetImageRotate(num);
                    return;
                }
            }
            if (this.belongs == BelongsCodes.BelongsCode410 || this.belongs == BelongsCodes.BelongsCode411)
            {
                if (this.rotation != this.CubeView.GetImageRotationZ())
                {
                    this.CubeView.SetImageRotate(this.rotation);
                }
            }
        }
        /// <summary>
        /// Every level gets the same sprite and this item's own type rather than the child's, so
        /// the whole group looks alike.
        /// </summary>
        public void UpdateSprites(Sprite sprite)
        {
            this.CubeView.Init(sprite, this.type);
            if (this.Children.Count > 0)
            {
                foreach (var child in this.Children)
                {
                    child.CubeView.Init(sprite, this.type);
                    if (child.Children.Count > 0)
                    {
                        foreach (var grandChild in child.Children)
                        {
                            grandChild.CubeView.Init(sprite, this.type);
                        }
                    }
                }
            }
            if (this.Companions.Count > 0)
            {
                foreach (var preCube in this.Companions)
                {
                    preCube.CubeView.Init(sprite, this.type);
                }
            }
        }
        /// <summary>
        /// Only this item's cube is toggled; children and companions keep their state.
        /// </summary>
        public override void Activate(bool b)
        {
            if (this.pointCube)
            {
                this.pointCube.SetActive(b);
            }
        }
        /// <summary>
        /// Each of these AddEX… methods follows the same pattern. It fetches or creates the entry
        /// for its type and adds the delta, clamping Value to ±3996 and Begin or Duration to ±999.
        /// For example, Value 3990 plus 10 gives 3996.
        /// </summary>
        public override void AddEXUpperXValue(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraUpperX);
            int num = Mathf.Clamp(param.Value + value, -3996, 3996);
            param.Value = num;
        }
        public override void AddEXUpperXBegin(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraUpperX);
            int num = Mathf.Clamp(param.Begin + value, -999, 999);
            param.Begin = num;
        }
        public override void AddEXUpperXDuration(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraUpperX);
            int num = Mathf.Clamp(param.Duration + value, -999, 999);
            param.Duration = num;
        }
        /// <summary>
        /// Ease is the only part with no clamp, so repeated additions can push it past any range
        /// that readers of Ease expect.
        /// </summary>
        public override void AddEXUpperXEase(int value)
        {
            GetExtraParam(ExtraParamType.ExtraUpperX).Ease += value;
        }
        public override void AddEXSpeedValue(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSpeed);
            int num = Mathf.Clamp(param.Value + value, -3996, 3996);
            param.Value = num;
        }
        public override void AddEXSpeedBegin(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSpeed);
            int num = Mathf.Clamp(param.Begin + value, -999, 999);
            param.Begin = num;
        }
        public override void AddEXSpeedDuration(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSpeed);
            int num = Mathf.Clamp(param.Duration + value, -999, 999);
            param.Duration = num;
        }
        public override void AddEXSpeedEase(int value)
        {
            GetExtraParam(ExtraParamType.ExtraSpeed).Ease += value;
        }
        public override void AddEXSizeValue(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSize);
            int num = Mathf.Clamp(param.Value + value, -3996, 3996);
            param.Value = num;
        }
        public override void AddEXSizeBegin(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSize);
            int num = Mathf.Clamp(param.Begin + value, -999, 999);
            param.Begin = num;
        }
        public override void AddEXSizeDuration(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraSize);
            int num = Mathf.Clamp(param.Duration + value, -999, 999);
            param.Duration = num;
        }
        public override void AddEXSizeEase(int value)
        {
            GetExtraParam(ExtraParamType.ExtraSize).Ease += value;
        }
        public override void AddEXRandomXValue(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraRandomX);
            int num = Mathf.Clamp(param.Value + value, -3996, 3996);
            param.Value = num;
        }
        public override void AddEXRandomXBegin(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraRandomX);
            int num = Mathf.Clamp(param.Begin + value, -999, 999);
            param.Begin = num;
        }
        public override void AddEXRandomXDuration(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraRandomX);
            int num = Mathf.Clamp(param.Duration + value, -999, 999);
            param.Duration = num;
        }
        public override void AddEXRandomXEase(int value)
        {
            GetExtraParam(ExtraParamType.ExtraRandomX).Ease += value;
        }
        /// <summary>
        /// Creates a zero-valued entry for the type when none exists, so the result is never null.
        /// Just calling this adds the entry to extra, even when nothing is changed afterwards.
        /// </summary>
        public ExtraParam GetExtraParam(int type)
        {
            int currentType = type;
            if (!HasExtraParam(currentType))
            {
                this.extra.Add(new ExtraParam(currentType));
            }
            // When several entries share a type, the first one is returned. Only entries added
            // elsewhere could cause that, since this method adds one only when none exists.
            return this.extra.FirstOrDefault<ExtraParam>((ExtraParam e) => e.ParamType == currentType);
        }
        /// <summary>
        /// A read-only check. Callers such as Mirror use it to avoid the creating lookup.
        /// </summary>
        public bool HasExtraParam(int type)
        {
            int currentType = type;
            return extra.Any((ExtraParam e) => e.ParamType == currentType);
        }
        /// <summary>
        /// One timed change of an item property: a target Value, plus Begin, Duration and Ease.
        /// Which property it changes is given by ParamType, an ExtraParamType id.
        /// </summary>
        public class ExtraParam
        {
            public int ParamType;
            public int Value;
            public int Begin;
            public int Duration;
            public int Ease;
            /// <summary>
            /// Ease is not a parameter here and starts at the int default of 0.
            /// </summary>
            public ExtraParam(int a, int b = 0, int c = 0, int d = 0)
            {
                this.ParamType = a;
                this.Value = b;
                this.Begin = c;
                this.Duration = d;
            }
        }
    }
    /// <summary>
    /// A laser bar at (z, x) reaching size units to each side. Its two end Points mark the left and
    /// right edges, and a two-point lane links it to the next laser.
    /// </summary>
    public class Laser : EditObject
    {
        private Point leftPoint;
        private Point rightPoint;
        private bool hasTrail;
        private bool isLast;

        public Point LeftPoint
        {
            get
            {
                return leftPoint;
            }
            set
            {
                leftPoint = value;
            }
        }
        public Point RightPoint
        {
            get
            {
                return rightPoint;
            }
            set
            {
                rightPoint = value;
            }
        }
        public bool HasTrail
        {
            get
            {
                return hasTrail;
            }
            set
            {
                hasTrail = value;
            }
        }
        public bool IsLast
        {
            get
            {
                return isLast;
            }
            set
            {
                isLast = value;
            }
        }

        /// <summary>
        /// Size is a half-width: the default of 48 puts the end points at x-48 and x+48. Level
        /// starts at 1 and NeedsRedraw at true.
        /// </summary>
        public Laser(int z = 0, int x = 0, int upperX = 0, int size = 48, int belongs = 0)
        {
            this.belongs = belongs;
            this.z = z;
            this.x = x;
            this.offsetZ = 0;
            this.offsetX = 0;
            this.y = DefaultY;
            this.upperX = upperX;
            this.size = size;
            // The end Points get the base positions only. Later offset or size changes reach them
            // through UpdateChildren, which AddZX calls.
            this.LeftPoint = new Point(z, x - size, false, true, 1, 1, 0, 0);
            this.RightPoint = new Point(z, x + size, false, true, 1, 1, 0, 0);
            this.level = 1;
            this.IsSelected = false;
            this.HasTrail = false;
            this.IsLast = false;
            this.NeedsRedraw = true;
            this.curve = DefaultCurve;
            this.width = DefaultWidth;
            this.height = DefaultHeight;
        }
        /// <summary>
        /// Unlike the other types, this needs a second prefab for the end markers. Previous end
        /// cubes are not destroyed here, only the main cube.
        /// </summary>
        public void CreatePointCube(GameObject prefab, GameObject childPrefab)
        {
            DeletePointCube();
            this.pointCube = Instantiate(prefab);
            this.LeftPoint.pointCube = Instantiate(childPrefab);
            this.RightPoint.pointCube = Instantiate(childPrefab);
            // The end cubes become children of the main cube, so PositionPointCube sets them in
            // local coordinates. Destroying the main cube also removes them, as Unity destroys a
            // GameObject's children with it.
            this.LeftPoint.pointCube.transform.parent = this.pointCube.transform;
            this.RightPoint.pointCube.transform.parent = this.pointCube.transform;
            this.CubeView = this.pointCube.GetComponent<EditNote>();
        }
        /// <summary>
        /// The ends sit at -GetSize() and +GetSize() relative to the centre cube. This local offset
        /// scales with any scale set on the main cube.
        /// </summary>
        public override void PositionPointCube()
        {
            Vector3 pos = Field.GetPosition(GetZ(), GetX());
            this.pointCube.transform.position = pos;
            this.LeftPoint.pointCube.transform.localPosition = new Vector3(-GetSize(), 0f, 0f);
            this.RightPoint.pointCube.transform.localPosition = new Vector3(GetSize(), 0f, 0f);
        }
        public override void DeletePointCube()
        {
            if (this.pointCube)
            {
                Destroy(this.pointCube);
            }
        }
        /// <summary>
        /// Removes this laser's lane and the lane data of both end Points, where each Point also
        /// resets its LanePoints.
        /// </summary>
        public override void DeleteLane()
        {
            if (this.LaneObject != null)
            {
                Destroy(this.LaneObject);
            }
            if (this.LeftPoint != null)
            {
                this.LeftPoint.DeleteLane();
            }
            if (this.RightPoint != null)
            {
                this.RightPoint.DeleteLane();
            }
        }
        /// <summary>
        /// The end cubes are destroyed before the main cube; the laser's lane is destroyed last.
        /// </summary>
        public override void Delete()
        {
            if (this.LeftPoint.pointCube)
            {
                Destroy(this.LeftPoint.pointCube);
            }
            if (this.RightPoint.pointCube)
            {
                Destroy(this.RightPoint.pointCube);
            }
            DeletePointCube();
            DeleteLane();
        }
        /// <summary>
        /// Order matters here: z, x and size are read while the offsets and SizeDelta still hold
        /// their pending values, and only then are they reset. UpdateChildren then moves the end
        /// Points to the committed bar.
        /// </summary>
        public override void AddZX()
        {
            this.z += this.offsetZ;
            this.x += this.offsetX;
            this.size = GetSize();
            this.offsetZ = 0;
            this.offsetX = 0;
            this.SizeDelta = 0;
            this.NeedsRedraw = true;
            UpdateChildren();
        }
        /// <summary>
        /// Stores a pending size change instead of changing size; AddZX commits it.
        /// </summary>
        public override void UpdateSize(int size)
        {
            this.SizeDelta = size;
            this.NeedsRedraw = true;
        }
        /// <summary>
        /// Puts the end Points at the current z and x ∓ GetSize(). For example, x 200 with size 48
        /// gives 152 and 248.
        /// </summary>
        public void UpdateChildren()
        {
            if (this.LeftPoint != null)
            {
                this.LeftPoint.z = GetZ();
                this.LeftPoint.x = GetX() - GetSize();
            }
            if (this.RightPoint != null)
            {
                this.RightPoint.z = GetZ();
                this.RightPoint.x = GetX() + GetSize();
            }
        }
        public void SetLast(bool b)
        {
            this.IsLast = b;
        }
        /// <summary>
        /// Reflects the laser around baseX and negates upperX. The cube is moved at once, and
        /// NeedsRedraw makes the lane follow.
        /// </summary>
        public override void Mirror(int baseX)
        {
            this.x = (baseX * 2) - this.x;
            this.upperX = this.upperX * -1;
            this.pointCube.transform.position = Field.GetPosition(z, x);
            this.NeedsRedraw = true;
        }
        /// <summary>
        /// The ends' lane objects are toggled only when their cubes exist, so an end without a cube
        /// keeps its lane in the current state.
        /// </summary>
        public override void Activate(bool b)
        {
            if (this.pointCube)
            {
                this.pointCube.SetActive(b);
            }
            if (this.LeftPoint.pointCube)
            {
                this.LeftPoint.pointCube.SetActive(b);
                if (this.LeftPoint.LaneObject)
                {
                    this.LeftPoint.LaneObject.SetActive(b);
                }
            }
            if (this.RightPoint.pointCube)
            {
                this.RightPoint.pointCube.SetActive(b);
                if (this.RightPoint.LaneObject)
                {
                    this.RightPoint.LaneObject.SetActive(b);
                }
            }
        }
        /// <summary>
        /// Builds a two-vertex lane from this laser to next, each end as wide as its laser's full
        /// span (2 × GetSize()) at its own y. The lane gets a collider, and next must not be null.
        /// </summary>
        public void DrawOneFieldLane(Laser next, Material material)
        {
            DeleteLane();
            int num = 1 + 1;
            var lane = new Lane(num);
            lane.SetEditMode(true);
            lane.SetMaterial(material);
            lane.SetName("EditLaserLane");
            lane.SetY(0f);
            lane.SetCollider(true);
            if (num <= 2)
            {
                Vector3 pos1 = Field.GetPosition(GetZ(), GetX());
                Vector3 pos2 = Field.GetPosition(next.GetZ(), next.GetX());
                // Widths come from GetSize(), so a pending SizeDelta affects the lane before AddZX
                // commits it.
                lane.SetPosition(0, pos1, GetSize() * 2, this.y, false, 0f, 2400);
                lane.SetPosition(1, pos2, next.GetSize() * 2, next.y, false, 0f, 2400);
            }
            lane.Render();
            this.LaneObject = lane.laneMeshs;
        }
    }
}
