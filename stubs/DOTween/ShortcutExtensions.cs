// Stand-in for DOTween's shortcut tweens (ShortcutExtensions, DOTweenModuleUI, DOTweenModuleSprite, ShortcutExtensionsTMPText): DO* methods that tween a property of their target from its value at the first tick.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = new Vector3(0, 0, 0);
            return TweenMath.Create<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localScale,
                f => target.localScale = TweenMath.Lerp(start, endValue, f));
        }

        /// <summary>Swings the scale out by punch and back; it ends where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = new Vector3(0, 0, 0);
            return TweenMath.Create<Vector3, Vector3[], VectorOptions>(target, duration,
                () => start = target.localScale,
                f =>
                {
                    // DOTween's punch shakes back and forth vibrato times and fades by elasticity;
                    // this stub makes one half-sine swing and ignores vibrato and elasticity,
                    // reaching start plus punch at f 0.5.
                    float k = f >= 1 ? 0 : (float)System.Math.Sin(System.Math.PI * f);
                    target.localScale = new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
                });
        }

        /// <summary>Moves along the polyline from the current position through the waypoints; the path's shape options are accepted.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Path p = null;
            return TweenMath.Create<Vector3, Path, PathOptions>(target, duration,
                () =>
                {
                    // This stub ignores pathType, pathMode, resolution and gizmoColor, so it walks
                    // a CatmullRom path as straight lines where DOTween curves it.
                    Vector3[] points = new Vector3[path.Length + 1];
                    points[0] = target.position;
                    path.CopyTo(points, 1);
                    p = new Path(points);
                },
                f => target.position = p.GetPoint(f));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // This stub ignores snapping here and in the other DO* moves; DOTween rounds the
            // tweened values to whole numbers when snapping is true.
            Vector3 start = new Vector3(0, 0, 0);
            return TweenMath.Create<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.position,
                f => target.position = TweenMath.Lerp(start, endValue, f));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenMath.Create<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.position.y,
                f =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(p.x, TweenMath.Lerp(start, endValue, f), p.z);
                });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = new Vector3(0, 0, 0);
            return TweenMath.Create<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localPosition,
                f => target.localPosition = TweenMath.Lerp(start, endValue, f));
        }

        /// <summary>A Sequence that moves to endValue while hopping numJumps times jumpPower high; it ends at endValue.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            Vector3 start = new Vector3(0, 0, 0);
            Tweener move = TweenMath.Create<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.position,
                f =>
                {
                    Vector3 p = TweenMath.Lerp(start, endValue, f);
                    double hop = f * jumps;
                    float h = f >= 1 ? 0 : jumpPower * (float)System.Math.Sin(System.Math.PI * (hop - System.Math.Floor(hop)));
                    target.position = new Vector3(p.x, p.y + h, p.z);
                });
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.DoAppend(move);
            return s;
        }

        /// <summary>Kills the running tweens made on this target (not those nested in a Sequence); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillWhere(t => ReferenceEquals(t.target, target), complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0;
            return TweenMath.Create<float, float, FloatOptions>(target, duration,
                () => start = target.alpha,
                f => target.alpha = TweenMath.Lerp(start, endValue, f));
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration)
        {
            Color start = new Color(0, 0, 0, 0);
            return TweenMath.Create<Color, Color, ColorOptions>(target, duration,
                () => start = target.color,
                f => target.color = TweenMath.Lerp(start, endValue, f));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenMath.Create<Vector2, Vector2, VectorOptions>(target, duration,
                () => start = target.anchoredPosition.x,
                f => target.anchoredPosition = new Vector2(TweenMath.Lerp(start, endValue, f), target.anchoredPosition.y));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenMath.Create<Vector2, Vector2, VectorOptions>(target, duration,
                () => start = target.anchoredPosition.y,
                f => target.anchoredPosition = new Vector2(target.anchoredPosition.x, TweenMath.Lerp(start, endValue, f)));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = new Vector2(0, 0);
            return TweenMath.Create<Vector2, Vector2, VectorOptions>(target, duration,
                () => start = target.sizeDelta,
                f => target.sizeDelta = TweenMath.Lerp(start, endValue, f));
        }

        /// <summary>Tweens the alpha of a graphic's color, keeping its current red, green and blue.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> FadeGraphic(Graphic target, float endValue, float duration)
        {
            float start = 0;
            return TweenMath.Create<Color, Color, ColorOptions>(target, duration,
                () => start = target.color.a,
                f =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, TweenMath.Lerp(start, endValue, f));
                });
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = 0;
            return TweenMath.Create<Color, Color, ColorOptions>(target, duration,
                () => start = target.color.a,
                f =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, TweenMath.Lerp(start, endValue, f));
                });
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return DOTweenModuleUI.FadeGraphic(target, endValue, duration);
        }
    }
}
