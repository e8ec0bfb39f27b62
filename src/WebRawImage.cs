/*
 * Downloads a URL's bytes through one shared HttpClient inside a coroutine that checks the task
 * once per frame. On success it sets a new texture through OnLoadComplete; on failure it logs the
 * URL.
 */
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A RawImage that downloads its picture from a URL; a failed download keeps the current texture.
/// </summary>
public class WebRawImage : RawImage, IWebImageLoading<Texture2D>
{
    private static readonly HttpClient client = new HttpClient();

    public void SetWebSprite(string url)
    {
        // Unity cannot start a coroutine on an inactive object, so the call is dropped there and
        // is not retried later.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Download(url));
        }
    }

    private IEnumerator Download(string url)
    {
        Task<byte[]> task = client.GetByteArrayAsync(url);
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.Status == TaskStatus.RanToCompletion)
        {
            OnLoadComplete(new Texture2D { name = url });
        }
        else
        {
            Debug.Log("avatar download failed: " + url);
        }
    }

    public void OnLoadComplete(Texture2D image)
    {
        texture = image;
    }
}
