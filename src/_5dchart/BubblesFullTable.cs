/*
 * Holds one bubble's settings as a flat record. The field types match the Bubble constructor's
 * inputs: position, size and size text, colours, opacity, label settings, projection factors,
 * thickness levels and line flags. The body type and label kind are kept as plain integers rather
 * than enums.
 */
using System.Windows.Media;

namespace _5dchart
{
    public class BubblesFullTable
    {
        public int b_number;
        public string b_name;
        public double b_x;
        public double b_y;
        public double b_z;
        public double b_s;
        public string b_s_f;
        public Color b_color;
        public int b_type;
        public int b_show_label;
        public double b_opacity;
        public Color b_label_color;
        public double b_label_text_size;
        public double b_xy_projection;
        public double b_xz_projection;
        public double b_yz_projection;
        public int b_xy_fat;
        public int b_xz_fat;
        public int b_yz_fat;
        public bool b_xy_line;
        public bool b_xz_line;
        public bool b_yz_line;
        public bool b_xy_line_projection;
        public bool b_xz_line_projection;
        public bool b_yz_line_projection;
    }
}
