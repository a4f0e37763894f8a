// Stands in for the Teigha .NET SDK (Teigha.DatabaseServices): a Database read from the DXF text of
// a drawing, not from binary DWG.
using System.Globalization;

namespace Teigha.DatabaseServices
{
    public enum FileOpenMode { OpenForReadAndAllShare }

    public enum OpenMode { ForRead, ForWrite }

    public class Database : IDisposable
    {
        private readonly LayerTable layers = new LayerTable();
        private readonly BlockTable blocks = new BlockTable();
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        /// <summary>Application names of the CLASSES section; class ID 500 is the first.</summary>
        internal readonly List<string> ClassApps = new List<string>();

        /// <summary>
        /// Both arguments are ignored and the tables start empty, filled only by ReadDwgFile; in
        /// Teigha, passing true for buildDefaultDrawing gives a database that already holds a
        /// default drawing.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument) { }

        public double Ltscale { get; private set; } = 1.0;
        public int Lunits { get; private set; } = 2;
        public ObjectId LayerTableId => new ObjectId(layers);
        public ObjectId BlockTableId => new ObjectId(blocks);

        /// <summary>
        /// The open mode, the code-page flag and the password are ignored, unlike Teigha, which
        /// uses the password to open an encrypted drawing.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            // Group code and value lines in pairs; each group 0 starts a record.
            string[] lines = File.ReadAllLines(fileName);
            var records = new List<(string Type, List<(int Code, string Value)> Data)>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code = int.Parse(lines[i], CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                    records.Add((value, new List<(int Code, string Value)>()));
                else if (records.Count > 0)
                    records[^1].Data.Add((code, value));
            }

            string section = null;
            BlockTableRecord block = null;
            foreach (var (type, data) in records)
            {
                if (type == "SECTION")
                {
                    section = data.Find(d => d.Code == 2).Value;
                    for (int i = 0; section == "HEADER" && i + 1 < data.Count; i++)
                    {
                        if (data[i].Code != 9) continue;
                        if (data[i].Value == "$LTSCALE") Ltscale = DBObject.Parse(data[i + 1].Value);
                        if (data[i].Value == "$LUNITS") Lunits = (int)DBObject.Parse(data[i + 1].Value);
                    }
                }
                else if (type == "ENDSEC" || type == "EOF")
                    section = null;
                else if (section == "CLASSES" && type == "CLASS")
                    ClassApps.Add(data.Find(d => d.Code == 3).Value);
                else if (section == "TABLES" && type == "LAYER")
                    layers.Records.Add(Add(new LayerTableRecord(), type, data));
                else if (section == "TABLES" && type == "BLOCK_RECORD")
                    blocks.Records.Add(Add(new BlockTableRecord(), type, data));
                else if (section == "BLOCKS" && type == "BLOCK")
                {
                    DBObject begin = Add(new DBObject(), type, data);
                    block = FindOrAddBlock(begin.Get(2));
                    block.Origin = begin.Point(10);
                }
                else if (section == "BLOCKS" && type == "ENDBLK")
                    block = null;
                else if (section == "BLOCKS" || section == "ENTITIES")
                {
                    Entity entity = Add(NewEntity(type), type, data);
                    if (section == "ENTITIES")
                    {
                        block = FindOrAddBlock(entity.Get(67) == "1" ? "*Paper_Space" : "*Model_Space");
                    }
                    block.Entities.Add(entity);
                }
                else if (section == "OBJECTS")
                    Add(type == "DICTIONARY" ? new DBDictionary() : type == "SPATIAL_FILTER" ? new Filters.SpatialFilter() : new DBObject(), type, data);
            }
        }

        private static Entity NewEntity(string type) => type switch
        {
            "DIMENSION" => new Dimension(),
            "ACAD_TABLE" => new Table(),
            "INSERT" => new BlockReference(),
            "HATCH" => new Hatch(),
            "ACAD_PROXY_ENTITY" => new ProxyEntity(),
            _ => new Entity(),
        };

        private T Add<T>(T obj, string type, List<(int Code, string Value)> data) where T : DBObject
        {
            obj.Db = this;
            obj.Type = type;
            obj.Data = data;
            string handle = obj.Get(5);
            if (handle != null)
                objects[Convert.ToInt64(handle, 16)] = obj;
            return obj;
        }

        /// <summary>The block record of that name, added where the file has none.</summary>
        private BlockTableRecord FindOrAddBlock(string name)
        {
            if (FindBlock(name) is BlockTableRecord found) return found;
            var record = Add(new BlockTableRecord(), "BLOCK_RECORD", new List<(int Code, string Value)> { (2, name) });
            blocks.Records.Add(record);
            return record;
        }

        /// <summary>The block record of that name (names ignore case), or null.</summary>
        internal BlockTableRecord FindBlock(string name) =>
            blocks.Records.Cast<BlockTableRecord>().FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The object of a hex handle, or a null id.</summary>
        internal ObjectId Id(string handle) =>
            handle != null && objects.TryGetValue(Convert.ToInt64(handle, 16), out DBObject obj) ? new ObjectId(obj) : default;

        /// <summary>
        /// Does nothing here, whereas disposing a Teigha Database releases the native database
        /// behind it.
        /// </summary>
        public void Dispose() { }
    }
}
