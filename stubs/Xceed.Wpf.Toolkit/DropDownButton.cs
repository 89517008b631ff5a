// A plain stand-in for the Extended.Wpf.Toolkit package (assembly Xceed.Wpf.Toolkit), which is not
// served here: only the members the 5D chart calls. It opens no drop-down. The real package takes
// its place where it can be had.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DropDownButton : ContentControl
    {
        public object DropDownContent { get; set; }

        // The stand-in never opens, so it never raises this event.
        public event RoutedEventHandler Opened { add { } remove { } }
    }
}
