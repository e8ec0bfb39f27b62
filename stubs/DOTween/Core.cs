// Stand-in for DOTween's DG.Tweening.Core types: the setter delegate of DOTween.To and the generic tweener that DO* shortcuts return.
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore()
        {
        }
    }
}
