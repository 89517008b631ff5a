/*
 * Empty subclass of the toolkit's billboard text; it adds no members.
 */
using HelixToolkit.Wpf;

namespace _5dchart
{
    public class MyBillboardTextVisual3D : BillboardTextVisual3D
    {
    }
}
