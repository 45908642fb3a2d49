/*
 * Builds the training input V from a subset of mesh vertices: those with the largest normal
 * differences, plus a seeded random sample of lower-difference vertices mixed in. Vertices,
 * NormalDifferences and _Border are read here but not filled. Setting FilterPercentage or
 * MixingPercentage rebuilds V, Border and Interior through UpdateV. That rebuild also refills
 * _selected, which maps original vertex indices to positions in V for InputsFilter and IsInV.
 */
using System;
using System.Collections.Generic;
using Tools;
using System.Linq;

namespace SOMS
{
    public class Raw3DFilteredDifferenceTrainData : TrainData
    {
        public Raw3DFilteredDifferenceTrainData() { }
        /// <summary>
        /// Original vertices for this dataset
        /// </summary>
        public double[][] Vertices;
        /// <summary>
        /// Normal differences for prefetched faces
        /// </summary>
        public double[] NormalDifferences;
        /// <summary>
        /// Total permutation of the indices to V
        /// </summary>
        public int[] Permutation;
        /// <summary>
        /// Original vertex indices treated as border; UpdateV puts each selected vertex into Border
        /// or Interior by membership here.
        /// </summary>
        public HashSet<int> _Border;

        /// <summary>
        /// Filter parameter
        /// </summary>
        private double _FilterPercentage;
        public double FilterPercentage {
            get
            {
                return _FilterPercentage;
            }
            set
            {
                _FilterPercentage = value;
                // Either setter rebuilds V at once, so Vertices and NormalDifferences should
                // already be set; with no vertices, UpdateV returns and V stays as it was.
                UpdateV();
                NotifyPropertyChanged("V");
            }
        }

        private double _MixingPercentage;
        public double MixingPercentage
        {
            get
            {
                return _MixingPercentage;
            }
            set
            {
                _MixingPercentage = value;
                UpdateV();
                NotifyPropertyChanged("V");
            }
        }

        public void UpdateV()
        {
            if (Vertices == null || Vertices.Length == 0)
                return;
            _selected.Clear();
            List<double[]> newV = new List<double[]>();
            // The shuffle uses fixed seed 0 and is rebuilt only when the vertex count changes, so
            // the same vertices are mixed in on every update.
            if(Permutation == null || Permutation.Length != Vertices.Length)
            {
                Random rnd = new Random(0);
                Permutation = new int[Vertices.Length];
                for(int i = 0; i < Permutation.Length; i++)
                    Permutation[i] = i;
                for (int i = 0; i < Permutation.Length-1; i++)
                {
                    int k = rnd.Next(i, Permutation.Length);
                    int tmp = Permutation[i];
                    Permutation[i] = Permutation[k];
                    Permutation[k] = tmp;
                }
            }

            List<int> perm = new List<int>();
            List<int> borderIndices = new List<int>();
            List<int> interiorIndices = new List<int>();

            for (int i = 0; i < Vertices.Length; i++)
                perm.Add(i);
            perm.Sort(new DifferenceComparer(this));
            // Keeps the tail of the ascending sort, the highest differences. With 10 vertices and
            // FilterPercentage 0.3, cnt is floor(7.0)=7, so positions 7 to 9 are kept. With
            // FilterPercentage 0, cnt clamps to 9, so at least one vertex is kept.
            int cnt = (int)Math.Floor(perm.Count * (1 - FilterPercentage));
            if (cnt < 0) cnt = 0;
            if (cnt >= perm.Count) cnt = perm.Count - 1;
            double limit = NormalDifferences[perm[cnt]];
            for (int i = cnt; i < perm.Count; i++)
            {
                if (_Border.Contains(perm[i]))
                    borderIndices.Add(newV.Count);
                else
                    interiorIndices.Add(newV.Count);
                // Border and Interior hold positions in the new V, not original vertex indices.
                _selected[perm[i]] = newV.Count;
                newV.Add(Vertices[perm[i]]);
            }

            // Mixing is relative to the kept count: 3 kept with MixingPercentage 0.5 gives
            // ceil(1.5)=2 extra vertices, taken in shuffled order from those strictly below limit.
            int tomix = (int)Math.Ceiling(newV.Count * _MixingPercentage);

            for (int i = 0; i < Permutation.Length && tomix > 0; i++)
                if (NormalDifferences[Permutation[i]] < limit)
                {
                    if (_Border.Contains(Permutation[i]))
                        borderIndices.Add(newV.Count);
                    else
                        interiorIndices.Add(newV.Count);
                    _selected[Permutation[i]] = newV.Count;
                    newV.Add(Vertices[Permutation[i]]);
                    tomix--;
                }
            Border = borderIndices.ToArray();
            Interior = interiorIndices.ToArray();
            V = newV.ToArray();
        }

        private Dictionary<int, int> _selected = new Dictionary<int, int>();

        /// <summary>
        /// Vertices not selected in the last UpdateV are dropped.
        /// </summary>
        public int[] InputsFilter(int[] inputs)
        {
            return inputs.Where(i => _selected.ContainsKey(i)).Select(idx => _selected[idx]).ToArray();
        }

        public bool IsInV(int vertexIndex)
        {
            return _selected.ContainsKey(vertexIndex);
        }

        /// <summary>
        /// Original triangles for this dataset
        /// </summary>
        internal List<Triangle> originalTriangles;

        /// <summary>
        /// Reads the unfiltered Vertices, so it also works for triangles whose vertices were
        /// filtered out of V.
        /// </summary>
        public double[][] OriginalTriangleToInputVectors(int triangle)
        {
            return new double[][] { Vertices[originalTriangles[triangle].Index1],
                Vertices[originalTriangles[triangle].Index2], Vertices[originalTriangles[triangle].Index3] };
        }

        private class DifferenceComparer : IComparer<int>
        {
            private Raw3DFilteredDifferenceTrainData _tdata;
            public DifferenceComparer(Raw3DFilteredDifferenceTrainData trainData)
            {
                _tdata = trainData;
            }

            /// <summary>
            /// Equal differences compare as 0, and List.Sort is not stable, so their order after
            /// sorting is not fixed.
            /// </summary>
            public int Compare(int x, int y)
            {
                return _tdata.NormalDifferences[x] < _tdata.NormalDifferences[y] ? -1 : _tdata.NormalDifferences[x] > _tdata.NormalDifferences[y] ? 1 : 0;
            }
        }
    }
}
