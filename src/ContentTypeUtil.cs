/*
 * Maps a file path's extension to an image MIME type from a fixed table, ignoring case. It returns
 * an empty string for an empty path, a missing extension or an unknown extension.
 */
using System.Collections.Generic;
using System.IO;

public class ContentTypeUtil
{
  public static Dictionary<string, string> MimeTypes = new Dictionary<string, string> {
    { "jpe", "image/jpeg" },
    { "jpeg", "image/jpeg" },
    { "jpg", "image/jpeg" },
    { "png", "image/png" },
  };

  public static string GetFileContentType (string path)
  {
    if (string.IsNullOrEmpty (path))
    {
      return "";
    }

    var file = new FileInfo (path);
    if (string.IsNullOrEmpty (file.Extension))
    {
      return "";
    };

    // Extension keeps its leading dot, so ".JPG" splits into "" and "JPG", and index 1 is "JPG".
    var fileExtension = file.Extension.Split ('.') [1];
    string contentType;
    return MimeTypes.TryGetValue (fileExtension.ToLower (), out contentType) ? contentType : "";
  }
}
