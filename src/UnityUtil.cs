using UnityEngine;
using UnityEngine.UI;

public static class UnityUtil
{
    /// <summary>
    /// Changes only the alpha of the renderer's colour.
    /// </summary>
    public static void SetAlpha(SpriteRenderer spriteRenderer, float alpha)
    {
        Color color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }

    /// <summary>
    /// Changes only the alpha of the image's colour.
    /// </summary>
    public static void SetAlpha(Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public static bool IsEditor()
    {
        return Application.isEditor;
    }
}
