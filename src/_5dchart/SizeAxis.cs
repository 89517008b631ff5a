namespace _5dchart
{
    public enum SizeAxisType { Radius, Volume }

    /// <summary>
    /// How a bubble's size value becomes its size in the scene. It is never drawn.
    /// </summary>
    public class SizeAxis
    {
        public string AxisName;
        public double Scale;
        public SizeAxisType Type;
    }
}
