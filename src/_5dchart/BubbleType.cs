namespace _5dchart
{
    // ChartEngine.isIntersected reads the raw b_type and takes 1 as a sphere.
    public enum BubbleType { Sphere = 1, Cube }

    public enum BubbleLabelType { None, Number, Name, Size }
}
