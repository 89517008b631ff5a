using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _5dchart
{
    using HelixToolkit.Wpf;

    /// <summary>
    /// A thin translucent slab in the plane of two axes, through their cross point, spanning each
    /// axis from its AxisMin to its AxisMax.
    /// </summary>
    public class AxisPane : ModelVisual3D
    {
        public AxisPane(Axis first, Axis second)
        {
            Vector3D size = first.GetPoint(first.AxisMax) - first.GetPoint(first.AxisMin) + (second.GetPoint(second.AxisMax) - second.GetPoint(second.AxisMin));
            DiffuseMaterial material = new DiffuseMaterial(new SolidColorBrush(Colors.LightGray) { Opacity = 0.25 });
            // The axes run along X, Y and Z, so the span of the two sets two of the box's sides.
            // The third, across the pane, is 0.1 thick.
            Children.Add(new BoxVisual3D
            {
                Material = material,
                BackMaterial = material,
                Length = Math.Max(Math.Abs(size.X), 0.1),
                Width = Math.Max(Math.Abs(size.Y), 0.1),
                Height = Math.Max(Math.Abs(size.Z), 0.1),
                Center = first.GetPoint((first.AxisMin + first.AxisMax) / 2) + (Vector3D)second.GetPoint((second.AxisMin + second.AxisMax) / 2)
            });
        }
    }
}
