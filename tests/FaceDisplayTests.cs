/*
 * UI tests for the FaceDisplay window and its network factory. The tests drive the form by control
 * name through helpers: Click presses a button and waits for the background work to finish, and
 * Settings shows a settings object in the property grid and returns it so the test can change it
 * directly. Drawing is checked by counting matching pixels with Pixels from ShowLenetOutputTests.
 * SaveAndConvert feeds a saved gray box through ImagePadding's 3d mode and the Python runner, and
 * checks that every value arrives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FaceDisplay;
using FaceDisplay.Factories;
using SOMS;
using Xunit;
using static Tests.ShowLenetOutputTests;

namespace Tests
{
    public class FaceDisplayTests
    {
        /// <summary>
        /// The sample model is read from the data folder beside the test assembly.
        /// </summary>
        static string SamplePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.wrl");

        /// <summary>
        /// If the pressed action finishes synchronously the panel stays enabled and the loop ends
        /// at once; after 120 s the helper returns anyway, and the failure shows up in the
        /// assertions that follow.
        /// </summary>
        static void Click(Form f, string button)
        {
            Find<Button>(f, button).PerformClick();
            // Training and detection run on a worker; the actions come back when it is done.
            var watch = Stopwatch.StartNew();
            while (!Find<FlowLayoutPanel>(f, "panelActions").Enabled && watch.Elapsed.TotalSeconds < 120)
            {
                // The test holds the UI thread, so pumping messages here lets the form run
                // whatever re-enables the panel; the short sleep keeps the loop from spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Choosing a combo index makes the form put a settings object in the property grid. These
        /// tests use index 0 for the GNNFactory, 1 for the GrowingNeuralGas, 2 for the
        /// TrainDataFilter and 3 for the GrayBoxDirect.
        /// </summary>
        static object Settings(Form f, int index)
        {
            Find<ComboBox>(f, "cbSettings").SelectedIndex = index;
            return Find<PropertyGrid>(f, "propertyGrid").SelectedObject;
        }

        /// <summary>Saves the window's gray box and has ImagePadding's 3d mode read it.</summary>
        static void SaveAndConvert(MainForm f, int side)
        {
            // A fresh folder per call keeps the saved file, the generated script and its numpy
            // module apart from those of other calls.
            var file = Path.Combine(ImagePaddingTests.NewDir(), "face.3d");
            f.SaveBox(file);
            // The third line of a .3d file holds the ';'-separated values, the same layout Box3d
            // writes; a side of 10 gives 1000 values.
            var values = File.ReadAllLines(file)[2].Split(';');
            Assert.Equal(side * side * side, values.Length);
            ImagePaddingTests.RunImagePadding("3d", file, Path.Combine(Path.GetDirectoryName(file), "faces3d.py"));
            var lines = ImagePaddingTests.RunPython(Path.Combine(Path.GetDirectoryName(file), "faces3d.py"));
            // As in the command-line test, one box gives one split: a labels line followed by five
            // copies of the datum.
            Assert.Equal(6, lines.Length);
            Func<string, double> parse = v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
            // The script lists the values in a different order from the file, so both sides are
            // sorted and only the set of values with their repeats is compared.
            Assert.Equal(values.Select(parse).OrderBy(v => v), lines[1].Split(' ').Select(parse).OrderBy(v => v));
        }

        [Fact]
        public void RegistryFactoryMakesNetworksForEachInputType()
        {
            Assert.IsType<GNNFactory>(ANNFactoryRegistry.Instance.Factories["Growing Neural Gas"]);
            var model = SomsTests.Sample();
            var factory = new GNNFactory();
            Assert.Equal(SOMInput.FullFlexible, factory.InputType);
            // Without FullFlexData a FullFlexible network cannot be made; xUnit's Assert.Throws
            // requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => factory.CreateANN());
            factory.FullFlexData = ModelTrainDataExtractor.ExtractFullFlex(model);
            // Each input type is paired with the vector length its network and inputs must have.
            foreach (var (type, dimension) in new[] { (SOMInput.Raw3D, 3), (SOMInput.VertexWithNormal, 6), (SOMInput.VertexWithNormalDifference, 4),
                                                      (SOMInput.Raw3DFilteredDifference, 3), (SOMInput.FullFlexible, 8) })
            {
                factory.InputType = type;
                var ann = (GrowingNeuralGas)factory.CreateANN();
                var input = factory.CreateInput(ann, model);
                Assert.Equal(type, ann.InputType);
                Assert.Equal(dimension, ann.Dimension);
                Assert.All(input.V, v => Assert.Equal(dimension, v.Length));
                // The input built for a network must be the very instance the network keeps as its
                // DefaultInput.
                Assert.Same(input, ann.DefaultInput);
            }
        }

        [Fact]
        public void WindowShowsTheModelTrainsAndSavesAGrayBox()
        {
            using (var f = new MainForm(SamplePath))
            {
                f.Show();
                var gl = Find<OpenTK.GLControl>(f, "glControl");
                // The textured model: skin and the dark eyes of sample.png.
                Assert.True(Pixels(gl, c => c.R > 100 && c.R > c.B + 30) > 10000);
                Assert.True(Pixels(gl, c => c.R > 20 && c.R < 90 && c.G < 60) > 100);
                Find<CheckBox>(f, "cbWireframe").Checked = true;
                // Wireframe mode adds light gray pixels; it is switched off again so that later
                // counts see the textured model.
                Assert.True(Pixels(gl, c => c.R == c.G && c.G == c.B && c.R > 100) > 1000);
                Find<CheckBox>(f, "cbWireframe").Checked = false;

                Click(f, "btnCreate");
                // The period count is set after the network is created and before training; with
                // 60 periods the trained network ends with 62 nodes.
                Find<NumericUpDown>(f, "nudPeriods").Value = 60;
                Click(f, "btnTrain");
                var gnn = (GrowingNeuralGas)Settings(f, 1);
                Assert.Equal(62, gnn.V.Count);
                // The model is hidden so that only the network's red drawing is counted.
                Find<CheckBox>(f, "cbModel").Checked = false;
                Assert.True(Pixels(gl, c => c.R > 200 && c.G < 50) > 50);

                Click(f, "btnGrayFaces");
                Assert.Matches("^[0-9]+ gray values$", Find<Label>(f, "lblStatus").Text);
                // The network is hidden so the gray faces are counted alone, and the gray faces
                // are hidden in turn before the box is built.
                Find<CheckBox>(f, "cbNetwork").Checked = false;
                Assert.True(Pixels(gl, c => c.R == c.G && c.G == c.B && c.R > 20) > 10000);
                Find<CheckBox>(f, "cbGrayFaces").Checked = false;

                Click(f, "btnGrayBox");
                Assert.True(Pixels(gl, c => c.R > 20) > 5000);
                SaveAndConvert(f, 10);

                // Filtered input draws only the triangles with a kept vertex.
                ((GNNFactory)Settings(f, 0)).InputType = SOMInput.Raw3DFilteredDifference;
                Click(f, "btnCreate");
                Find<CheckBox>(f, "cbModel").Checked = true;
                // Refresh forces the redraw that reports the skipped triangles in the status
                // label.
                gl.Refresh();
                Assert.Matches("^Skipped [1-9][0-9]* triangles$", Find<Label>(f, "lblStatus").Text);
                Click(f, "btnGrayFaces");
                Assert.Matches("^[0-9]+ gray values$", Find<Label>(f, "lblStatus").Text);
                ((GNNFactory)Settings(f, 0)).InputType = SOMInput.FullFlexible;
            }
        }

        /// <summary>
        /// Calls the protected OnMouseDown and OnMouseUp through reflection, so the control's click
        /// handlers run at the given point without a real cursor.
        /// </summary>
        static void MouseClick(Control c, int x, int y)
        {
            var args = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            foreach (var name in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { args });
        }

        [Fact]
        public void WindowPicksTrianglesSelectsFeaturesAndBuildsTheDirectBox()
        {
            var model = SomsTests.Sample();
            using (var f = new MainForm(SamplePath))
            {
                f.Show();
                var gl = Find<OpenTK.GLControl>(f, "glControl");
                Click(f, "btnCreate");
                Find<NumericUpDown>(f, "nudPeriods").Value = 20;
                Click(f, "btnTrain");

                // The view shows -0.25..1.25 of the unit cube on both axes.
                int nose = 2 * (6 * 11 + 5);
                // The centroid of the triangle's three vertices, a point that lies inside that
                // triangle.
                var centre = (model.Vertices[model.Triangles[nose].Index1] + model.Vertices[model.Triangles[nose].Index2] + model.Vertices[model.Triangles[nose].Index3]) / 3;
                // The view spans 1.5 units, so a coordinate maps to (c + 0.25) / 1.5 of the size;
                // x = 0.5 lands mid-width. y is flipped because window rows grow downward.
                MouseClick(gl, (int)((centre.X + 0.25) / 1.5 * gl.Width), (int)(gl.Height - (centre.Y + 0.25) / 1.5 * gl.Height));
                var filter = (TrainDataFilter)Settings(f, 2);
                Assert.Equal(new[] { nose }, filter.TrianglesOfInterest);
                // The neurons the nose's inputs activate are drawn yellow.
                Assert.True(Pixels(gl, c => c.R > 200 && c.G > 200 && c.B < 50) > 0);

                filter.SelectorSOMWidth = filter.SelectorSOMHeight = 6;
                filter.SelectorSOMSteps = 10;
                filter.MaxDistortion = 10;
                Click(f, "btnDetect");
                Assert.NotEmpty(filter.TrianglesClustered);
                // With these detection settings, 180 vertices end up clustered and one of the 8
                // input dimensions is dropped.
                Assert.Equal(180, filter.VerticesClustered.Count);
                Assert.Equal("Kept 7 of 8 dimensions", Find<Label>(f, "lblStatus").Text);

                Click(f, "btnUseFiltered");
                Click(f, "btnCreate");
                // After the filtered features are adopted, a newly created network has the 7 kept
                // dimensions.
                Assert.Equal(7, ((GrowingNeuralGas)Settings(f, 1)).Dimension);

                ((GrayBoxDirect)Settings(f, 3)).Clustered = true;
                Click(f, "btnDirect");
                Assert.Matches("^[0-9]+ classes$", Find<Label>(f, "lblStatus").Text);
                SaveAndConvert(f, 10);

                Click(f, "btnClearSelection");
                Assert.Empty(filter.TrianglesOfInterest);

                // Another model: no vertex classes of the first, and the direct box a fresh window builds on it.
                var second = Path.Combine(ImagePaddingTests.NewDir(), "second.wrl");
                // The second model differs from the sample only by this text replacement.
                File.WriteAllText(second, File.ReadAllText(SamplePath).Replace("0.5955", "0.9"));
                f.OpenModel(second);
                // Opening another model empties the vertex classes found on the first one.
                Assert.Empty(filter.VerticesClustered);
                Click(f, "btnDirect");
                using (var fresh = new MainForm(second))
                {
                    fresh.Show();
                    ((GrayBoxDirect)Settings(fresh, 3)).Clustered = true;
                    Click(fresh, "btnDirect");
                    // A box built after reopening in the used window must match, in both status
                    // text and saved file, one built by a new window on the same model, so nothing
                    // from the first model carries over.
                    Assert.Equal(Find<Label>(fresh, "lblStatus").Text, Find<Label>(f, "lblStatus").Text);
                    Func<MainForm, string> saved = w => { var file = Path.Combine(ImagePaddingTests.NewDir(), "box.3d"); w.SaveBox(file); return File.ReadAllText(file); };
                    Assert.Equal(saved(fresh), saved(f));
                }
            }
        }
    }
}
