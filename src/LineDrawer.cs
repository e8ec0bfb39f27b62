/*
 * Draws a line through given points on the LineRenderer attached to this object and fades it out.
 * The most recently awoken instance is published in the static instance field. Begin resets the
 * colours to white and clears the line. Draw replaces all the points. End tints the line and
 * starts a fade that clears it when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineDrawer : MonoBehaviour
{
    public static LineDrawer instance;
    public LineRenderer line;

    IEnumerator fading;

    void Awake()
    {
        instance = this;
        line = GetComponent<LineRenderer>();
    }
    private void OnDestroy()
    {
        instance = null;
    }
    public void Begin()
    {
        line.startColor = Color.white;
        line.endColor = Color.white;
        line.material.color = Color.white;

        Clear();
    }

    public void End( Color color)
    {
        fading = StartFading(color);
        StartCoroutine(fading);
    }

    IEnumerator StartFading(Color color)
    {
        line.startColor = color; 
        line.endColor = color; 
        var alpha = 1f;
        while (alpha >= 0)
        {
            line.material.color = new Color(1, 1, 1, alpha);
            // Alpha falls by 2 per second, so a fade lasts about half a second.
            alpha -= Time.deltaTime * 2;
            yield return null;
        }
        Clear();
    }

    /// <summary>
    /// Stops any running fade first, so calling Begin or Clear during a fade cancels it before the
    /// points are removed.
    /// </summary>
    public void Clear()
    {
        StopFading();
        line.positionCount = 0;
    }

    private void StopFading()
    {
        if(fading!=null)
        {
            StopCoroutine(fading);
            fading = null;
        }
    }

    public void Draw(Vector3[] positions)
    {
        line.positionCount = positions.Length;
        line.SetPositions(positions);
    }
}
