/*
 * Groups the neurons of a trained GrowingNeuralGas into classes, working from the vectors of
 * GNN.DefaultInput. The constructor sets MinClusters and runs AutoClassify at once, so the GNN
 * must already hold its neurons and DefaultInput. AutoClassify counts how often each neuron wins
 * an input and makes one weighted cluster per neuron that wins at least once. It then merges the
 * closest pairs until MinClusters remain or AutoStop blocks every pair, and folds light singleton
 * clusters into a neighbour. Last, it fills the neuron-to-class table that NeuronToClass and
 * InputVectorToClass read.
 */
using System;
using System.Collections.Generic;

namespace SOMS {
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class GNNClassify
    {
        /// <summary>
        /// Indexed by neuron position and holding a cluster index. Neurons that won no input belong
        /// to no cluster, so they keep the default 0 and share a class with cluster 0.
        /// </summary>
        internal int[] classes;

        /// <summary>
        /// GNN by mel byt naucen nez se soubor da zvoit a hledani clusteru bere hodnoty GNNu
        /// </summary>
        /// <param name="gnn"></param>
        public GNNClassify(GrowingNeuralGas gnn)
        {
            GNN = gnn;
            // Integer square root of half the neuron count, for example 50 neurons give sqrt(25) =
            // 5 and 51 give sqrt(25.5), truncated to 5.
            MinClusters = (int)Math.Sqrt(gnn.V.Count/2.0);
            AutoStop = true;
            AutoClassify();
        }

        public GrowingNeuralGas GNN { get; set; }
        public int Classes { get; set; }
        public int MinClusters { get; set; }
        public bool AutoStop { get; set; }

        public List<cluster> Representants { get; set; }

        /// <summary>
        /// Naleznu clustery v jiz existujiciho GNN-u
        /// </summary>
        public void AutoClassify()
        {
            // Returns before Representants, Classes and classes are assigned, so they keep their
            // earlier values.
            if (GNN.V.Count == 0 || GNN.DefaultInput == null) return;
            double[] freq = new double[GNN.V.Count];
            MetricFunction metric = GNN.DefaultInput.Metric;
            foreach (var inp in GNN.DefaultInput.V)
            {
                // With n = 1 the first entry is the single closest neuron, so freq[k] ends up
                // counting the inputs that neuron k wins.
                int[] pom = GNN.FindBestN(inp, 1, metric);
                freq[pom[0]] += 1;
            }

            //normalizace podle frekvence
            for (int i = 0; i < freq.Length; i++) freq[i] /= GNN.DefaultInput.V.Length;

            List<cluster> cls = new List<cluster>();

            //naplneni vazenych pozic
            for (int i = 0; i < freq.Length; i++)
            {
                // Neurons that won nothing get no cluster, which keeps them out of the merging and
                // out of every members list.
                if (freq[i] < 0.000001) continue;
                cluster c = new cluster();
                // The weights are cloned because combine later overwrites inppos[0] in place with
                // the weighted mean.
                c.inppos.Add((double[])GNN.V[i].W.Clone());
                c.members.Add(i);
                c.weights.Add(freq[i]);
                c.sumW += c.weights[0];
                cls.Add(c);
            }

            double mini = double.MaxValue;
            int a = 0;
            int b = 1;

            // Greedy agglomeration in which each pass scans every pair, merges the closest allowed
            // pair and removes one cluster.
            while (cls.Count > MinClusters)
            {
                mini = double.MaxValue;
                for (int i = 0; i < cls.Count; i++)
                    for (int j = i + 1; j < cls.Count; j++)
                    {
                        double t = cls[i].distance(cls[j], metric);
                        if (t < mini)
                        {
                            // The stop rule applies only when both clusters already have a nonzero
                            // spread, and singletons start at 0. For spreads 0.2 and 0.3, a pair
                            // at distance 0.6 is skipped because 0.6 > 0.5, while a pair at 0.4
                            // may merge.
                            if (AutoStop && (cls[i].intraClusterDist > 0 && cls[j].intraClusterDist > 0) && (t > cls[i].intraClusterDist + cls[j].intraClusterDist))
                                continue;
                            mini = t;
                            a = i;
                            b = j;
                        }
                    }

                // Every pair was blocked by AutoStop, so merging ends above MinClusters.
                if (mini == double.MaxValue)
                {
                    break;
                }

                cls[a].combine(cls[b], metric);
                // Swap-remove moves the last cluster into slot b. Because b > a, slot a, which
                // holds the merged result, keeps its index.
                cls[b] = cls[cls.Count - 1];
                cls.RemoveAt(cls.Count - 1);
            }

            //OutlierElimination + reassigning
            for (int i = cls.Count-1; i > 0; i--)
            {
                // inppos.Count is 1 only for a cluster that never merged, because combine adds a
                // second entry. The weight limit is 0.1 divided by the neuron count, for example
                // 0.001 with 100 neurons. Because i stops above 0, cls[0] is never removed, and
                // the cluster that arrives from the end of the list by swap-remove sits above i
                // and has already been checked.
                if ((cls[i].inppos.Count == 1 && cls[i].sumW < 0.1 / GNN.V.Count))
                {
                    mini = double.MaxValue;
                    for (int j = 0; j< i; j++)
                    { 
                        double t = cls[i].distance(cls[j], metric);
                        if (t < mini)
                        {
                            mini = t;
                            a = j;
                        }
                    }

                    cls[a].combine(cls[i], metric);
                    cls[i] = cls[cls.Count - 1];
                    cls.RemoveAt(cls.Count - 1);
                }
            }

            // The position of a cluster in cls becomes its class number.
            Representants = cls;
            Classes = cls.Count;
            classes = new int[GNN.V.Count];
            for (int i = 0; i < cls.Count; i++)
            {
                foreach (int p in cls[i].members)
                    classes[p] = i;
            }
        }

        public int NeuronToClass(int index)
        {
            // Any index out of range maps to class 0.
            if (index >= 0 && index < GNN.V.Count) return classes[index];
            return 0;
        }

        public int InputVectorToClass(double[] input)
        {
            // Needs GNN.DefaultInput to be set, because it supplies the metric.
            int[] o = GNN.FindBestN(input, 1, GNN.DefaultInput.Metric);
            if (o.Length > 0)
                return NeuronToClass(o[0]);
            else return 0;
        }

        [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public class cluster
        {
            /// <summary>
            /// inppos[0] is the cluster's representative and is kept as the weighted mean of
            /// everything merged in. distance uses only this entry.
            /// </summary>
            internal List<double[]> inppos = new List<double[]>();
            public double[] Representant { get { return inppos[0]; } }

            internal List<int> members = new List<int>();
            internal List<double> weights = new List<double>();
            /// <summary>
            /// Sum of the normalized win frequencies of the neurons merged in. Over all clusters it
            /// adds up to the share of inputs counted.
            /// </summary>
            internal double sumW = 0;
            /// <summary>
            /// Stays 0 until the cluster takes part in a merge, and 0 is what exempts it from the
            /// AutoStop test.
            /// </summary>
            internal double intraClusterDist = 0;

            /// <summary>
            /// Computes the merge distance before anything changes. A side with no spread yet takes
            /// that distance as its spread, and then the spreads are averaged by weight share. For
            /// sumW 0.3 and 0.1 with spreads 0.2 and 0.4, ws1 = 0.75 and the new spread is 0.75*0.2
            /// + 0.25*0.4 = 0.25.
            /// </summary>
            internal void combine(cluster c, MetricFunction f)
            {
                double newdist = distance(c, f);
                if (inppos.Count == 1) inppos.Add(inppos[0]);
                inppos.AddRange(c.inppos);
                members.AddRange(c.members);
                weights.AddRange(c.weights);
                if (intraClusterDist == 0)
                {
                    intraClusterDist = newdist;
                }
                if (c.intraClusterDist == 0)
                {
                    c.intraClusterDist = newdist;
                }

                double ws1 = sumW / (sumW + c.sumW);
                double ws2 = (sumW * sumW + c.sumW * c.sumW) / (sumW * sumW + c.sumW * c.sumW + sumW * c.sumW);

                //odhad: vlastni chyba je soucet vazenych dilcich chyb a te vahy urcime jako proporci velikosti clusteru
                double p = ws1 * intraClusterDist + (1 - ws1) * c.intraClusterDist;

                intraClusterDist = p;
                double ws = sumW + c.sumW;
                // Stops a division by zero when both weights are about zero.
                if (ws < 0.0000001) ws = 1;
                for (int i = 0; i < inppos[0].Length; i++)
                    inppos[0][i] = (inppos[0][i] * sumW + c.inppos[0][i] * c.sumW) / ws;
                sumW += c.sumW;
            }
            internal double distance(cluster c, MetricFunction f)
            {
                return f(inppos[0], c.inppos[0]);
            }
        }
    }
}
