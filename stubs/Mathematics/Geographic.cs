// Stand-in for the host terminal's mathematics library (angles, plane geometry, geographic positions, UTM); not this project's code.
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Dimensions.PlaneAngle
{
    /// <summary>An angle in degrees.</summary>
    public readonly partial record struct ArcDegree(double Value)
    {
        public double Radians => Value * Math.PI / 180;
    }
}

namespace Solribex.Mathematics.Model.Geometry.DoublePrecision
{
    /// <summary>A point in a plane, in metres.</summary>
    public partial struct Point2D(double x, double y)
    {
        public static Point2D Zero;

        public double X { get; set; } = x;

        public double Y { get; set; } = y;

        public readonly double Distance(Point2D other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        public readonly double Distance(ref Point2D other) => Distance(other);

        public override readonly string ToString() => $"({X:0.###}; {Y:0.###})";
    }

    public partial class PolyLine2D(Point2D[] points)
    {
        public Point2D[] Points { get; } = points;
    }

    /// <summary>A polygon given by its outline.</summary>
    public partial class Polygon2D(PolyLine2D polyLine2D)
    {
        public PolyLine2D PolyLine2D { get; } = polyLine2D;

        public override string ToString() => string.Join(" ", PolyLine2D.Points);
    }
}

namespace Solribex.Mathematics.Model.Geographic
{
    /// <summary>A position on the WGS84 ellipsoid.</summary>
    public readonly partial record struct Position2D(ArcDegree Latitude, ArcDegree Longitude);

    /// <summary>A polygon of geographic positions (the outline, in order).</summary>
    public readonly partial struct GeoPolygon2D(Position2D[] points)
    {
        public Position2D[] Points { get; } = points ?? [];

        public int Length => Points.Length;

        public Position2D this[int index] => Points[index];

        public UtmPolygon2D ToUtm(UtmZone zone) => new(Points.Select(zone.ConvertGeoToUtm).ToArray());
    }

    /// <summary>An open line of geographic positions.</summary>
    public readonly partial struct GeoPolyLine2D(Position2D[] points)
    {
        public Position2D[] Points { get; } = points ?? [];

        public int Length => Points.Length;

        public Position2D this[int index] => Points[index];
    }

    /// <summary>Easting and northing in metres.</summary>
    public readonly partial record struct UtmPoint2D(double Easting, double Northing)
    {
        public Point2D ToMetrePoint() => new(Easting, Northing);
    }

    public readonly partial struct UtmPolygon2D(UtmPoint2D[] points)
    {
        public UtmPoint2D[] Points { get; } = points;

        public Polygon2D ToMetrePolygon() => new(new PolyLine2D(Points.Select(p => p.ToMetrePoint()).ToArray()));
    }

    /// <summary>A UTM zone (WGS84, transverse Mercator) that projects positions to metres.</summary>
    public partial class UtmZone(int zona, bool norte)
    {
        private const double A = 6378137, F = 1 / 298.257223563, K0 = 0.9996;
        private const double E2 = F * (2 - F), Ep2 = E2 / (1 - E2);

        public int Zona { get; } = zona;

        public bool Norte { get; } = norte;

        /// <summary>Subtracted from every projected point (zero for a plain zone).</summary>
        protected UtmPoint2D Origem { get; init; }

        public static int ZonaDe(Position2D p) => Math.Clamp((int)Math.Floor((p.Longitude.Value + 180) / 6) + 1, 1, 60);

        public UtmPoint2D ConvertGeoToUtm(Position2D p)
        {
            var (e, n) = Projetar(p);
            return new UtmPoint2D(e - Origem.Easting, n - Origem.Northing);
        }

        private (double, double) Projetar(Position2D p)
        {
            double phi = p.Latitude.Radians, lambda0 = ((Zona - 1) * 6 - 180 + 3) * Math.PI / 180;
            double sin = Math.Sin(phi), cos = Math.Cos(phi), tan = Math.Tan(phi);
            double n = A / Math.Sqrt(1 - E2 * sin * sin), t = tan * tan, c = Ep2 * cos * cos;
            double a = (p.Longitude.Radians - lambda0) * cos;
            double e4 = E2 * E2, e6 = e4 * E2;
            double m = A * ((1 - E2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi - (3 * E2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi) - 35 * e6 / 3072 * Math.Sin(6 * phi));
            double x = K0 * n * (a + (1 - t + c) * Math.Pow(a, 3) / 6 + (5 - 18 * t + t * t + 72 * c - 58 * Ep2) * Math.Pow(a, 5) / 120) + 500000;
            double y = K0 * (m + n * tan * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * Ep2) * Math.Pow(a, 6) / 720));
            return (x, Norte ? y : y + 10000000);
        }
    }

    /// <summary>The UTM zone of a position, with that position as the origin (0, 0).</summary>
    public partial class UtmZoneRelative : UtmZone
    {
        public UtmZoneRelative(Position2D origem) : base(ZonaDe(origem), origem.Latitude.Value >= 0) =>
            Origem = new UtmZone(Zona, Norte).ConvertGeoToUtm(origem);
    }
}
