using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// Changes only the alpha of the image's colour.
    /// </summary>
    public static void SetAlpha(this Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    /// <summary>
    /// A new list holding the same elements.
    /// </summary>
    public static List<T> Clone<T>(this List<T> list)
    {
        return new List<T>(list);
    }

    public static T RandomValue<T>(this List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Shuffles a list or an array in place.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
