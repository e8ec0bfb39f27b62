/*
 * Waits for the HomeStartReduceEnergy event, subscribing in Start and unsubscribing in OnDestroy.
 * On the event it hides firstEnergy and plays three energy images as bursts: the first at once and
 * the others through Timer after 0.4 and 0.7. Each grows to scale 3 while it and its first child's
 * Image fade. All three sequences run on unscaled time, and the end of the third opens the game
 * scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// 点击开始游戏动画
public class ReduceEnergyAnim : MonoBehaviour
{
    [SerializeField] private Image firstEnergy;
    [SerializeField] private Image energyImg1;
    [SerializeField] private Image energyImg2;
    [SerializeField] private Image energyImg3;
    void Start()
    {
        GameEvents.HomeStartReduceEnergy.AddListener(PlayReduceAnim);
    }

    void OnDestroy()
    {
        GameEvents.HomeStartReduceEnergy.RemoveListener(PlayReduceAnim);
    }

    void PlayReduceAnim()
    {
        Time.timeScale = 1;
        UnityUtil.SetAlpha(firstEnergy, 0);
        var firstTrans = energyImg1.transform;
        energyImg1.gameObject.SetActive(true);
        var sequence1 = DOTween.Sequence();
        // Fades to 0.5 and shrinks to 0.7 in 0.4s, then grows to 3 for 0.6s while fading, 1s in
        // all.
        sequence1.Append(energyImg1.DOFade(0.5f, 0.4f)).Join(energyImg1.transform.DOScale(0.7f, 0.4f)).Append(firstTrans.DOScale(3, 0.6f))
            .Join(energyImg1.transform.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.6f)).Join(energyImg1.DOFade(0.1f, 0.4f)).OnComplete(
            () =>
            {
                energyImg1.gameObject.SetActive(false);
            }).SetUpdate(true);
        
        Timer.Schedule(0.4f, () =>
        {
            UnityUtil.SetAlpha(energyImg2, 0);
            // Each burst image needs a first child carrying an Image, which fades alongside it.
            UnityUtil.SetAlpha(energyImg2.transform.GetChild(0).GetComponent<Image>(),0);
            var secondTrans = energyImg2.transform;
            secondTrans.localScale = Vector3.one * 0.5f;
            energyImg2.gameObject.SetActive(true);
            var sequence2 = DOTween.Sequence();
            // Join places tweens at the start of the last appended step, 0.01s in, so the longest
            // joined fade sets the length at about 1.01s.
            sequence2.Append(energyImg2.DOFade(0.5f, 0.01f)).Append(energyImg2.transform.GetChild(0).GetComponent<Image>().DOFade(0.9f, 0.01f))
                .Join(secondTrans.DOScale(3, 0.8f)).Join(energyImg2.transform.GetChild(0).GetComponent<Image>().DOFade(0.1f, 1))
                .Join(energyImg2.DOFade(0.1f, 0.5f)).OnComplete(
                    () =>
                    {
                        energyImg2.gameObject.SetActive(false);
                    }).SetUpdate(true);
        }, this);
        
        Timer.Schedule(0.7f, () =>
        {
            UnityUtil.SetAlpha(energyImg3, 0);
            UnityUtil.SetAlpha(energyImg3.transform.GetChild(0).GetComponent<Image>(),0);
            var thirdTrans = energyImg3.transform;
            thirdTrans.localScale = Vector3.one * 0.5f;
            energyImg3.gameObject.SetActive(true);
            var sequence3 = DOTween.Sequence();
            sequence3.Append(energyImg3.DOFade(0.5f, 0.01f)).Append(energyImg3.transform.GetChild(0).GetComponent<Image>().DOFade(0.9f, 0.01f))
                .Join(thirdTrans.DOScale(3, 0.8f)).Join(energyImg3.transform.GetChild(0).GetComponent<Image>().DOFade(0, 1))
                .Join(energyImg3.DOFade(0f, 0.8f)).OnComplete(
                    () =>
                    {
                        energyImg3.gameObject.SetActive(false);
                        // The scene change depends only on this third sequence, which ends about
                        // 1.01s after its 0.7 delay.
                        SceneNavigator.GoToGame();
                    }).SetUpdate(true);
            
        }, this);
    }
    
    
}
