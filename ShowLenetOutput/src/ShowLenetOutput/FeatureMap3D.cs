namespace ShowLenetOutput
{
    /// <summary>
    /// One feature map of one sample in a 3D layer: Side³ values in 0..1, indexed [y, z, depth],
    /// with the sample's name and index, its expected label and the network's output.
    /// </summary>
    public class FeatureMap3D
    {
        public string Name { get; set; }
        public int Image { get; set; }
        /// <summary>
        /// Expected label of the sample.
        /// </summary>
        public int Label { get; set; }
        /// <summary>
        /// The network's output for the sample.
        /// </summary>
        public int Y { get; set; }
        public int Side { get; set; }
        public double SideSize { get; set; }
        public double[,,] Values { get; set; }
        public int FeatureMap { get; set; }

        /// <summary>
        /// View rotation in degrees, set by dragging the mouse over the drawing.
        /// </summary>
        public float rotX, rotY;

        public override string ToString()
        {
            return "Feature map " + FeatureMap;
        }
    }
}
