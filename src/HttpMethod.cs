/// <summary>
/// Describes request methods, which are supported by <see cref="WebRequestQueue"/> and <see cref="WebRequestQueueSingle"/>
/// </summary>
public enum HttpMethod
{
    /// <summary>
    /// Explicit numbers keep each value fixed if members are reordered.
    /// </summary>
    Get = 0, Post = 1, Put = 2
}
