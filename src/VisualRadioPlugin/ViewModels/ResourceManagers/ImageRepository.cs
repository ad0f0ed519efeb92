/*
 * Keeps named bitmaps in a dictionary. Adding a name that already exists overwrites its bitmap,
 * and lookups return null for a null or unknown name.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace VisualRadioPlugin.ViewModels.ResourceManagers;

internal class ImageRepository
{
    private readonly Dictionary<string, BitmapSource> _images;

    public ImageRepository(Dictionary<string, BitmapSource> images = null)
    {
        // A passed dictionary is used as is, not copied, so later Add calls change the caller's
        // dictionary too.
        _images = images ?? new Dictionary<string, BitmapSource>();
    }

    public void Add(string name, BitmapSource image)
    {
        _images[name] = image;
    }

    public BitmapSource Get(string name)
    {
        if (name == null)
        {
            return null;
        }

        _images.TryGetValue(name, out var image);
        return image;
    }

    /// <summary>
    /// Returns the live dictionary, typed only as read-only.
    /// </summary>
    public IReadOnlyDictionary<string, BitmapSource> GetAll() => _images;
}
