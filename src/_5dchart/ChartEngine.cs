/*
 * Builds and runs a 3D bubble chart on a HelixToolkit viewport, where every axis, pane, regression
 * plane, bubble, label, projection and line sits in one sorting container. The constructor sets up
 * the camera, lights, the label-repositioning event hooks and a key toggle. AddBubbles takes table
 * rows and makes three passes, one per coordinate plane. Each pass sorts the rows by projected
 * footprint and gives overlapping projections rising stacking ("fat") levels; then every row
 * becomes a bubble through AddBubble, largest first. The stored table lets a change of
 * BubbleSizeScale delete and rebuild every bubble, and AddLegend turns BubbleList and the axis
 * names into a scrollable flow document.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using Table = System.Windows.Documents.Table;
using HelixToolkit.Wpf;

namespace _5dchart
{
    public partial class ChartEngine
    { 
        public const double pixelSize = 100.0;
        /// <summary>
        /// Chooses the path of the Background setter: false sets a plain solid brush, true builds
        /// the tiled watermark brush in SetEvaluationBackground.
        /// </summary>
        public bool IsEvaluation;

        /// <summary>
        /// The one container that every chart visual is added to and removed from. It re-sorts its
        /// children by bounding-box centre so that see-through bubbles are drawn in depth order.
        /// </summary>
        public MySortingVisual3D VisualsWithMySorting;

        public AxisPane XYPane;
        public AxisPane YZPane;
        /// <summary>
        /// Holds the bubbles in creation order. AddBubble appends to it, DeleteAllBubbles empties
        /// it, and label placement and the legend walk it.
        /// </summary>
        public List<Bubble> BubbleList;
        public AxisPane XZPane;

        private string ResolutionValue;
        
        private HelixViewport3D HelixViewport;
        private FlowDocumentScrollViewer LegendViewer;
        private Axis YAxisValue;
        private Axis XAxisValue;
        private const bool DefaultEnabled = true;
        private Axis ZAxisValue;
        /// <summary>
        /// The last list built inside AddBubbles, which holds the caller's row objects. During
        /// AddBubbles it is the working list that the Raise*Fat methods index into. After the call
        /// it stays sorted by descending b_s, and RedrawBubbles feeds it back into AddBubbles.
        /// </summary>
        private List<BubblesFullTable> BubbleTable;
        private RegressionPlane RegressionPlaneValue;
        private SizeAxis SizeAxisValue;


        /// <summary>
        /// The sorting container goes into the viewport before the lights. The camera and
        /// DefaultCamera get identical settings, so a camera reset returns to the starting view.
        /// </summary>
        public ChartEngine(bool isEvaluation)
        {
            IsEvaluation = isEvaluation;

            BubbleList = new List<Bubble>();
            HelixViewport = new HelixViewport3D
            {
                IsManipulationEnabled = true,
            };

            // Sorting is switched on here, so children added later are ordered automatically.
            // Visuals added straight to Viewport3D.Children, such as the lights, are outside this
            // sorting.
            VisualsWithMySorting = new MySortingVisual3D
            {
                CheckForOpaqueVisuals = true,
                Method = SortingMethod.BoundingBoxCenter,
                SortingFrequency = 0.3,
                IsSorting = true
            };

            Viewport3D.Children.Add(VisualsWithMySorting);

            Viewport3D.ModelUpDirection = new Vector3D(0, 1, 0);
            Viewport3D.CameraRotationMode = CameraRotationMode.Trackball;
            // LookDirection is exactly the negative of Position, so the camera aims at the origin
            // from a distance of 240·√3 ≈ 415.7 units. It has a 30° field of view and clips
            // anything nearer than 20.
            Viewport3D.Camera = new PerspectiveCamera
            {
                Position = new Point3D(240, 240, 240),
                LookDirection = new Vector3D(-240, -240, -240),
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 30,
                NearPlaneDistance = 20,
            };

            Viewport3D.DefaultCamera = new PerspectiveCamera
            {
                Position = new Point3D(240, 240, 240),
                LookDirection = new Vector3D(-240, -240, -240),
                UpDirection = new Vector3D(0, 1, 0),
                FieldOfView = 30,
                NearPlaneDistance = 20,
            };

            Viewport3D.ShowCoordinateSystem = true;
            Viewport3D.ShowViewCube = true;
            Viewport3D.Children.Add(new DefaultLights());
            Viewport3D.IsInertiaEnabled = false;


            // All five events go to the same handler, which moves the axis unit labels and the
            // bubble labels to face the current camera position. Loaded does this once for the
            // starting view, and the mouse and key events catch camera moves that a CameraChanged
            // event may not report.
            Viewport3D.Loaded += OnViewport3DLoaded;
            Viewport3D.CameraChanged += viewport3D_CameraChanged;
            Viewport3D.MouseUp += viewport3D_CameraChanged;
            Viewport3D.KeyUp += viewport3D_CameraChanged;
            Viewport3D.MouseWheel += viewport3D_CameraChanged;

            // Ctrl+T is bound through a routed command on the viewport, so the gesture only fires
            // while the viewport is in the routing path of the key press.
            RoutedCommand cmd = new RoutedCommand();
            cmd.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            Viewport3D.CommandBindings.Add(new CommandBinding(cmd, ToggleCameraRotationMode));
        }

        
        /// <summary>
        /// The setter swaps only the reference. The sorting container, cameras, lights and event
        /// handlers were attached to the viewport built in the constructor and do not move to a new
        /// one.
        /// </summary>
        public HelixViewport3D Viewport3D
        {
            get { return HelixViewport; }
            set { HelixViewport = value; }
        }

        /// <summary>
        /// AddLegend creates a new viewer on each call and writes the field directly, so a caller
        /// has to read Legend again after every AddLegend.
        /// </summary>
        public FlowDocumentScrollViewer Legend
        {
            get { return LegendViewer;}
            set { LegendViewer = value; }
        }

        /// <summary>
        /// Gives 0 when no size axis is set. The setter does nothing without a size axis or when
        /// the value equals the current scale; any real change triggers a full delete and rebuild
        /// of the bubbles. Example: with scale 1.0, IncreaseBubbleSize sets 1.1 and redraws once.
        /// </summary>
        public double BubbleSizeScale
        {
            get
            {
                if (SizeAxisValue != null)
                    return this.SAxis.Scale;
                else
                    return 0;
            }

            set
            {
                if ((SAxis != null) && (value != SAxis.Scale))
                {
                    SAxis.Scale = value;
                    OnBubbleSizeScaleChanged();
                }
            }
        }
        
        /// <summary>
        /// The getter only recognises a solid brush. In evaluation mode the background is a
        /// VisualBrush, so the getter returns Colors.Black there, and AddLegend copies that value
        /// for the legend background.
        /// </summary>
        public Color Background
        {
            get
            {
                if (Viewport3D.Background as SolidColorBrush != null)
                    return (Viewport3D.Background as SolidColorBrush).Color;
                else
                    return Colors.Black;
            }
            set
            {
                if (!IsEvaluation)
                    Viewport3D.Background = new SolidColorBrush(value);
                else
                {
                    SetEvaluationBackground(value);
                }
            }
        }

        /// <summary>
        /// Draws a faint bold watermark word on a panel filled with the chosen colour and tiles
        /// that panel across the viewport background. The text colour is derived from the
        /// background so it stays visible on dark and light colours.
        /// </summary>
        private void SetEvaluationBackground(Color value)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.ChangeBackgroundColor");

            // Converts to a System.Drawing colour so that the WinForms ControlPaint helpers can
            // lighten or darken it.
            System.Drawing.Color newColour = new System.Drawing.Color();
            newColour = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);

            System.Drawing.Color newTextColour;

            // The channel sum runs from 0 to 765, and only sums under 100 count as dark. Example:
            // (20, 30, 40) sums to 90 and gets lightened text; (200, 200, 200) sums to 600 and
            // gets darkened text.
            if (newColour.R + newColour.G + newColour.B < 100)
            {
                newTextColour = ControlPaint.LightLight(newColour);
            }
            else
            {
                newTextColour = ControlPaint.DarkDark(newColour);
            }

            // At 0.2 opacity the darkened or lightened text shows only faintly over the matching
            // background fill.
            TextBlock textBlock = new TextBlock
            {
                Margin = new Thickness(10, 2, 10, 2),
                FontSize = 36,
                FontWeight = FontWeights.Bold,
                Opacity = 0.2,
                Text = "EVALUATION",
                FontFamily = new FontFamily("Calibri"),
                Foreground = new SolidColorBrush(Color.FromArgb(newTextColour.A, newTextColour.R, newTextColour.G, newTextColour.B)),
                Background = new SolidColorBrush(value)
            };

            StackPanel panel = new StackPanel
            {
                Background = new SolidColorBrush(value),
                Margin = new Thickness(0,0,0,0),
                ClipToBounds = true,
            };

            panel.Children.Add(textBlock);

            // Each tile is 400 by 30 device-independent units, fixed in absolute units, and the
            // panel is stretched to fill every tile. The word therefore repeats in a grid whatever
            // the viewport size.
            Viewport3D.Background = new VisualBrush
            {
                Viewport = new Rect(0, 0, 400, 30),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile,
                Stretch = Stretch.Fill,
                Visual = panel,
            };
        }

        public Axis XAxis
        {
            set
            {
                // A non-null axis is added to the scene together with its caption and unit labels.
                // A null value removes only the axis visual stored earlier, so it is removed
                // before the field changes. That axis's caption and labels stay in the scene.
                if (value != null)
                {
                    AddAxis(value);
                }
                else
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine XAxis_set: deleted");
                    VisualsWithMySorting.Children.Remove(XAxisValue);
                }
                XAxisValue = value;
            }
            get 
            { 
                return XAxisValue; 
            }
        }

        public Axis YAxis
        {
            // Follows the same add and remove pattern as XAxis, with the Y field.
            set
            {
                if (value != null)
                {
                    AddAxis(value);
                }
                else 
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine YAxis_set: deleted");
                    VisualsWithMySorting.Children.Remove(YAxisValue);
                }
                YAxisValue = value;
            }
            get { return YAxisValue;}
        }

        public Axis ZAxis
        {
            // Follows the same add and remove pattern as XAxis, with the Z field.
            set
            {
                if (value != null)
                {
                    AddAxis(value);
                }
                else
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine ZAxis_set: deleted");
                    VisualsWithMySorting.Children.Remove(ZAxisValue);
                }
                ZAxisValue = value;
            }
            get { return ZAxisValue; }
        }

        public SizeAxis SAxis
        {
            // Only stores the size axis and adds no visual. A null value is traced but still
            // stored. AddBubbles, the footprint keys and AddLegend read Type, Scale and AxisName
            // from this axis without checking it.
            set
            {
                SizeAxisValue = value;
                if (value == null)
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine SAxis_set: fault");
                }
            }
            get { return SizeAxisValue; }
        }

        public RegressionPlane RegressionPlane
        {
            set
            {
                // The plane shown before is removed first. A plane that is missing or marked as not
                // existing is then left out; otherwise the new plane is added.
                VisualsWithMySorting.Children.Remove(RegressionPlaneValue);
                RegressionPlaneValue = value;
                if ((value == null) || (!value._exist))
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine RegressionPlane_set: fault");
                }
                else
                {
                    Trace.WriteLine(DateTime.Now + " - ChartEngine RegressionPlane_set: ok");
                    AddRegressionPlane(value);
                }
            }
            get { return RegressionPlaneValue; }
        }

        public string Resolution
        {
            set
            {
                ResolutionValue = value;
            }
            get { return ResolutionValue; }
        }
        
        /// <summary>
        /// Any mode other than Turntable switches to Turntable, so repeated Ctrl+T presses
        /// alternate between it and Trackball, which the constructor set as the start mode.
        /// </summary>
        void ToggleCameraRotationMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (Viewport3D.CameraRotationMode == CameraRotationMode.Turntable)
            {
                Viewport3D.CameraRotationMode = CameraRotationMode.Trackball;

            }
            else
            {
                Viewport3D.CameraRotationMode = CameraRotationMode.Turntable;
            }
        }
    
        /// <summary>
        /// Adds the pane to the sorted container without storing it in any field. A null pane is
        /// only traced.
        /// </summary>
        public void AddAxisPane(AxisPane axispane)
        {
            if (axispane != null)
            {
                VisualsWithMySorting.Children.Add(axispane);
            }
            else
            {
                Trace.WriteLine(DateTime.Now + " - ChartEngine.AddAxisPane: Error: axis is null");
            }
        }

        /// <summary>
        /// Adds the axis line, its caption when present, and each unit label as separate children,
        /// so each is depth-sorted on its own. No earlier axis is removed here.
        /// </summary>
        public void AddAxis(Axis axis)
        {
            if (axis != null)
            {
                VisualsWithMySorting.Children.Add(axis);
                if (axis.AxisCaption != null)
                {
                    VisualsWithMySorting.Children.Add(axis.AxisCaption);
                }

                foreach (MyBillboardTextVisual3D label in axis.UnitLabels)
                {
                    VisualsWithMySorting.Children.Add(label);
                }
            }
            else
            {
                Trace.WriteLine(DateTime.Now + " - ChartEngine.AddAxis: Error: axis is null");
            }
        }

        /// <summary>
        /// Adds the plane to the sorted container as it is. The RegressionPlane setter calls this
        /// only for a non-null plane whose _exist flag is set.
        /// </summary>
        public void AddRegressionPlane(RegressionPlane regressionplane)
        {
            if (regressionplane != null)
            {
                VisualsWithMySorting.Children.Add(regressionplane);
            }
            else
            {
                Trace.WriteLine(DateTime.Now + " - ChartEngine.AddRegressionPlane: Error: regression plane is null");
            }
        }

        /// <summary>
        /// Creates one Bubble and puts its visuals into the scene. no is the identifier shown in
        /// the legend, and order is the 1-based rank that AddBubbles gives by descending size. The
        /// main visual and the line projections are always added; each other child is added only
        /// when the Bubble made it.
        /// </summary>
        public void AddBubble(int no, int order, string name,
            double xValue, double yValue, double zValue,
            double size, string sizeText,
            Color color, double opacity, 
            BubbleType bubbleType, BubbleLabelType bubbleLabelType, double labelSizeFactor, Color labelColor, 
            double showXYprojection, double showXZprojection, double showYZprojection, 
            int fatXYprojection, int fatXZprojection, int fatYZprojection, 
            bool showXYline, bool showXZline, bool showYZline, 
            bool showXYlineProjection, bool showXZlineProjection, bool showYZlineProjection)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.AddBubble no: " + no.ToString());

            // The constructor takes the values in a different order from this method's parameters
            // (this engine and name come after color, and the lines come before the projection
            // factors). A change to either signature has to keep this positional call in step.
            Bubble bbl = new Bubble(no, order, xValue, yValue, zValue, size, sizeText, color, 
                this, name, labelColor, bubbleType, opacity, bubbleLabelType, labelSizeFactor, 
                showXYline, showXZline, showYZline, 
                showXYlineProjection, showXZlineProjection, showYZlineProjection,
                showXYprojection, showXZprojection, showYZprojection, 
                fatXYprojection, fatXZprojection, fatYZprojection);

            // The bubble joins BubbleList before its visuals are added, so DeleteAllBubbles can
            // later find every child through the list.
            BubbleList.Add(bbl);
            VisualsWithMySorting.Children.Add(bbl.VisualObj);
            if (bbl.Label != null)
            {
                VisualsWithMySorting.Children.Add(bbl.Label);
            }
            if (bbl.XYProjection != null)
            {
                VisualsWithMySorting.Children.Add(bbl.XYProjection);
            }
            if (bbl.YZProjection != null)
            {
                VisualsWithMySorting.Children.Add(bbl.YZProjection);
            }
            if (bbl.XZProjection != null)
            {
                VisualsWithMySorting.Children.Add(bbl.XZProjection);
            }
            if (bbl.XYLine != null)
            {
                VisualsWithMySorting.Children.Add(bbl.XYLine);
            }
            if (bbl.YZLine != null)
            {
                VisualsWithMySorting.Children.Add(bbl.YZLine);
            }
            if (bbl.XZLine != null)
            {
                VisualsWithMySorting.Children.Add(bbl.XZLine);
            }
            // Every line-projection pipe is added without a null check, so LineProjections has to
            // be a collection even when it is empty.
            foreach (PipeVisual3D lineProjection in bbl.LineProjections)
            {
                VisualsWithMySorting.Children.Add(lineProjection);
            }
        }

        private void OnBubbleSizeScaleChanged()
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.OnBubbleSizeScaleChanged size factor: " + BubbleSizeScale.ToString());
            RedrawBubbles();
        }

        /// <summary>
        /// Has a routed-event signature so it can be wired to a UI element; RedrawBubbles calls it
        /// with null arguments. BubbleTable is left alone, which is what lets a later rebuild
        /// restore the same bubbles.
        /// </summary>
        public void DeleteAllBubbles(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.DeleteAllBubbles. Clearing bubbles:");

            foreach (Bubble bubble in BubbleList)
            {
                VisualsWithMySorting.Children.Remove(bubble.VisualObj);
                // Removes the same optional children that AddBubble added. The main visual is
                // removed just before, in the loop.
                DeleteAllBubbleChildren(bubble);
            }
            BubbleList.Clear();
        }

        /// <summary>
        /// Removes a bubble's label, the three lines, the three plane projections and every
        /// line-projection pipe. The bubble's main visual and its BubbleList entry are left for the
        /// caller.
        /// </summary>
        public void DeleteAllBubbleChildren(Bubble bbl)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.DeleteAllBubbleChildren. Clearing bubblechildren from child: "  + bbl.No.ToString() + " to MaxSize");
            VisualsWithMySorting.Children.Remove(bbl.Label);
            VisualsWithMySorting.Children.Remove(bbl.XYLine);
            VisualsWithMySorting.Children.Remove(bbl.XZLine);
            VisualsWithMySorting.Children.Remove(bbl.YZLine);
            VisualsWithMySorting.Children.Remove(bbl.XYProjection);
            VisualsWithMySorting.Children.Remove(bbl.YZProjection);
            VisualsWithMySorting.Children.Remove(bbl.XZProjection);

            foreach (PipeVisual3D pipe in bbl.LineProjections)
            {
                VisualsWithMySorting.Children.Remove(pipe);
            }
        }

        /// <summary>
        /// Removes all bubble visuals and rebuilds them from the last table passed to AddBubbles.
        /// If AddBubbles has never run, BubbleTable is null and there is nothing to rebuild.
        /// </summary>
        private void RedrawBubbles()
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.RedrawBubbles. calling DeleteBubbles: ");
            // Deleting first keeps the rebuild from adding a second copy of each visual to the
            // container.
            DeleteAllBubbles(this, null);
            Trace.WriteLine(DateTime.Now + " - ChartEngine.RedrawBubbles. calling AddBubbles. BubbleSize: " + BubbleSizeScale.ToString());
            if (BubbleTable != null)
                AddBubbles(BubbleTable);
            Trace.WriteLine(DateTime.Now + " - ChartEngine.RedrawBubbles. Finished.");
        }

        /// <summary>
        /// Repositions the axis unit labels and the bubble labels for the current camera position.
        /// </summary>
        public void viewport3D_CameraChanged(object sender, EventArgs e)
        {
            if (Viewport3D.Camera != null)
            {
                // Each axis gets the same camera position and places its own unit labels from it.
                // An axis that is not set is skipped.
                Point3D p1 = Viewport3D.Camera.Position;

                if (ZAxisValue != null)
                {
                    ZAxisValue.SetUnitLabelsPos(p1);
                }
                if (XAxisValue != null)
                {
                    XAxisValue.SetUnitLabelsPos(p1);
                }
                if (YAxisValue != null)
                {
                    YAxisValue.SetUnitLabelsPos(p1);
                }
                SetBubblesLabelsPos();
            }
        }

        // Places the labels for the starting camera once the viewport is shown.
        private void OnViewport3DLoaded(object sender, RoutedEventArgs e)
        {
            viewport3D_CameraChanged(sender, e);
        }

        /// <summary>
        /// Shrinks the scale by 10% of its current value: 1.0 → 0.9 → 0.81. Repeated presses
        /// approach zero without reaching it, and a scale already at 0 stays at 0, so the setter
        /// sees no change and skips the redraw.
        /// </summary>
        public void DecreaseBubbleSize(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.DecreaseBubbleSize");
            BubbleSizeScale -= 0.1 * BubbleSizeScale;
        }

        /// <summary>
        /// Grows the scale by 10% of its current value, for example 1.0 → 1.1 → 1.21. Every step
        /// goes through the setter and rebuilds all bubbles.
        /// </summary>
        public void IncreaseBubbleSize(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine.IncreaseBubbleSize");
            BubbleSizeScale += 0.1 * BubbleSizeScale;
        }

        /// <summary>
        /// Needs XAxis, YAxis, ZAxis and SAxis to be set, since every pass reads their cross
        /// points, ranges, type and scale. The three projection passes only write the b_xy_fat,
        /// b_xz_fat and b_yz_fat fields on the shared row objects. The final pass reads those
        /// fields when it creates the bubbles.
        /// </summary>
        public void AddBubbles(List<BubblesFullTable> bubblesFullTable)
        {
            #region XY Projections

            // Sorted ascending by the drawn XY footprint (size × scale × projection factor), so
            // each row is only tested against the larger rows after it. RaiseXYFat walks back through
            // the smaller rows before it. The sort order and the index arithmetic below depend on
            // each other.
            BubbleTable = bubblesFullTable.OrderBy(getBubbleSize).ToList();

            {
                // counter is one ahead of the current row's 0-based index, so the inner loop
                // starting at counter visits only the rows after it, which have equal or larger XY
                // footprints.
                int count = BubbleTable.Count;
                int counter = 1;
                foreach (BubblesFullTable row in BubbleTable)
                {
                    // Every row starts at fat level 1 on each call, so stacking levels from an
                    // earlier call never carry over. RaiseXYFat may raise this value on rows already
                    // visited.
                    row.b_xy_fat = 1;
                    // Only a row with a positive projection factor starts a comparison. Such a row
                    // can still be met as row2 by a smaller row, and its fat level stays at 1
                    // unless a raise reaches it.
                    if (row.b_xy_projection > 0)
                        {
                        // Maps a data value to scene units relative to the axis cross point.
                        // Example: b_x = 50, CrossPoint 0, PixelSize 100 and a range of 0 to 200
                        // give 50 × 100 / 200 = 25.
                        double y1 = (row.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                            (this.XAxis.AxisMax - this.XAxis.AxisMin);
                        double y2 = (row.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                            (this.YAxis.AxisMax - this.YAxis.AxisMin);
                        double o;
                        // Radius uses size × scale as the radius directly. Volume treats size ×
                        // scale as a sphere volume and takes the radius from it: size × scale =
                        // 4π/3 ≈ 4.19 gives a cube root of 1, and a projection factor of 0.5 then
                        // makes o = 0.5. These formulas match getFootprint, which sets the sort
                        // order.
                        switch (this.SAxis.Type)
                        {
                            case SizeAxisType.Radius:
                                o = row.b_s * this.SAxis.Scale * row.b_xy_projection;
                                break;
                            case SizeAxisType.Volume:
                                o = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_xy_projection;
                                break;
                            default:
                                throw new ArgumentNullException("Unknown bubble size type");
                        }
                        // With the list sorted ascending, every row2 here has a footprint at least
                        // as large as the current row's.
                        for (int i = counter; i < count; i++)
                        {
                            BubblesFullTable row2 = BubbleTable[i];
                            double q1 = (row2.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                                (this.XAxis.AxisMax - this.XAxis.AxisMin);
                            double q2 = (row2.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                                (this.YAxis.AxisMax - this.YAxis.AxisMin);

                            double w;
                            switch (this.SAxis.Type)
                            {
                                case SizeAxisType.Radius:
                                    w = row2.b_s * this.SAxis.Scale * row2.b_xy_projection;
                                    break;
                                case SizeAxisType.Volume:
                                    w = (Math.Pow(row2.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row2.b_xy_projection;
                                    break;
                                default:
                                    throw new ArgumentNullException("Unknown bubble size type");
                            }
                            // When a larger projection overlaps this one, the current row and
                            // every smaller row that overlaps in a chain get their fat level
                            // raised through RaiseXYFat. The same row may be raised once for each
                            // larger neighbour it hits.
                            if (isIntersected(y1, q1, y2, q2, o, w, row.b_type, row2.b_type))
                            {
                                // Passing counter as the count makes RaiseXYFat scan indices
                                // 0..counter−1. That range includes the current row itself,
                                // because the current row's 0-based index is counter−1.
                                RaiseXYFat(counter, y1, y2, o, row.b_type, row.b_xy_fat);
                            }
                        }
                    }
                    // The counter advances for rows with a zero projection factor too, so it stays
                    // tied to the list index.
                    counter++;
                }
            }

            #endregion
            #region XZ Projections

            // The list is sorted again by the XZ footprint, so BubbleTable now has a different
            // order. RaiseXZFat indexes into this same list, so the sort must happen before the loop.
            BubbleTable = bubblesFullTable.OrderBy(getBubbleSizeXZ).ToList();

            {
                int count = BubbleTable.Count;
                int counter = 1;
                foreach (BubblesFullTable row in BubbleTable)
                {
                    // Resets the XZ level for each row, as the XY pass does, before any raise in
                    // this pass can touch it.
                    row.b_xz_fat = 1;
                    if (row.b_xz_projection > 0)
                    {
                        double y1 = (row.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                            (this.XAxis.AxisMax - this.XAxis.AxisMin);
                        // The second plane coordinate here comes from the Z axis, matching the b_x
                        // and b_z pair that RaiseXZFat recomputes.
                        double y2 = (row.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                            (this.ZAxis.AxisMax - this.ZAxis.AxisMin);
                        double o;
                        switch (this.SAxis.Type)
                        {
                            case SizeAxisType.Radius:
                                o = row.b_s * this.SAxis.Scale * row.b_xz_projection;
                                break;
                            case SizeAxisType.Volume:
                                o = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_xz_projection;
                                break;
                            default:
                                throw new ArgumentNullException("Unknown bubble size type");
                        }
                        for (int i = counter; i < count; i++)
                        {
                            BubblesFullTable row2 = BubbleTable[i];
                            double q1 = (row2.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                                (this.XAxis.AxisMax - this.XAxis.AxisMin);
                            double q2 = (row2.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                                (this.ZAxis.AxisMax - this.ZAxis.AxisMin);

                            double w;
                            switch (this.SAxis.Type)
                            {
                                case SizeAxisType.Radius:
                                    w = row2.b_s * this.SAxis.Scale * row2.b_xz_projection;
                                    break;
                                case SizeAxisType.Volume:
                                    w = (Math.Pow(row2.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row2.b_xz_projection;
                                    break;
                                default:
                                    throw new ArgumentNullException("Unknown bubble size type");
                            }
                            if (isIntersected(y1, q1, y2, q2, o, w, row.b_type, row2.b_type))
                            {
                                RaiseXZFat(counter, y1, y2, o, row.b_type, row.b_xz_fat);
                            }
                        }
                    }
                    counter++;
                }
            }
            #endregion
            #region YZ Projections

            // Re-sorts by the YZ footprint before the loop, because RaiseYZFat indexes BubbleTable
            // in this order.
            BubbleTable = bubblesFullTable.OrderBy(getBubbleSizeYZ).ToList();
            
            {
                int count = BubbleTable.Count;
                int counter = 1;
                foreach (BubblesFullTable row in BubbleTable)
                {
                    // Resets the YZ level for each row before any raise in this pass can touch it.
                    row.b_yz_fat = 1;
                    if (row.b_yz_projection > 0)
                    {
                        // The YZ pass uses b_y and b_z as its two plane coordinates, mapped with
                        // the Y and Z axes.
                        double y1 = (row.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                            (this.YAxis.AxisMax - this.YAxis.AxisMin);
                        double y2 = (row.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                            (this.ZAxis.AxisMax - this.ZAxis.AxisMin);
                        double o;
                        switch (this.SAxis.Type)
                        {
                            case SizeAxisType.Radius:
                                o = row.b_s * this.SAxis.Scale * row.b_yz_projection;
                                break;
                            case SizeAxisType.Volume:
                                o = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_yz_projection;
                                break;
                            default:
                                throw new ArgumentNullException("Unknown bubble size type");
                        }
                        for (int i = counter; i < count; i++)
                        {
                            BubblesFullTable row2 = BubbleTable[i];
                            double q1 = (row2.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                                (this.YAxis.AxisMax - this.YAxis.AxisMin);
                            double q2 = (row2.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                                (this.ZAxis.AxisMax - this.ZAxis.AxisMin);

                            double w;
                            switch (this.SAxis.Type)
                            {
                                case SizeAxisType.Radius:
                                    w = row2.b_s * this.SAxis.Scale * row2.b_yz_projection;
                                    break;
                                case SizeAxisType.Volume:
                                    w = (Math.Pow(row2.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row2.b_yz_projection;
                                    break;
                                default:
                                    throw new ArgumentNullException("Unknown bubble size type");
                            }
                            if (isIntersected(y1, q1, y2, q2, o, w, row.b_type, row2.b_type))
                            {
                                RaiseYZFat(counter, y1, y2, o, row.b_type, row.b_yz_fat);
                            }
                        }
                    }
                    counter++;
                }
            }
            #endregion
            #region Bubbles

            // The rows are the same objects the three passes changed, so the fat levels computed
            // above reach AddBubble. Sorting by descending b_s gives the largest bubble order 1,
            // and this ordering is also what BubbleTable keeps for a later RedrawBubbles.
            BubbleTable = bubblesFullTable.OrderByDescending(o => o.b_s).ToList();
            {
                int counter = 1;
                foreach (BubblesFullTable row in BubbleTable)
                {
                    AddBubble(row.b_number, counter, row.b_name,
                        row.b_x, row.b_y, row.b_z,
                        row.b_s, row.b_s_f,
                        row.b_color, row.b_opacity,
                        (BubbleType)row.b_type, (BubbleLabelType)row.b_show_label, row.b_label_text_size, row.b_label_color,
                        row.b_xy_projection, row.b_xz_projection, row.b_yz_projection,
                        row.b_xy_fat, row.b_xz_fat, row.b_yz_fat,
                        row.b_xy_line, row.b_xz_line, row.b_yz_line,
                        row.b_xy_line_projection, row.b_xz_line_projection, row.b_yz_line_projection
                        );
                    counter++;
                }
            }

            // Labels are placed once for the current camera after every bubble exists. After that,
            // only camera events move them.
            SetBubblesLabelsPos();
            #endregion
        }

        /// <summary>
        /// Scans BubbleTable indices 0..count−1, the smaller-footprint rows, and raises every row
        /// that overlaps the given footprint and sits at exactly the given level. Each raised row
        /// then recurses with its own index as the count, so the range shrinks on every call and
        /// the recursion always ends. A row compared with itself counts as overlapping whenever its
        /// footprint is positive.
        /// </summary>
        private void RaiseXYFat(int count, double y1, double y2, double o, int type, double fat)
        {
            for (int k1 = 0; k1 <= count - 1; k1++)
            {
                BubblesFullTable row = BubbleTable[k1];
                double y3 = (row.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                    (this.XAxis.AxisMax - this.XAxis.AxisMin);
                double y4 = (row.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                    (this.YAxis.AxisMax - this.YAxis.AxisMin);
                double q3;
                switch (this.SAxis.Type)
                {
                    case SizeAxisType.Radius:
                        q3 = row.b_s * this.SAxis.Scale * row.b_xy_projection;
                        break;
                    case SizeAxisType.Volume:
                        q3 = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_xy_projection;
                        break;
                    default:
                        throw new ArgumentNullException("Unknown bubble size type");
                }
                if (isIntersected(y1, y3, y2, y4, o, q3, type, row.b_type))
                {
                    // The equality test raises only rows at the caller's level. Example: S (index
                    // 0) overlaps C (index 1), and C overlaps the larger L. S's pass gives S level
                    // 2. C's pass calls with level 1, so S at 2 is skipped and C rises to 2. The
                    // recursion with level 2 then lifts S to 3, leaving L at 1, C at 2 and S at 3.
                    if (row.b_xy_fat == fat)
                    {
                        row.b_xy_fat = row.b_xy_fat + 1;
                        RaiseXYFat(k1, y3, y4, q3, row.b_type, row.b_xy_fat);
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as RaiseXYFat, but on the XZ plane, using b_x and b_z and the b_xz_*
        /// fields.
        /// </summary>
        private void RaiseXZFat(int count, double y1, double y2, double o, int type, double fat)
        {
            for (int k1 = 0; k1 <= count - 1; k1++)
            {
                BubblesFullTable row = BubbleTable[k1];
                double y3 = (row.b_x - this.XAxis.CrossPoint) * this.XAxis.PixelSize /
                    (this.XAxis.AxisMax - this.XAxis.AxisMin);
                double y4 = (row.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                    (this.ZAxis.AxisMax - this.ZAxis.AxisMin);
                double q3;
                switch (this.SAxis.Type)
                {
                    case SizeAxisType.Radius:
                        q3 = row.b_s * this.SAxis.Scale * row.b_xz_projection;
                        break;
                    case SizeAxisType.Volume:
                        q3 = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_xz_projection;
                        break;
                    default:
                        throw new ArgumentNullException("Unknown bubble size type");
                }
                if (isIntersected(y1, y3, y2, y4, o, q3, type, row.b_type))
                {
                    if (row.b_xz_fat == fat)
                    {
                        row.b_xz_fat = row.b_xz_fat + 1;
                        RaiseXZFat(k1, y3, y4, q3, row.b_type, row.b_xz_fat);
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as RaiseXYFat, but on the YZ plane, using b_y and b_z and the b_yz_*
        /// fields.
        /// </summary>
        private void RaiseYZFat(int count, double y1, double y2, double o, int type, double fat)
        {
            for (int k1 = 0; k1 <= count - 1; k1++)
            {
                BubblesFullTable row = BubbleTable[k1];
                double y3 = (row.b_y - this.YAxis.CrossPoint) * this.YAxis.PixelSize /
                    (this.YAxis.AxisMax - this.YAxis.AxisMin);
                double y4 = (row.b_z - this.ZAxis.CrossPoint) * this.ZAxis.PixelSize /
                    (this.ZAxis.AxisMax - this.ZAxis.AxisMin);
                double q3;
                switch (this.SAxis.Type)
                {
                    case SizeAxisType.Radius:
                        q3 = row.b_s * this.SAxis.Scale * row.b_yz_projection;
                        break;
                    case SizeAxisType.Volume:
                        q3 = (Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3)) * row.b_yz_projection;
                        break;
                    default:
                        throw new ArgumentNullException("Unknown bubble size type");
                }
                if (isIntersected(y1, y3, y2, y4, o, q3, type, row.b_type))
                {
                    if (row.b_yz_fat == fat)
                    {
                        row.b_yz_fat = row.b_yz_fat + 1;
                        RaiseYZFat(k1, y3, y4, q3, row.b_type, row.b_yz_fat);
                    }
                }
            }
        }

        /// <summary>
        /// p1 and p3 are the first shape's two plane coordinates, p2 and p4 the second's, and r1
        /// and r2 their footprints. Any type value other than Sphere is handled as a cube, and a
        /// cube's footprint is used as half its side. Returns true on overlap, false otherwise.
        /// </summary>
        private bool isIntersected(double p1, double p2, double p3, double p4, double r1, double r2, int t1, int t2)
        {
            if (t1 == (int)BubbleType.Sphere) //if X is a sphere
            {
                if (t2 == (int)BubbleType.Sphere) //and if Y is a sphere
                {
                    // Two circles overlap when the distance between their centres is less than the
                    // sum of their radii. Example: centres 5 apart with radii 3 and 3 give 6 > 5,
                    // which is an overlap.
                    double r = Math.Sqrt(Math.Pow((p1 - p2), 2) + Math.Pow((p3 - p4), 2));
                    if (((r1 + r2) > r))
                    {
                        return true;
                    }
                }
                else //if Y is a cube
                {
                    double r = Math.Sqrt(Math.Pow((p1 - p2), 2) + Math.Pow((p3 - p4), 2));
                    if (((r1 + r2) > r))
                    {
                        return true;
                    }
                    else
                    {
                        // These are the distances from the circle's centre to the square's four
                        // corners (p2 ± r2, p4 ± r2). A match is reported when any corner lies
                        // inside the circle.
                        double r3 = Math.Sqrt(Math.Pow((p1 - p2 - r2), 2) + Math.Pow((p3 - p4 - r2), 2));
                        double r4 = Math.Sqrt(Math.Pow((p1 - p2 - r2), 2) + Math.Pow((p3 - p4 + r2), 2));
                        double r5 = Math.Sqrt(Math.Pow((p1 - p2 + r2), 2) + Math.Pow((p3 - p4 + r2), 2));
                        double r6 = Math.Sqrt(Math.Pow((p1 - p2 + r2), 2) + Math.Pow((p3 - p4 - r2), 2));
                        if ((r1 > r3) || (r1 > r4) || (r1 > r5) || (r1 > r6))
                        {
                            return true;
                        }
                    }
                }
            }
            else //if X is a cube
            {
                if (t2 == (int)BubbleType.Sphere) //if Y is a sphere
                {
                    double r = Math.Sqrt(Math.Pow((p2 - p1), 2) + Math.Pow((p4 - p3), 2));
                    if (((r1 + r2) > r))
                    {
                        return true;
                    }
                    else
                    {
                        // This mirrors the sphere–cube case with the roles swapped: distances from
                        // the circle at (p2, p4) to the four corners (p1 ± r1, p3 ± r1) of the
                        // first square.
                        double r3 = Math.Sqrt(Math.Pow((p2 - p1 - r1), 2) + Math.Pow((p4 - p3 - r1), 2));
                        double r4 = Math.Sqrt(Math.Pow((p2 - p1 - r1), 2) + Math.Pow((p4 - p3 + r1), 2));
                        double r5 = Math.Sqrt(Math.Pow((p2 - p1 + r1), 2) + Math.Pow((p4 - p3 + r1), 2));
                        double r6 = Math.Sqrt(Math.Pow((p2 - p1 + r1), 2) + Math.Pow((p4 - p3 - r1), 2));
                        if ((r2 > r3) || (r2 > r4) || (r2 > r5) || (r2 > r6))
                        {
                            return true;
                        }
                    }
                }
                else //if Y is a cube
                {
                    // True when an edge of the second square lies within the first square's span
                    // on both axes. Example: centres at 0 and 3 on both axes with r1 = r2 = 2: the
                    // second's low edge, 1, lies in [−2, 2) on both axes, so the result is true.
                    if (((((p2 - r2) < (p1 + r1)) && ((p2 - r2) >= (p1 - r1)))
                        ||
                        (((p2 + r2) <= (p1 + r1)) && ((p2 + r2) > (p1 - r1))))
                        &&
                        ((((p4 - r2) < (p3 + r1)) && ((p4 - r2) >= (p3 - r1)))
                        ||
                        (((p4 + r2) <= (p3 + r1)) && ((p4 + r2) > (p3 - r1))))
                       )
                    {
                        return true;
                    }
                    // The same edge test with the roles swapped catches a first square whose edges
                    // fall inside the second one. This includes a smaller square sitting wholly
                    // within a larger one.
                    if (((((p1 - r1) < (p2 + r2)) && ((p1 - r1) >= (p2 - r2)))
                        ||
                        (((p1 + r1) <= (p2 + r2)) && ((p1 + r1) > (p2 - r2))))
                        &&
                        ((((p3 - r1) < (p4 + r2)) && ((p3 - r1) >= (p4 - r2)))
                        ||
                        (((p3 + r1) <= (p4 + r2)) && ((p3 + r1) > (p4 - r2))))
                       )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
     
        /// <summary>
        /// Moves each bubble's label from the bubble centre toward the camera, so the label sits
        /// just in front of the bubble surface as seen from the camera. This reads
        /// Viewport3D.Camera directly; the camera-event handler checks it for null before calling.
        /// </summary>
        public void SetBubblesLabelsPos()
        {
            Point3D pos = this.Viewport3D.Camera.Position;

            foreach (Bubble bbl in BubbleList)
            {
                if (bbl.Label != null)
                {
                    // delt runs from the camera to the bubble centre; its length is the camera
                    // distance.
                    Vector3D delt = new Vector3D(bbl.Center.X - pos.X, bbl.Center.Y - pos.Y, bbl.Center.Z - pos.Z);

                    if (bbl.Type == BubbleType.Sphere)
                    {
                        // Dividing by length/d leaves a vector of length d = Radius × 1.1 + 1, and
                        // the minus sign turns it toward the camera. Example: centre at the
                        // origin, camera at (240, 240, 240) and Radius 10 give d = 12, so the
                        // label goes to about (6.93, 6.93, 6.93).
                        delt = -delt / (delt.Length / (bbl.Radius * 1.1 + 1));
                    }
                    else if (bbl.Type == BubbleType.Cube)
                    {
                        // For cubes the offset distance is scaled by √3 ≈ 1.732, so the label sits
                        // farther out: Radius 10 gives 10 × 1.732 × 1.1 + 1 ≈ 20.05.
                        double edge = bbl.Radius * Math.Sqrt(3);
                        delt = -delt / (delt.Length / (edge * 1.1 + 1));
                    }
                    bbl.Label.Position = new Point3D(bbl.Center.X + delt.X, bbl.Center.Y + delt.Y, bbl.Center.Z + delt.Z);
                }
            }
        }
        
        /// <summary>
        /// Builds a two-table flow document: one row per bubble, a blank spacer paragraph, then one
        /// row each for the X, Y, Z and size axis names. All text is 10 × textSize points, so
        /// textSize 1.2 gives 12. Every call replaces LegendViewer, and the axes read here must all
        /// be set.
        /// </summary>
        public void AddLegend(bool showLegendColors, bool showLegendNumbers, Color textColor, double textSize)
        {
            Trace.WriteLine(DateTime.Now + " - ChartEngine - building a legend.");

            FlowDocument flowDocument = new FlowDocument
            {
                PagePadding = new Thickness(0, 0, 0, 0),
            };

            Table tableForData = new Table
            {
                Padding = new Thickness(0, 0, 0, 0)
            };

            TableRowGroup trg = new TableRowGroup()
            {
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Calibri"),
                FontSize = 10 * textSize,
                Foreground = new SolidColorBrush(textColor)
            };

            // The optional colour and number columns come before the name and size columns. Their
            // star widths, 10 each against 70 and 45, share out the table width in proportion.
            if (showLegendColors)
            {
                tableForData.Columns.Add(new TableColumn()
                {
                    Name = "Color",
                    Width = new GridLength(10, GridUnitType.Star)
                });
            }

            if (showLegendNumbers)
            {
                tableForData.Columns.Add(new TableColumn()
                {
                    Name = "No",
                    Width = new GridLength(10, GridUnitType.Star)
                });
            }

            tableForData.Columns.Add(new TableColumn()
            {
                Name = "Name",
                Width = new GridLength(70, GridUnitType.Star)
            });

            tableForData.Columns.Add(new TableColumn()
            {
                Name = "Size",
                Width = new GridLength(45, GridUnitType.Star)
            });

            // Rows follow the bubble number, not the creation order by size that BubbleList holds.
            foreach (Bubble bbl in BubbleList.OrderBy(o => o.No).ToList())
            {
                TableRow tr = new TableRow();
                if (showLegendColors)
                {
                    // The square glyph takes the bubble's own colour and acts as the colour key
                    // for that row.
                    tr.Cells.Add(new TableCell(new Paragraph(
                            new Run("■")
                            {
                                FontFamily = new FontFamily("Segoe UI Symbol"),
                                Foreground = new SolidColorBrush(bbl.Color),
                                FontWeight = FontWeights.Normal,
                                FontSize = 10 * textSize,
                            } 
                            )));
                }

                if (showLegendNumbers)
                {
                    // The number is shown in brackets with a leading space, for example " (7)".
                    tr.Cells.Add(new TableCell(new Paragraph(
                        new Run(" (" + bbl.No.ToString() + ")"))));
                }
                
                tr.Cells.Add(new TableCell(new Paragraph(new Run(bbl.Name)) {TextAlignment = TextAlignment.Left}));
                // Size_text is the display text passed to AddBubble as sizeText, shown centred;
                // the legend does not format the numeric size itself.
                tr.Cells.Add(new TableCell(new Paragraph(new Run(bbl.Size_text)) { TextAlignment = TextAlignment.Center }));

                trg.Rows.Add(tr);
            }

            tableForData.RowGroups.Add(trg);
            flowDocument.Blocks.Add(tableForData);

            // The empty paragraph only adds vertical space between the bubble table and the axis
            // table.
            flowDocument.Blocks.Add(new Paragraph(new Run("")) {Padding = new Thickness(0, 0, 0, 0), });

            Table tableForAxis = new Table
            {
                Padding = new Thickness(0, 0, 0, 0)
            };
            tableForAxis.Columns.Add(new TableColumn()
            {
                Width = new GridLength(100, GridUnitType.Auto)
            });

            TableRowGroup trg1 = new TableRowGroup()
            {
                FontWeight = FontWeights.Normal,
                FontFamily = new FontFamily("Calibri"),
                FontSize = 10 * textSize,
                Foreground = new SolidColorBrush(textColor)
            };

            TableRow tr1 = new TableRow();

            Paragraph blXAxisName = new Paragraph
            {
                Padding = new Thickness(5, 0, 0, 0),
                FontFamily = new FontFamily("Calibri"),
                FontWeight = FontWeights.Normal,
                FontSize = 10 * textSize
            };
            blXAxisName.Inlines.Add(new Run("X = ") {FontWeight = FontWeights.Bold});
            // Each axis row pairs a bold letter prefix with the axis's AxisName inline.
            blXAxisName.Inlines.Add(this.XAxis.AxisName);
            tr1.Cells.Add(new TableCell(blXAxisName));

            trg1.Rows.Add(tr1);

            {
                Paragraph blYAxisName = new Paragraph
                {
                    Padding = new Thickness(5, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 10 * textSize
                };
                tr1 = new TableRow();
                blYAxisName.Inlines.Add(new Run("Y = ") { FontWeight = FontWeights.Bold });
                blYAxisName.Inlines.Add(this.YAxis.AxisName);
                tr1.Cells.Add(new TableCell(blYAxisName));
                trg1.Rows.Add(tr1);
            }
            {
                Paragraph blZAxisName = new Paragraph
                {
                    Padding = new Thickness(5, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 10 * textSize
                };
                tr1 = new TableRow();
                blZAxisName.Inlines.Add(new Run("Z = ") { FontWeight = FontWeights.Bold });
                blZAxisName.Inlines.Add(this.ZAxis.AxisName);
                tr1.Cells.Add(new TableCell(blZAxisName));
                trg1.Rows.Add(tr1);
            }
            {
                Paragraph blSName = new Paragraph
                {
                    Padding = new Thickness(5, 0, 0, 0),
                    FontFamily = new FontFamily("Calibri"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 10 * textSize
                };
                tr1 = new TableRow();
                blSName.Inlines.Add(new Run("S = ") { FontWeight = FontWeights.Bold });
                blSName.Inlines.Add(this.SAxis.AxisName);
                tr1.Cells.Add(new TableCell(blSName));
                trg1.Rows.Add(tr1);
            }

            tableForAxis.RowGroups.Add(trg1);
            flowDocument.Blocks.Add(tableForAxis);
            
            // Width is capped at 200, with a left border only, drawn in the text colour. The
            // background copies this.Background's colour, and a vertical scrollbar appears only
            // when the content overflows.
            LegendViewer = new FlowDocumentScrollViewer
            {
                MaxWidth = 200,
                BorderThickness = new Thickness(1, 0, 0, 0),
                BorderBrush = new SolidColorBrush(textColor),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Background = new SolidColorBrush(this.Background),
                Document = flowDocument,
            };
        }

        /// <summary>
        /// This is the sort key for the XY pass: the footprint the pass draws, in either size type.
        /// </summary>
        private double getBubbleSize(BubblesFullTable row)
        {
            return getFootprint(row) * row.b_xy_projection;
        }
        /// <summary>
        /// This is the sort key for the XZ pass: the footprint scaled by the XZ projection factor.
        /// </summary>
        private double getBubbleSizeXZ(BubblesFullTable row)
        {
            return getFootprint(row) * row.b_xz_projection;
        }
        /// <summary>
        /// This is the sort key for the YZ pass: the footprint scaled by the YZ projection factor.
        /// </summary>
        private double getBubbleSizeYZ(BubblesFullTable row)
        {
            return getFootprint(row) * row.b_yz_projection;
        }
        /// <summary>
        /// Gives the unscaled footprint with the same two formulas AddBubbles and the Raise*Fat
        /// methods use inline, so the sort order and the overlap sizes agree only while these stay
        /// in step. Unlike those inline switches, any type other than Volume falls back to the
        /// Radius formula here.
        /// </summary>
        private double getFootprint(BubblesFullTable row)
        {
            if (this.SAxis.Type == SizeAxisType.Volume)
                return Math.Pow(row.b_s * this.SAxis.Scale * 3 / (4 * Math.PI), 1d / 3);
            return row.b_s * this.SAxis.Scale;
        }

    }
}
