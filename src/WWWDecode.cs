using System.IO;
using System.Text;

/// <summary>
/// Text of a download: UTF-8 unless a byte order mark says otherwise.
/// </summary>
public static class WWWDecode
{
    public static string ToString(byte[] bytes)
    {
        using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
        {
            return reader.ReadToEnd();
        }
    }
}
