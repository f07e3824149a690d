using UnityEngine;

namespace Gartera.Geometry
{
    public static class Circle
    {
        /// <summary>
        /// Six 60 degree sectors centred on the hexagonal neighbours, counter-clockwise from RIGHT.
        /// </summary>
        public enum SegmentPoint { RIGHT, TOP_RIGHT, TOP_LEFT, LEFT, BOTTOM_LEFT, BOTTOM_RIGHT }

        /// <summary>
        /// The sector of the circle around center that point lies in.
        /// </summary>
        public static SegmentPoint CalcSegmentPoint(Vector2 center, Vector2 point)
        {
            float angle = Mathf.Atan2(point.y - center.y, point.x - center.x) * 180 / Mathf.PI;
            int sector = (int)System.Math.Floor((angle + 360 + 30) / 60) % 6;
            return (SegmentPoint)sector;
        }
    }
}

namespace Gartera.YMathf
{
    /// <summary>
    /// f(x) = a x^2 + b x + c.
    /// </summary>
    public class Quadratic
    {
        private float _a, _b, _c;

        public Quadratic(float a, float b, float c)
        {
            _a = a;
            _b = b;
            _c = c;
        }

        public float F(float x)
        {
            return _a * x * x + _b * x + _c;
        }
    }
}

/// <summary>
/// In the global namespace because Gartera.YMathf is a namespace.
/// </summary>
public static class YMathf
{
    public static int Max(int[,] matrix)
    {
        int max = int.MinValue;
        foreach (int x in matrix)
            max = Mathf.Max(max, x);
        return max;
    }
}
