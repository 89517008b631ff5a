// A plain stand-in for the HelixToolkit.Wpf package, which is not served here: only the members
// the 5D chart calls, as plain properties. It builds no meshes and renders nothing. The real
// package takes its place where it can be had.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public enum CameraRotationMode { Turntable, Trackball }

    public enum SortingMethod { BoundingBoxCenter }

    public class MeshElement3D : ModelVisual3D
    {
        public Brush Fill { get; set; }
        public Material Material { get; set; }
        public Material BackMaterial { get; set; }
    }

    public class PipeVisual3D : MeshElement3D
    {
        public double Diameter { get; set; }
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; }
    }

    public class SphereVisual3D : MeshElement3D
    {
        public Point3D Center { get; set; }
        public double Radius { get; set; }
    }

    public class CubeVisual3D : MeshElement3D
    {
        public Point3D Center { get; set; }
        public double SideLength { get; set; }
    }

    public class BoxVisual3D : MeshElement3D
    {
        public Point3D Center { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class DefaultLights : ModelVisual3D
    {
    }

    public class BillboardTextVisual3D : ModelVisual3D
    {
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontFamily FontFamily { get; set; }
        public Point3D Position { get; set; }
    }

    public class SortingVisual3D : ModelVisual3D
    {
        public bool CheckForOpaqueVisuals { get; set; }
        public SortingMethod Method { get; set; }
        public double SortingFrequency { get; set; }
        public bool IsSorting { get; set; }
    }

    public class HelixViewport3D : Control
    {
        public Viewport3D Viewport { get; } = new Viewport3D();
        public Visual3DCollection Children { get { return Viewport.Children; } }
        public ProjectionCamera Camera { get; set; }
        public ProjectionCamera DefaultCamera { get; set; }
        public Vector3D ModelUpDirection { get; set; }
        public CameraRotationMode CameraRotationMode { get; set; }
        public bool ShowCoordinateSystem { get; set; }
        public bool ShowViewCube { get; set; }
        public bool IsInertiaEnabled { get; set; }

        // The stand-in never moves its camera, so it never raises this event.
        public event RoutedEventHandler CameraChanged { add { } remove { } }
    }
}
