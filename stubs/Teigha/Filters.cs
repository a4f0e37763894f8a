// Stands in for the Teigha .NET SDK (Teigha.DatabaseServices.Filters): a block reference's clip.
using Teigha.Geometry;

namespace Teigha.DatabaseServices.Filters
{
    /// <summary>A SPATIAL_FILTER; a new one takes the data of the one read from the file by CopyFrom.</summary>
    public class SpatialFilter : DBObject
    {
        public void CopyFrom(DBObject source) { Data = source.Data; }

        public SpatialFilterDefinition Definition =>
            new SpatialFilterDefinition(Data.Where(d => d.Code == 10).Zip(Data.Where(d => d.Code == 20), (x, y) => new Point2d(Parse(x.Value), Parse(y.Value))));

        /// <summary>The first twelve 40 values after the front clip distance, which is there only when 72 is 1.</summary>
        public Matrix3d OriginalInverseBlockTransform =>
            new Matrix3d(Data.Where(d => d.Code == 40).Skip(Get(72) == "1" ? 1 : 0).Take(12).Select(d => Parse(d.Value)).ToArray());
    }

    public class SpatialFilterDefinition
    {
        private readonly Point2dCollection points = new Point2dCollection();

        internal SpatialFilterDefinition(IEnumerable<Point2d> points) { this.points.AddRange(points); }

        public Point2dCollection GetPoints() => points;
    }
}
