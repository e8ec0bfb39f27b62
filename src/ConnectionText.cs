/*
 * Shows a floating count near a point. ShowCount cancels any running display, picks a font by
 * count, places the text at a random spot near the position and, after 0.2 seconds, moves it to
 * local position (0, 100) over 0.5 seconds. Hide kills the sequence and makes the text
 * transparent, so each new count replaces the old one.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ConnectionText : MonoBehaviour {

    [SerializeField]
    private Transform transform;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Transform textTransform;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Text textBg;
    [SerializeField]
    private Font[] fonts;


    private int count;

    private Sequence sequence;

    public void ShowCount(Vector3 position, int _count) {
        // Stops the previous sequence first, so two moves never run on the text at once.
        Hide();
        if (_count <= 4) {
            text.font = fonts[0];
        } else if (_count > 4) {
            text.font = fonts[1];
        } else if (_count > 7) {
            text.font = fonts[2];
        } else {
            text.font = fonts[3];
        }
        var pos = GetRandomPos(position);
        canvasGroup.alpha = 1;
        transform.position = pos;

        textTransform.position = transform.position;
        count = _count;

        text.text = count.ToString();
        textBg.text = count.ToString();

        sequence = DOTween.Sequence();
        sequence.AppendInterval(0.2f)
                .Append(textTransform.DOLocalMove(new Vector3(0, 100f), 0.5f));
        sequence.Play();
    }

    public void Hide() {
        if(sequence != null) {
            sequence.Kill();
            sequence = null;
        }
        canvasGroup.alpha = 0;
    }

    /// <summary>
    /// Picks a point 0.5 to 1 unit away at an angle in the upper half circle. Beyond x = 4 the
    /// angle is 90 to 180 degrees, so the point goes left; below x = -4 it is 0 to 90 degrees, so
    /// it goes right. E.g. r = 1 at 90 degrees from (5, 0) gives (5, 1). z is set to 0.
    /// </summary>
    private Vector3 GetRandomPos(Vector3 pos) {
        var r = UnityEngine.Random.Range(0.5f,1f);

        var angle = UnityEngine.Random.Range(0f,180f);
        if(pos.x > 4) {
            angle = UnityEngine.Random.Range(90f, 180f);
        } else if(pos.x < -4) {
            angle = UnityEngine.Random.Range(0f, 90f);
        }
        var radians  = angle * Math.PI / 180;
        var x = pos.x + r * Math.Cos(radians);
        var y = pos.y + r * Math.Sin(radians);
        return new Vector3((float)x,(float)y,0f);
    }
}
