// Stand-in for DevExpress's cell editor settings: plain objects a GridColumn reads to decide
// how its cells look. They hold no element, so one instance may be shared by several columns.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public abstract class BaseEditSettings
    {
    }

    /// <summary>
    /// Cells show their value as text with this horizontal alignment.
    /// </summary>
    public class TextEditSettings : BaseEditSettings
    {
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
    }

    /// <summary>
    /// Cells show their value (an ImageSource) as an image.
    /// </summary>
    public class ImageEditSettings : BaseEditSettings
    {
        public ImageEditSettings()
        {
            Stretch = Stretch.Uniform;
        }

        public Stretch Stretch { get; set; }
    }
}
