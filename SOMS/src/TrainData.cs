/*
 * Holds training vectors V with border and interior index arrays, a replaceable distance metric
 * that defaults to Euclidean, and a triangle-to-inputs mapping that defaults to no inputs. A
 * subclass fills component 3 of every vector from stored normal differences scaled by a weight,
 * and raises a change notice for V whenever that weight is set.
 */
using System;
using System.ComponentModel;
using Tools;

namespace SOMS
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TrainData : INotifyPropertyChanged
    {
        public double[][] V { get; set; }
        public int[] Border;
        public int[] Interior;

        public MetricFunction Metric { get; set; }
        public TriangleMappingFunction TriangleToInputs { get; set; }

        public TrainData()
        {
            Metric = DefaultMetric;
            // The default maps any triangle to an empty index array.
            TriangleToInputs = i => new int[0];
        }

        /// <summary>
        /// Loops over A's length, so B must be at least as long as A.
        /// </summary>
        public static double DefaultMetric(double[] A, double[] B)
        {
            double sum = 0.0;
            double diff;
            for (int i = 0; i < A.Length; i++)
            {
                diff = A[i] - B[i];
                sum += diff * diff;
            }
            return Math.Sqrt(sum);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public class NormalDifferenceTrainData : TrainData
    {
        public double[] NormalDifferences;
        private double _NormalDifferenceWeight;
        public double NormalDifferenceWeight
        {
            get
            {
                return _NormalDifferenceWeight;
            }
            // Needs V and NormalDifferences set, of equal length, with each vector holding at
            // least four components; e.g. a difference of 0.2 with weight 5 stores 1.0 in V[i][3].
            // The notice names V, not this property.
            set
            {
                _NormalDifferenceWeight = value;
                for (int i = 0; i < V.Length; i++)
                {
                    V[i][3] = NormalDifferences[i] * _NormalDifferenceWeight;
                }
                NotifyPropertyChanged("V");
            }
        }

        public NormalDifferenceTrainData() { }
    }
}
