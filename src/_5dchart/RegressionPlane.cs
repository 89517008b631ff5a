using System.Windows.Media.Media3D;

namespace _5dchart
{
    public class RegressionPlane : ModelVisual3D
    {
        public bool _exist;
    }
}
