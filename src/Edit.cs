using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Edit : MonoBehaviour
{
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
    public class ExtraParamType
    {
        public static readonly int ExtraUpperX = 100;
        public static readonly int ExtraSpeed = 110;
        public static readonly int ExtraSize = 120;
        public static readonly int ExtraRandomX = 200;
    }
    public class Point : EditObject
    {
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

        public Point(int z = 0, int x = 0, bool gard = false, bool line = true, int curve = 1, int y = 1, int relX = 0, int belongs = 0)
        {
            this.ctk = belongs;
            this.ctl = z;
            this.ctm = x;
            this.cto = 0;
            this.ctp = 0;
            this.cts = gard;
            this.ctr = line;
            this.ctt = curve;
            this.ctn = y;
            this.ctu = relX;
            this.cvg = false;
            this.cvh = false;
            this.cvi = false;
            this.cvj = false;
            this.cvk = true;
            this.cvl = false;
            this.ChildPoints = new List<Point>();
            this.cvc = new List<Vector3>();
            this.cub = 0;
            this.cua = 0;
            this.cuf = 0;
            this.cuc = cvp;
            this.cue = 0;
            this.ctz = cvo;
            this.ctv = cvq;
            this.ctw = cvr;
            this.cuj = 0;
            this.cuk = 0;
            this.cul = 0;
            this.cun = 0;
            this.cum = 0;
            this.cuo = 0;
            this.cur = 0;
            this.cus = 0;
            this.cut = 0;
            this.cuv = 0;
            this.cuu = 0;
            this.cuw = 0;
        }
        public override void CreatePointCube(GameObject prefab)
        {
            // Destroys any earlier marker first, so recreating one never leaves an orphan object
            // in the scene.
            DeletePointCube();
            this.cve = Instantiate(prefab);
            this.cvd = this.cve.GetComponent<EditNote>();
            this.cvd.SetScale(Field.currentPointScale);
        }
        public override void DeletePointCube()
        {
            if (this.cve)
            {
                Destroy(this.cve);
            }
        }
        public override void Delete()
        {
            // A child marker is destroyed only when there is exactly one child point.
            if (this.ChildPoints.Count == 1 && this.ChildPoints[0].cve)
            {
                Destroy(this.ChildPoints[0].cve);
            }
            DeletePointCube();
            DeleteLane();
        }
        public override void DeleteLane()
        {
            if (this.cuz != null)
            {
                Destroy(this.cuz);
            }
            // The recorded trail positions are cleared along with the mesh, so the next draw
            // starts from empty.
            this.cvc = new List<Vector3>();
        }
        public override void Activate(bool b)
        {
            if (this.cve)
            {
                this.cve.SetActive(b);
            }
            if (this.ChildPoints.Count == 1 && this.ChildPoints[0].cve)
            {
                this.ChildPoints[0].Activate(b);
            }
        }
    }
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

        public Event(int z = 0, int zSpeed = 100, int belongs = 0) : base(0, 0, false, true, 1, 1, 0, 0)
        {
            this.ctl = z;
            this.ctz = zSpeed;
            this.ctk = belongs;
            this.Order = 0;
        }
        public void Init()
        {
            // This must run after the marker exists. Select, UnSelect and SetValue use Behaviour
            // without a null check.
            this.Behaviour = this.cve.GetComponent<EditEvent>();
        }
        public override void AddSpeed(int value)
        {
            this.ctz += value;
        }
        public override void Select()
        {
            this.Behaviour.ActivateSelectBorder(true);
            this.cvj = true;
        }
        public override void UnSelect()
        {
            this.Behaviour.ActivateSelectBorder(false);
            this.cvj = false;
        }

        public void SetPosition()
        {
            // Nothing is placed until Init has cached the EditEvent component. After that, cve
            // must still exist, since its transform is used directly.
            if (this.Behaviour != null)
            {
                float x = 0f;
                // Events with these codes sit at fixed positive x offsets. Every other event is
                // placed on the negative side by its speed value.
                if (this.ctk == BelongsCodes.BelongsCode500)
                {
                    x = 120f;
                }
                else if (this.ctk == BelongsCodes.BelongsCode502)
                {
                    x = 120f;
                }
                else if (this.ctk == BelongsCodes.BelongsCode503)
                {
                    x = 180f;
                }
                else if (this.ctk == BelongsCodes.BelongsCode510)
                {
                    x = 160f;
                }
                else if (this.ctk == BelongsCodes.BelongsCode520)
                {
                    x = 140f;
                }
                else
                {
                    // Speed thresholds are checked from high to low, so 1000 falls into the first
                    // branch and not the second.
                    if (this.ctz >= 1000)
                    {
                        x = -120f;
                    }
                    else if (this.ctz >= 300)
                    {
                        x = -130f;
                    }
                    else
                    {
                        // Below 300, x rises from -160 by a tenth of the speed with integer
                        // division, floored at -200. For example 0 gives -160, 250 gives -135 and
                        // -500 gives -200. At 300 and above the value steps to -130, and at 1000
                        // and above to -120.
                        x = Mathf.Max(-160f + this.ctz / 10, -200f);
                    }
                }
                Vector3 vec = new Vector3(x, 0f, GetZ());
                this.cve.transform.localPosition = vec;
            }
        }
        public void SetValue(bool noLine = false)
        {
            this.Behaviour.SetValue(this, noLine);
        }
    }
    public class Note : EditObject
    {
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

        public Note(int z = 0, float fx = 0f, bool ex = false, int width = 100, int height = 100, int rotation = 0, int belongs = 0)
        {
            this.ctk = belongs;
            this.ctj = Field.NULLID;
            this.ctl = z;
            this.BaseX = fx;
            this.ctv = width;
            this.ctw = height;
            this.ctx = rotation;
            this.cty = 0;
            this.ctm = 0;
            this.ctn = cvm;
            this.ctz = cvo;
            this.cua = 0;
            this.cve = null;
            this.cub = 0;
            this.cuf = 0;
            this.cug = false;
            this.cui = ex;
            this.cuc = cvp;
            this.ctt = cvn;
            this.cue = 0;
            this.cvj = false;
            this.IsChild = false;
            this.cvk = false;
            this.Child = null;
            this.Parent = null;
            this.cvc = new List<Vector3>();
            this.cuj = 0;
            this.cuk = 0;
            this.cul = 0;
            this.cun = 0;
            this.cum = 0;
            this.cuo = 0;
            this.cup = 0;
            this.cuq = 0;
            this.cur = 0;
            this.cus = 0;
            this.cut = 0;
            this.cuv = 0;
            this.cuu = 0;
            this.cuw = 0;
            this.cux = 0;
            this.cuy = 0;
        }
        public bool IsSide()
        {
            return this.GetBelongs() == BelongsCodes.BelongsLane0 || this.GetBelongs() == BelongsCodes.BelongsSide;
        }
        public override void CreatePointCube(GameObject prefab)
        {
            DeletePointCube();
            this.cve = Instantiate(prefab);
            PositionPointCube();
            this.cvd = this.cve.GetComponent<EditNote>();
        }
        public void CreateChildCube(GameObject prefab)
        {
            // Only the old child's marker is destroyed. The old Child object is then replaced,
            // which drops its link.
            DeleteChildCube();
            // The end note copies this note's z, x and belongs. It takes the parent's cti as its
            // ctj, and the parent's own ctj is reset to NULLID.
            this.Child = new Note(this.ctl, this.BaseX, false, 100, 100, 0, this.ctk);
            this.Child.IsChild = true;
            this.Child.ctj = this.cti;
            this.ctj = Field.NULLID;
            // The child marker is placed right away, before its EditNote is fetched, using its
            // copied z and x.
            this.Child.cve = Instantiate(prefab);
            this.Child.PositionPointCube();
            this.Child.cvd = this.Child.cve.GetComponent<EditNote>();
            this.Child.Parent = this;
        }
        public override void DeletePointCube()
        {
            if (this.cve)
            {
                Destroy(this.cve);
            }
        }
        public void DeleteChildCube()
        {
            if (this.Child == null)
            {
                return;
            }
            if (this.Child.cve)
            {
                Destroy(this.Child.cve);
            }
        }
        public override void Delete()
        {
            // Unlinks this end note from its parent first, so the parent stops reporting
            // HasAnother after the child is gone.
            if (IsChild)
            {
                this.Parent.Child = null;
            }
            DeletePointCube();
            DeleteChildCube();
            DeleteLane();
        }
        public override void PositionPointCube()
        {
            this.cve.transform.position = Field.GetPosition(GetZ(), GetFX());
        }
        public bool EndZis(int z)
        {
            return this.Child != null && this.Child.ctl == z;
        }
        public float GetFX()
        {
            // The displayed x adds the pending offset ctp to the base, so a drag shows before
            // AddZX commits it.
            return this.BaseX + this.ctp;
        }
        public override void AddZX()
        {
            this.ctl += this.cto;
            this.cto = 0;
            this.ctp = 0;
            // The pending ctq delta is added to belongs, not to x, and ctp is discarded without
            // being applied. Only z takes its pending offset.
            this.ctk += this.ctq;
            this.ctq = 0;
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
        public override void Select()
        {
            this.cvj = true;
            this.cvd.NoteSelect();
        }
        public override void UnSelect()
        {
            this.cvj = false;
            this.cvd.NoteUnSelect();
        }
        public override void SetEX(bool b)
        {
            this.cui = b;
            if (b)
            {
                this.cvd.NoteEx();
            }
            else
            {
                this.cvd.NoteUnEx();
            }
        }
        public void SetWidth(int v)
        {
            // Width and height are always kept within 1 to 1000, whether set directly or by
            // adding.
            this.ctv = Mathf.Clamp(v, 1, 1000);
        }
        public void SetHeight(int v)
        {
            this.ctw = Mathf.Clamp(v, 1, 1000);
        }
        public void AddWidth(int value)
        {
            int num = Mathf.Clamp(this.ctv + value, 1, 1000);
            this.ctv = num;
        }
        public void AddHeight(int value)
        {
            int num = Mathf.Clamp(this.ctw + value, 1, 1000);
            this.ctw = num;
        }
        public override void Update(bool b)
        {
            // An end note marks its parent for update rather than itself, so a pair is always
            // refreshed through the start note.
            if (IsChild && Parent != null)
            {
                this.Parent.cvk = b;
            }
            else
            {
                this.cvk = b;
            }
        }
        public bool Validate()
        {
            if (!HasAnother())
            {
                return false;
            }
            // For a start note this returns true when its z is at least the end note's z. The
            // end-note branch applies the same order as seen from the other side, with ties
            // allowed.
            if (this.Child != null)
            {
                return this.ctl >= this.Child.ctl;
            }
            else if (this.Parent != null)
            {
                return !(this.ctl > this.Parent.ctl);
            }
            return false;
        }
        /// <summary>
        /// Both halves of a pair must be selected. A lone note qualifies only when it is not an end
        /// note.
        /// </summary>
        public bool CanAddBelongs()
        {
            if (this.cvj)
            {
                Note note = Another();
                if (note != null && note.cvj)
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
        public override void DeleteLane()
        {
            if (this.cuz != null)
            {
                Destroy(this.cuz);
            }
            // Trail meshes are stored on the start note, so deleting from an end note also removes
            // the parent's trail.
            if (this.Parent?.cuz)
            {
                Destroy(this.Parent.cuz);
            }
        }
        public void DrawOneFieldLane(Material material, Color color)
        {
            DeleteLane();
            int num = this.cvc.Count;
            var lane = new Lane(num);
            lane.SetEditMode(true);
            lane.SetMaterial(material);
            lane.SetColor(color);
            lane.SetName("EditTrail");
            lane.SetY(1f);
            lane.isTrail = true;
            int i = 0;
            foreach (Vector3 pos in this.cvc)
            {
                // Each recorded point is drawn with a fixed width of 12. With no recorded points,
                // an empty lane is still rendered.
                lane.SetPosition(i, pos, 12f, 0, false, 0f, 2400);
                i++;
            }
            lane.Render();
            this.cuz = lane.laneMeshs;
        }
        /// <summary>
        /// Maps a belongs code to its lane number. BelongsSide maps to 25, and any unknown code
        /// gives 0, the same result as BelongsLane0.
        /// </summary>
        public int Lane()
        {
            if (this.ctk == BelongsCodes.BelongsLane0)
            {
                return 0;
            }
            else if (this.ctk == BelongsCodes.BelongsLane1)
            {
                return 1;
            }
            else if (this.ctk == BelongsCodes.BelongsLane2)
            {
                return 2;
            }
            else if (this.ctk == BelongsCodes.BelongsLane3)
            {
                return 3;
            }
            else if (this.ctk == BelongsCodes.BelongsLane4)
            {
                return 4;
            }
            else if (this.ctk == BelongsCodes.BelongsLane5)
            {
                return 5;
            }
            else if (this.ctk == BelongsCodes.BelongsLane6)
            {
                return 6;
            }
            else if (this.ctk == BelongsCodes.BelongsLane7)
            {
                return 7;
            }
            else if (this.ctk == BelongsCodes.BelongsLane8)
            {
                return 8;
            }
            else if (this.ctk == BelongsCodes.BelongsLane9)
            {
                return 9;
            }
            else if (this.ctk == BelongsCodes.BelongsLane10)
            {
                return 10;
            }
            else if (this.ctk == BelongsCodes.BelongsLane11)
            {
                return 11;
            }
            else if (this.ctk == BelongsCodes.BelongsLane12)
            {
                return 12;
            }
            else if (this.ctk == BelongsCodes.BelongsLane13)
            {
                return 13;
            }
            else if (this.ctk == BelongsCodes.BelongsLane14)
            {
                return 14;
            }
            else if (this.ctk == BelongsCodes.BelongsLane15)
            {
                return 15;
            }
            else if (this.ctk == BelongsCodes.BelongsLane16)
            {
                return 16;
            }
            else if (this.ctk == BelongsCodes.BelongsLane17)
            {
                return 17;
            }
            else if (this.ctk == BelongsCodes.BelongsLane18)
            {
                return 18;
            }
            else if (this.ctk == BelongsCodes.BelongsLane19)
            {
                return 19;
            }
            else if (this.ctk == BelongsCodes.BelongsLane20)
            {
                return 20;
            }
            else if (this.ctk == BelongsCodes.BelongsLane21)
            {
                return 21;
            }
            else if (this.ctk == BelongsCodes.BelongsLane22)
            {
                return 22;
            }
            else if (this.ctk == BelongsCodes.BelongsLane23)
            {
                return 23;
            }
            else if (this.ctk == BelongsCodes.BelongsLane24)
            {
                return 24;
            }
            else if (this.ctk == BelongsCodes.BelongsSide)
            {
                return 25;
            }
            else if (this.ctk == BelongsCodes.BelongsLane26)
            {
                return 26;
            }
            else if (this.ctk == BelongsCodes.BelongsLane27)
            {
                return 27;
            }
            return 0;
        }
        /// <summary>
        /// This is the reverse of Lane(). Out-of-range lanes fall back to BelongsLane1 instead of
        /// BelongsLane0, so a round trip is not symmetric for unknown input.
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
                default:
                    return BelongsCodes.BelongsLane1;
            }
        }
    }
    public class Item : EditObject
    {
        private List<Item> children;
        private List<Item> companions;
        private float preOffset;

        public List<Item> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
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

        public Item(int z = 0, int x = 0, int zSpeed = 100, int upperX = 0, GameObject o = null, int type = 0, int horming = 0, int size = 100, int damage = 1, int belongs = 0)
        {
            this.ctk = belongs;
            this.ctl = z;
            this.ctm = x;
            this.ctn = cvm;
            this.ctz = zSpeed;
            this.cua = upperX;
            this.cve = o;
            this.cub = type;
            this.cuf = horming;
            this.cug = false;
            this.cui = false;
            this.cuc = size;
            this.cue = damage;
            this.PreOffset = 0;
            this.ctt = cvn;
            this.ctv = cvq;
            this.ctw = cvr;
            this.Children = new List<Item>();
            this.Companions = new List<Item>();
            this.cuj = 0;
            this.cuk = 0;
            this.cul = 0;
            this.cun = 0;
            this.cum = 0;
            this.cuo = 0;
            this.cur = 0;
            this.cus = 0;
            this.cut = 0;
            this.cuv = 0;
            this.cuu = 0;
            this.cuw = 0;
            this.cvf = new List<ExtraParam>();
        }
        public override void CreatePointCube(GameObject prefab)
        {
            DeletePointCube();
            this.cve = Instantiate(prefab);
            PositionPointCube();
            this.cvd = this.cve.GetComponent<EditNote>();
        }
        /// <summary>
        /// Unlike DeletePointCube, there is no existence check. Children and companions are
        /// destroyed only through DeleteChildren.
        /// </summary>
        public override void Delete()
        {
            Destroy(this.cve);
        }
        public void Delete(List<Item> list)
        {
            Destroy(this.cve);
            // The match is by cti, but Remove uses reference equality, so a different instance
            // that shares the same cti is left in the list.
            if (list.Any(i => i.cti == this.cti))
            {
                list.Remove(this);
            }
        }
        public override void DeletePointCube()
        {
            if (this.cve)
            {
                Destroy(this.cve);
            }
        }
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
        public override void AddZ(int value)
        {
            // A move that would take z below zero is ignored entirely rather than clamped to zero.
            if (ctl + value < 0)
                return;
            this.ctl = ctl + value;
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
        }
        public override void AddX(int value)
        {
            int num = Mathf.Clamp(this.ctm + value, -1920, 1920);
            this.ctm = num;
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
        }
        public void SumZX(int extraZ, int extraX)
        {
            // A negative total z skips the whole update, including the x change. Otherwise x is
            // clamped to plus or minus 1920 and z to the range 0 to MAX_FIELD_Z.
            if (ctl + extraZ < 0)
                return;
            int x = Mathf.Clamp(this.ctm + extraX, -1920, 1920);
            this.ctm = x;
            int z = Mathf.Clamp(this.ctl + extraZ, 0, Field.MAX_FIELD_Z);
            this.ctl = z;
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
        }
        /// <summary>
        /// Only the marker moves. The stored z and x keep their values, so the displayed position
        /// can show a preview offset.
        /// </summary>
        public void PositionItem(int extraZ, int extraX)
        {
            if (ctl + extraZ < 0)
                return;
            int x = Mathf.Clamp(this.ctm + extraX, -1920, 1920);
            Vector3 pos = Field.GetPosition(this.ctl + extraZ, x);
            this.cve.transform.position = pos;
        }
        public void PositionChildren(int baseX = 0)
        {
            // Nothing is mirrored unless cuj is positive, even when Children is not empty.
            if (this.cuj > 0)
            {
                // The loop runs cuj + 1 times, so Children must hold at least cuj + 1 items. Each
                // child in turn needs at least cur children of its own, and Companions needs at
                // least cur items, or indexing throws.
                for (int i = 0; i < this.cuj + 1; i++)
                {
                    // Mirrors x about baseX, so the new x is 2*baseX - x. With baseX 100, x 40
                    // becomes 160. The cua offset only flips sign, because it is relative.
                    this.Children[i].ctm = (baseX * 2) - this.Children[i].ctm;
                    this.Children[i].cua = this.Children[i].cua * -1;
                    this.Children[i].cve.transform.position = Field.GetPosition(this.Children[i].ctl, this.Children[i].ctm);
                    this.Children[i].SetImageRotateZ();
                    if (this.cur > 0)
                    {
                        for (int j = 0; j < this.cur; j++)
                        {
                            this.Children[i].Children[j].ctm = (baseX * 2) - this.Children[i].Children[j].ctm;
                            this.Children[i].Children[j].cua = this.Children[i].Children[j].cua * -1;
                            this.Children[i].Children[j].cve.transform.position = Field.GetPosition(this.Children[i].Children[j].ctl, this.Children[i].Children[j].ctm);
                            this.Children[i].Children[j].SetImageRotateZ();
                        }
                    }
                }
                if (this.cur > 0)
                {
                    for (int i = 0; i < this.cur; i++)
                    {
                        this.Companions[i].ctm = (baseX * 2) - this.Companions[i].ctm;
                        this.Companions[i].cua = this.Companions[i].cua * -1;
                        this.Companions[i].cve.transform.position = Field.GetPosition(this.Companions[i].ctl, this.Companions[i].ctm);
                        this.Companions[i].SetImageRotateZ();
                    }
                }
            }
        }
        public void PositionPreCube()
        {
            this.cve.transform.position = Field.GetPosition(GetZ(), GetX() + this.PreOffset);
        }
        public void Mirror()
        {
            this.ctm = this.ctm * -1;
            this.cua = this.cua * -1;
            this.cul = this.cul * -1;
            this.cun = this.cun * -1;
            this.cut = this.cut * -1;
            this.cuv = this.cuv * -1;
            // The ExtraUpperX parameter is flipped only when it already exists. A lookup through
            // GetExtraParam would add a new one as a side effect.
            if (this.cvf.Any((ExtraParam e) => e.ParamType == ExtraParamType.ExtraUpperX))
            {
                this.cvf.First<ExtraParam>((ExtraParam e) => e.ParamType == ExtraParamType.ExtraUpperX).Value *= -1;
            }
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
            this.cvk = true;
        }
        /// <summary>
        /// Unlike Mirror(), this overload reflects about baseX and leaves the ExtraUpperX parameter
        /// unchanged.
        /// </summary>
        public override void Mirror(int baseX)
        {
            this.ctm = (baseX * 2) - this.ctm;
            this.cua = this.cua * -1;
            this.cul = this.cul * -1;
            this.cun = this.cun * -1;
            this.cut = this.cut * -1;
            this.cuv = this.cuv * -1;
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
            this.cvk = true;
        }
        public void SetImageRotateZ()
        {
            if (this.cua != 0)
            {
                // For these codes the tilt from cua wins and the method returns, so the fixed
                // rotation from ctx below is never applied to them.
                if (this.ctk == BelongsCodes.BelongsDonut || this.ctk == BelongsCodes.BelongsCrepe || this.ctk == BelongsCodes.BelongsCastella || this.cub == BelongsCodes.BelongsDonut || this.cub == BelongsCodes.BelongsCrepe || this.cub == BelongsCodes.BelongsCastella)
                {
                    // The tilt follows a horizontal offset of -cua over a fixed 288 units. For
                    // example, cua 288 gives Atan2(-288, 288), which is -45 degrees.
                    float num = Mathf.Atan2(-this.cua, 288f) * Mathf.Rad2Deg;
                    this.cvd.SetImageRotate(num);
                    return;
                }
            }
            // The image is rotated to ctx only when the stored value differs from the current one,
            // which avoids resetting the rotation when nothing changed.
            if (this.ctk == BelongsCodes.BelongsCode410 || this.ctk == BelongsCodes.BelongsCode411)
            {
                if (this.ctx != this.cvd.GetImageRotationZ())
                {
                    this.cvd.SetImageRotate(this.ctx);
                }
            }
        }
        public void UpdateSprites(Sprite sprite)
        {
            this.cvd.Init(sprite, this.cub);
            if (this.Children.Count > 0)
            {
                foreach (var child in this.Children)
                {
                    child.cvd.Init(sprite, this.cub);
                    if (child.Children.Count > 0)
                    {
                        foreach (var grandChild in child.Children)
                        {
                            grandChild.cvd.Init(sprite, this.cub);
                        }
                    }
                }
            }
            if (this.Companions.Count > 0)
            {
                foreach (var preCube in this.Companions)
                {
                    preCube.cvd.Init(sprite, this.cub);
                }
            }
        }
        public override void Activate(bool b)
        {
            if (this.cve)
            {
                this.cve.SetActive(b);
            }
        }
        public override void AddEXUpperXValue(int value)
        {
            ExtraParam param = GetExtraParam(ExtraParamType.ExtraUpperX);
            // Values are clamped to plus or minus 3996, while Begin and Duration are clamped to
            // plus or minus 999. Ease has no clamp at all.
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
        /// This is a get-or-create lookup: the first call for a type adds an ExtraParam with zeros,
        /// so every AddEX method implicitly creates its parameter. The result is never null.
        /// </summary>
        public ExtraParam GetExtraParam(int type)
        {
            int currentType = type;
            if (!HasExtraParam(currentType))
            {
                this.cvf.Add(new ExtraParam(currentType));
            }
            return this.cvf.FirstOrDefault<ExtraParam>((ExtraParam e) => e.ParamType == currentType);
        }
        public bool HasExtraParam(int type)
        {
            int currentType = type;
            return cvf.Any((ExtraParam e) => e.ParamType == currentType);
        }
        public class ExtraParam
        {
            public int ParamType;
            public int Value;
            public int Begin;
            public int Duration;
            public int Ease;
            public ExtraParam(int a, int b = 0, int c = 0, int d = 0)
            {
                this.ParamType = a;
                this.Value = b;
                this.Begin = c;
                this.Duration = d;
            }
        }
    }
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

        public Laser(int z = 0, int x = 0, int upperX = 0, int size = 48, int belongs = 0)
        {
            this.ctk = belongs;
            this.ctl = z;
            this.ctm = x;
            this.cto = 0;
            this.ctp = 0;
            this.ctn = cvm;
            this.cua = upperX;
            this.cuc = size;
            // The end points start half a size to the left and right of x. With x 0 and the
            // default size 48, they sit at -48 and 48.
            this.LeftPoint = new Point(z, x - size, false, true, 1, 1, 0, 0);
            this.RightPoint = new Point(z, x + size, false, true, 1, 1, 0, 0);
            this.cue = 1;
            this.cvj = false;
            this.HasTrail = false;
            this.IsLast = false;
            this.cvk = true;
            this.cvl = false;
            this.ctt = cvn;
            this.ctv = cvq;
            this.ctw = cvr;
        }
        public void CreatePointCube(GameObject prefab, GameObject childPrefab)
        {
            DeletePointCube();
            this.cve = Instantiate(prefab);
            this.LeftPoint.cve = Instantiate(childPrefab);
            this.RightPoint.cve = Instantiate(childPrefab);
            // The end markers are parented to the main marker. Their local offsets then follow it,
            // and destroying it takes them along.
            this.LeftPoint.cve.transform.parent = this.cve.transform;
            this.RightPoint.cve.transform.parent = this.cve.transform;
            this.cvd = this.cve.GetComponent<EditNote>();
        }
        public override void PositionPointCube()
        {
            Vector3 pos = Field.GetPosition(GetZ(), GetX());
            this.cve.transform.position = pos;
            // Offsets are local to the main marker, so the end points stay symmetric at plus or
            // minus the size.
            this.LeftPoint.cve.transform.localPosition = new Vector3(-GetSize(), 0f, 0f);
            this.RightPoint.cve.transform.localPosition = new Vector3(GetSize(), 0f, 0f);
        }
        public override void DeletePointCube()
        {
            if (this.cve)
            {
                Destroy(this.cve);
            }
        }
        public override void DeleteLane()
        {
            if (this.cuz != null)
            {
                Destroy(this.cuz);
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
        public override void Delete()
        {
            if (this.LeftPoint.cve)
            {
                Destroy(this.LeftPoint.cve);
            }
            if (this.RightPoint.cve)
            {
                Destroy(this.RightPoint.cve);
            }
            DeletePointCube();
            DeleteLane();
        }
        public override void AddZX()
        {
            this.ctl += this.cto;
            this.ctm += this.ctp;
            // Commits the pending size through GetSize before cud is cleared, then resyncs the end
            // points to the new z, x and size.
            this.cuc = GetSize();
            this.cto = 0;
            this.ctp = 0;
            this.cud = 0;
            this.cvk = true;
            UpdateChildren();
        }
        /// <summary>
        /// The size is only staged in cud. It becomes the stored size on the next AddZX.
        /// </summary>
        public override void UpdateSize(int size)
        {
            this.cud = size;
            this.cvk = true;
        }
        public void UpdateChildren()
        {
            if (this.LeftPoint != null)
            {
                this.LeftPoint.ctl = GetZ();
                this.LeftPoint.ctm = GetX() - GetSize();
            }
            if (this.RightPoint != null)
            {
                this.RightPoint.ctl = GetZ();
                this.RightPoint.ctm = GetX() + GetSize();
            }
        }
        public void SetLast(bool b)
        {
            this.IsLast = b;
        }
        /// <summary>
        /// The end points are not moved here. They keep their old x until UpdateChildren runs.
        /// </summary>
        public override void Mirror(int baseX)
        {
            this.ctm = (baseX * 2) - this.ctm;
            this.cua = this.cua * -1;
            this.cve.transform.position = Field.GetPosition(ctl, ctm);
            this.cvk = true;
        }
        public override void Activate(bool b)
        {
            if (this.cve)
            {
                this.cve.SetActive(b);
            }
            // Each end point's trail is toggled only while its marker still exists.
            if (this.LeftPoint.cve)
            {
                this.LeftPoint.cve.SetActive(b);
                if (this.LeftPoint.cuz)
                {
                    this.LeftPoint.cuz.SetActive(b);
                }
            }
            if (this.RightPoint.cve)
            {
                this.RightPoint.cve.SetActive(b);
                if (this.RightPoint.cuz)
                {
                    this.RightPoint.cuz.SetActive(b);
                }
            }
        }
        public void DrawOneFieldLane(Laser next, Material material)
        {
            DeleteLane();
            // A segment always has two vertices, this laser and the next one. The num <= 2 check
            // therefore always passes.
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
                // The lane width is twice the half-size, so it spans from the left end point to
                // the right end point.
                lane.SetPosition(0, pos1, GetSize() * 2, this.ctn, false, 0f, 2400);
                lane.SetPosition(1, pos2, next.GetSize() * 2, next.ctn, false, 0f, 2400);
            }
            lane.Render();
            this.cuz = lane.laneMeshs;
        }
    }
}
