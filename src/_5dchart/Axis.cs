using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _5dchart
{
    using HelixToolkit.Wpf;

    /// <summary>
    /// One value axis through the cross point: a line from AxisMin to AxisMax along its
    /// direction, a ring at each scale mark, a caption past the end, a label at each scale mark
    /// and, when asked, a label at its minimum, maximum and cross point. The caption and the
    /// labels are not children of the axis: ChartEngine.AddAxis adds them to the scene beside it.
    /// </summary>
    public class Axis : ModelVisual3D
    {
        public string AxisName;
        public double AxisMin;
        public double AxisMax;
        public double CrossPoint;
        // The length in scene units of the span AxisMin to AxisMax.
        public double PixelSize;
        public MyBillboardTextVisual3D AxisCaption;
        public List<MyBillboardTextVisual3D> UnitLabels = new List<MyBillboardTextVisual3D>();

        // A unit vector: the axis runs through the scene origin along it.
        private Vector3D Direction;

        public Axis(Vector3D direction, string name, double min, double max, double crossPoint, double lengthFactor, Color color, List<Tuple<double, string>> scaleMarks, Color textColor, double textSize, bool showName, bool showUnitMarks, bool showUnitLabels, bool showMin, string minText, bool showMax, string maxText, bool showCrossPoint, string crossPointText)
        {
            Direction = direction;
            AxisName = name;
            AxisMin = min;
            AxisMax = max;
            CrossPoint = crossPoint;
            PixelSize = ChartEngine.pixelSize * lengthFactor;

            SolidColorBrush brush = new SolidColorBrush(color);
            Children.Add(new PipeVisual3D { Fill = brush, Diameter = 0.4, Point1 = GetPoint(min), Point2 = GetPoint(max) });
            foreach (Tuple<double, string> mark in scaleMarks)
            {
                if (showUnitMarks)
                {
                    Children.Add(new PipeVisual3D { Fill = brush, Diameter = 1.5, Point1 = GetPoint(mark.Item1) - Direction * 0.2, Point2 = GetPoint(mark.Item1) + Direction * 0.2 });
                }
                if (showUnitLabels)
                {
                    UnitLabels.Add(NewLabel(mark.Item2, GetPoint(mark.Item1), textColor, textSize));
                }
            }
            if (showMin)
            {
                UnitLabels.Add(NewLabel(minText, GetPoint(min), textColor, textSize));
            }
            if (showMax)
            {
                UnitLabels.Add(NewLabel(maxText, GetPoint(max), textColor, textSize));
            }
            if (showCrossPoint)
            {
                UnitLabels.Add(NewLabel(crossPointText, GetPoint(crossPoint), textColor, textSize));
            }
            if (showName)
            {
                AxisCaption = NewLabel(name, GetPoint(max) + Direction * 8, textColor, textSize);
            }
        }

        /// <summary>
        /// Moves each unit label 3 units off the axis, to the side that faces the camera, so the
        /// axis line never hides it.
        /// </summary>
        public void SetUnitLabelsPos(Point3D cameraPosition)
        {
            foreach (MyBillboardTextVisual3D label in UnitLabels)
            {
                Point3D onAxis = (Point3D)(Direction * Vector3D.DotProduct((Vector3D)label.Position, Direction));
                Vector3D side = cameraPosition - onAxis;
                side -= Direction * Vector3D.DotProduct(side, Direction);
                side.Normalize();
                label.Position = onAxis + side * 3;
            }
        }

        // Maps a data value to its scene point the same way Bubble places its centre.
        public Point3D GetPoint(double value)
        {
            return (Point3D)(Direction * ((value - CrossPoint) * PixelSize / (AxisMax - AxisMin)));
        }

        private static MyBillboardTextVisual3D NewLabel(string text, Point3D position, Color color, double size)
        {
            return new MyBillboardTextVisual3D { Text = text, Foreground = new SolidColorBrush(color), FontSize = 12 * size, Position = position };
        }
    }
}
