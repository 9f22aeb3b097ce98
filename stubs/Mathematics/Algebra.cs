// Stand-in for the Solribex.Mathematics double-precision algebra: points, scale factors and the
// affine 2D matrix the map zooms with.
namespace Solribex.Mathematics.Model.Algebra.DoublePrecision
{
    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public struct ScaleFactor2D
    {
        public ScaleFactor2D(double scale)
        {
            X = scale;
            Y = scale;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>Affine transform: x' = M11 x + M21 y + OffsetX, y' = M12 x + M22 y + OffsetY.</summary>
    public struct Matrix2D
    {
        public double M11, M12, M21, M22, OffsetX, OffsetY;

        public static Matrix2D Identity => new Matrix2D { M11 = 1, M22 = 1 };

        /// <summary>Scaling about a centre, which stays where it is.</summary>
        public static Matrix2D CreateScaling(ref ScaleFactor2D scale, ref Point2D centre)
            => new Matrix2D
            {
                M11 = scale.X, M22 = scale.Y,
                OffsetX = centre.X * (1 - scale.X), OffsetY = centre.Y * (1 - scale.Y)
            };

        public Point2D Transform(Point2D point)
            => new Point2D(M11 * point.X + M21 * point.Y + OffsetX, M12 * point.X + M22 * point.Y + OffsetY);
    }
}
