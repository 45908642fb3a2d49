/*
 * Trains self-organizing maps on a dimension-masked copy of InputData and removes dimensions one
 * at a time while the resulting classification stays close to the first one. PerformDetection
 * builds a classifier, either from the inputs of the user-selected triangles or by automatic
 * clustering. Each round it scores the remaining dimensions by entropy, removes the weakest,
 * retrains, and keeps the removal only if the distortion stays below MaxDistortion. The accepted
 * SOM becomes FilterSOM and drives VerticesClustered and TrianglesClustered, which mark data that
 * lands on the same SOM units as the selection. ProcessData later projects InputData onto
 * SelectedDimensions. InputData must be set before detection, selection lookups or processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace SOMS
{
    public class TrainDataFilter
    {
        FullFlexTrainData _InputData = null;
        /// <summary>
        /// Index-aligned with InputData.V, because PrepareClusteredTriangles reads it by input
        /// index.
        /// </summary>
        private double[][] projectedInputs;
        /// <summary>
        /// Set only while RunFor is training, so that ForceStop can reach the map in progress.
        /// </summary>
        private BasicSOM currentRunning;

        public FullFlexTrainData InputData
        {
            get
            {
                return _InputData;
            }
            set
            {
                _InputData = value;
                // Setting the input resizes SelectedDimensions, but only when the dimension count
                // changes. Both triangle sets are always cleared, and an existing FilterSOM is
                // re-precached against the new vectors projected on SelectedDimensions.
                InputUpdated();
            }
        }

        public FullFlexTrainData OutputData { get; private set; }

        /// <summary>
        /// One flag per input dimension. PerformDetection changes it only when it accepts a
        /// removal.
        /// </summary>
        public bool[] SelectedDimensions { get; set; }
        /// <summary>
        /// Triangle indices the user selected. When this set is non-empty, detection measures
        /// accuracy against the selection instead of clustering automatically.
        /// </summary>
        public HashSet<int> TrianglesOfInterest { get; set; }

        /// <summary>
        /// Triangles outside the selection that have at least one input on a SOM unit hit by a
        /// selected triangle.
        /// </summary>
        public HashSet<int> TrianglesClustered { get; set; }
        /// <summary>
        /// Maps an input index to the class of its vector under the accepted classifier, with an
        /// entry only for vectors present in LastHit.
        /// </summary>
        public Dictionary<int, int> VerticesClustered { get; set; }

        /// <summary>
        /// sirka selekcni mrizky SOM
        /// </summary>
        public int SelectorSOMWidth { get; set; }
        /// <summary>
        /// vyska selekcni mrizky SOM
        /// </summary>
        public int SelectorSOMHeight { get; set; }
        /// <summary>
        /// pocet kroku pro bocni rozmer = vyska = sirka
        /// </summary>
        public int SelectorSOMSteps { get; set; }

        /// <summary>
        /// Upper bound on distortion. Detection stops at the first tried removal that reaches this
        /// value.
        /// </summary>
        public double MaxDistortion { get; set; }

        /// <summary>
        /// Null until PerformDetection finishes, and set back to null by ClearFilter and Reset.
        /// </summary>
        public BasicSOM FilterSOM { get; private set; }

        /// <summary>
        /// Indexed by position within the current projected vector, not by the original dimension
        /// index.
        /// </summary>
        public double[] FeatureImportance { get; set; }

        public double ErrorRate { get; private set; }

        public Action<ANNProgressInfo> OnProgress { get; set; }
        public Action<FeatureSelectionStage> OnStageEnd { get; set; }

        /// <summary>
        /// Largest number of dimension removals that one PerformDetection run will attempt.
        /// </summary>
        public int SelectionSteps { get; set; }

        /// <summary>
        /// Passed to SOMClassify.MinClusters for the clustering path.
        /// </summary>
        public int ClusterCountHint { get; set; }

        public bool ClusteringAutoStop { get; set; }

        private bool forcedStop = false;

        public TrainDataFilter()
        {
            TrianglesOfInterest = new HashSet<int>();
            TrianglesClustered = new HashSet<int>();
            VerticesClustered = new Dictionary<int, int>();
            SelectorSOMWidth = 20;
            SelectorSOMHeight = 20;
            SelectorSOMSteps = 30;
            MaxDistortion = 0.1;
            SelectedDimensions = new bool[0];
            FilterSOM = null;
            SelectionSteps = 1;
            ClusteringAutoStop = true;
            // InputData is still null here, so Reset only clears FilterSOM.
            Reset();
            UpdateClusterHint();
        }

        private void UpdateClusterHint()
        {
            // The product is divided as integers before the root. The default 20×20 gives 200, and
            // sqrt(200) ≈ 14.1 is truncated to 14.
            ClusterCountHint = (int)Math.Sqrt(SelectorSOMHeight * SelectorSOMWidth / 2);
        }

        private void InputUpdated()
        {
            // Reads InputData.Dimensions, so a null value cannot be assigned. A mask of matching
            // length is carried over to the new data unchanged.
            if (SelectedDimensions.Length != InputData.Dimensions)
            {
                SelectedDimensions = new bool[InputData.Dimensions];
                for (int i = 0; i < SelectedDimensions.Length; i++) SelectedDimensions[i] = true;
            }
            TrianglesOfInterest.Clear();
            TrianglesClustered.Clear();
            if (FilterSOM != null)
            {
                projectedInputs = InputsProjection(InputData.V, SelectedDimensions);
                // Rebuilds projectedInputs so that it stays index-aligned with the new InputData.
                FilterSOM.Precache(projectedInputs);
            }
        }

        /// <summary>
        /// Smaze seznamu oznacenych trojuhelniku
        /// </summary>
        public void ClearSelection()
        {
            TrianglesOfInterest.Clear();
            TrianglesClustered.Clear();
        }

        public void ClearFilter()
        {
            FilterSOM = null;
        }

        /// <summary>
        /// Prida seznam trojuhelniku do uzivatelem oznacenych
        /// </summary>
        /// <param name="triangles">seznam trojuhelniku</param>
        public void Select(IEnumerable<int> triangles)
        {
            // The HashSet drops duplicates, so selecting an index twice has no extra effect.
            foreach (int i in triangles) TrianglesOfInterest.Add(i);
        }

        /// <summary>
        /// Smaze seznam trojuhelniku z uzivatelem oznacenych
        /// </summary>
        /// <param name="triangles">seznam trojuhelniku</param>
        public void DeSelect(IEnumerable<int> triangles)
        {
            foreach (int i in triangles)
                if (TrianglesOfInterest.Contains(i))
                    TrianglesOfInterest.Remove(i);
        }

        /// <summary>
        /// For each position aktD, zeroes that coordinate in every input and in every weight of a
        /// copied map, and finds each input's new winner. Per unit, p is the share of inputs whose
        /// original winner (from som.LastHit) and new winner fall in different classes. The unit
        /// adds its binary entropy −(p ln p + (1−p) ln(1−p)), weighted by its share of inputs. For
        /// example, 10 hits with 2 changed give p = 0.2 and about 0.50 × 10/N. The dimension with
        /// the lowest score is the one whose loss disturbs the classes least.
        /// </summary>
        public void CalculateFeatureImportance(BasicSOM som, SOMClassify cl, bool[] dimensions, List<int> dimIndices)
        {
            FeatureImportance = new double[som.Dimension];
            BasicSOM clone = new BasicSOM(SOMInput.FullFlexible, dimIndices.Count, som.Width, som.Height, 10);
            clone.DefaultInput = som.DefaultInput;

            for (int x = 0; x < clone.Width; x++)
            {
                for (int y = 0; y < clone.Height; y++)
                {
                    // This copy is overwritten every round at the inner loop, so only one
                    // coordinate is zero at a time.
                    clone.W[x, y] = (double[])som.W[x, y].Clone();
                }
            }

            //ostatni rozmery stejne, smazani aktualniho rozmeru
            int[,] total = new int[som.Width, som.Height];
            int[,] wrongclasified = new int[som.Width, som.Height];
            for (int aktD = 0; aktD < dimIndices.Count; aktD++)
            {
                // Array.Clear with Width*Height elements clears the whole two-dimensional array.
                Array.Clear(total, 0, clone.Width * clone.Height);
                Array.Clear(wrongclasified, 0, clone.Width * clone.Height);

                int realD = aktD;
                // The outer array and each row are cloned so that zeroing never changes
                // som.DefaultInput.V.
                var inputs = (double[][])som.DefaultInput.V.Clone();
                for (int i = 0; i < inputs.Length; i++)
                {
                    inputs[i] = (double[])inputs[i].Clone();
                    inputs[i][realD] = 0;
                }
                for (int x = 0; x < clone.Width; x++)
                {
                    for (int y = 0; y < clone.Height; y++)
                    {
                        clone.W[x, y] = (double[])som.W[x, y].Clone();
                        clone.W[x, y][aktD] = 0;
                    }
                }

                //spocti misclasified
                var metric = clone.DefaultInput.Metric;
                for (int i = 0; i < inputs.Length; i++)
                {
                    var p_orig = som.LastHit[som.DefaultInput.V[i]];
                    var p_novy = clone.FindWinner(inputs[i], metric);
                    total[p_orig.X, p_orig.Y]++;
                    if (cl.NeuronToClass(p_orig) != cl.NeuronToClass(p_novy))
                        wrongclasified[p_orig.X, p_orig.Y]++;
                }

                //spocti vaznost
                for (int x = 0; x < clone.Width; x++)
                {
                    for (int y = 0; y < clone.Height; y++)
                    {
                        if (total[x, y] == 0) continue;
                        double p = wrongclasified[x, y] * 1.0 / total[x, y];
                        // Drops the term near p = 0 or p = 1, where ln would diverge; this matches
                        // the limit p ln p → 0.
                        double info1 = p < 0.00001 ? 0 : (Math.Log(p) * p);
                        double info2 = p > 0.99999 ? 0 : (Math.Log(1 - p) * (1 - p));
                        FeatureImportance[realD] += -(info1 + info2) * total[x, y] / inputs.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Same zero-one-coordinate scan, but here p is the share of a unit's hits that come from
        /// selected input indices. Index i into som.DefaultInput.V matches indices into InputData.V
        /// because PrepareTrainData projects the rows in order. A unit that holds only selected or
        /// only unselected inputs adds nothing.
        /// </summary>
        private void CalculateFeatureImportance(BasicSOM som, HashSet<int> selection, bool[] dimensions, List<int> dimIndices)
        {
            FeatureImportance = new double[som.Dimension];
            BasicSOM clone = new BasicSOM(SOMInput.FullFlexible, dimIndices.Count, som.Width, som.Height, 10);
            clone.DefaultInput = som.DefaultInput;

            for (int x = 0; x < clone.Width; x++)
            {
                for (int y = 0; y < clone.Height; y++)
                {
                    clone.W[x, y] = (double[])som.W[x, y].Clone();
                }
            }

            //ostatni rozmery stejne, smazani aktualniho rozmeru
            int[,] total = new int[som.Width, som.Height];
            int[,] sel = new int[som.Width, som.Height];
            for (int aktD = 0; aktD < dimIndices.Count; aktD++)
            {
                Array.Clear(total, 0, clone.Width * clone.Height);
                Array.Clear(sel, 0, clone.Width * clone.Height);

                int realD = aktD;
                var inputs = (double[][])som.DefaultInput.V.Clone();
                for (int i = 0; i < inputs.Length; i++)
                {
                    inputs[i] = (double[])inputs[i].Clone();
                    inputs[i][realD] = 0;
                }
                for (int x = 0; x < clone.Width; x++)
                {
                    for (int y = 0; y < clone.Height; y++)
                    {
                        clone.W[x, y] = (double[])som.W[x, y].Clone();
                        clone.W[x, y][aktD] = 0;
                    }
                }

                //spocti misclasified
                var metric = clone.DefaultInput.Metric;
                for (int i = 0; i < inputs.Length; i++)
                {
                    var p_novy = clone.FindWinner(inputs[i], metric);
                    total[p_novy.X, p_novy.Y]++;
                    if (selection.Contains(i))
                        sel[p_novy.X, p_novy.Y]++;
                }

                //spocti vaznost
                for (int x = 0; x < clone.Width; x++)
                {
                    for (int y = 0; y < clone.Height; y++)
                    {
                        if (total[x, y] == 0) continue;
                        double p = sel[x, y] * 1.0 / total[x, y];
                        double info1 = p < 0.00001 ? 0 : (Math.Log(p) * p);
                        double info2 = p > 0.99999 ? 0 : (Math.Log(1 - p) * (1 - p));
                        FeatureImportance[realD] += -(info1 + info2) * total[x, y] / inputs.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Vrati na start - ze všech rozměrů je vybrán, a selekce zrušeny
        /// </summary>
        public void Reset()
        {
            // With no InputData the mask keeps its current length and values.
            if (InputData != null)
            {
                SelectedDimensions = new bool[InputData.Dimensions];
                for (int i = 0; i < SelectedDimensions.Length; i++) SelectedDimensions[i] = true;
            }
            ClearFilter();
        }

        /// <summary>
        /// Spusti vypocet SOM s vybranymi rozmery
        /// </summary>
        public void PerformDetection()
        {
            // Cleared so that a ForceStop from an earlier run does not end this one.
            forcedStop = false;
            // dims is a working copy, so SelectedDimensions must have at least
            // InputData.Dimensions entries.
            bool[] dims = new bool[InputData.Dimensions];
            List<int> dimIndices = new List<int>();
            for (int i = 0; i < dims.Length; i++) {
                dims[i] = SelectedDimensions[i];
                if (dims[i]) dimIndices.Add(i);
            }

            FullFlexTrainData projection = PrepareTrainData(dims, dimIndices);

            // The last argument is three quarters of SelectorSOMSteps in integer arithmetic, so
            // the default 30 gives 22.
            BasicSOM som = new BasicSOM(SOMInput.FullFlexible, dimIndices.Count, SelectorSOMWidth, SelectorSOMHeight, (SelectorSOMSteps * 3) / 4);
            som.DefaultInput = projection;
            som.Batch = false;
            som.OnProgress = OnProgress;
            currentRunning = som;
            som.RunFor(SelectorSOMSteps, projection, TrainingSet.Both);
            currentRunning = null;
            // Kept so that PrepareClusteredTriangles looks up LastHit with the same array
            // instances the accepted SOM was trained on.
            projectedInputs = projection.V;

            SOMClassify cl;
            var selinputs = GetSelectionInputs();
            var idxListForError = GetSelectionIndices();
            double myAccuracy = 0;
            // A non-empty selection makes accuracy against the selection the baseline, and the
            // loop later measures distortion as a drop from it.
            if (selinputs.Length > 0)
            {
                cl = new SOMClassify(som, InputsProjection(selinputs, dims));
                myAccuracy = cl.CalcAccuracy(idxListForError, projection.V);
            }
            else
            {
                cl = new SOMClassify(som);
                cl.AutoStop = ClusteringAutoStop;
                cl.MinClusters = ClusterCountHint;
                cl.AutoClassify();
            }
            
            // Distortion starts at 0, so the loop runs at least once when more than three
            // dimensions remain and no stop was requested.
            double distortion = 0;
            var aktual = som;
            var aktClass = cl;
            double aktError = myAccuracy;
            int stepsLeft = SelectionSteps;
            // A rejected removal has distortion ≥ MaxDistortion, which fails this test, so a
            // rejection always ends the loop.
            while (distortion < MaxDistortion && dimIndices.Count > 3 && !forcedStop)
            {
                if (selinputs.Length > 0)
                    CalculateFeatureImportance(aktual, idxListForError, dims, dimIndices);
                else
                    CalculateFeatureImportance(aktual, aktClass, dims, dimIndices);

                // The search starts at position 3, so the first three entries of dimIndices are
                // never candidates. That is also why the loop needs more than three entries.
                int minID = 3;
                for (int i = 4; i < dimIndices.Count; i++)
                {
                    if (FeatureImportance[i] < FeatureImportance[minID]) minID = i;
                }

                // The check comes after scoring, so the final round still refreshes
                // FeatureImportance for the accepted map before leaving.
                if (stepsLeft == 0)
                    break;
                else
                    stepsLeft--;

                // The working mask changes before the outcome is known. Because a rejection exits
                // the loop, the change never reaches SelectedDimensions.
                dims[dimIndices[minID]] = false;
                dimIndices.RemoveAt(minID);

                FullFlexTrainData nextStepData = PrepareTrainData(dims, dimIndices);

                BasicSOM newSom = new BasicSOM(SOMInput.FullFlexible, dimIndices.Count, SelectorSOMWidth, SelectorSOMHeight, (SelectorSOMSteps * 3) / 4);
                newSom.DefaultInput = nextStepData;
                newSom.Batch = false;
                newSom.OnProgress = OnProgress;
                currentRunning = newSom;
                newSom.RunFor(SelectorSOMSteps, nextStepData, TrainingSet.Both);
                currentRunning = null;

                SOMClassify newCl;
                if (selinputs.Length > 0)
                {
                    var nowInputs = InputsProjection(selinputs, dims);
                    newCl = new SOMClassify(newSom, nowInputs);
                    // The accuracy is measured with the new classifier against the new data's
                    // vectors, and aktError is updated in the same expression. The distortion is
                    // the drop from the starting accuracy.
                    distortion = myAccuracy - (aktError = newCl.CalcAccuracy(idxListForError, nextStepData.V));
                    // Updated for every tried step, so after a rejection it describes the rejected
                    // map, not the accepted one.
                    ErrorRate = 1 - aktError;
                }
                else
                {
                    newCl = new SOMClassify(newSom);
                    newCl.AutoStop = ClusteringAutoStop;
                    newCl.MinClusters = ClusterCountHint;
                    newCl.AutoClassify();
                    // Compares the accepted classifier on its own vectors with the new classifier
                    // on the reduced vectors, which gives the share of disagreement as distortion.
                    distortion = aktClass.CalcError(aktual.DefaultInput.V, newCl, nextStepData.V);
                    ErrorRate = distortion;
                }

                if (distortion < MaxDistortion)
                {
                    // dims starts as a copy of SelectedDimensions, and the mask is published only
                    // when a removal is adopted, so it always holds the set of the accepted SOM.
                    for (int j = 0; j < dims.Length; j++) SelectedDimensions[j] = dims[j];
                    projectedInputs = nextStepData.V;
                    aktual = newSom;
                    aktClass = newCl;
                }

                // Reported for every tried step, including the final rejected one.
                if (OnStageEnd != null) OnStageEnd(new FeatureSelectionStage()
                {
                    Error = distortion
                });
            }

            VerticesClustered.Clear();
            // Runs over the accepted map's inputs, which are index-aligned with InputData.V.
            for (int i = 0; i < aktual.DefaultInput.V.Length; i++)
            {
                double[] p = aktual.DefaultInput.V[i];
                if (aktual.LastHit.ContainsKey(p))
                {
                    VerticesClustered[i] = aktClass.InputVectorToClass(p);
                }
            }

            PrepareClusteredTriangles(aktual);
            FilterSOM = aktual;
        }

        /// <summary>
        /// In two passes, gathers the SOM units hit by any input of a selected triangle, then marks
        /// each unselected triangle with any input on one of those units. For example, if selected
        /// triangle 5 has an input on unit (2,3), any other triangle with an input on (2,3) joins
        /// TrianglesClustered. projectedInputs must match the inputs som was trained on.
        /// </summary>
        public void PrepareClusteredTriangles(BasicSOM som)
        {
            TrianglesClustered.Clear();
            HashSet<Point> somPts = new HashSet<Point>();
            foreach (int i in TrianglesOfInterest)
            {
                foreach (int j in InputData.TriangleToInputs(i))
                {
                    double[] p = projectedInputs[j];
                    if (som.LastHit.ContainsKey(p))
                    {
                        somPts.Add(som.LastHit[p]);
                    }
                }
            }

            // Triangle indices run from 0 up to InputData._Triangles, excluding that value.
            for (int i = 0; i < InputData._Triangles; i++)
                if (!TrianglesOfInterest.Contains(i))
                {
                    foreach (int j in InputData.TriangleToInputs(i))
                    {
                        double[] p = projectedInputs[j];
                        if (som.LastHit.ContainsKey(p))
                        {
                            if (somPts.Contains(som.LastHit[p])) TrianglesClustered.Add(i);
                        }
                    }
                }
        }

        /// <summary>
        /// pripravi novy FullFlexTrainData podle vybrane matice rozmeru
        /// </summary>
        /// <param name="dimensions">vektor priznaku, ktere rozmery se v nove ziskane projekci maji pouzit</param>
        /// <returns>vraci novy FullFlexTrainData odpovidajici zadanym parametrum(rozmerum)</returns>
        private FullFlexTrainData PrepareTrainData(bool[] dimensions, List<int> dimIndices)
        {
            // Border, Interior, Metric and TriangleToInputs are shared by reference with
            // InputData. Only V and the dimension names are new.
            FullFlexTrainData FFTempData = new FullFlexTrainData();

            FFTempData.Border = InputData.Border;
            FFTempData._Border = InputData._Border;
            FFTempData.Interior = InputData.Interior;
            FFTempData.Metric = InputData.Metric;
            FFTempData.TriangleToInputs = InputData.TriangleToInputs;
            
            //input data depend on dimensions
            FFTempData.V = InputsProjection(InputData.V, dimensions);

            List<string> temp = new List<string>();
            // dimIndices must list the true entries of dimensions in ascending order, or the names
            // will not match the projected columns.
            for (int j = 0; j < dimIndices.Count; j++)
                temp.Add(InputData.DimensionNames[dimIndices[j]]);
            FFTempData.SetDimensions(temp.ToArray());
            return FFTempData;
        }

        private double[][] InputsProjection(double[][] inputs, bool[] dimensionMask)
        {
            // Keeps the masked coordinates in ascending index order. For example, mask [true,
            // false, true] turns [1, 2, 3] into [1, 3]. Every call allocates fresh arrays, so its
            // results are never the same instances as an earlier projection.
            double[][] res = new double[inputs.Length][];
            List<int> dimIndices = new List<int>();
            for (int j = 0; j < dimensionMask.Length; j++) if (dimensionMask[j]) dimIndices.Add(j);

            for (int i = 0; i < inputs.Length; i++)
            {
                res[i] = new double[dimIndices.Count];
                for (int j = 0; j < dimIndices.Count; j++)
                    res[i][j] = inputs[i][dimIndices[j]];
            }
            return res;
        }

        private HashSet<int> GetSelectionIndices()
        {
            // Union of the input indices of all selected triangles, so an input shared by two
            // triangles appears once.
            HashSet<int> result = new HashSet<int>();
            foreach (int i in TrianglesOfInterest)
            {
                foreach (int j in InputData.TriangleToInputs(i))
                    result.Add(j);
            }
            return result;
        }

        private double[][] GetSelectionInputs()
        {
            var inputIndices = GetSelectionIndices();
            // Rows are references into InputData.V, in the enumeration order of the index set.
            var result = new double[inputIndices.Count][];
            int j = 0;
            foreach (int i in inputIndices)
            {
                result[(j++)] = InputData.V[i];
            }
            return result;
        }

        /// <summary>
        /// vyroba output dat z input dat, podle nastaveni parametru Dimensions a FilterOut
        /// </summary>
        /// <returns>novy TrainData</returns>
        public FullFlexTrainData ProcessData()
        {
            FullFlexTrainData result = new FullFlexTrainData();
            // Uses SelectedDimensions as PerformDetection left it, so only accepted removals
            // appear in the output.
            result.V = InputsProjection(InputData.V, SelectedDimensions);
            result.Border = InputData.Border;
            result._Border = InputData._Border;
            result.Interior = InputData.Interior;
            result.Metric = InputData.Metric;
            result.TriangleToInputs = InputData.TriangleToInputs;

            List<string> temp = new List<string>();
            for (int j = 0; j < SelectedDimensions.Length; j++)
                if (SelectedDimensions[j])
                    temp.Add(InputData.DimensionNames[j]);
            result.SetDimensions(temp.ToArray());

            // Recomputes TrianglesClustered with FilterSOM, so PerformDetection must have run
            // first whenever a selection exists.
            if (TrianglesOfInterest.Count > 0) FilterData(result);
            
            result._debug = InputData._debug + " tdf";
            // OutputData always holds the result of the latest ProcessData call.
            OutputData = result;
            return result;
        }

        private void FilterData(FullFlexTrainData result)
        {
            PrepareClusteredTriangles(FilterSOM);
        }

        public void ForceStop()
        {
            // The detection loop reads the flag only at the top of each round, while Stop asks the
            // map in training to end RunFor early.
            forcedStop = true;
            if (currentRunning != null) currentRunning.Stop = true;
        }

        public struct FeatureSelectionStage
        {
            /// <summary>
            /// Distortion measured for one tried removal, whether or not it was accepted.
            /// </summary>
            public double Error;
        }

        public enum FilterMode
        {
            None,
            SelectedRegions,
            SelectionOnly
        }
    }
}
