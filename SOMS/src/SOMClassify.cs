using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SOMS
{
    /// <summary>
    /// Classify a SOM according to classes in a data set.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SOMClassify
    {
        /// <summary>
        /// Result of class assignments - for all neurons
        /// </summary>
        private int[,] classes;
        /// <summary>
        /// Size X - to avoid calls
        /// </summary>
        private int sizeX;
        /// <summary>
        /// Size Y - to avoid calls
        /// </summary>
        private int sizeY;

        /// <summary>
        /// Holds the SOM that is supposed to be classified
        /// </summary>
        private BasicSOM som;
        /// <summary>
        /// SOM that is supposed to be classified
        /// </summary>
        [Browsable(false)]
        public BasicSOM SOM
        {
            get { return som; }
            set { som = value; }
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

        /// <summary>
        /// Holds the clusters found by AutoClassify
        /// </summary>
        private List<cluster> representants;
        /// <summary>
        /// Clusters found by AutoClassify
        /// </summary>
        public List<cluster> Representants
        {
            get { return representants; }
            set { representants = value; }
        }


        /// <summary>
        /// Cluster stored as weighted point.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class cluster
        {
            public double[] Representant
            {
                // Valid only after at least one element has been added; combine overwrites this
                // array in place with the weighted mean.
                get => inppos[0];
            }
            /// <summary>
            /// Holds all the positions of combined elements
            /// </summary>
            internal List<double[]> inppos = new List<double[]>();
            /// <summary>
            /// Holds all the positions of combined elements
            /// </summary>
            internal List<System.Drawing.Point> members = new List<System.Drawing.Point>();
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
                var dist = distance(c,f);
                // On the first merge the representant is duplicated, so inppos[0] becomes the
                // running mean while the original position stays in slot 1. Without this, the
                // averaging below would overwrite the only copy of the original point.
                if (inppos.Count == 1)
                    inppos.Add(inppos[0]);
                inppos.AddRange(c.inppos);
                members.AddRange(c.members);
                weights.AddRange(c.weights);

                // A singleton has no spread yet, so the distance to its first partner is used as
                // its intra-cluster distance. This lets AutoStop compare later merges against a
                // non-zero value.
                if (intraClusterDist == 0)
                {
                    intraClusterDist = dist;
                }
                if(c.intraClusterDist == 0)
                {
                    c.intraClusterDist = dist;
                }

                // This is the weight share of this cluster. For example, with sumW 3 and c.sumW 1,
                // cf is 0.75 and the new intra distance is 0.75*own + 0.25*other. If both weights
                // are zero, the division yields NaN.
                double cf = sumW / (sumW + c.sumW);

                double intra2 = cf * intraClusterDist + (1 - cf) * c.intraClusterDist;

                intraClusterDist = intra2;

                double totW = sumW + c.sumW;
                // This guards the centroid division against a near-zero total weight. In that case
                // the sum is used unnormalised.
                if (totW < 0.0000001)
                    totW = 1;
                // This is the weighted centroid. For example, weights 3 and 1 at positions 0 and 4
                // give 3.
                for (int i = 0; i < inppos[0].Length; i++)
                    inppos[0][i] = (inppos[0][i] * sumW + c.inppos[0][i] * c.sumW) / totW;
                sumW = sumW + c.sumW;
            }

            /// <summary>
            /// This distance is always measured between the current centroids, never between
            /// members.
            /// </summary>
            internal double distance(cluster c, MetricFunction f)
            {
                return f(inppos[0], c.inppos[0]);
            }
        }

        public SOMClassify(BasicSOM som)
        {
            this.SOM = som;
            this.MinClusters = 2;
            AutoStop = true;
        }
        public SOMClassify(BasicSOM som, double[][] classData)
        {
            SOM = som;
            this.MinClusters = 2;
            AutoStop = true;
            ClassifyFromData(classData);
        }

        // The algorithm works this way: every neuron that has been hit by an input becomes
        // a cluster weighted by the number of its hits. Then the clusters are iteratively
        // combined with each other until MinClusters are left or, with AutoStop, no pair is
        // close enough compared to the intra cluster distance. Finally, very light single-neuron
        // clusters are merged into their nearest neighbour.
        //
        // Distance between clusters is dependent on the metric function.
        //
        // The minClusters variable controls the the lower bound the classification algorithm will
        // go. This is important because small clusters can be noisy and not representative.

        public void AutoClassify()
        {
            // Without recorded hits there is nothing to cluster, so the previous classes are kept.
            if (SOM.LastHit == null)
                return;

            double[,] cls = new double[SOM.Width,SOM.Height];
            sizeX = SOM.Width;
            sizeY = SOM.Height;
            foreach (var de in SOM.LastHit)
		    {
                cls[de.Value.X,de.Value.Y] +=  1;
		    }
            // Every cell is divided by the input count, so each weight is the neuron's share of
            // the inputs, which the light-cluster threshold below compares with a tenth of an
            // even share.
            for(int i = 0; i < SOM.Width; i++)
                for(int j = 0; j < SOM.Height; j++)
                    cls[i,j] /= SOM.DefaultInput.V.Length;

            var fnd = new List<cluster>();
            for(int i=0;i<SOM.Width;i++)
                for(int j=0;j<SOM.Height;j++)
                {
                    // Neurons with no hits never form a cluster, so they stay class 0 in the map
                    // built below.
                    if (cls[i, j] < 0.000001)
                        continue;
                    cluster c = new cluster();
                    // A copy of the neuron weights: combine writes the centroid into inppos[0],
                    // which must not move the neuron itself.
                    c.inppos.Add((double[])SOM.W[i, j].Clone());
                    c.members.Add(new System.Drawing.Point(i,j));
                    c.weights.Add(cls[i,j]);
                    c.sumW += c.weights[0];
                    fnd.Add(c);
                }

            //cluster to minClusters - simple agglomeration
            double best = double.MaxValue;
            int rei = 0;
            int rej = 1;
            // This is a greedy closest-pair merge with O(n^2) distance evaluations per round,
            // recomputed each round.
            while (fnd.Count > MinClusters)
            {
                best = double.MaxValue;
                // find best two strongest
                for (int i = 0; i < fnd.Count; i++)
                    for (int j = i + 1; j < fnd.Count; j++)
                    {
                        double d = fnd[i].distance(fnd[j], SOM.DefaultInput.Metric);
                        if (d < best)
                        {
                            // With AutoStop, a pair farther apart than the sum of both intra
                            // distances is skipped. This is checked only once the first cluster
                            // has been merged. If every pair is skipped, best stays at MaxValue
                            // and the loop stops early.
                            if (AutoStop && fnd[i].intraClusterDist > 0)
                                if (d > fnd[i].intraClusterDist + fnd[j].intraClusterDist)
                                    continue;
                            best = d;
                            rei = i;
                            rej = j;
                        }
                    }
                if(best == double.MaxValue)
                {
                    break;
                }
                fnd[rei].combine(fnd[rej], SOM.DefaultInput.Metric);
                // The merged-away cluster is replaced by the last one and the tail is removed,
                // which is an O(1) removal that does not preserve order.
                fnd[rej] = fnd[fnd.Count - 1];
                fnd.RemoveAt(fnd.Count - 1);
            }

            // remove too low clusters
            for(int i = fnd.Count -1; i > 0; --i)
                if(fnd[i].inppos.Count == 1 && fnd[i].sumW < 0.1/(SOM.Width*SOM.Height))
                {
                    best = double.MaxValue;
                    // Only clusters with a lower index are searched, so the cluster at index 0,
                    // which has no candidate, is never folded.
                    for(int j = 0; j < i; ++j)
                    {
                        double d = fnd[i].distance(fnd[j], SOM.DefaultInput.Metric);
                        if(d < best)
                        {
                            best = d;
                            rei = j;
                        }
                    }
                    fnd[rei].combine(fnd[i], SOM.DefaultInput.Metric);
                    fnd[i] = fnd[fnd.Count - 1];
                    fnd.RemoveAt(fnd.Count - 1);

                }

            // Class indices are positions in this list, so any later reordering changes the map.
            Representants = fnd;

            // assigns class representants to the map 
            classes = new int[SOM.Width, SOM.Height];

            for (int i = 0; i < fnd.Count; i++)
            {
                // Neurons not belonging to any cluster share class 0 with the first cluster.
                foreach(var j in fnd[i].members)
                    classes[j.X, j.Y] = i;
            }

            Classes = fnd.Count;
        }

        /// <summary>
        /// Classify SOM from the dataset. Just finds the nearest neuron for each data in set. Used for cross-validation.
        /// </summary>
        /// <param name="data"></param>
        public void ClassifyFromData(double[][] data)
        {
            sizeX = SOM.Width;
            sizeY = SOM.Height;
            // This is a binary map: neurons hit by the data are 1 and all others are 0.
            Classes = 2;
            classes = new int[sizeX, sizeY];

            foreach (var d in data)
            {
                System.Drawing.Point dest;
                // An input that is already in LastHit reuses its recorded winner instead of a new
                // search.
                if (SOM.LastHit.ContainsKey(d))
                    dest = SOM.LastHit[d];
                else
                    dest = SOM.FindWinner(d,SOM.DefaultInput.Metric);
                classes[dest.X, dest.Y] = 1;
            }
        }

        /// <summary>
        /// Convert neuron to class representant
        /// </summary>
        /// <param name="neuronPos">Position of neuron in the layer</param>
        /// <returns>Class representant</returns>
        public int NeuronToClass(System.Drawing.Point neuronPos)
        {
            // Out-of-range positions map to class 0. Note that negative Y is not checked.
            if (neuronPos.X >= 0 && neuronPos.X < sizeX && neuronPos.Y < sizeY)
                return classes[neuronPos.X, neuronPos.Y];
            return 0;
        }


        /// <summary>
        /// Convert input to class representant
        /// </summary>
        /// <param name="input">Input vector to be converted. It finds the winner according to SOM.DefaultInput.</param>
        /// <returns>Number of class of the input</returns>
        public int InputVectorToClass(double[] input)
        {
            return NeuronToClass(SOM.FindWinner(input, SOM.DefaultInput.Metric));
        }

        /// <summary>
        /// Cluster-to-method estimates the efficiency of a SOM classifier against a metric classifier 
        /// - converts descreet elements to clusters and estimates the digression/efficiency using entropy.
        /// </summary>
        /// <param name="p">Input values to classify</param>
        /// <param name="p_2">Input values to classify - in the second SOM</param>
        /// <returns></returns>
        internal double CalcError(double[][] p, SOMClassify nowclass, double[][] p_2)
        {
            int[] classa = new int[p.Length]; // classes of input vector
            int[] classb = new int[p.Length];
            Dictionary<int,List<int>> cls = new Dictionary<int, List<int>>();
            for(int i = 0; i < p.Length; i++)
            {
                classa[i] = InputVectorToClass(p[i]);
                classb[i] = nowclass.InputVectorToClass(p_2[i]);
                if(!cls.ContainsKey(classa[i]))
                    cls[classa[i]] = new List<int>();
                cls[classa[i]].Add(i); // insert into the cluster
            }
            double ret = 0;
            foreach(var k in cls)
            {
                // mentioned entropy calculation
                var chn = new Dictionary<int, int>();
                // chnums is never zero here, because each list is created together with its first
                // element.
                int chnums = k.Value.Count;
                if (chnums == 0)
                    continue;
                for (int i = 0; i < k.Value.Count; i++)
                {
                    int c = classb[k.Value[i]];
                    if (!chn.ContainsKey(c))
                        chn[c] = 0;
                    chn[c]++;
                }
                double acc = 0;
                foreach (var i in chn)
                {
                    double b = 0;
                    // Counts of 0 or of the whole cluster add nothing. A pure cluster therefore
                    // has entropy 0, and p*log p at p=1 is 0 anyway.
                    if (i.Value > 0 && i.Value < chnums)
                    {
                        b = (double)i.Value / chnums;
                        b*= Math.Log(b);
                    }
                    acc += b; // accumulator for entropy
                }
                // This is the cluster entropy weighted by the cluster's share of inputs. For
                // example, with 10 inputs, a cluster of 4 split 2/2 adds 0.4*ln2, about 0.277.
                ret -= chnums * 1.0 * (1.0 / classa.Length) * acc; // fraction of class multiplied by classificator entropy
            }
            return ret;
        }

        /// <summary>
        /// Calculates accuracy from truth table - for n-fold cross validation where we have only one SOM, so we can map classes directly to neurons.
        /// </summary>
        internal double CalcAccuracy(HashSet<int> selection, double[][] data)
        {
            MetricFunction f = SOM.DefaultInput.Metric;
            int[,] total = new int[SOM.Width, SOM.Height];
            int[,] test = new int[SOM.Width, SOM.Height];
            for(int i = 0; i < data.Length; i++)
            {
                System.Drawing.Point p = SOM.FindWinner(data[i], f);
                total[p.X, p.Y]++;
                if (selection.Contains(i))
                    test[p.X, p.Y]++;
            }
            double ret = 0;
            double sz = 1.0 / data.Length;
            for (int i = 0; i < SOM.Width; i++)
                for (int j = 0; j < SOM.Height; j++)
                {
                    // A neuron hit only by selected inputs, or by none of them, counts fully as
                    // correct, which is its share of all inputs.
                    if (test[i, j] == 0 || total[i, j] == test[i, j])
                        ret += total[i, j] * sz;
                    else
                    {
                        // For a mixed neuron this is (p ln p + (1-p) ln(1-p) + 0.5)*2 times its
                        // share of all inputs. With p=0.5 it gives (−0.693+0.5)*2, about −0.386
                        // per share, so the score can go negative.
                        double proba = (double)test[i, j] / total[i, j];
                        ret += 
                            (proba * Math.Log(proba) +
                            (1-proba) * Math.Log(1-proba) + 0.5
                            ) * 2 * total[i, j] * sz;
                    }
                }
            return ret;
        }
    }
}
