using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waypoints for flying effects (DOPath). The start point is left out, since the path starts from
/// where the object already is; the last waypoint is always the target.
/// </summary>
public static class GetMovePath
{
    private const int CurvePoints = 6;

    public static List<Vector3> GetDiamondMovePath(Vector3 from, Vector3 to, ParticleMoveType type)
    {
        switch (type)
        {
            case ParticleMoveType.LeftUp:
                // Wide arc swinging out to the left and up.
                return Curve(from, to, -0.5f, 0.3f);
            case ParticleMoveType.LeftUpSmall:
                return Curve(from, to, -0.25f, 0.15f);
            case ParticleMoveType.RightUpSmall:
                return Curve(from, to, 0.25f, 0.15f);
            case ParticleMoveType.Circle:
                // Round arc, bulging left by half the distance.
                return Curve(from, to, -0.5f, 0.5f);
            case ParticleMoveType.径左下方直线移动:
                // A short dip down to the left, then straight to the target.
                return Dip(from, to, -1f);
            case ParticleMoveType.径右下方直线移动:
                return Dip(from, to, 1f);
            default:
                return new List<Vector3> { to };
        }
    }

    /// <summary>
    /// Quadratic curve whose control point is the midpoint moved sideways (negative is left) and up,
    /// both as fractions of the distance.
    /// </summary>
    private static List<Vector3> Curve(Vector3 from, Vector3 to, float side, float up)
    {
        float distance = Distance(from, to);
        var control = new Vector3(
            (from.x + to.x) / 2f + side * distance,
            (from.y + to.y) / 2f + up * distance,
            (from.z + to.z) / 2f);

        var path = new List<Vector3>();
        for (int i = 1; i <= CurvePoints; i++)
        {
            float t = (float)i / CurvePoints;
            float a = (1 - t) * (1 - t);
            float b = 2 * (1 - t) * t;
            float c = t * t;
            path.Add(new Vector3(
                a * from.x + b * control.x + c * to.x,
                a * from.y + b * control.y + c * to.y,
                a * from.z + b * control.z + c * to.z));
        }
        return path;
    }

    /// <summary>
    /// Two straight legs: down to one side of the start by a fifth of the distance, then to the
    /// target.
    /// </summary>
    private static List<Vector3> Dip(Vector3 from, Vector3 to, float side)
    {
        float offset = Distance(from, to) * 0.2f;
        var dip = new Vector3(from.x + side * offset, from.y - offset, from.z);
        return new List<Vector3> { dip, to };
    }

    private static float Distance(Vector3 from, Vector3 to)
    {
        float dx = to.x - from.x;
        float dy = to.y - from.y;
        float dz = to.z - from.z;
        return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }
}
