/*
 * Empty subclass of the toolkit's sorting visual; it adds no members.
 */
using HelixToolkit.Wpf;

namespace _5dchart
{
    public class MySortingVisual3D : SortingVisual3D
    {
    }
}
