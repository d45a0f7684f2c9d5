/*
 * Turns a non-empty byte array holding encoded image data into a frozen WPF BitmapImage for
 * binding, and returns null for anything else.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace DrataRa.Views.Converters;

public class ByteArrayToBitmapImageConverter : BaseConverter
{
    public override object? Convert(object? value, object? parameter)
    {
        if (value is not byte[] { Length: > 0 } byteArray)
            return null;

        BitmapImage image = new();
        using (MemoryStream mem = new(byteArray))
        {
            mem.Position = 0;

            image.BeginInit();
            image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // OnLoad decodes every byte during EndInit, so the image stays valid after the stream
            // is disposed below.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = null;
            image.StreamSource = mem;
            image.EndInit();

        }

        // Freezing makes the image read-only and usable from other threads.
        image.Freeze();
        return image;
    }

    public BitmapImage? Convert(byte[]? source)
    {
        return (BitmapImage)Convert(source, null)!;
    }
}
