// Stands in for the Teigha .NET SDK (Teigha.DatabaseServices): the objects of a drawing, each read
// from its DXF group codes.
using System.Globalization;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public struct ObjectId
    {
        private readonly DBObject obj;

        internal ObjectId(DBObject obj) { this.obj = obj; }

        public bool IsNull => obj == null;
        /// <summary>A DXF file holds no erased objects.</summary>
        public bool IsErased => false;
        public RXClass ObjectClass => new RXClass(obj.Type);

        /// <summary>
        /// The mode is ignored and the same in-memory object is returned on every call, with
        /// nothing to close; Teigha opens the object in the requested mode.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => obj;
    }

    public struct Handle
    {
        private readonly long value;

        internal Handle(long value) { this.value = value; }

        public override string ToString() => value.ToString("X");
    }

    public class DBObject : IDisposable
    {
        internal Database Db;
        internal string Type;
        internal List<(int Code, string Value)> Data = new List<(int Code, string Value)>();

        public Handle Handle => new Handle(Convert.ToInt64(Get(5), 16));

        /// <summary>The DICTIONARY named by the 360 inside the 102 {ACAD_XDICTIONARY group.</summary>
        public ObjectId ExtensionDictionary
        {
            get
            {
                int start = Data.FindIndex(d => d.Code == 102 && d.Value == "{ACAD_XDICTIONARY");
                return start < 0 ? default : Db.Id(Data.Skip(start).First(d => d.Code == 360).Value);
            }
        }

        /// <summary>Objects stay with their database; there is nothing to close.</summary>
        public void Dispose() { }

        internal static double Parse(string value) => double.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>The first value of a group code, or null.</summary>
        internal string Get(int code) => Data.Find(d => d.Code == code).Value;

        internal double Num(int code, double missing = 0) => Get(code) is string value ? Parse(value) : missing;

        /// <summary>The point of codes code, code + 10 and code + 20.</summary>
        internal Point3d Point(int code) => new Point3d(Num(code), Num(code + 10), Num(code + 20));
    }

    public class Entity : DBObject
    {
        public string Layer => Get(8) ?? "0";
    }

    public class SymbolTable : DBObject
    {
        internal readonly List<DBObject> Records = new List<DBObject>();

        public IEnumerator<ObjectId> GetEnumerator() => Records.Select(r => new ObjectId(r)).GetEnumerator();
    }

    public class LayerTable : SymbolTable { }

    public class BlockTable : SymbolTable { }

    public class SymbolTableRecord : DBObject
    {
        public string Name => Get(2);
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        private bool? locked;

        public bool IsLocked
        {
            get => locked ?? ((int)Num(70) & 4) != 0;
            // The value is kept only on this object and can be set on a record obtained ForRead;
            // in Teigha, changing IsLocked needs the record opened ForWrite, and the change goes
            // to the layer in the database.
            set => locked = value;
        }
    }

    public class BlockTableRecord : SymbolTableRecord
    {
        internal readonly List<Entity> Entities = new List<Entity>();
        /// <summary>The base point of the block's BLOCK.</summary>
        internal Point3d Origin;

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => new ObjectId(e)).GetEnumerator();
    }

    public class Dimension : Entity
    {
        public ObjectId DimBlockId => new ObjectId(Db.FindBlock(Get(2)));
        public Point3d DimBlockPosition => Point(12);
    }

    public class BlockReference : Entity
    {
        public string Name => Get(2);
        public Point3d Position => Point(10);

        /// <summary>
        /// Translation to the insertion point, rotation by code 50 about Z, scaling by 41/42/43, and
        /// translation by minus the block's base point, in one matrix.
        /// </summary>
        public Matrix3d BlockTransform
        {
            get
            {
                double angle = Num(50) * Math.PI / 180, c = Math.Cos(angle), s = Math.Sin(angle);
                double sx = Num(41, 1), sy = Num(42, 1), sz = Num(43, 1);
                Point3d p = Position, b = Db.FindBlock(Name).Origin;
                return new Matrix3d(
                    c * sx, -s * sy, 0, p.X - c * sx * b.X + s * sy * b.Y,
                    s * sx, c * sy, 0, p.Y - s * sx * b.X - c * sy * b.Y,
                    0, 0, sz, p.Z - sz * b.Z);
            }
        }
    }

    public class Table : BlockReference { }

    public class ProxyEntity : Entity
    {
        /// <summary>The application name of the class whose ID is the proxy's code 91.</summary>
        public string ApplicationDescription => Db.ClassApps.ElementAtOrDefault((int)Num(91) - 500) ?? "";
    }

    public class DBDictionary : DBObject
    {
        /// <summary>Entries are a 3 name followed by a 350 or 360 handle.</summary>
        private Dictionary<string, string> Entries
        {
            get
            {
                var entries = new Dictionary<string, string>();
                string name = null;
                foreach (var (code, value) in Data)
                {
                    if (code == 3)
                        name = value;
                    else if ((code == 350 || code == 360) && name != null)
                    {
                        entries[name] = value;
                        name = null;
                    }
                }
                return entries;
            }
        }

        public bool Contains(string name) => Entries.ContainsKey(name);

        public ObjectId GetAt(string name) => Db.Id(Entries[name]);
    }

    [Flags]
    public enum HatchLoopTypes { Polyline = 2 }

    public class BulgeVertex
    {
        internal BulgeVertex(Point2d vertex, double bulge) { Vertex = vertex; Bulge = bulge; }

        public Point2d Vertex { get; }
        public double Bulge { get; }
    }

    public class BulgeVertexCollection : List<BulgeVertex> { }

    public class HatchLoop
    {
        public HatchLoopTypes LoopType { get; internal set; }
        public BulgeVertexCollection Polyline { get; } = new BulgeVertexCollection();
        public Curve2dCollection Curves { get; } = new Curve2dCollection();
    }

    public class Hatch : Entity
    {
        private List<HatchLoop> loops;

        public int NumberOfLoops => Loops.Count;

        public HatchLoopTypes LoopTypeAt(int index) => Loops[index].LoopType;

        public HatchLoop GetLoopAt(int index) => Loops[index];

        /// <summary>
        /// The boundary paths after code 91. Each read moves on to the next value of its code, so
        /// codes that are not needed (closed flag, knots, weights, fit data, source handles) are
        /// passed over; the pattern and seed point data after the last path are never reached.
        /// </summary>
        private List<HatchLoop> Loops
        {
            get
            {
                if (loops != null) return loops;
                loops = new List<HatchLoop>();
                int at = 0;
                double Read(int code)
                {
                    while (Data[at].Code != code) at++;
                    return Parse(Data[at++].Value);
                }
                Point2d ReadPoint(int code) => new Point2d(Read(code), Read(code + 10));
                for (int count = (int)Read(91); loops.Count < count;)
                {
                    var loop = new HatchLoop { LoopType = (HatchLoopTypes)(int)Read(92) };
                    if ((loop.LoopType & HatchLoopTypes.Polyline) != 0)
                    {
                        bool hasBulges = Read(72) == 1;
                        for (int n = (int)Read(93); n > 0; n--)
                            loop.Polyline.Add(new BulgeVertex(ReadPoint(10), hasBulges ? Read(42) : 0));
                    }
                    else
                    {
                        for (int n = (int)Read(93); n > 0; n--)
                        {
                            switch ((int)Read(72))
                            {
                                case 1:
                                    loop.Curves.Add(new LineSegment2d(ReadPoint(10), ReadPoint(11)));
                                    break;
                                case 2:
                                    loop.Curves.Add(new CircularArc2d(ReadPoint(10), Read(40), Read(50), Read(51), Read(73) == 0));
                                    break;
                                case 3:
                                    loop.Curves.Add(new EllipticalArc2d(ReadPoint(10), ReadPoint(11), Read(40), Read(50), Read(51), Read(73) == 0));
                                    break;
                                default:
                                    var points = new Point2dCollection();
                                    for (int m = (int)Read(96); m > 0; m--)
                                        points.Add(ReadPoint(10));
                                    loop.Curves.Add(new NurbCurve2d(points));
                                    break;
                            }
                        }
                    }
                    loops.Add(loop);
                }
                return loops;
            }
        }
    }
}
