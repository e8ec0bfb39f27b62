/*
 * Shows a score popup: Show instantiates a fresh copy of a resource prefab on the canvas for each
 * call, and PlayAnim fills in the text and plays it. A ring scales up and fades while the text
 * grows and then fades. Both nested sequences start together in an outer sequence, whose end
 * destroys the popup and then runs onComplete.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// 分数的动画
public class CountFireworksAnim : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private Transform textTransform;
    [SerializeField] private Text textMesh;
    [SerializeField] private Transform ringTransform;
    [SerializeField] private Image ringImage;
    
    public static void Show(Canvas canvas, Vector3 from, int scoreCount, Action onComplete = null)
    {
        var scoreDisplay = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/CountFireworks"), canvas.transform);

        scoreDisplay.transform.localScale = Vector3.one;
        scoreDisplay.transform.position = from;
        scoreDisplay.GetComponent<CountFireworksAnim>().PlayAnim(from, scoreCount, onComplete);

    }

    public void PlayAnim(Vector2 from, int scoreCount, Action onComplete)
    {
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "Particle";
        canvas.sortingOrder = 1;
        textMesh.text = scoreCount.ToString();
        // 如果分数小于10文本位置在中心
        textTransform.localPosition = scoreCount < 10 ? Vector2.zero : new Vector2(4, 0);
        
        gameObject.SetActive(false);
        
        //时间轴1为环效果
        var sequence1 = DOTween.Sequence();
        
        // The ring fade waits 0.3s and lasts 0.2s, so it ends together with the 0.5s scale.
        sequence1.Append(
            ringTransform.DOScale(Vector3.one * 3, 0.5f).SetEase(Ease.OutSine)
        ).Join(
            ringImage.DOFade(0, 0.2f).SetDelay(0.3f)
        );

        //时间轴2为文本效果
        var sequence2 = DOTween.Sequence();

        sequence2.Append(
           textTransform.DOScale(Vector3.one * 1.25f, 0.5f).SetEase(Ease.Linear)
        ).Append(
            textMesh.DOFade(0, 0.2f)
        );
        
        //开启时间轴3
        var sequence3 = DOTween.Sequence();
        
        sequence3.AppendCallback(() => {     
            gameObject.SetActive(true);       
        });

        // Joined after a zero-length callback, both nested sequences start at time 0; the outer
        // sequence lasts 0.7s, the length of the text sequence.
        sequence3.Join(sequence1);
        
        sequence3.Join(sequence2);
        
        sequence3.OnComplete(() => {            
            // Destroy takes effect at the end of the frame, so onComplete still runs after it.
            if(gameObject)
                Destroy(gameObject);

            onComplete?.Invoke();
        });
    }
}
