/*
 * Shows a floating number: takes a pooled instance from ExplodeEffects, parents it under the given
 * transform, writes the value, moves it up one unit over one second, then hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddSecEffect : MonoBehaviour
{
    [SerializeField]
    private Text secText = null;

    public static void Show(Transform parent, int sec)
    {
        AddSecEffect effect = ExplodeEffects.Instance.ShowAddSecEffect();
        effect.transform.SetParent(parent, false);
        effect.Init(sec);
    }

    public void Init(int sec)
    {
        secText.text = sec.ToString();

        transform.DOMoveY(transform.position.y + 1, 1.0f, false).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
