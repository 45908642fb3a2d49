/*
 * Turns each representant vector into a gray shade between 0.1 and 1.0, stored in GrayValues at
 * the same index. Without z-order, vectors longer than three are scored by how far their
 * components from index 3 onward lie from 0.5, and shorter vectors use their third component
 * directly. With z-order, vectors are ranked by descending third component instead. Every path
 * then ends in the same min-max rescale, which inverts the scores so the lowest raw value becomes
 * the lightest shade.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOMS
{
    public class GrayFaces
    {
        public double[][] Representants;
        public Dictionary<int, int> TriangleToCluster;
        public double[] GrayValues;

        public void CalculateGrayFromRepresentants(bool useZOrder)
        {
            int representantSize = Representants.Length > 0 ? Representants[0].Length : 0;
            GrayValues = new double[Representants.Length];
            // An empty set or an empty first vector returns here, before Min and Max, which throw
            // on an empty sequence.
            if (representantSize == 0) return;

            if (!useZOrder)
            {
                if (representantSize > 3)
                    for (int i = 0; i < Representants.Length; i++)
                    {
                        double distanceToCenter = 0.0;
                        var repr = Representants[i];
                        for (int j = 3; j < repr.Length; j++)
                        {
                            var d = repr[j] - 0.5;
                            distanceToCenter += d * d;
                        }
                        distanceToCenter = Math.Sqrt(distanceToCenter);
                        // Dividing by sqrt((n-3)*0.25) makes a vector whose extra components are
                        // all 0 or 1 score exactly 1; e.g. n=5 with components 1 and 0 gives
                        // sqrt(0.5)/sqrt(0.5)=1.
                        distanceToCenter /= Math.Sqrt((repr.Length - 3) * 0.25);
                        GrayValues[i] = distanceToCenter;
                    }
                else
                    for (int i = 0; i < Representants.Length; i++)
                    {
                        GrayValues[i] = Representants[i][2];
                    }
            }
            else
            {
                var zip = Representants.Select((v, i) => Tuple.Create(v, i));
                var ordered = zip.OrderBy(t => -t.Item1[2]);
                var order = ordered.Select(t => t.Item2).ToArray();

                // Rank 0 goes to the largest third component, so after rescaling it gets gray 1.0.
                for (int i = 0; i < order.Length; i++)
                    GrayValues[order[i]] = i;
            }

            // normalizacja do 0.1 : 1
            double lowest = GrayValues.Min();
            double highest = GrayValues.Max();

            double divider = highest - lowest;
            // When all values are equal, a divider of 1 keeps every d at 0, so each gray becomes
            // 1.0 instead of dividing by zero.
            if (divider < 0.0001) divider = 1.0;

            for (int i = 0; i < GrayValues.Length; i++)
            {
                double d = (GrayValues[i] - lowest) / divider;
                // The lowest raw value maps to 1.0 and the highest to 0.1.
                GrayValues[i] = 1.0 - 0.9 * d;
            }
        }
    }
}
