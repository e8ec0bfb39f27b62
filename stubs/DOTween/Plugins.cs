// Stand-in for DOTween's plugin option types (DG.Tweening.Plugins.Options) and its Path (DG.Tweening.Plugins.Core.PathCore); they only name the kind of a TweenerCore.
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct PathOptions
    {
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A polyline through its points; GetPoint walks it by length.</summary>
    public class Path
    {
        readonly Vector3[] points;
        readonly float[] lengths;
        readonly float total;

        internal Path(Vector3[] points)
        {
            this.points = points;
            lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                float dx = points[i].x - points[i - 1].x;
                float dy = points[i].y - points[i - 1].y;
                float dz = points[i].z - points[i - 1].z;
                lengths[i] = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                total += lengths[i];
            }
        }

        /// <summary>
        /// Straight segments only; DOTween curves a CatmullRom path through its points instead.
        /// </summary>
        internal Vector3 GetPoint(float f)
        {
            if (points.Length == 0)
            {
                return new Vector3(0, 0, 0);
            }
            if (f >= 1 || total <= 0)
            {
                return points[points.Length - 1];
            }
            float left = f * total;
            for (int i = 1; i < points.Length; i++)
            {
                if (left <= lengths[i] && lengths[i] > 0)
                {
                    return TweenMath.Lerp(points[i - 1], points[i], left / lengths[i]);
                }
                left -= lengths[i];
            }
            return points[points.Length - 1];
        }
    }
}
