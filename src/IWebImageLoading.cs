/// <summary>
/// Implementers receive an image of type T through OnLoadComplete.
/// </summary>
public interface IWebImageLoading<T>
{
    void OnLoadComplete(T image);
}
