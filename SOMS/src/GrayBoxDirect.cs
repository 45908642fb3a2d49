using System;
using System.Collections.Generic;
using System.Linq;
using Tools;

namespace SOMS
{
    public class GrayBoxDirect : GrayBox
    {
        /// <summary>
        /// Holds the value indicating whether it is clusterized or not
        /// </summary>
        private bool clustered;
        /// <summary>
        /// Holds the value indicating whether it is clusterized or not
        /// </summary>
        public bool Clustered
        {
            get => clustered;
            set => clustered = value;
        }

        /// <summary>
        /// The common square representant for the unit cube
        /// </summary>
        internal int[] classes;

        public GrayBoxDirect()
        {
            MinClusters = -1;
            AutoStop = true;
            Clustered = false;
        }

        /// <summary>
        /// GrayBox classifier - direct input version.
        /// </summary>
        /// <param name="trainData">Training dataset</param>
        /// <param name="model">VRML Model - the TriangleToInput must be set.</param>
        /// <param name="middle">Middle value of the neural classifier</param>
        /// <param name="clusterize">FOR FUTURE USE - not tested - True if we want to remove a few classes.</param>
        public void PrepareDirect(FullFlexTrainData trainData, VRMLFaceModel model, double middle, bool clusterize)
        {
            Dictionary<Point3d, DirectCube> res = new Dictionary<Point3d, DirectCube>();
            // This is the cell size for the unpadded interior of the grid. For example, with Side
            // 12 and Padding 1, cellSize is 0.1.
            double cellSize = 1.0 / (Side - Padding * 2);
            for(int ti = 0; ti < model.Triangles.Count; ti++)
            {
                var v1 = model.Vertices[model.Triangles[ti].Index1];
                var v2 = model.Vertices[model.Triangles[ti].Index2];
                var v3 = model.Vertices[model.Triangles[ti].Index3];

                // The cross-product magnitude is twice the triangle area. Dividing by 3 spreads
                // one share across each vertex, so every vertex gets 2/3 of the area. Only the
                // relative weights matter.
                var areaHalf = (v2-v1).CrossProduct(v3 - v1).Size();
                var area = areaHalf / 3;

                foreach(double[] v in trainData.TriangleToInputs(ti).Select(vi => trainData.V[vi]))
                {
                    // Each coordinate is mapped to a padded voxel and clamped into [0, Side-1], so
                    // values outside the unit range land in border voxels.
                    int x = Padding + (int)Math.Floor(v[0] / cellSize);
                    int y = Padding + (int)Math.Floor(v[1] / cellSize);
                    int z = Padding + (int)Math.Floor(v[2] / cellSize);
                    if (x >= Side)
                        x = Side - 1;
                    if (y >= Side)
                        y = Side - 1;
                    if (z >= Side)
                        z = Side - 1;
                    if (x < 0)
                        x = 0;
                    if (y < 0)
                        y = 0;
                    if (z < 0)
                        z = 0;
                    Point3d p = new Point3d()
                    {
                        X = x,
                        Y = y,
                        Z = z,
                    };
                    if (!res.ContainsKey(p))
                    {
                        res[p] = new DirectCube()
                        {
                            Representant = new double[trainData.Dimensions],
                            Index = -1,
                        };
                    }
                    // DirectCube is a struct, so the copy must be written back. Its Representant
                    // array is shared, so the sums already accumulate in place.
                    var toChange = res[p];
                    toChange.weight += area;
                    for(int i = 0; i < trainData.Dimensions;i++)
                        toChange.Representant[i] += v[i]*area;
                    res[p] = toChange;
                }
                    
            }
            // Class 0 is reserved for empty voxels, so there is one class per voxel plus one.
            Classes = res.Keys.Count + 1;

            Clustered = clusterize;
            if (clusterize)
                Clusterize(res);


            Representants = new double[Classes][];
            Representants[0] = new double[trainData.Dimensions];
            // Empty voxels get the value opposite to the side of middle: 0 when middle is above
            // 0.5, otherwise 1.
            double mid = middle > 0.5 ? 0 : 1;
            for (int i = 0; i < trainData.Dimensions; i++)
                Representants[0][i] = mid;
            
            for(int x = 0; x < Side; x++)
                for(int y = 0; y < Side; y++)
                    for(int z = 0; z < Side; z++)
                        BoxClass[x, y, z] = 0;
            int si = 0;
            foreach(var i in res)
            {
                si++;
                // After Clusterize, voxels use the cluster index. Otherwise they are numbered 1..n
                // in dictionary enumeration order.
                int index = i.Value.Index >= 0 ? i.Value.Index : si;
                Representants[index] = i.Value.Representant;
                // After Clusterize, several voxels share the same array with weight 1, so the
                // division leaves it unchanged. Note that the division is still performed once per
                // voxel.
                for (int d = 0; d < trainData.Dimensions; d++)
                    Representants[index][d] /= i.Value.weight;

                BoxClass[i.Key.X, i.Key.Y, i.Key.Z] = index;
            }
            CalculateGrayFromRepresentants(middle);
            // The gray values are inverted after computation, and BoxGray is rounded to 4
            // decimals.
            for (int i = 0; i < GrayValues.Length; i++)
                GrayValues[i] = 1 - GrayValues[i];

            for (int i = 0; i < BoxGray.Length; i++)
                BoxGray[i] = (Math.Round(1.0 - BoxGray[i], 4));
        }

        /// <summary>
        /// Holds the number of classes
        /// </summary>
        private int classes_;
        /// <summary>
        /// number of classes
        /// </summary>
        public int Classes
        {
            get { return classes_; }
            set { classes_ = value; }
        }

        /// <summary>
        /// Minimum number of cluster for the Clusterize algorithm - can be used to control the power of the algorithm
        /// </summary>
        private int minClusters;
        /// <summary>
        /// Minimum number of cluster for the Clusterize algorithm - can be used to control the power of the algorithm
        /// </summary>
        public int MinClusters
        {
            get { return minClusters; }
            set { minClusters = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the algorithm controls how much the clusters are unioned (not controlling would lead to all-grey SOMs).
        /// </summary>
        /// <value>
        ///   <c>true</c> if auto stop; otherwise, <c>false</c>.
        /// </value>
        public bool AutoStop
        {
            get { return autoStop; }
            set { autoStop = value; }
        }

        /// <summary>
        /// holds the value indicating whether the algorithm controls how much the clusters are unioned (not controlling would lead to all-grey SOMs).
        /// </summary>
        private bool autoStop;

        internal struct Point3d
        {
            private int x;
            public int X
            {
                get => x;
                set => x = value;
            }
            private int y;
            public int Y
            {
                get => y;
                set => y = value;
            }
            public int Z
            {
                get => z;
                set => z = value;
            }
            private int z;
        }

        internal class cluster
        {
            public double[] Representant
            {
                get => inppos[0];
            }
            /// <summary>
            /// Holds all the positions of combined elements
            /// </summary>
            internal List<double[]> inppos = new List<double[]>();
            /// <summary>
            /// Holds all the positions of combined elements
            /// </summary>
            internal List<Point3d> members = new List<Point3d>();
            /// <summary>
            /// Holds all the positions of combined elements
            /// </summary>
            internal List<double> weights = new List<double>();
            /// <summary>
            /// Sum of all the elements of weights
            /// </summary>
            internal double sumW = 0;

            /// <summary>
            /// Intra cluster distance after merge operations
            /// </summary>
            internal double intraClusterDist = 0;

            /// <summary>
            /// Merge two clusters together
            /// </summary>
            /// <param name="c">the other cluster</param>
            /// <param name="f">metric function</param>
            internal void combine(cluster c, MetricFunction f)
            {
                var dist = distance(c, f);
                if (inppos.Count == 1)
                    inppos.Add(inppos[0]);
                inppos.AddRange(c.inppos);
                members.AddRange(c.members);
                weights.AddRange(c.weights);

                if (intraClusterDist == 0)
                {
                    intraClusterDist = dist;
                }
                if (c.intraClusterDist == 0)
                {
                    c.intraClusterDist = dist;
                }

                double cf = sumW / (sumW + c.sumW);

                double intra2 = cf * intraClusterDist + (1 - cf) * c.intraClusterDist;
                intraClusterDist = intra2;

                double totW = sumW + c.sumW;
                if (totW < 0.0000001)
                    totW = 1;
                for (int i = 0; i < inppos[0].Length; i++)
                    inppos[0][i] = (inppos[0][i] * sumW + c.inppos[0][i] * c.sumW) / totW;
                sumW = sumW + c.sumW;
            }

            internal double distance(cluster c, MetricFunction f)
            {
                return f(inppos[0], c.inppos[0]);
            }
        }

        internal void Clusterize(Dictionary<Point3d, DirectCube> cubes)
        {
            MetricFunction f = new MetricFunction(TrainData.DefaultMetric);
            var fnd = new List<cluster>();
            foreach (var d in cubes)
            {
                cluster c = new cluster();
                // The weighted sums are divided into a new array, so the cubes' own sums stay
                // untouched until they are replaced below.
                double[] val = new double[d.Value.Representant.Length];
                for (int i = 0; i < d.Value.Representant.Length; i++)
                    val[i] = d.Value.Representant[i] / d.Value.weight;
                c.inppos.Add(val);
                c.members.Add(d.Key);
                c.weights.Add(d.Value.weight);
                c.sumW = c.weights[0];
                fnd.Add(c);
            }

            double best = double.MaxValue;
            int rei = 0;
            int rej = 1;
            int cl = MinClusters;
            // A negative MinClusters means roughly the square root of the voxel count. For
            // example, 99 voxels give 10.
            if (cl < 0)
                cl = (int)Math.Sqrt(cubes.Keys.Count+1);

            // This is an upper-triangle distance cache, and only entries with i<j are read. After
            // a merge, only the rows and columns for rei and rej are refreshed.
            double[,] d2 = new double[fnd.Count, fnd.Count];
            for(int i = 0; i < fnd.Count; i++)
                for(int j = i+1; j < fnd.Count; j++)
                    d2[i,j] = fnd[i].distance(fnd[j], f);

            while (fnd.Count > cl)
            {
                best = double.MaxValue;
                // find best two strongest
                for (int i = 0; i < fnd.Count; i++)
                    for (int j = i + 1; j < fnd.Count; j++)
                    {
                        double d = d2[i,j];
                        if (d < best)
                        {
                            if (AutoStop && fnd[i].intraClusterDist > 0)
                                if (d > fnd[i].intraClusterDist + fnd[j].intraClusterDist)
                                    continue;
                            best = d;
                            rei = i;
                            rej = j;
                        }
                    }
                if (best == double.MaxValue)
                {
                    break;
                }
                fnd[rei].combine(fnd[rej], f);
                fnd[rej] = fnd[fnd.Count - 1];
                fnd.RemoveAt(fnd.Count - 1);
                for(int i = 0; i < fnd.Count; i++)
                {
                    if (i < rei)
                        d2[i, rei] = fnd[i].distance(fnd[rei], f);
                    else if (i > rei)
                        d2[rei, i] = fnd[rei].distance(fnd[i], f);
                    // When rej was the last index, nothing was moved into it, so there is no row
                    // to refresh.
                    if (rej < fnd.Count)
                    {
                        if (i < rej)
                            d2[i, rej] = fnd[i].distance(fnd[rej], f);
                        else if (i > rej)
                            d2[rej, i] = fnd[rej].distance(fnd[i], f);
                    }
                }
            }
            Clusters = fnd;
            Classes = fnd.Count + 1;
            for (int i = 0; i < fnd.Count; i++)
            {
                var c = fnd[i];
                foreach (var j in c.members)
                {
                    // Every member voxel is replaced by its cluster centroid with weight 1 and a
                    // 1-based index, leaving 0 for empty voxels.
                    cubes[j] = new DirectCube()
                    {
                        Representant = c.inppos[0],
                        weight = 1,
                        Index = i+1
                    };
                }
            }
        }

        internal struct DirectCube 
        { 
            public double[] Representant;
            public double weight;
            public int Index;
        }

        /// <summary>
        /// Clusters found by the Clusterize algorithm
        /// </summary>
        internal List<cluster> Clusters
        {
            get { return clusters; }
            set { clusters = value; }
        }
        private List<cluster> clusters;
    }
}
