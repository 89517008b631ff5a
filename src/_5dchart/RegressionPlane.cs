using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _5dchart
{
    using HelixToolkit.Wpf;

    /// <summary>
    /// The least-squares plane Y = A·X + B·Z + C through the bubbles' values, drawn as a grid of
    /// square cells of cellSize, length along X by width along Z, centred on the bubbles' mean X
    /// and Z, all in data units. Every minorMajor-th line is a thicker major line. _exist is true
    /// only when the bubbles fix a plane: at least three of them, not all on one line seen from
    /// above.
    /// </summary>
    public class RegressionPlane : ModelVisual3D
    {
        public bool _exist;
        public double A;
        public double B;
        public double C;
        public string Equation;

        private Axis XAxis;
        private Axis YAxis;
        private Axis ZAxis;

        public RegressionPlane(ChartEngine chartEngine, List<BubblesFullTable> bubbles, double cellSize, double minorMajor, double length, double width, Color color)
        {
            XAxis = chartEngine.XAxis;
            YAxis = chartEngine.YAxis;
            ZAxis = chartEngine.ZAxis;

            double meanX = 0, meanY = 0, meanZ = 0;
            foreach (BubblesFullTable row in bubbles)
            {
                meanX += row.b_x / bubbles.Count;
                meanY += row.b_y / bubbles.Count;
                meanZ += row.b_z / bubbles.Count;
            }
            double sxx = 0, szz = 0, sxz = 0, sxy = 0, szy = 0;
            foreach (BubblesFullTable row in bubbles)
            {
                double x = row.b_x - meanX, y = row.b_y - meanY, z = row.b_z - meanZ;
                sxx += x * x;
                szz += z * z;
                sxz += x * z;
                sxy += x * y;
                szy += z * y;
            }
            // The normal equations' determinant is 0, up to rounding, when fewer than three
            // bubbles are given or their (X, Z) lie on one line.
            double det = sxx * szz - sxz * sxz;
            _exist = det > 1e-9 * sxx * szz;
            if (!_exist)
            {
                Trace.WriteLine(DateTime.Now + " - RegressionPlane: the bubbles fix no plane");
                return;
            }
            A = (sxy * szz - szy * sxz) / det;
            B = (szy * sxx - sxy * sxz) / det;
            C = meanY - A * meanX - B * meanZ;
            Equation = string.Format("Y = {0:0.###}X {1:+ 0.###;- 0.###}Z {2:+ 0.###;- 0.###}", A, B, C);
            Trace.WriteLine(DateTime.Now + " - RegressionPlane: " + Equation);

            SolidColorBrush brush = new SolidColorBrush(color);
            double x0 = meanX - length / 2;
            double z0 = meanZ - width / 2;
            // First the lines along Z, one at each cell edge along X, then the lines along X.
            for (int i = 0; i <= (int)(length / cellSize); i++)
            {
                Children.Add(new PipeVisual3D { Fill = brush, Diameter = i % minorMajor == 0 ? 0.3 : 0.1, Point1 = GetPoint(x0 + i * cellSize, z0), Point2 = GetPoint(x0 + i * cellSize, z0 + width) });
            }
            for (int i = 0; i <= (int)(width / cellSize); i++)
            {
                Children.Add(new PipeVisual3D { Fill = brush, Diameter = i % minorMajor == 0 ? 0.3 : 0.1, Point1 = GetPoint(x0, z0 + i * cellSize), Point2 = GetPoint(x0 + length, z0 + i * cellSize) });
            }
        }

        // The scene point of the plane over (x, z), mapped by the axes as Bubble maps its centre.
        private Point3D GetPoint(double x, double z)
        {
            return XAxis.GetPoint(x) + (Vector3D)YAxis.GetPoint(A * x + B * z + C) + (Vector3D)ZAxis.GetPoint(z);
        }
    }
}
