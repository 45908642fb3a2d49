/*
 * Tests ShowLenetOutput's dump reader, its 2D page and 3D cube processors, and its window's GL
 * drawing. Dump copies a sample dump into a fresh folder, since results are written beside it.
 * Find and Pixels are shared with FaceDisplayTests. Pixels repaints a GLControl and counts the
 * matching pixels of its framebuffer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ShowLenetOutput;
using Xunit;

namespace Tests
{
    public class ShowLenetOutputTests
    {
        /// <summary>A copy of a sample dump in a new folder, where the results are written.</summary>
        static string Dump(string name)
        {
            var file = Path.Combine(ImagePaddingTests.NewDir(), name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), file);
            return file;
        }

        internal static T Find<T>(Form f, string name) where T : Control
        {
            // Searches nested controls and takes the first match; a missing name throws out of
            // range, and a control of another type throws on the cast.
            return (T)f.Controls.Find(name, true)[0];
        }

        /// <summary>Redraws the control and counts the drawn pixels that match.</summary>
        internal static int Pixels(OpenTK.GLControl gl, Func<Color, bool> match)
        {
            // Refresh paints at once and DoEvents handles pending messages, so the screenshot
            // holds the current frame.
            gl.Refresh();
            Application.DoEvents();
            using (var shot = gl.GrabScreenshot())
                return Enumerable.Range(0, shot.Width * shot.Height).Count(i => match(shot.GetPixel(i % shot.Width, i / shot.Width)));
        }

        [Fact]
        public void LenetOutputReadsTheNestedDump()
        {
            // 3 splits of [batches, expected labels]; a batch holds 2 layers and the predicted labels.
            var o = LenetOutput.FromFile(Dump("lenet2d.txt"));
            Assert.Equal(3, o.Dimension);
            // o[0][1] holds the expected labels of the first split, and o[0][0][0][2] holds the
            // predicted labels of its first batch.
            Assert.Equal(new double[] { 1, 0, 1 }, o[0][1].Value);
            Assert.Equal(new double[] { 1, 1 }, o[0][0][0][2].Value);
            var layer1 = o[0][0][0][1];
            Assert.Equal(2, layer1.Dimension);
            Assert.Equal(20, layer1[1].Dimension);
            Assert.Equal(2, layer1[1][19].Dimension);
            Assert.Equal(2, layer1[1][19][1].Value.Length);
            // Each node's Dimension counts its children, and the last item at a level has no Next.
            Assert.Null(layer1[1][19][1].Next);
            var first = File.ReadLines(Dump("lenet2d.txt")).First(l => l.Contains(" "));
            // The first line containing a space is the first row of numbers, and its first number
            // is the innermost first value.
            Assert.Equal(double.Parse(first.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), o[0][0][0][0][0][0][0].Value[0]);
        }

        [Fact]
        public void TwoDimensionalPagesShowTheMapsNamesAndErrorRate()
        {
            var dump = Dump("lenet2d.txt");
            var faces = Path.Combine(Path.GetDirectoryName(dump), "faces2d.py");
            // Under the train, validate and test headings, each "[ #name" line names the next
            // sample of that split.
            File.WriteAllText(faces, "   train=[\n   [ #alice_m\n   [ #bob\n   [ #erin\n   validate=[\n   [ #carol\n   test=[\n   [ #dave_m\n");
            using (var f = new MainForm())
            {
                f.Show();
                Find<TextBox>(f, "tbDump").Text = dump;
                Find<TextBox>(f, "tbFaces").Text = faces;
                Find<Button>(f, "btn2d").PerformClick();
                // One page per split, in folders p0, p1 and p2.
                Assert.Equal(new[] { "p0", "p1", "p2" }.Select(p => Path.Combine(Path.GetDirectoryName(dump), p, "index.htm")),
                    Find<ListBox>(f, "lbPages").Items.Cast<string>());
            }
            var p0 = Path.Combine(Path.GetDirectoryName(dump), "p0");
            var page = File.ReadAllText(Path.Combine(p0, "index.htm"));
            Assert.Contains("<h1>training set</h1>", page);
            // The training split comes in batches of 2 and 1: each sample's row, under its name, shows its own maps.
            var rows = page.Split(new[] { "<tr><td colspan='5'>" }, StringSplitOptions.None).Skip(1).ToArray();
            Assert.Equal(new[] { "alice_m", "bob", "erin" }, rows.Select(r => r.Substring(0, r.IndexOf('<'))));
            for (int n = 0; n < 3; n++)
                Assert.Equal(new[] { n, n, n }, Regex.Matches(rows[n], "src='img([0-9]+)_l").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
            Assert.Equal(3, Enumerable.Range(0, 3).Select(n => Convert.ToBase64String(File.ReadAllBytes(Path.Combine(p0, "img" + n + "_l0_f0.png")))).Distinct().Count());
            Assert.Contains("Model label: 0<br /> <> <br />Network's output: 1", page);
            // Two of the three samples match their label, so the error is 1 / 3 = 33.33%.
            Assert.Contains("OK 2 / 3 &rarr; error=33.33%", page);
            Assert.Contains("carol", File.ReadAllText(Path.Combine(Path.GetDirectoryName(dump), "p1", "index.htm")));
            Assert.Contains("OK 2 / 2 &rarr; error=0%", File.ReadAllText(Path.Combine(Path.GetDirectoryName(dump), "p1", "index.htm")));
            // Layer 0 has 2 maps of 4x4: a PNG each. Layer 1 has 20 maps of 2x2: tiled 3 a row into one PNG.
            foreach (var png in new[] { "img0_l0_f0.png", "img0_l0_f1.png", "img2_l0_f1.png" })
            {
                Assert.Contains("src='" + png + "'", page);
                using (var b = new Bitmap(Path.Combine(p0, png)))
                {
                    // A 4x4 map becomes 20x20, so reading x = 0, 5, 10, 15 takes one pixel per
                    // column of cells.
                    Assert.Equal(new Size(20, 20), b.Size);
                    Assert.True(Enumerable.Range(0, 4).Select(i => b.GetPixel(i * 5, 0).R).Distinct().Count() > 1);
                }
            }
            Assert.Contains("src='img1_l1.png'", page);
            Assert.False(File.Exists(Path.Combine(p0, "img0_l1_f0.png")));
            using (var tiled = new Bitmap(Path.Combine(p0, "img0_l1.png")))
            {
                // Twenty 20 px tiles at 3 per row need 7 rows, giving 3 * 20 = 60 by 7 * 20 = 140.
                Assert.Equal(new Size(60, 140), tiled.Size);
                Assert.Equal(Color.FromArgb(0, 0, 0, 0), tiled.GetPixel(2, 2));
                Assert.Equal(255, tiled.GetPixel(5, 5).A);
            }

            // One sample with 20 maps of 4x4: the tiled layer takes as many columns as keep it within 400 px high.
            Func<int, string, string> list = (n, item) => "x\n" + n + "\n" + string.Concat(Enumerable.Repeat(item, n));
            var label = "x\n1\n[]\n1\n";
            var tall = Path.Combine(ImagePaddingTests.NewDir(), "tall.txt");
            File.WriteAllText(tall, list(1, "x\n2\n" + list(1, "x\n2\n" + list(1, list(20, list(4, "x\n4\n[]\n0 1 0 1\n"))) + label) + label));
            Lenet2dProcessor.Process(LenetOutput.FromFile(tall), Path.GetDirectoryName(tall), null);
            using (var tiled = new Bitmap(Path.Combine(Path.GetDirectoryName(tall), "p0", "img0_l0.png")))
                Assert.Equal(new Size(60, 300), tiled.Size);
        }

        [Fact]
        public void ThreeDimensionalMapsAreNormalizedCubesNamedBySplit()
        {
            var o = LenetOutput.FromFile(Dump("lenet3d.txt"));
            var result = Lenet3dProcessor.Process(o, Path.GetTempPath(), null);
            var split = Assert.Single(result);
            // With a single split, its name is "-- user test --"; samples show as "0 " and "1 ".
            Assert.Equal("-- user test --", split.ToString());
            Assert.Equal(new[] { "0 ", "1 " }, split.Select(s => s.ToString()));
            var maps = split[0][0];
            Assert.Equal("Layer 0", maps.ToString());
            Assert.Equal(new[] { "Feature map 0", "Feature map 1" }, maps.Select(m => m.ToString()));
            var values = maps.SelectMany(m => m.Values.Cast<double>()).ToList();
            // Values are scaled together across all maps of a sample's layer, so the smallest
            // becomes 0 and the largest 1, checked to 9 decimal places.
            Assert.Equal(0, values.Min(), 9);
            Assert.Equal(1, values.Max(), 9);
            // Each map is a 3x3x3 cube of 27 values.
            Assert.All(maps, m => Assert.Equal(27, m.Values.Length));
            Assert.Equal(new[] { 1, 1 }, split.Select(s => s[0][1].Label));
            Assert.Equal(new[] { 1, 0 }, split.Select(s => s[0][1].Y));
            Assert.Equal(1, split[1][0][0].Image);
            // The cube is indexed [y, z, depth] from the dump's [depth][map][z][y], scaled by the sample's range in the layer.
            var sample = o[0][0][0][0][0];
            var raw = Enumerable.Range(0, 3).SelectMany(d => Enumerable.Range(0, 2).SelectMany(m => Enumerable.Range(0, 3).SelectMany(z => sample[d][m][z].Value))).ToList();
            Assert.Equal((sample[0][1][2].Value[1] - raw.Min()) / (raw.Max() - raw.Min()), maps[1].Values[1, 2, 0], 9);

            // More than three splits are user tests too.
            o.Next.Add(o[0]);
            o.Next.Add(o[0]);
            o.Next.Add(o[0]);
            o.Dimension = 4;
            Assert.All(Lenet3dProcessor.Process(o, Path.GetTempPath(), null), s => Assert.Equal("-- user test --", s.ToString()));
        }

        [Fact]
        public void WindowDrawsTheChosenFeatureMapAsGrayCubes()
        {
            using (var f = new MainForm())
            {
                f.Show();
                Find<TextBox>(f, "tbDump").Text = Dump("lenet3d.txt");
                Find<Button>(f, "btn3d").PerformClick();
                var tree = Find<TreeView>(f, "tvMaps");
                var gl = Find<OpenTK.GLControl>(f, "glControl");
                // Counts lit pixels, those whose green exceeds 20.
                Func<int> lit = () => Pixels(gl, c => c.G > 20);
                Assert.Equal(0, lit());
                // Split 0, sample 1, layer 0, feature map 1.
                tree.SelectedNode = tree.Nodes[0].Nodes[1].Nodes[0].Nodes[1];
                // The map's Name is empty, so the text begins with the space before the image
                // number.
                Assert.StartsWith(" (1): label 1, network's output 0", Find<Label>(f, "lblInfo").Text);
                int full = lit();
                Assert.True(full > 1000, full.ToString());
                Find<TrackBar>(f, "tbRegularize").Value = 30;
                int regularized = lit();
                // Raising the track bar to 30 lights fewer pixels, but not none.
                Assert.True(regularized > 0 && regularized < full, regularized + " of " + full);
            }
        }
    }
}
