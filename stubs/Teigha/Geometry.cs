// Stands in for the Teigha .NET SDK (Teigha.Geometry).
namespace Teigha.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        /// <summary>M·p, the point taken as a column vector.</summary>
        public Point3d TransformBy(Matrix3d m) => new Point3d(m.Row(0, this), m.Row(1, this), m.Row(2, this));
    }

    /// <summary>A 4x4 matrix acting on column vectors; its bottom row is always 0 0 0 1.</summary>
    public struct Matrix3d
    {
        private readonly double[] rows;

        /// <summary>The top three rows, row by row (the translation is m03, m13, m23).</summary>
        internal Matrix3d(params double[] rows) { this.rows = rows; }

        internal double Row(int i, Point3d p) => rows[i * 4] * p.X + rows[i * 4 + 1] * p.Y + rows[i * 4 + 2] * p.Z + rows[i * 4 + 3];
    }

    public class Point2dCollection : List<Point2d> { }

    public class Curve2dCollection : List<Curve2d> { }

    public class Curve2d
    {
        internal Curve2d(Point2d start, Point2d end, bool closed)
        {
            StartPoint = start;
            EndPoint = end;
            this.closed = closed;
        }

        /// <summary>
        /// The arc centre + u·cos t + v·sin t for t from start to end (radians, end above start).
        /// </summary>
        internal Curve2d(Point2d c, double ux, double uy, double vx, double vy, double start, double end)
            : this(At(c, ux, uy, vx, vy, start), At(c, ux, uy, vx, vy, end), Math.Abs(end - start - 2 * Math.PI) < 1e-9) { }

        private static Point2d At(Point2d c, double ux, double uy, double vx, double vy, double t) =>
            new Point2d(c.X + ux * Math.Cos(t) + vx * Math.Sin(t), c.Y + uy * Math.Cos(t) + vy * Math.Sin(t));

        private readonly bool closed;

        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }

        public bool IsClosed() => closed;

        /// <summary>Degrees to radians, the end angle kept above the start angle.</summary>
        internal static (double Start, double End) Angles(double start, double end) =>
            (start * Math.PI / 180, (end < start ? end + 360 : end) * Math.PI / 180);
    }

    public class LineSegment2d : Curve2d
    {
        internal LineSegment2d(Point2d start, Point2d end) : base(start, end, false) { }
    }

    /// <summary>Angles are in degrees as the file writes them; a clockwise arc's run clockwise from +X.</summary>
    public class CircularArc2d : Curve2d
    {
        internal CircularArc2d(Point2d center, double radius, double start, double end, bool clockwise)
            : this(center, radius, Angles(start, end), clockwise) { }

        private CircularArc2d(Point2d center, double r, (double Start, double End) a, bool clockwise)
            : base(center, r, 0, 0, clockwise ? -r : r, a.Start, a.End)
        {
            Center = center;
            StartAngle = a.Start;
            EndAngle = a.End;
            IsClockWise = clockwise;
        }

        public Point2d Center { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public bool IsClockWise { get; }
    }

    /// <summary>The major axis end point is relative to the centre; the minor axis is ratio times it, turned 90°.</summary>
    public class EllipticalArc2d : Curve2d
    {
        internal EllipticalArc2d(Point2d center, Point2d major, double ratio, double start, double end, bool clockwise)
            : this(center, major, clockwise ? -ratio : ratio, Angles(start, end)) { }

        private EllipticalArc2d(Point2d c, Point2d major, double ratio, (double Start, double End) a)
            : base(c, major.X, major.Y, -major.Y * ratio, major.X * ratio, a.Start, a.End) { }
    }

    public class NurbCurve2d : Curve2d
    {
        internal NurbCurve2d(Point2dCollection controlPoints)
            : base(controlPoints[0], controlPoints[^1], false)
        {
            DefinitionData = new NurbCurve2dData { ControlPoints = controlPoints };
        }

        public NurbCurve2dData DefinitionData { get; }
    }

    public class NurbCurve2dData
    {
        public Point2dCollection ControlPoints { get; internal set; }
    }
}
