/*
 * Builds the 3D scene pieces for one chart point. The constructor maps raw X, Y and Z values onto
 * scene coordinates through the chart engine's axes, turns the size value into a half-extent, and
 * creates a sphere or cube body. Depending on its flags, it can also create pipes from the body to
 * the coordinate planes, pipes tracing those lines' footprints on other planes, flat discs or
 * slabs marking the body's shadow on a plane, and a billboard text label. Every piece is built
 * once, in the constructor, and left in public fields; nothing here adds them to a scene.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _5dchart
{
    using HelixToolkit.Wpf;

    public class Bubble
    {
        /// <summary>
        /// These flags record which options were requested. The constructor sets them from its
        /// arguments, but it builds every visual from the arguments themselves, so changing a flag
        /// later has no effect on the geometry.
        /// </summary>
        public bool ShowXYLineProjection = false;
        public bool ShowXZLineProjection = false;
        public bool ShowYZLineProjection = false;

        public bool ShowYZLine = false;
        public Color LabelColor;
        public bool ShowXYLine = false;
        public bool ShowXZLine = false;
        public PipeVisual3D XYLine;

        public ModelVisual3D YZProjection;

        /// <summary>
        /// The body brush carries the requested opacity. The line brush is the same colour at full
        /// opacity and is shared by every line, footprint and projection.
        /// </summary>
        internal SolidColorBrush BodyBrush;

        internal SolidColorBrush LineBrush;

        /// <summary>
        /// Each of the three line-projection options can add up to two pipes, so this list holds
        /// zero to six entries. Each entry later gets the line brush and a diameter of 0.25.
        /// </summary>
        public List<PipeVisual3D> LineProjections = new List<PipeVisual3D>();

        public ModelVisual3D VisualObj;

        public ModelVisual3D XZProjection;

        public PipeVisual3D XZLine;
        public PipeVisual3D YZLine;
        public ModelVisual3D XYProjection;

        public string Size_text;

        public Color Color = Colors.White;

        public BubbleType Type = BubbleType.Sphere;

        public double Size;

        public int No;
        public int Order;

        public string Name = string.Empty;
        public double Opacity = 1;

        public double BubbleLabelSizeFactor;

        /// <summary>
        /// This starts as an empty label, but the constructor sets it to null when no label kind is
        /// requested, so readers must check for null.
        /// </summary>
        public MyBillboardTextVisual3D Label = new MyBillboardTextVisual3D();

        public BubbleLabelType LabelType = BubbleLabelType.None;

        /// <summary>
        /// This is the sphere radius, or half the cube's side length.
        /// </summary>
        public double Radius;

        public Point3D Center;

        public Bubble(int no, int order, double xValue, double yValue, double zValue, double size, string size_text, Color color, ChartEngine chartEngine, string name, Color labelColor, BubbleType type, double opacity = 1, BubbleLabelType bubbleLabelType = BubbleLabelType.None, double labelSizeFactor = 1, bool showXYLine = false, bool showXZLine = false, bool showYZLine = false, bool showXYLineProjection = false, bool showXZLineProjection = false, bool showYZLineProjection = false, double showXYProjection = 0, double showXZProjection = 0, double showYZProjection = 0, int fatXYprojection = 1, int fatXZprojection = 1, int fatYZprojection = 1)
        {
            // All four axes are read below, so any missing one aborts construction before any
            // constructor assignment runs.
            if (chartEngine.XAxis == null || chartEngine.YAxis == null || chartEngine.ZAxis == null ||
                chartEngine.SAxis == null)
            {
                throw new ArgumentNullException("Bubble creation without all of axises");
            }

            No = no;
            Name = name;
            Type = type;
            Size = size;
            Order = order;
            Size_text = size_text;
            Color = color;
            Opacity = opacity;
            BodyBrush = new SolidColorBrush(color) { Opacity = opacity };
            LineBrush = new SolidColorBrush(color);

            // Each coordinate is measured from the axis cross point and scaled from axis units to
            // pixels. For example, a value of 5, a cross point of 0, a pixel size of 10 and a
            // range of 0 to 10 give 5 * 10 / 10 = 5. An axis whose maximum equals its minimum
            // divides by zero.
            Center = new Point3D()
            {
                X = (xValue - chartEngine.XAxis.CrossPoint) * chartEngine.XAxis.PixelSize / (chartEngine.XAxis.AxisMax - chartEngine.XAxis.AxisMin),
                Y = (yValue - chartEngine.YAxis.CrossPoint) * chartEngine.YAxis.PixelSize / (chartEngine.YAxis.AxisMax - chartEngine.YAxis.AxisMin),
                Z = (zValue - chartEngine.ZAxis.CrossPoint) * chartEngine.ZAxis.PixelSize / (chartEngine.ZAxis.AxisMax - chartEngine.ZAxis.AxisMin)
            };

            if (Type == BubbleType.Sphere)
            {
                // In Radius mode, the scaled size is used directly as the radius.
                switch (chartEngine.SAxis.Type)
                {
                    case SizeAxisType.Radius:
                        this.Radius = size * chartEngine.SAxis.Scale;
                        break;
                    // For a scaled volume of about 4.18879, this gives (3 * 4.18879 / (4 * pi)) ^
                    // 1/3, which is about 1.
                    case SizeAxisType.Volume:
                        // V = 4/3 Pi R^3 => R = (3V / 4 Pi) ^ 1/3
                        this.Radius = Math.Pow(((size * chartEngine.SAxis.Scale) * 3) / (4 * Math.PI), 1d / 3);
                        break;
                    default:
                        // The same exception type as for missing axes is used when the size axis
                        // has any type other than Radius or Volume.
                        throw new ArgumentNullException("PolygonSizeAxis is incorrect");
                }
                VisualObj = new SphereVisual3D { Fill = BodyBrush, Center = Center, Radius = Radius };
            }
            else if (Type == BubbleType.Cube)
            {
                switch (chartEngine.SAxis.Type)
                {
                    case SizeAxisType.Radius:
                        this.Radius = size * chartEngine.SAxis.Scale;
                        break;
                    // The cube root of the scaled volume is the side length, so halving it gives
                    // the half-extent. For example, a volume of 8 gives a side of 2 and a Radius
                    // of 1.
                    case SizeAxisType.Volume:
                        // V = S S * S (S = 2 * R)
                        this.Radius = Math.Pow(((size * chartEngine.SAxis.Scale)), 1d / 3) / 2;
                        break;
                    default:
                        throw new ArgumentNullException("PolygonSizeAxis is incorrect");
                }
                // The side length is twice Radius, so the cube spans Center plus or minus Radius
                // on each axis.
                VisualObj = new CubeVisual3D { Fill = BodyBrush, Center = Center, SideLength = this.Radius * 2 };
            }

            if (showXZLine == true)
            {
                ShowXZLine = true;
                Point3D pointXZ = new Point3D();
                pointXZ.X = Center.X;
                pointXZ.Z = Center.Z;
                // The pipe starts on the body's face nearest the XZ plane and runs to that plane
                // at Y = 0. When Center.Y is exactly 0, the start Y stays 0, so both ends
                // coincide.
                if (Center.Y > 0)
                {
                    pointXZ.Y = Center.Y - this.Radius;
                }
                else if (Center.Y < 0)
                {
                    pointXZ.Y = Center.Y + this.Radius;
                }

                XZLine = new PipeVisual3D { Fill = LineBrush, Diameter = 0.2, Point1 = pointXZ, Point2 = new Point3D(Center.X, 0, Center.Z) };
            }
            if (showYZLine == true)
            {
                ShowYZLine = true;
                Point3D pointYZ = new Point3D();
                pointYZ.Y = Center.Y;
                pointYZ.Z = Center.Z;
                // The same approach is used toward the YZ plane at X = 0. A Center.X of 0 leaves
                // both ends at the same point.
                if (Center.X > 0)
                {
                    pointYZ.X = Center.X - this.Radius;
                }
                else if (Center.X < 0)
                {
                    pointYZ.X = Center.X + this.Radius;
                }

                YZLine = new PipeVisual3D{Fill = LineBrush, Diameter = 0.2, Point1 = pointYZ, Point2 = new Point3D(0, Center.Y, Center.Z)};
            }
            if (showXYLine == true)
            {
                ShowXYLine = true;
                Point3D pointXY = new Point3D();
                pointXY.X = Center.X;
                pointXY.Y = Center.Y;
                // The same approach is used toward the XY plane at Z = 0. A Center.Z of 0 leaves
                // both ends at the same point.
                if (Center.Z > 0)
                {
                    pointXY.Z = Center.Z - this.Radius;
                }
                else if (Center.Z < 0)
                {
                    pointXY.Z = Center.Z + this.Radius;
                }

                XYLine = new PipeVisual3D { Fill = LineBrush, Diameter = 0.2, Point1 = pointXY, Point2 = new Point3D(Center.X, Center.Y, 0) };
            }

            // Footprints lie in the named plane and are drawn only for the lines that are switched
            // on. For example, with the YZ line on, the XY footprint runs from (0, Y, 0) to (X, Y,
            // 0).
            if (showXYLineProjection == true)
            {
                ShowXYLineProjection = true;
                if (showYZLine == true)
                {
                    LineProjections.Add(new PipeVisual3D{ Point1 = new Point3D(0, Center.Y, 0), Point2 = new Point3D(Center.X,Center.Y, 0)});
                }
                if (showXZLine == true)
                {
                    LineProjections.Add(new PipeVisual3D { Point1 = new Point3D(Center.X, 0, 0), Point2 = new Point3D(Center.X, Center.Y, 0) });
                }
            }
            if (showXZLineProjection == true)
            {
                ShowXZLineProjection = true;
                if (showXYLine == true)
                {
                    LineProjections.Add(new PipeVisual3D { Point1 = new Point3D(Center.X,0, 0), Point2 = new Point3D(Center.X ,0, Center.Z) });
                }
                if (showYZLine == true)
                {
                    LineProjections.Add(new PipeVisual3D { Point1 = new Point3D(0, 0, Center.Z), Point2 = new Point3D(Center.X, 0, Center.Z) });
                }
            }
            if (showYZLineProjection == true)
            {
                ShowYZLineProjection = true;
                if (showXYLine == true)
                {
                    LineProjections.Add(new PipeVisual3D { Point1 = new Point3D(0, Center.Y, 0), Point2 = new Point3D(0, Center.Y, Center.Z) });
                }
                if (showXZLine == true)
                {
                    LineProjections.Add(new PipeVisual3D { Point1 = new Point3D(0, 0, Center.Z), Point2 = new Point3D(0, Center.Y, Center.Z) });
                }
            }
            // Styling is applied after all the footprints are collected, so every footprint shares
            // one brush and diameter.
            foreach (PipeVisual3D item in LineProjections)
            {
                item.Fill = LineBrush;
                item.Diameter = 0.25;
            }
            // A projection value of 0 disables the shadow. Any other value scales the shadow's
            // width relative to the body's diameter, so 0.5 gives half the body's width.
            if (showXYProjection != 0)
            {
                if (Type == BubbleType.Sphere)
                {
                    // The disc is a short pipe centred on the plane. A thickness level of 1 gives
                    // a half-thickness of 1 * 0.005 + 0.15 = 0.155, so the disc is 0.31 thick, and
                    // each extra level adds 0.01.
                    XYProjection = new PipeVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Diameter = 2 * Radius * showXYProjection, Point1 = new Point3D(Center.X, Center.Y, -(fatXYprojection * 0.005 +0.15)), Point2 = new Point3D(Center.X, Center.Y, (fatXYprojection * 0.005 + 0.15)) };
                }
                else if (Type == BubbleType.Cube)
                {
                    // For cubes, a box is used instead. Length and width span the plane, and the
                    // height is the same thickness as the disc.
                    XYProjection = new BoxVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Length = 2 * Radius * showXYProjection, Width = 2 * Radius * showXYProjection, Height = 2 * (fatXYprojection * 0.005 + 0.15), Center = new Point3D(Center.X, Center.Y, 0) };
                }
            }
            if (showXZProjection != 0)
            {
                if (Type == BubbleType.Sphere)
                {
                    XZProjection = new PipeVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Diameter = 2 * Radius * showXZProjection, Point1 = new Point3D(Center.X, -(fatXZprojection * 0.005 + 0.15), Center.Z), Point2 = new Point3D(Center.X, (fatXZprojection * 0.005 + 0.15), Center.Z) };
                }
                else if (Type == BubbleType.Cube)
                {
                    // Here the thin dimension is Width, because the shadow lies in the XZ plane at
                    // Y = 0.
                    XZProjection = new BoxVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Length = 2 * Radius * showXZProjection, Width = 2 * (fatXZprojection * 0.005 + 0.15), Height = 2 * Radius * showXZProjection, Center = new Point3D(Center.X, 0, Center.Z) };
                }
            }
            if (showYZProjection != 0)
            {
                if (Type == BubbleType.Sphere)
                {
                    YZProjection = new PipeVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Diameter = 2 * Radius * showYZProjection, Point1 = new Point3D(-(fatYZprojection * 0.005 + 0.15), Center.Y, Center.Z), Point2 = new Point3D((fatYZprojection * 0.005 + 0.15), Center.Y, Center.Z) };
                }
                else if (Type == BubbleType.Cube)
                {
                    // Here the thin dimension is Length, because the shadow lies in the YZ plane
                    // at X = 0.
                    YZProjection = new BoxVisual3D { Material = new DiffuseMaterial(LineBrush), BackMaterial = new DiffuseMaterial(LineBrush), Length = 2 * (fatYZprojection * 0.005 + 0.15), Width = 2 * Radius * showYZProjection, Height = 2 * Radius * showYZProjection, Center = new Point3D(0, Center.Y, Center.Z) };
                }
            }

            if (bubbleLabelType != BubbleLabelType.None)
            {
                // Any label kind not listed here leaves the text unset while still applying the
                // styling below.
                switch (bubbleLabelType)
                {
                    case BubbleLabelType.Number:
                        // This uses the constructor parameter, which is also stored in No.
                        Label.Text = no.ToString();
                        break;
                    case BubbleLabelType.Name:
                        Label.Text = Name;
                        break;
                    case BubbleLabelType.Size:
                        Label.Text = Size_text;
                        break;
                }

                Label.Background = new SolidColorBrush(Colors.Transparent);
                Label.Foreground = new SolidColorBrush(labelColor);
                // The font scales linearly from 12, so a factor of 1.5 gives 18.
                Label.FontSize = 12 * labelSizeFactor;
                Label.FontWeight = FontWeights.Bold;
                // The font is loaded from a resource path inside the application's assembly.
                Label.FontFamily = new FontFamily("/5D chart;component/Font/#CMU Serif Roman");
            }
            else
            {
                // Dropping the label here is why callers must null-check Label.
                Label = null;
            }
        }
    }
}
