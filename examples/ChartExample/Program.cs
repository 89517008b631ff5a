/*
 * Configures the chart control property by property in Main, fills its bubble table through the
 * Bubble helper, then calls CreateChart before hosting the control in a form. Every setting and
 * bubble is in place before CreateChart runs, and the form's title reads plane_resulting_equation
 * only after that call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Media;
using _5dchart;

namespace ChartExample
{
    // Hosts the 5D chart with three bubbles, its own camera, the XZ pane and the regression plane,
    // whose equation is the window's title. It builds anywhere, and runs where WPF does.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var chart = new ParentUC { Dock = DockStyle.Fill, background_color = Colors.White };
            // One shared list of tick marks at 0, 5 and 10, each paired with its label, is given
            // to all three axes, which each run to a maximum of 10.
            var marks = new List<Tuple<double, string>> { Tuple.Create(0.0, "0"), Tuple.Create(5.0, "5"), Tuple.Create(10.0, "10") };
            chart.x_axis_name = "X"; chart.x_axis_max = 10; chart.x_axis_length_factor = 1; chart.x_scale_marks = marks;
            chart.y_axis_name = "Y"; chart.y_axis_max = 10; chart.y_axis_length_factor = 1; chart.y_scale_marks = marks;
            chart.z_axis_name = "Z"; chart.z_axis_max = 10; chart.z_axis_length_factor = 1; chart.z_scale_marks = marks;
            chart.x_axis_color = chart.y_axis_color = chart.z_axis_color = Colors.Gray;
            chart.x_axis_text_color = chart.y_axis_text_color = chart.z_axis_text_color = Colors.Black;
            chart.x_axis_text_size = chart.y_axis_text_size = chart.z_axis_text_size = 1;
            chart.x_show_axis_name = chart.y_show_axis_name = chart.z_show_axis_name = true;
            chart.x_show_unit_marks = chart.y_show_unit_marks = chart.z_show_unit_marks = true;
            chart.x_show_unit_labels = chart.y_show_unit_labels = chart.z_show_unit_labels = true;
            // The camera sits at (260, 160, 200) and looks toward (50, 40, 50), with Y as up.
            chart.camera_x = 260; chart.camera_y = 160; chart.camera_z = 200; chart.camera_fov = 35;
            chart.camera_lookat_x = 50; chart.camera_lookat_y = 40; chart.camera_lookat_z = 50; chart.camera_updirection_y = 1;
            chart.xz_pane = 1;
            chart.show_plane = true; chart.plane_cell_size = 1; chart.plane_cell_minor_major = 5; chart.plane_length = 10; chart.plane_width = 10;
            chart.plane_color = Colors.Goldenrod;
            // The fifth dimension, bubble size, is read as a radius with scale 1.
            chart.s_name = "Size"; chart.s_scale = 1; chart.s_type = (int)SizeAxisType.Radius;
            chart.show_legend = chart.legend_colors = chart.legend_numbers = true;
            // In evaluation mode the legend's background is black, so its text is white.
            chart.legend_text_color = Colors.White; chart.legend_text_size = 1;
            // Each bubble gets X, Y, Z and size: Alpha is at (2, 3, 4) with size 4.
            chart.bubbles_full_table.Add(Bubble(1, "Alpha", 2, 3, 4, 4, Colors.OrangeRed, BubbleType.Sphere));
            chart.bubbles_full_table.Add(Bubble(2, "Beta", 6, 7, 2, 6, Colors.SeaGreen, BubbleType.Cube));
            chart.bubbles_full_table.Add(Bubble(3, "Gamma", 8, 2, 7, 3, Colors.SteelBlue, BubbleType.Sphere));
            // Called after all axis, plane and legend settings and every bubble have been set.
            chart.CreateChart();

            // The title is read only after CreateChart, so it includes whatever that call left in
            // plane_resulting_equation.
            var form = new Form { Text = "5D chart: " + chart.plane_resulting_equation, ClientSize = new System.Drawing.Size(800, 600) };
            form.Controls.Add(chart);
            Application.Run(form);
        }

        /// <summary>
        /// Shared style for every bubble: its name as the label, 0.8 opacity, and its XY projection
        /// with a line. b_s_f holds the size as text from ToString, which uses the current culture.
        /// </summary>
        static BubblesFullTable Bubble(int number, string name, double x, double y, double z, double s, Color color, BubbleType type)
        {
            return new BubblesFullTable
            {
                b_number = number, b_name = name, b_x = x, b_y = y, b_z = z, b_s = s, b_s_f = s.ToString(),
                b_color = color, b_type = (int)type, b_show_label = (int)BubbleLabelType.Name, b_opacity = 0.8,
                b_label_color = Colors.Black, b_label_text_size = 1,
                b_xy_projection = 1, b_xy_line = true
            };
        }
    }
}
