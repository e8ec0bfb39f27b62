using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// 主页开始游戏按钮动画
public class HomePlayBtnAnim : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var sequence = DOTween.Sequence();
        //播放放大和缩小的动画
        sequence.Append(transform.DOScale(1.2f, 0.5f)).Append(transform.DOScale(1f, 0.2f)).Append(transform.DOScale(1.1f, 0.2f)).Append(transform.DOScale(1f, 0.2f))
            .AppendInterval(2.5f);
        sequence.SetLoops(-1).SetUpdate(true);
    }
}
