/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Chart5D
{
    /// <summary>
    /// ChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class ChartUC : UserControl
    {
        public ChartUC()
        {
            InitializeComponent();
        }
    }
}
