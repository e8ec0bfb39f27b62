using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;

public static class CustomUtil
{
    /// <summary>
    /// Whole number with thousands separators, e.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string ThousandSystem(double value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whether the pointer is over a UI element that should block board input. There is no UI
    /// raycast here, so the board always gets the input.
    /// </summary>
    public static bool IsPointerOverGameObject()
    {
        return false;
    }

    /// <summary>
    /// True when min &lt;= value &lt; max, e.g. an index check against a count.
    /// </summary>
    public static bool InBetween(int value, int min, int max)
    {
        return min <= value && value < max;
    }

    public static T RandomValue<T>(List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Sets the alpha of the object's CanvasGroup.
    /// </summary>
    public static void SetGroupAlpha(GameObject go, float alpha)
    {
        go.GetComponent<CanvasGroup>().alpha = alpha;
    }

    /// <summary>
    /// Fades the object's CanvasGroup to the given alpha.
    /// </summary>
    public static Tweener DoGroupFade(GameObject go, float to, float duration)
    {
        return go.GetComponent<CanvasGroup>().DOFade(to, duration);
    }
}
