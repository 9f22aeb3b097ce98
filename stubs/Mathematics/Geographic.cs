// Stand-in for the Solribex.Mathematics geographic model: positions in degrees, polylines, polygons
// and the UTM zone of a position. The projection itself is handed on to the ProjNET package.
using System.Collections.Generic;
using System.Linq;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using Solribex.Mathematics.Model.Algebra.DoublePrecision;

namespace Solribex.Mathematics.Model.Geographic
{
    public struct Position2D
    {
        public Position2D(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class GeoPolyLine2D
    {
        public GeoPolyLine2D(params Position2D[] points)
        {
            Points = points;
        }

        public Position2D[] Points { get; }

        public Position2D this[int index] => Points[index];
    }

    public class GeoPolygon2D
    {
        public GeoPolyLine2D GeoPolyLine2D;

        public GeoPolygon2D(ref GeoPolyLine2D outline)
        {
            GeoPolyLine2D = outline;
        }
    }

    public static class GeoSegmentExtensions
    {
        /// <summary>One uninterrupted segment of positions as a polyline.</summary>
        public static GeoPolyLine2D ToPolyline(this IEnumerable<Position2D> segment) => new GeoPolyLine2D(segment.ToArray());
    }

    public struct UtmPosition
    {
        public UtmPosition(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        public double Easting { get; }
        public double Northing { get; }

        public Point2D ToMetrePoint() => new Point2D(Easting, Northing);
    }

    /// <summary>The WGS84 UTM zone that holds a position.</summary>
    public class UtmZone
    {
        private readonly ICoordinateTransformation fromGeo;

        private UtmZone(int number, bool north)
        {
            fromGeo = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WGS84_UTM(number, north));
        }

        public static explicit operator UtmZone(Position2D position)
            => new UtmZone(System.Math.Min(60, (int)System.Math.Floor((position.Longitude + 180) / 6) + 1), position.Latitude >= 0);

        public UtmPosition ConvertGeoToUtm(ref Position2D position)
        {
            var (easting, northing) = fromGeo.MathTransform.Transform(position.Longitude, position.Latitude);
            return new UtmPosition(easting, northing);
        }
    }
}
