/*
 * Pins this object to a target transform every frame and pulses its scale between 1.7 and 2
 * endlessly, unaffected by time scale, until Hide destroys it.
 */
using DG.Tweening;
using UnityEngine;

public class GuideHandSwipe : MonoBehaviour
{
  Transform target;
  public void ShowAtPos (Transform pos)
  {
    target = pos;
    transform.position = pos.position;
    DOTween.Sequence()
      .Append(transform.DOScale(1.7f, 0.5f))
      .Append(transform.DOScale(2f, 0.5f))
      .SetLoops(-1)
      .SetUpdate(true);
  }

  void Update ()
  {
    if (target != null)
    {
      transform.position = target.position;
    }
  }

  public void Hide()
  {
    Destroy(gameObject);
  }
}
