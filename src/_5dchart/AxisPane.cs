using System.Windows.Media.Media3D;

namespace _5dchart
{
    public class AxisPane : ModelVisual3D
    {
    }
}
