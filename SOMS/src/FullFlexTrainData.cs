using System.Collections.Generic;
using Tools;
using System.Linq;

namespace SOMS
{
    /// <summary>
    /// Represents a flexible dataset where individual inputs can be arbitrary.
    /// </summary>
    public class FullFlexTrainData : TrainData
    {
        /// <summary>
        /// Number of flex dimensions
        /// </summary>
        private int flexDimensions;
        /// <summary>
        /// Number of flex dimensions
        /// </summary>
        public int Dimensions
        {
            get => flexDimensions;
            protected set => flexDimensions = value;
        }

        /// <summary>
        /// Names of dimensions - METADATA
        /// </summary>
        private string[] dimensionNames;
        /// <summary>
        /// Names of dimensions - METADATA
        /// </summary>
        public string[] DimensionNames
        {
            get => dimensionNames; protected set => dimensionNames = value;
        }

        public HashSet<int> _Border;
        private Dictionary<int,int> _selected = new Dictionary<int, int>();

        public FullFlexTrainData()
        {
            Dimensions = 0;
            _Border = new HashSet<int>();
        }

        public void SetDimensions(string[] ADimensionNames)
        {
            Dimensions = ADimensionNames.Length;
            DimensionNames = ADimensionNames;
        }

        internal int _Triangles = 0;
        internal string _debug;

        public int[] InputsFilter(int[] inputs)
        {
            // Indices that are not selected are dropped, and the survivors are mapped to their
            // positions in V. This stays empty unless _selected is filled.
            return inputs.Where(i => _selected.ContainsKey(i)).Select(idx => _selected[idx]).ToArray();
        }

        public bool IsInV(int vertexIndex)
        {
            return _selected.ContainsKey(vertexIndex);
        }
    }
}
