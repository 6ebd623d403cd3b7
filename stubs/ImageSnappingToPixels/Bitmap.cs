// Stands in for ImageSnappingToPixels.Bitmap, a WPF element that draws a bitmap snapped to device
// pixels: here a plain Image that shows its Source without the snapping.
namespace ImageSnappingToPixels
{
    public class Bitmap : System.Windows.Controls.Image
    {
    }
}
