/*
 * Hosts a WPF chart inside a Windows Forms control. The host fills the public fields with axis,
 * camera, pane, plane, legend and bubble settings, then calls CreateChart, which builds a
 * ChartEngine scene from them and puts its viewport, legend and toolbar buttons into chartUC1.
 * Every handler reads the chartEngine field that CreateChart sets, so none of them can run before
 * it. The Screenshot button renders the visible chart to the clipboard. The JPEG drop-down stores
 * a resolution, picks a legend width for it and saves the chart, laid out at that size, to a file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chart5D;

namespace _5dchart
{
	public partial class ParentUC : UserControl
	{
		/// <summary>
		/// CreateChart reads the setting fields when it runs, and plane_resulting_equation is the
		/// one field it writes back.
		/// </summary>
		public string z_axis_min_f;
		public double z_axis_crosspoint;
		public double z_axis_min;
		public string z_axis_name;
		public double z_axis_length_factor;
		public string z_axis_crosspoint_f;
		public System.Windows.Media.Color z_axis_color;
		public bool z_show_axis_name;
		public double z_unit;
		public double z_axis_max;
		public string z_axis_max_f;
		public List<Tuple<double, string>> y_scale_marks;
		public bool y_show_axis_name;
		public bool y_show_unit_marks;
		public System.Windows.Media.Color y_axis_color;
		public string y_axis_max_f;
		public double y_unit;
		public bool y_show_unit_labels;
		public System.Windows.Media.Color y_axis_text_color;
		public double y_axis_text_size;
		public bool y_show_max;
		public bool y_show_min;
		public bool y_show_crosspoint;
		public bool z_show_unit_marks;
		public double plane_cell_size;
		public double plane_cell_minor_major;
		public double plane_length;
		public System.Windows.Media.Color plane_color;
		public double plane_width;
		/// <summary>
		/// CreateChart sets this from the regression plane's Equation only when show_plane is true;
		/// otherwise it keeps whatever value it had.
		/// </summary>
		public string plane_resulting_equation;
		public System.Windows.Forms.Integration.ElementHost elementHost1;
		public ChartUC chartUC1;
		/// <summary>
		/// CreateChart passes this same list both to the regression plane and to AddBubbles.
		/// </summary>
		public List<BubblesFullTable> bubbles_full_table;
		public int bubbles_quantity;
		public int bubbles_counted;
		public bool show_plane;
		public bool z_show_max;
		public System.Windows.Media.Color z_axis_text_color;
		public bool z_show_crosspoint;
		public bool z_show_unit_labels;
		public bool z_show_min;
		public double z_axis_text_size;
		public double s_scale;
		/// <summary>
		/// CreateChart casts this to SizeAxisType without a range check, so a number outside the
		/// enum's members still becomes an enum value.
		/// </summary>
		public int s_type;
		public string s_name;
		public List<Tuple<double, string>> z_scale_marks;
		public ChartEngine chartEngine;
		public double y_axis_max;
		public double camera_lookat_x;
		public double camera_lookat_y;
		public double camera_z;
		public double camera_x;
		public double camera_y;
		public double camera_lookat_z;
		public double camera_fov;
		public string x_axis_name;
		public double camera_updirection_z;
		public double camera_updirection_x;
		public double camera_updirection_y;
		public double legend_text_size;
		public bool show_legend;
		public bool legend_numbers;
		public string xl_sheet_name;
		/// <summary>
		/// This defaults to true and is passed unchanged to the ChartEngine constructor.
		/// </summary>
		public bool IsEvaluation = true;
		public string xl_book_name;
		public bool legend_colors;
		public System.Windows.Media.Color background_color;
		public System.Windows.Media.Color legend_text_color;
		public int yz_pane;
		public int xy_pane;
		public int xz_pane;
		public double x_axis_length_factor;
		public double x_axis_text_size;
		public List<Tuple<double, string>> x_scale_marks;
		public System.Windows.Media.Color x_axis_text_color;
		public bool x_show_crosspoint;
		public bool x_show_max;
		public string y_axis_name;
		public double y_axis_crosspoint;
		public string y_axis_crosspoint_f;
		public string y_axis_min_f;
		public double y_axis_length_factor;
		public double y_axis_min;
		public bool x_show_min;
		public string x_axis_crosspoint_f;
		public double x_axis_max;
		public double x_axis_crosspoint;
		public double x_axis_min;
		public string x_axis_min_f;
		public string x_axis_max_f;
		public bool x_show_unit_marks;
		public bool x_show_unit_labels;
		public bool x_show_axis_name;
		public double x_unit;
		public System.Windows.Media.Color x_axis_color;

		public ParentUC()
		{
			// The list exists from construction, so the host can add rows to it before
			// CreateChart, and an empty list reaches AddBubbles rather than null.
			bubbles_full_table = new List<BubblesFullTable>();
			InitializeComponent();
		}

		/// <summary>
		/// Builds the chart from the fields above. The host calls it once, after filling them.
		/// </summary>
		public void CreateChart()
		{
			// Each call creates a new engine and overwrites this field, which the handlers read at
			// the time they run.
			chartEngine = new ChartEngine(IsEvaluation);
			// The camera fields are in scene units. The camera looks from its position at the
			// look-at point.
			var camera = (System.Windows.Media.Media3D.PerspectiveCamera)chartEngine.Viewport3D.Camera;
			camera.Position = new System.Windows.Media.Media3D.Point3D(camera_x, camera_y, camera_z);
			// LookDirection is a vector, found as look-at minus position: a camera at (10, 10, 10)
			// looking at (0, 0, 0) gets (-10, -10, -10).
			camera.LookDirection = new System.Windows.Media.Media3D.Point3D(camera_lookat_x, camera_lookat_y, camera_lookat_z) - camera.Position;
			camera.UpDirection = new System.Windows.Media.Media3D.Vector3D(camera_updirection_x, camera_updirection_y, camera_updirection_z);
			// camera_fov is in degrees, because WPF's FieldOfView is the horizontal angle in
			// degrees.
			camera.FieldOfView = camera_fov;
			chartEngine.Background = background_color;
			// Each axis gets a unit direction along X, Y or Z and its prefixed fields in the order
			// the Axis constructor takes them, so a field in the wrong position would set the
			// wrong property.
			chartEngine.XAxis = new Axis(new System.Windows.Media.Media3D.Vector3D(1, 0, 0), x_axis_name, x_axis_min, x_axis_max, x_axis_crosspoint, x_axis_length_factor, x_axis_color, x_scale_marks, x_axis_text_color, x_axis_text_size, x_show_axis_name, x_show_unit_marks, x_show_unit_labels, x_show_min, x_axis_min_f, x_show_max, x_axis_max_f, x_show_crosspoint, x_axis_crosspoint_f);
			chartEngine.YAxis = new Axis(new System.Windows.Media.Media3D.Vector3D(0, 1, 0), y_axis_name, y_axis_min, y_axis_max, y_axis_crosspoint, y_axis_length_factor, y_axis_color, y_scale_marks, y_axis_text_color, y_axis_text_size, y_show_axis_name, y_show_unit_marks, y_show_unit_labels, y_show_min, y_axis_min_f, y_show_max, y_axis_max_f, y_show_crosspoint, y_axis_crosspoint_f);
			chartEngine.ZAxis = new Axis(new System.Windows.Media.Media3D.Vector3D(0, 0, 1), z_axis_name, z_axis_min, z_axis_max, z_axis_crosspoint, z_axis_length_factor, z_axis_color, z_scale_marks, z_axis_text_color, z_axis_text_size, z_show_axis_name, z_show_unit_marks, z_show_unit_labels, z_show_min, z_axis_min_f, z_show_max, z_axis_max_f, z_show_crosspoint, z_axis_crosspoint_f);
			chartEngine.SAxis = new SizeAxis { AxisName = s_name, Scale = s_scale, Type = (SizeAxisType)s_type };
			// A nonzero pane field shows that pane.
			if (xy_pane != 0)
			{
				// Each pane is built from axes created just above, and it is both stored on the
				// engine and registered through AddAxisPane.
				chartEngine.XYPane = new AxisPane(chartEngine.XAxis, chartEngine.YAxis);
				chartEngine.AddAxisPane(chartEngine.XYPane);
			}
			if (xz_pane != 0)
			{
				chartEngine.XZPane = new AxisPane(chartEngine.XAxis, chartEngine.ZAxis);
				chartEngine.AddAxisPane(chartEngine.XZPane);
			}
			if (yz_pane != 0)
			{
				chartEngine.YZPane = new AxisPane(chartEngine.YAxis, chartEngine.ZAxis);
				chartEngine.AddAxisPane(chartEngine.YZPane);
			}
			if (show_plane)
			{
				// The plane is built from bubbles_full_table before AddBubbles runs, using the
				// same list.
				chartEngine.RegressionPlane = new RegressionPlane(chartEngine, bubbles_full_table, plane_cell_size, plane_cell_minor_major, plane_length, plane_width, plane_color);
				plane_resulting_equation = chartEngine.RegressionPlane.Equation;
			}
			chartEngine.AddBubbles(bubbles_full_table);

			// The first column holds the buttons. The viewport fills the second, under
			// SecondPanel, whose canvas then shares the viewport's origin for the hover tooltip.
			// The legend lies over the viewport's right edge.
			chartUC1.FirstColumn.Width = System.Windows.GridLength.Auto;
			// Index 0 puts the viewport before any children already in RootGrid, and WPF draws
			// those children on top of it.
			chartUC1.RootGrid.Children.Insert(0, chartEngine.Viewport3D);
			System.Windows.Controls.Grid.SetColumn(chartEngine.Viewport3D, 1);
			if (show_legend)
			{
				chartEngine.AddLegend(legend_colors, legend_numbers, legend_text_color, legend_text_size);
				chartEngine.Legend.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				// Index 1 puts the legend right after the viewport, so it draws above the viewport
				// but under RootGrid's other children.
				chartUC1.RootGrid.Children.Insert(1, chartEngine.Legend);
				System.Windows.Controls.Grid.SetColumn(chartEngine.Legend, 1);
			}

			// The buttons appear in FirstPanel in the order they are added, and
			// MakeScreenshotToClipboard finds this one again by its Content.
			var screenshotButton = new System.Windows.Controls.Button { Content = "Screenshot" };
			screenshotButton.Click += MakeScreenshotToClipboard;
			chartUC1.FirstPanel.Children.Add(screenshotButton);
			var growButton = new System.Windows.Controls.Button { Content = "Grow" };
			growButton.Click += chartEngine.IncreaseBubbleSize;
			chartUC1.FirstPanel.Children.Add(growButton);
			var shrinkButton = new System.Windows.Controls.Button { Content = "Shrink" };
			shrinkButton.Click += chartEngine.DecreaseBubbleSize;
			chartUC1.FirstPanel.Children.Add(shrinkButton);
			// These strings must match the cases in resolutionListBox_SelectionChanged, and
			// CreateBitmap splits them at 'x' into a width and a height.
			var resolutionListBox = new System.Windows.Controls.ListBox { Items = { "480x360", "800x600", "1600x1200" } };
			resolutionListBox.SelectionChanged += resolutionListBox_SelectionChanged;
			var resolutionDropDownButton = new Xceed.Wpf.Toolkit.DropDownButton { Content = "JPEG", DropDownContent = resolutionListBox };
			resolutionDropDownButton.Opened += resolutionDropDownButton_Opened;
			chartUC1.FirstPanel.Children.Add(resolutionDropDownButton);
			// The handler is attached to all of chartUC1, so it also fires while the pointer is
			// over the buttons or the legend.
			chartUC1.MouseMove += chartUC1_MouseMove;
		}

		/// <summary>
		/// Renders chartUC1. With width 0 it is taken as it is on screen, for the clipboard. Any
		/// other width is the legend's width in pixels: the chart is laid out at
		/// chartEngine.Resolution with a legend that wide, for the JPEG, then laid out again as
		/// it was.
		/// </summary>
		public System.Windows.Media.Imaging.RenderTargetBitmap CreateBitmap(int width)
		{
			// The on-screen size and legend width are saved first, so the second LayOutChart call
			// can restore them.
			System.Windows.Size screenSize = chartUC1.RenderSize;
			// Without a legend 0 is saved, and LayOutChart ignores the width in that case.
			double legendWidth = chartEngine.Legend == null ? 0 : chartEngine.Legend.MaxWidth;
			if (width > 0)
			{
				// For example, "800x600" gives a layout size of 800 by 600, and int.Parse throws
				// if Resolution is not in that form.
				string[] resolution = chartEngine.Resolution.Split('x');
				LayOutChart(new System.Windows.Size(int.Parse(resolution[0]), int.Parse(resolution[1])), width);
			}
			// The bitmap's pixel size is chartUC1's RenderSize after layout, truncated to whole
			// numbers; at 96 DPI one device-independent unit is one pixel.
			var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)chartUC1.RenderSize.Width, (int)chartUC1.RenderSize.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
			bitmap.Render(chartUC1);
			if (width > 0)
			{
				LayOutChart(screenSize, legendWidth);
			}
			return bitmap;
		}

		/// <summary>
		/// Measure and Arrange force a layout pass at the given size right away, so RenderSize is
		/// current when CreateBitmap renders; MaxWidth is set before them so the measure pass uses
		/// the new legend width.
		/// </summary>
		private void LayOutChart(System.Windows.Size size, double legendWidth)
		{
			if (chartEngine.Legend != null)
			{
				chartEngine.Legend.MaxWidth = legendWidth;
			}
			chartUC1.Measure(size);
			chartUC1.Arrange(new System.Windows.Rect(size));
		}

		private void resolutionDropDownButton_Opened(object sender, System.Windows.RoutedEventArgs e)
		{
			// Clearing the selection each time the drop-down opens lets the same resolution be
			// picked again, because SelectionChanged fires only when the selection changes.
			if (sender is Xceed.Wpf.Toolkit.DropDownButton)
			{
				((System.Windows.Controls.ListBox)((Xceed.Wpf.Toolkit.DropDownButton)sender).DropDownContent).SelectedItem = null;
			}
		}

		private void resolutionListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			var listBox = sender as System.Windows.Controls.ListBox;
			// Clearing the selection in resolutionDropDownButton_Opened also raises this event
			// with no selected item, and that case is skipped here.
			if (listBox.SelectedItem != null)
			{
				chartEngine.Resolution = listBox.SelectedItem.ToString();
				System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() + ": Resolution:" + chartEngine.Resolution);
				// The legend width grows with the resolution: 200, 300 or 600 pixels, and 200 for
				// any other string.
				int width = 0;
				switch (chartEngine.Resolution)
				{
					case "480x360":
						width = 200;
						break;
					case "800x600":
						width = 300;
						break;
					case "1600x1200":
						width = 600;
						break;
					default:
						width = 200;
						break;
				}
				var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
				{
					Filter = "JPEG File|*.jpg;*.jpeg;*.jfif;*.jpe;*.jif;*.jfi;*.jfifJPEG",
					Title = "Save Screenshot"
				};
				saveFileDialog.ShowDialog();
				// A cancelled dialog leaves FileName empty, and then nothing is saved.
				if (saveFileDialog.FileName != "")
				{
					System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString() + ": FileName:" + saveFileDialog.FileName);
					System.Windows.Media.Imaging.JpegBitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
					// CreateBitmap lays the chart out at the chosen resolution and restores the
					// screen layout before the file is opened.
					encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(CreateBitmap(width)));
					// File.Create replaces any existing file with that name.
					using (System.IO.Stream stream = System.IO.File.Create(saveFileDialog.FileName))
					{
						encoder.Save(stream);
						stream.Close();
					}
				}
			}
		}

		/// <summary>
		/// Invoking an empty delegate at ApplicationIdle priority blocks until the dispatcher has
		/// finished all higher-priority work, including pending layout and rendering, so changes
		/// made before the call have been processed when it returns.
		/// </summary>
		public static void Refresh(System.Windows.DependencyObject obj)
		{
			obj.Dispatcher.Invoke(delegate { }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
		}

		/// <summary>
		/// The Screenshot button is made hit-test invisible during the capture and restored
		/// afterwards, also when the capture or the clipboard fails.
		/// </summary>
		public void MakeScreenshotToClipboard(object sender, EventArgs e)
		{
			foreach (var child in chartUC1.FirstPanel.Children)
			{
				if (child is System.Windows.Controls.Button)
				{
					if ((child as System.Windows.Controls.Button).Content == "Screenshot")
					{
						(child as System.Windows.Controls.Button).IsHitTestVisible = false;
					}
				}
			}
			// This lets the hit-test change take effect before the capture.
			Refresh(chartUC1.FirstPanel);
			try
			{
				// Width 0 captures the chart at its current on-screen size and layout, without
				// laying it out again.
				System.Windows.Media.Imaging.RenderTargetBitmap renderTargetBitmap = CreateBitmap(0);
				System.Threading.Thread.Sleep(100);
				System.Windows.Clipboard.SetImage(renderTargetBitmap);
				System.Threading.Thread.Sleep(100);
			}
			finally
			{
				Refresh(chartUC1.FirstPanel);
				foreach (var child in chartUC1.FirstPanel.Children)
				{
					if (child is System.Windows.Controls.Button)
					{
						if ((child as System.Windows.Controls.Button).Content == "Screenshot")
						{
							(child as System.Windows.Controls.Button).IsHitTestVisible = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// The handler hit-tests the viewport at the pointer and shows ContentBorder for the first
		/// bubble whose visual or label was hit. If the pointer is over the viewport but no bubble
		/// is hit, the tooltip keeps its last position and visibility.
		/// </summary>
		private void chartUC1_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			System.Windows.Point p = e.GetPosition(chartEngine.Viewport3D);
			System.Windows.Media.HitTestResult result = System.Windows.Media.VisualTreeHelper.HitTest(chartEngine.Viewport3D, p);
			if (chartEngine.Viewport3D.Viewport.IsMouseDirectlyOver)
			{
				foreach (Bubble bubble in chartEngine.BubbleList)
				{
					if (result.VisualHit == bubble.VisualObj || result.VisualHit == bubble.Label)
					{
						System.Windows.Media.RenderOptions.SetEdgeMode(chartUC1, System.Windows.Media.EdgeMode.Aliased);
						chartUC1.TitleText.Text = bubble.No.ToString() + ". " + bubble.Name;
						// The tooltip sits 3 units right of and 28 units above the pointer: a
						// pointer at (100, 50) puts it at (103, 22), in viewport coordinates.
						System.Windows.Controls.Canvas.SetLeft(chartUC1.ContentBorder, (int)p.X + 3);
						System.Windows.Controls.Canvas.SetTop(chartUC1.ContentBorder, (int)p.Y - 28);
						chartUC1.ContentBorder.Visibility = System.Windows.Visibility.Visible;
						System.Windows.Media.RenderOptions.SetEdgeMode(chartUC1, System.Windows.Media.EdgeMode.Unspecified);
						break;
					}
				}
			}
			else
			{
				chartUC1.ContentBorder.Visibility = System.Windows.Visibility.Hidden;
			}
			// Marking the event handled stops the routed MouseMove from reaching handlers further
			// up that do not ask for handled events.
			e.Handled = true;
		}
	}
}
