/*
 * Exercises the face-model pipeline end to end on one 12 x 15 vertex sample mesh. It loads and
 * normalises the VRML model, extracts several kinds of training data, and trains growing neural
 * gas and basic self-organising maps on that data. It then clusters their neurons and voxelises
 * the clustered triangles into gray boxes. Vertex indices in the assertions refer to the sample
 * grid, where vertex = row * 12 + column. The feature-selection test drives one TrainDataFilter
 * through repeated detection, selection and processing, so its expectations depend on the order of
 * those calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOMS;
using Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test loads its own sample model, so no test sees changes another made to the mesh or
    /// the data.
    /// </summary>
    public class SomsTests
    {
        /// <summary>The sample face: a 12 x 15 vertex grid, x fastest, two triangles a cell.</summary>
        internal static VRMLFaceModel Sample()
        {
            // Reads data/sample.wrl beside the test binaries, so that file must reach the output
            // folder; each call builds a new model.
            return new VRMLFaceModel(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.wrl"));
        }

        internal static List<int> AllTriangles(VRMLFaceModel m)
        {
            // Every triangle index from 0 to Count - 1, the selection used when the whole face is
            // wanted.
            return Enumerable.Range(0, m.Triangles.Count).ToList();
        }

        /// <summary>
        /// Inclusive at both ends, since the scaled extremes land exactly on 0 and 1.
        /// </summary>
        static bool InUnitRange(double v) => v >= 0 && v <= 1;

        [Fact]
        public void LoadingScalesTheGridIntoTheUnitCubeAndFindsItsBorderAndNeighbours()
        {
            var m = Sample();
            // 12 x 15 gives 180 vertices; 11 x 14 cells with two triangles each give 308
            // triangles.
            Assert.Equal(180, m.Vertices.Count);
            Assert.Equal(308, m.Triangles.Count);
            Assert.All(m.Vertices, v => Assert.True(InUnitRange(v.X) && InUnitRange(v.Y) && InUnitRange(v.Z)));
            // Uniform scale: the longest side (y, 1.6) spans the cube, x (1.2) three quarters of it.
            Assert.Equal(1.0, m.Vertices.Max(v => v.Y) - m.Vertices.Min(v => v.Y), 4);
            Assert.Equal(0.75, m.Vertices.Max(v => v.X) - m.Vertices.Min(v => v.X), 4);
            // The narrower x axis is centred at 0.5 in the cube rather than starting at 0.
            Assert.Equal(0.5, (m.Vertices.Max(v => v.X) + m.Vertices.Min(v => v.X)) / 2, 4);

            // First and last column (v % 12 of 0 or 11) plus first and last row: 12 + 12 + 2 x 13
            // = 50 vertices.
            var ring = Enumerable.Range(0, 180).Where(v => v % 12 == 0 || v % 12 == 11 || v < 12 || v >= 168);
            Assert.Equal(ring, m.BorderVertices.OrderBy(v => v));
            // Vertex 0 touches 1, 12 and 13, so each cell is split along the diagonal from v to v
            // + 13. Vertex 25 (row 2, column 1) then has the six neighbours listed.
            Assert.Equal(new[] { 1, 12, 13 }, m.NeighbouringVertices[0].OrderBy(v => v));
            Assert.Equal(new[] { 12, 13, 24, 26, 37, 38 }, m.NeighbouringVertices[25].OrderBy(v => v));

            // Normalized normals must have every component in [0, 1], unlike the triangle normals,
            // which are unit length.
            Assert.All(m.NormalizedVertexNormals, n => Assert.True(InUnitRange(n.X) && InUnitRange(n.Y) && InUnitRange(n.Z)));
            Assert.All(m.VertexNormalDifference, d => Assert.True(InUnitRange(d)));
            // The face looks towards +z; the nose tip bends its neighbours' normals more than the flat cheek.
            Assert.True(m.TriangleNormals.All(n => n.Z > 0) && Math.Abs(m.TriangleNormals[0].Size() - 1) < 1e-5);
            // Vertex 89 is row 7, column 5; vertex 50 is row 4, column 2.
            Assert.True(m.VertexNormalDifference[7 * 12 + 5] > m.VertexNormalDifference[4 * 12 + 2]);

            Assert.Equal("sample.png", m.TextureUrl);
            // Four texture indices per triangle, 308 x 4 = 1232, and one texture coordinate per
            // vertex.
            Assert.Equal(308 * 4, m.TextureIndices.Count);
            Assert.Equal(180, m.TextureCoords.Count);
            Assert.Equal(System.Drawing.Color.FromArgb(230, 204, 178), m.DiffuseColor);
            Assert.Equal(0.3f, m.AmbientIntensity);
            Assert.Equal(0f, m.Transparency);
        }

        [Fact]
        public void ExtractorGivesEachInputType()
        {
            var m = Sample();
            // Raw points keep each vertex's x, y, z unchanged and split into 50 border and 130
            // interior inputs.
            var raw = ModelTrainDataExtractor.ExtractPoints(m);
            Assert.Equal(new double[] { m.Vertices[13].X, m.Vertices[13].Y, m.Vertices[13].Z }, raw.V[13]);
            Assert.Equal(50, raw.Border.Length);
            Assert.Equal(130, raw.Interior.Length);
            // Triangle 0 uses vertices 0, 1 and 13, matching the diagonal seen in the neighbour
            // lists.
            Assert.Equal(new[] { 0, 1, 13 }, raw.TriangleToInputs(0));

            // The second argument scales the added feature: the normal's z at index 5 comes out
            // times 0.5, and the normal difference at index 3 times 2.
            var normals = ModelTrainDataExtractor.ExtractPointNormals(m, 0.5);
            Assert.Equal(m.NormalizedVertexNormals[13].Z * 0.5, normals.V[13][5], 6);
            var difference = ModelTrainDataExtractor.ExtractPointNormalDifference(m, 2);
            Assert.Equal(m.VertexNormalDifference[13] * 2, difference.V[13][3], 6);

            // The extractor returns the base data type; the cast exposes FilterPercentage,
            // MixingPercentage and IsInV.
            var filtered = (Raw3DFilteredDifferenceTrainData)ModelTrainDataExtractor.ExtractRaw3DFilteredDifference(m, 0.3);
            // The top 30% by normal difference (180 * 0.7 falls just below 126, so 55), and 20% of that mixed in.
            Assert.Equal(55 + 11, filtered.V.Length);
            // The 55th largest difference is the cut. The filtered 55 reach it, so the other 11
            // kept vertices, the mixed-in ones, lie below it.
            var limit = m.VertexNormalDifference.OrderByDescending(d => d).ElementAt(54);
            var kept = Enumerable.Range(0, 180).Where(filtered.IsInV).ToList();
            Assert.Equal(66, kept.Count);
            Assert.Equal(55, kept.Count(v => m.VertexNormalDifference[v] >= limit));
            // Border inputs of the filtered data are exactly its kept vertices that lie on the
            // ring.
            Assert.Equal(filtered.Border.Length, kept.Count(m.BorderVertices.Contains));
            var t = m.Triangles.FindIndex(tr => filtered.IsInV(tr.Index1));
            // TriangleToInputs gives positions in V, not vertex indices. The first entry for a
            // triangle with a kept first vertex is the very array held in Vertices, so V holds
            // references to those arrays.
            Assert.Same(filtered.Vertices[m.Triangles[t].Index1], filtered.V[filtered.TriangleToInputs(t).First()]);
            // Changing the percentages changes V on the next read: 180 x 0.5 = 90, with nothing
            // mixed in.
            filtered.FilterPercentage = 0.5;
            filtered.MixingPercentage = 0;
            Assert.Equal(90, filtered.V.Length);

            var full = ModelTrainDataExtractor.ExtractFullFlex(m);
            // Eight dimensions, all in [0, 1]; index 6 is the normal difference and index 7 the
            // neighbour count.
            Assert.Equal(8, full.Dimensions);
            Assert.Equal("NormalDifference", full.DimensionNames[6]);
            Assert.All(full.V, v => Assert.True(v.Length == 8 && v.All(InUnitRange)));
            // Neighbour counts run from 2 (a corner) to 6 (inside).
            Assert.Equal(0, full.V[11][7]);
            Assert.Equal(1, full.V[25][7]);
        }

        [Fact]
        public void GrowingNeuralGasGrowsToMaxSizeAndClustersTheTriangles()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractPoints(m);
            // The gas is capped at 30 vertices, and the run below must reach that cap.
            var gnn = new GrowingNeuralGas(SOMInput.Raw3D) { MaxSize = 30 };
            var steps = new List<int>();
            // Fewer than 100 reports arrive for 100 steps, and the last one carries the final step
            // count.
            gnn.OnProgress = p => steps.Add(p.Step);
            gnn.RunFor(100, data, TrainingSet.Both);
            Assert.Equal(30, gnn.V.Count);
            Assert.True(steps.Count < 100 && steps.Last() == gnn.Step);
            // Every vertex ends with at least one edge.
            Assert.All(gnn.V, v => Assert.True(v.E.Count > 0));
            // Each vertex's oldest edge stands first, where the winner looks for edges past AlphaMax.
            Assert.All(gnn.V, v => Assert.Equal(v.E.Max(e => e.Age), v.E[0].Age));

            foreach (var fromComponent in new[] { false, true })
            {
                // Both gray-face modes are checked. Perturbate(0.001) nudges the weights before
                // each run, and every triangle must still get a valid cluster.
                gnn.GrayFaceFromComponent = fromComponent;
                gnn.Perturbate(0.001);
                var gf = gnn.GetGrayFaces(data, AllTriangles(m));
                Assert.Equal(308, gf.TriangleToCluster.Count);
                Assert.All(gf.TriangleToCluster.Values, c => Assert.InRange(c, 0, gf.GrayValues.Length - 1));
                // The 1e-9 slack lets gray values land a rounding step below 0.1.
                Assert.All(gf.GrayValues, g => Assert.InRange(g, 0.1 - 1e-9, 1.0));
            }

            // Stopping from the first progress callback ends the run after one more step, even
            // with room to grow to 60.
            gnn.OnProgress = p => gnn.Stop();
            gnn.MaxSize = 60;
            int before = gnn.Step;
            gnn.RunFor(100, data, TrainingSet.Both);
            Assert.Equal(before + 1, gnn.Step);
            // Reset brings the gas back to two vertices at step 0.
            gnn.Reset();
            Assert.Equal(2, gnn.V.Count);
            Assert.Equal(0, gnn.Step);
        }

        static double QuantizationError(BasicSOM som, TrainData data)
        {
            // Sums, over all inputs, the metric distance to the winning neuron's weights; training
            // must lower this sum.
            return data.V.Sum(v => { var w = som.FindWinner(v, data.Metric); return data.Metric(v, som.W[w.X, w.Y]); });
        }

        [Fact]
        public void BasicSomTrainsOnlineAndBatchOnBothTopologies()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractPoints(m);
            foreach (var batch in new[] { false, true })
                foreach (var topology in new[] { BasicSOM.Topology.Rectangular, BasicSOM.Topology.Hexagonal })
                {
                    // A 6 x 6 map of 3-dimensional weights, tried with online and batch updates on
                    // rectangular and hexagonal neighbourhoods.
                    var som = new BasicSOM(SOMInput.Raw3D, 3, 6, 6, 20) { Batch = batch, NeighbourhodTopology = topology };
                    double untrained = QuantizationError(som, data);
                    som.RunFor(20, data, TrainingSet.Both);
                    Assert.Equal(20, som.Step);
                    // On failure the message reports the mode, the topology and both errors.
                    Assert.True(QuantizationError(som, data) < untrained, batch + " " + topology + " " + QuantizationError(som, data) + " " + untrained);
                    var gf = som.GetGrayFaces(data, AllTriangles(m));
                    Assert.Equal(308, gf.TriangleToCluster.Count);
                    Assert.All(gf.TriangleToCluster.Values, c => Assert.InRange(c, 0, gf.GrayValues.Length - 1));
                }
        }

        [Fact]
        public void SomClassifyScoresASelectionAndComparesClusterings()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractPoints(m);
            var som = new BasicSOM(SOMInput.Raw3D, 3, 6, 6, 20);
            som.RunFor(20, data, TrainingSet.Both);
            // The left columns of the face, x below the middle.
            var left = new HashSet<int>(Enumerable.Range(0, 180).Where(v => v % 12 < 6));
            // The classifier is seeded with the left-half inputs. Vertex 12 (column 0) maps to
            // class 1 and vertex 23 (column 11) to class 0.
            var cl = new SOMClassify(som, left.Select(v => data.V[v]).ToArray());
            Assert.Equal(1, cl.InputVectorToClass(data.V[12]));
            Assert.Equal(0, cl.InputVectorToClass(data.V[23]));
            // Scored against all 180 vertices the accuracy is exactly 1, while the true left half
            // scores below 1.
            Assert.Equal(1.0, cl.CalcAccuracy(new HashSet<int>(Enumerable.Range(0, 180)), data.V), 6);
            Assert.True(cl.CalcAccuracy(left, data.V) < 1);

            // Deep copies of all weights, so the later comparison can show that clustering left
            // the map unchanged.
            var weights = som.W.Cast<double[]>().Select(w => (double[])w.Clone()).ToList();
            var clusters = new SOMClassify(som) { MinClusters = 3 };
            clusters.AutoClassify();
            // A clustering compared with itself has zero error.
            Assert.Equal(0, clusters.CalcError(data.V, clusters, data.V), 6);
            var two = new SOMClassify(som) { MinClusters = 1, AutoStop = false };
            two.AutoClassify();
            // With AutoStop off, merging runs all the way down to MinClusters = 1.
            Assert.Equal(1, two.Classes);
            // CalcError is not symmetric: with clusters as receiver the one-class result costs
            // nothing, but with two as receiver the error is positive.
            Assert.Equal(0, clusters.CalcError(data.V, two, data.V), 6);
            Assert.True(two.CalcError(data.V, clusters, data.V) > 0);
            // Clustering leaves the neurons where they are.
            Assert.Equal(weights, som.W.Cast<double[]>());

            // A hand-set 3 x 1 map: one input at the first neuron, 20 at each of the others.
            var map = new BasicSOM(SOMInput.Raw3D, 3, 3, 1, 10);
            var points = new List<double[]>();
            for (int x = 0; x < 3; x++)
            {
                // Neuron x sits at 0, 0.5 or 1 on each axis. Its inputs are offset in z by i x
                // 0.001, giving 41 points at indices 0, 1..20 and 21..40.
                map.W[x, 0] = new[] { x / 2.0, x / 2.0, x / 2.0 };
                for (int i = 0; i < (x == 0 ? 1 : 20); i++) points.Add(new[] { x / 2.0, x / 2.0, x / 2.0 + i * 0.001 });
            }
            // The map is never trained, so its default input is set directly and Precache is run
            // on the same points before classifying.
            map.DefaultInput = new TrainData { V = points.ToArray() };
            map.Precache(points.ToArray());
            // The light first cluster has no lower neighbour to fold into: the lone input keeps its own class.
            var three = new SOMClassify(map) { MinClusters = 3 };
            three.AutoClassify();
            Assert.Equal(3, three.Classes);
            // The inputs of each neuron end up in a class of their own.
            Assert.Equal(3, points.Select(three.InputVectorToClass).Distinct().Count());
            // The middle neuron is half selected: its 20 inputs' share counts at 2 (0.5 - ln 2).
            Assert.Equal((21 + 20 * 2 * (0.5 - Math.Log(2))) / 41, three.CalcAccuracy(new HashSet<int>(Enumerable.Range(1, 10)), map.DefaultInput.V), 9);
        }

        /// <summary>Triangles left of the middle in cluster 0 (gray 0.2), the others in cluster 1 (gray 0.9).</summary>
        static GrayFaces LeftRight(VRMLFaceModel m)
        {
            // Splits the triangles by centre x at the cube's middle, 0.5.
            return new GrayFaces
            {
                Representants = new[] { new double[] { 0, 0, 0 }, new double[] { 1, 1, 1 } },
                GrayValues = new[] { 0.2, 0.9 },
                TriangleToCluster = AllTriangles(m).ToDictionary(t => t, t => Centre(m, t).X < 0.5 ? 0 : 1)
            };
        }

        static Vector3D Centre(VRMLFaceModel m, int t)
        {
            // Centroid: the mean of the triangle's three corner vertices.
            return (m.Vertices[m.Triangles[t].Index1] + m.Vertices[m.Triangles[t].Index2] + m.Vertices[m.Triangles[t].Index3]) / 3;
        }

        [Fact]
        public void GrayBoxVoxelizesTheFacesInTheViewRotationAndSavesThem()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractPoints(m);
            var box = new GrayBox();
            // Voxelises every triangle of the split face with no view rotation.
            box.BoxFromFaces(data, m.Vertices, LeftRight(m), AllTriangles(m));
            // Side 10 with padding 1: cells of 1/8, the x index 1 + floor(x * 8).
            // The cell walls fall on x = 0.5, so no cell holds both halves.
            foreach (var t in AllTriangles(m))
            {
                var c = Centre(m, t);
                // Example: a centre x of 0.3 gives index 1 + floor(2.4) = 3, and that cell must
                // hold 0.2.
                Assert.Equal(c.X < 0.5 ? 0.2 : 0.9, box.GetGray(1 + (int)(c.X * 8), 1 + (int)(c.Y * 8), 1 + (int)(c.Z * 8)));
            }
            // Cell (0, 0, 0) lies in the padding and stays 0.
            Assert.Equal(0, box.GetGray(0, 0, 0));

            // Turned 90 degrees about y, the left half comes to the front (z above the middle).
            box = new GrayBox();
            // The trailing 0 and 90 rotate the view; the y rotation is read back from rotY.
            box.BoxFromFaces(data, m.Vertices, LeftRight(m), AllTriangles(m), 0, 90);
            Assert.Contains(0.2, box.BoxGray);
            Assert.Contains(0.9, box.BoxGray);
            // Every cell of the 10 x 10 x 10 box is checked: 0.2 may occur only at z >= 5, and 0.9
            // only at z <= 4.
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                    for (int z = 0; z < 10; z++)
                    {
                        var g = box.GetGray(x, y, z);
                        if (g == 0.2) Assert.True(z >= 5);
                        if (g == 0.9) Assert.True(z <= 4);
                    }
            Assert.Equal(90f, box.rotY);

            var file = Path.Combine(ImagePaddingTests.NewDir(), "face_m.3d");
            // Written to a directory from ImagePaddingTests.NewDir.
            box.Save3DFile(file);
            var lines = File.ReadAllLines(file);
            // Expected layout: the file name without extension, the side length, then one line of
            // all 1000 values, separated by semicolons and in BoxGray order.
            Assert.Equal(new[] { "face_m", "10" }, lines.Take(2));
            var values = lines[2].Split(';');
            Assert.Equal(1000, values.Length);
            // Values are written as invariant-culture text, so the decimal point does not depend
            // on the machine's locale.
            Assert.Equal(box.BoxGray.Select(g => g.ToString(System.Globalization.CultureInfo.InvariantCulture)), values);
            Assert.Contains("0.9", values);
        }

        [Fact]
        public void GrayBoxDirectBuildsTheBoxFromFullFlexDataWithAndWithoutClusters()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractFullFlex(m);
            var box = new GrayBoxDirect();
            // The last flag turns clustering off here and on for the second box.
            box.PrepareDirect(data, m, 0.5, false);
            // Classes is one more than the number of occupied, nonzero cells.
            int occupied = box.Classes - 1;
            Assert.Equal(occupied, box.BoxGray.Count(g => g > 0));
            Assert.All(box.BoxGray, g => Assert.InRange(g, 0.0, 1.0));
            var v = m.Vertices[30];
            // Vertex 30 falls in a nonzero cell under the same 1 + floor(c x 8) indexing used for
            // GrayBox.
            Assert.True(box.GetGray(1 + (int)(v.X * 8), 1 + (int)(v.Y * 8), 1 + (int)(v.Z * 8)) > 0);

            var clustered = new GrayBoxDirect();
            clustered.PrepareDirect(data, m, 0.5, true);
            Assert.True(clustered.Clustered);
            // Clustering merges cells: 2 or more classes remain, fewer than the occupied count.
            // The same cells stay filled and share at most Classes - 1 gray values.
            Assert.InRange(clustered.Classes - 1, 2, occupied - 1);
            Assert.Equal(occupied, clustered.BoxGray.Count(g => g > 0));
            Assert.True(clustered.BoxGray.Where(g => g > 0).Distinct().Count() <= clustered.Classes - 1);
        }

        [Fact]
        public void FeatureSelectionDropsDimensionsAndClustersTheSelection()
        {
            var m = Sample();
            // A 6 x 6 selector map with 10 steps; here each stage drops one dimension, so two
            // stages take 8 dimensions down to 6.
            var filter = new TrainDataFilter { SelectorSOMWidth = 6, SelectorSOMHeight = 6, SelectorSOMSteps = 10, MaxDistortion = 10, SelectionSteps = 2 };
            filter.InputData = ModelTrainDataExtractor.ExtractFullFlex(m);
            var stages = new List<double>();
            // One callback per stage, each collecting that stage's error.
            filter.OnStageEnd = s => stages.Add(s.Error);
            filter.PerformDetection();
            Assert.Equal(2, stages.Count);
            Assert.Equal(6, filter.SelectedDimensions.Count(d => d));
            Assert.Equal(6, filter.FilterSOM.Dimension);
            Assert.Equal(180, filter.VerticesClustered.Count);
            // With no selection, all 180 vertices are clustered and no triangles are.
            Assert.Empty(filter.TrianglesClustered);
            var output = filter.ProcessData();
            Assert.Equal(6, output.Dimensions);
            Assert.Equal(new[] { "X-axis", "Y-axis", "Z-axis" }, output.DimensionNames.Take(3));
            // x, y and z survive the projection, so component 1 (y) of vertex 40 is unchanged.
            Assert.Equal(filter.InputData.V[40][1], output.V[40][1]);
            // Run down to three dimensions, the kept set is that of the last accepted map.
            filter.SelectionSteps = 10;
            filter.PerformDetection();
            Assert.Equal(3, filter.FilterSOM.Dimension);
            Assert.Equal(3, filter.SelectedDimensions.Count(d => d));

            // With a selection (around the nose) the accuracy on it decides; the neighbours it shares neurons with are clustered.
            filter = new TrainDataFilter { SelectorSOMWidth = 6, SelectorSOMHeight = 6, SelectorSOMSteps = 10, MaxDistortion = 10, SelectionSteps = 1 };
            filter.InputData = ModelTrainDataExtractor.ExtractFullFlex(m);
            // Cell 6 x 11 + 5 = 71 in rows of 11 cells (row 6, column 5); its two triangles are
            // 142 and 143.
            var nose = new[] { 2 * (6 * 11 + 5), 2 * (6 * 11 + 5) + 1 };
            filter.Select(nose);
            filter.PerformDetection();
            // One stage with a selection drops one of the eight dimensions.
            Assert.Equal(7, filter.SelectedDimensions.Count(d => d));
            // The error rate is that of the reduced map, classified by the selection's projected vectors.
            var picked = new HashSet<int>(nose.SelectMany(t => filter.InputData.TriangleToInputs(t)));
            // The classifier is seeded with clones of the selected inputs as they stand on the
            // reduced map.
            var onMap = new SOMClassify(filter.FilterSOM, picked.Select(i => (double[])filter.FilterSOM.DefaultInput.V[i].Clone()).ToArray());
            Assert.Equal(1 - onMap.CalcAccuracy(picked, filter.FilterSOM.DefaultInput.V), filter.ErrorRate, 9);
            Assert.NotEmpty(filter.TrianglesClustered);
            // The selected triangles themselves never appear among the clustered ones.
            Assert.DoesNotContain(filter.TrianglesClustered, nose.Contains);
            // New input data is placed on the kept selector map, where the selection again clusters its neighbours.
            filter.InputData = ModelTrainDataExtractor.ExtractFullFlex(m);
            filter.Select(nose);
            // Order matters: new input, then Select, then ProcessData, after which neighbouring
            // triangles are clustered again.
            filter.ProcessData();
            Assert.NotEmpty(filter.TrianglesClustered);
            filter.PerformDetection();
            // Another single-stage detection on this instance ends with 6 dimensions.
            Assert.Equal(6, filter.SelectedDimensions.Count(d => d));
            filter.DeSelect(nose);
            // Deselecting the same triangles leaves none of interest.
            Assert.Empty(filter.TrianglesOfInterest);

            // With no room for distortion nothing is dropped; ForceStop ends the running SOM.
            filter = new TrainDataFilter { SelectorSOMWidth = 6, SelectorSOMHeight = 6, SelectorSOMSteps = 10, MaxDistortion = 0 };
            filter.InputData = ModelTrainDataExtractor.ExtractFullFlex(m);
            // Stopping at the first progress report leaves the selector map at step 1, and with
            // MaxDistortion 0 all 8 dimensions stay.
            filter.OnProgress = p => filter.ForceStop();
            filter.PerformDetection();
            Assert.Equal(8, filter.SelectedDimensions.Count(d => d));
            Assert.Equal(1, filter.FilterSOM.Step);
        }

        [Fact]
        public void HeapKeepsTheLeastFirstThroughPushDecreaseAndRemove()
        {
            var heap = new Heap<int>();
            var r = new Random(5);
            // Seed 5 makes the 50 pushed values repeatable.
            for (int i = 0; i < 50; i++) heap.Push(r.Next(1000));
            Action check = () =>
            {
                // Min-heap rule: the parent at (i - 1) / 2 is never larger than the child at i.
                for (int i = 1; i < heap.Count; i++) Assert.True(heap[(i - 1) / 2] <= heap[i]);
            };
            check();
            heap[30] = -1;
            // The value at 30 is lowered in place and repaired, so -1 must rise to the root.
            heap.Decreased(30);
            Assert.Equal(-1, heap[0]);
            heap[0] = 5000;
            // Decreased also repairs a raised root: 5000 sinks and the order still holds.
            heap.Decreased(0);
            check();
            heap.HeapRemoveAt(heap.IndexOf(5000));
            heap.HeapRemoveAt(0);
            heap.HeapRemoveAt(7);
            // Three removals from 50 leave 47.
            Assert.Equal(47, heap.Count);
            check();
            Assert.DoesNotContain(5000, heap);

            // Edges compare in reverse, so the oldest stands first in a vertex's heap.
            var a = new GrowingNeuralGas.Vertex();
            // Ages for i = 0..5 are 0, 3, 6, 2, 5, 1, so 6 is on top; zeroing it and repairing
            // brings 5 up.
            var edges = Enumerable.Range(0, 6).Select(i => new GrowingNeuralGas.Edge { V1 = a, Age = i * 3 % 7 }).ToList();
            foreach (var e in edges) a.E.Push(e);
            Assert.Equal(6, a.E[0].Age);
            a.E[0].Age = 0;
            a.E.Decreased(0);
            Assert.Equal(5, a.E[0].Age);
        }

        [Fact]
        public void AutoStopKeepsFarClustersApart()
        {
            var gnn = new GrowingNeuralGas(SOMInput.Raw3D);
            // The starting vertices are cleared so that only the six placed below exist.
            gnn.V.Clear();
            var points = new List<double[]>();
            foreach (var centre in new[] { 0.1, 0.9 })
                for (int i = 0; i < 3; i++)
                {
                    // Two groups of three neurons, at x 0.10 to 0.12 and 0.90 to 0.92, each with
                    // one input on it.
                    gnn.V.Add(new GrowingNeuralGas.Vertex { W = new[] { centre + i * 0.01, 0.5, 0.5 } });
                    points.Add(new[] { centre + i * 0.01, 0.5, 0.5 });
                }
            gnn.DefaultInput = new TrainData { V = points.ToArray() };
            var classify = new GNNClassify(gnn) { MinClusters = 1 };
            // With AutoStop on, merging halts at two classes despite MinClusters = 1, keeping
            // neuron 0 and neuron 5 apart.
            classify.AutoClassify();
            Assert.Equal(2, classify.Classes);
            Assert.NotEqual(classify.NeuronToClass(0), classify.NeuronToClass(5));
            classify.AutoStop = false;
            // Without AutoStop, both groups merge into one class.
            classify.AutoClassify();
            Assert.Equal(1, classify.Classes);
            // Clustering leaves the neurons where they are.
            Assert.Equal(points, gnn.V.Select(v => v.W));
        }

        [Fact]
        public void BoxesClampPointsOutsideTheUnitCubeIntoTheBorderCells()
        {
            var m = Sample();
            var data = ModelTrainDataExtractor.ExtractPoints(m);
            // Shifts x by +1.5 and y by -1.5, leaving the cube; every filled cell must then sit in
            // the border cells at x index 9, y index 0.
            var outside = m.Vertices.Select(v => v.Move(1.5f, -1.5f, 0)).ToList();
            var box = new GrayBox();
            box.BoxFromFaces(data, outside, LeftRight(m), AllTriangles(m));
            Assert.True(box.BoxGray.Count(g => g > 0) > 0);
            // All nonzero cells lie along z in column (9, 0).
            Assert.Equal(box.BoxGray.Count(g => g > 0), Enumerable.Range(0, 10).Count(z => box.GetGray(9, 0, z) > 0));

            var full = ModelTrainDataExtractor.ExtractFullFlex(m);
            // Adds 2 to component 0, the x value, of every full-flex input.
            foreach (var v in full.V) v[0] += 2;
            var direct = new GrayBoxDirect();
            direct.PrepareDirect(full, m, 0.5, false);
            // Every nonzero flat index lies in 900..999 (i / 100 == 9), the last x slice.
            Assert.All(Enumerable.Range(0, 1000).Where(i => direct.BoxGray[i] > 0), i => Assert.Equal(9, i / 100));
        }
    }
}
