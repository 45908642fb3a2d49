/*
 * Tests ImagePadding's window and command line, from padding and cropping bitmaps to the Python
 * scripts it writes. Bmp writes images whose red channel is unique per pixel, and Box3d writes
 * cube files of distinct values. Click fills the file box and presses a button. RunPython runs a
 * generated script with python3 and prints each split, while RunImagePadding starts the built
 * program under mono. Test parallelization is turned off for the assembly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ImagePaddingTests
    {
        /// <summary>
        /// Each call gets its own folder under the temp directory, named by a GUID without hyphens;
        /// the folder is not deleted afterwards.
        /// </summary>
        internal static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "facetests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A bitmap whose red channel is 10 * (x + 1) + y, so every pixel is told apart.</summary>
        static string Bmp(string dir, string name, int w, int h)
        {
            var file = Path.Combine(dir, name + ".bmp");
            using (var b = new Bitmap(w, h))
            {
                for (int x = 0; x < w; x++)
                    for (int y = 0; y < h; y++)
                        b.SetPixel(x, y, Color.FromArgb(10 * (x + 1) + y, 0, 200));
                b.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            return file;
        }

        static string Box3d(string dir, string name, int side)
        {
            var file = Path.Combine(dir, name + ".3d");
            // Value i is i / 1000 written with a decimal point whatever the culture, so a side of
            // 2 gives 0, 0.001 up to 0.007.
            var values = Enumerable.Range(0, side * side * side).Select(i => (i / 1000.0).ToString(System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllLines(file, new[] { name, side.ToString(), string.Join(";", values) });
            return file;
        }

        /// <summary>
        /// The files go one per line; Controls.Find searches nested controls, and taking [0] throws
        /// when no control has that name.
        /// </summary>
        static void Click(Form f, string files, string button)
        {
            ((TextBox)f.Controls.Find("tbFiles", true)[0]).Text = files;
            ((Button)f.Controls.Find(button, true)[0]).PerformClick();
        }

        /// <summary>
        /// Imports the written script beside a stand-in numpy whose array keeps the list, and
        /// prints each split as its labels line followed by one line of values per datum.
        /// </summary>
        internal static string[] RunPython(string script)
        {
            var dir = Path.GetDirectoryName(script);
            // Writes a numpy module beside the script whose array is a plain list and whose
            // division returns the list unchanged, so the printed values are the raw ones and real
            // numpy is not needed.
            File.WriteAllText(Path.Combine(dir, "numpy.py"), "class array(list):\n    def __truediv__(s, c): return s\n");
            // With '.' on sys.path and the working directory set to the script's folder, both the
            // script and that numpy module import from there; flat flattens one level of nesting
            // within each datum.
            var code = "import sys; sys.path.insert(0, '.'); import " + Path.GetFileNameWithoutExtension(script) + " as m\n" +
                "flat = lambda d: [v for s in d for v in (s if isinstance(s, list) else [s])]\n" +
                "for data, lbl in m.get_faces():\n" +
                "    print(','.join(str(l) for l in lbl))\n" +
                "    for d in data: print(' '.join(repr(v) for v in flat(d)))\n";
            // The program text goes in one -c argument, with its double quotes escaped so the
            // argument is not split.
            var psi = new ProcessStartInfo("python3", "-c \"" + code.Replace("\"", "\\\"") + "\"")
            { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEnd();
                var err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // Any nonzero exit fails the test, using Python's error output as the message.
                Assert.True(p.ExitCode == 0, err);
                // Empty entries are dropped, so the trailing newline does not add a blank last
                // line.
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>Starts the built ImagePadding.exe with the arguments, as its command-line users do.</summary>
        internal static void RunImagePadding(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImagePadding.exe");
            // Every argument, including the program path, is quoted so that paths with spaces stay
            // whole.
            var line = string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\""));
            using (var p = Process.Start(new ProcessStartInfo("mono", line) { UseShellExecute = false, RedirectStandardError = true }))
            {
                var err = p.StandardError.ReadToEnd();
                // The test fails if the program runs past 60 s or exits with a nonzero code.
                Assert.True(p.WaitForExit(60000) && p.ExitCode == 0, err);
            }
        }

        /// <summary>
        /// Expected values of a srcW by srcH Bmp image placed at the top left of a w by h grid, row
        /// by row, with zeros elsewhere. For w = 32, the pixel x = 1, y = 1 lands at index 33 with
        /// the value 21.
        /// </summary>
        static string Expected2d(int w, int h, int srcW, int srcH)
        {
            var values = new int[w * h];
            for (int y = 0; y < h && y < srcH; y++)
                for (int x = 0; x < w && x < srcW; x++)
                    values[y * w + x] = 10 * (x + 1) + y;
            return string.Join(" ", values);
        }

        [Fact]
        public void PadCentresEachImageOnBlackInTheTargetFolder()
        {
            var dir = NewDir();
            // The 4x2 image is smaller than the 8x6 target and gets padded; the 10x8 image is
            // larger and gets cropped.
            var small = Bmp(dir, "small", 4, 2);
            var large = Bmp(dir, "large", 10, 8);
            using (var f = new ImagePadding.MainForm())
            {
                f.Show();
                ((NumericUpDown)f.Controls.Find("numericUpDownWidth", true)[0]).Value = 8;
                ((NumericUpDown)f.Controls.Find("numericUpDownHeight", true)[0]).Value = 6;
                // The third entry is not an image, and only the two bitmaps end up in the padded
                // folder.
                Click(f, small + Environment.NewLine + large + Environment.NewLine + Path.Combine(dir, "notes.txt"), "btnPad");
            }
            using (var padded = new Bitmap(Path.Combine(dir, "padded", "small.bmp")))
            {
                Assert.Equal(new Size(8, 6), padded.Size);
                // Centring puts the source origin at ((8 - 4) / 2, (6 - 2) / 2) = (2, 2), so that
                // pixel shows red 10 and (5, 3) shows source (3, 1) = 41; (1, 2) and (6, 4) lie
                // outside the image and are black.
                Assert.Equal(Color.FromArgb(10, 0, 200).ToArgb(), padded.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.FromArgb(41, 0, 200).ToArgb(), padded.GetPixel(5, 3).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), padded.GetPixel(1, 2).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), padded.GetPixel(6, 4).ToArgb());
            }
            using (var cropped = new Bitmap(Path.Combine(dir, "padded", "large.bmp")))
            {
                // Cropping drops (10 - 8) / 2 = 1 column and (8 - 6) / 2 = 1 row, so (0, 0) shows
                // source (1, 1) = 21 and (7, 5) shows source (8, 6) = 96.
                Assert.Equal(Color.FromArgb(10 * 2 + 1, 0, 200).ToArgb(), cropped.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.FromArgb(10 * 9 + 6, 0, 200).ToArgb(), cropped.GetPixel(7, 5).ToArgb());
            }
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "padded")).Length);
        }

        [Fact]
        public void DroppedFilesAreAddedToTheList()
        {
            using (var f = new ImagePadding.MainForm())
            {
                f.Show();
                var box = (TextBox)f.Controls.Find("tbFiles", true)[0];
                var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { "/a/one.bmp", "/a/two.bmp" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                // The same drop is delivered twice, so the list shows that drops append to the
                // box, with duplicates kept, rather than replacing its contents.
                foreach (var name in new[] { "OnDragOver", "OnDragDrop", "OnDragDrop" })
                    typeof(Control).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { drop });
                Assert.Equal(DragDropEffects.All, drop.Effect);
                Assert.Equal(new[] { "/a/one.bmp", "/a/two.bmp", "/a/one.bmp", "/a/two.bmp" }, box.Lines);
            }
        }

        [Fact]
        public void Python2dSplitsLabelsAndRunLengthRowsOfTheListedBitmaps()
        {
            var dir = NewDir();
            var names = new[] { "anna_m", "bob", "cecil_m_2", "dora" };
            var files = names.Select(n => Bmp(dir, n, 4, 3)).ToList();
            using (var f = new ImagePadding.MainForm())
            {
                f.Show();
                // With no existing file listed there is no folder to write to: nothing happens.
                Click(f, Path.Combine(dir, "missing.bmp"), "btnPython2D");
                Assert.False(File.Exists(Path.Combine(dir, "faces2d.py")));
                Click(f, string.Join(Environment.NewLine, files), "btnPython2D");
            }
            var script = Path.Combine(dir, "faces2d.py");
            var text = File.ReadAllText(script);
            // 4 files: 2 for training, 1 for validation, 1 for testing.
            var lines = RunPython(script);
            // Lines without spaces are label lines: training shows a labels line and 2 data, then
            // validation and test show a labels line and 1 datum each, for 7 lines in all.
            Assert.Equal(new[] { 0, 3, 5 }, Enumerable.Range(0, lines.Length).Where(i => !lines[i].Contains(" ")).ToArray());
            // Each datum in the script is marked "[ #name", which gives the order the script
            // chose; it is compared only as a set against the input names.
            var order = text.Split('\n').Where(l => l.Contains("[ #")).Select(l => l.Substring(l.IndexOf('#') + 1).Trim()).ToList();
            Assert.Equal(names.OrderBy(n => n), order.OrderBy(n => n));
            var labels = string.Join(",", lines[0], lines[3], lines[5]).Split(',');
            // A name ending in "_m" or containing "_m_" is labelled 1, and the labels follow the
            // script's order.
            Assert.Equal(order.Select(n => n.EndsWith("_m") || n.Contains("_m_") ? "1" : "0"), labels);
            // The division does nothing here, so every datum is the raw 4x3 image at the top left
            // of a 32x32 grid.
            Assert.All(new[] { lines[1], lines[2], lines[4], lines[6] }, l => Assert.Equal(Expected2d(32, 32, 4, 3), l));
            Assert.Contains("   c=255.0", text);
        }

        [Fact]
        public void Python3dNamesEveryValueWithoutPythonKeywords()
        {
            var dir = NewDir();
            // 7^3 distinct values take the generated names past "if" and "If".
            var files = new[] { "p1_m", "p2", "p3" }.Select(n => Box3d(dir, n, 7)).ToList();
            using (var f = new ImagePadding.MainForm())
            {
                f.Show();
                Click(f, "", "btnPython3D");
                Click(f, string.Join(Environment.NewLine, files), "btnPython3D");
            }
            var script = Path.Combine(dir, "faces3d.py");
            // The constant definitions start two lines after the return line, one for each of the
            // 7^3 = 343 distinct values.
            var consts = File.ReadAllLines(script).SkipWhile(l => !l.StartsWith("   return")).Skip(2).ToList();
            Assert.Equal(343, consts.Count);
            Assert.DoesNotContain(consts, c => c.StartsWith("if=") || c.StartsWith("If="));
            var lines = RunPython(script);
            // A datum lists its z slices, each slice x fastest; the file runs x, y, z with z fastest.
            var box = string.Join(" ", from z in Enumerable.Range(0, 7) from y in Enumerable.Range(0, 7) from x in Enumerable.Range(0, 7)
                                       select ((x * 49 + y * 7 + z) / 1000.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            // Across all splits exactly one file, p1_m, is labelled 1.
            Assert.Equal("0,0,1", string.Join(",", lines.Where(l => !l.Contains(" ")).SelectMany(l => l.Split(',')).OrderBy(l => l)));
            Assert.Equal(new[] { box, box, box }, lines.Where(l => l.Contains(" ")));
        }

        [Fact]
        public void CommandLineModesWriteTheScriptAndClose()
        {
            var dir = NewDir();
            var input = Bmp(dir, "face_m", 4, 3);
            var box = Box3d(dir, "box", 2);
            // 2d mode takes the input, the output script, and the width and height; it writes
            // pad.<name>.bmp beside the input.
            RunImagePadding("2d", input, Path.Combine(dir, "out2.py"), "6", "5");
            RunImagePadding("3d", box, Path.Combine(dir, "out3.py"));
            using (var padded = new Bitmap(Path.Combine(dir, "pad.face_m.bmp")))
                Assert.Equal(new Size(6, 5), padded.Size);
            var row = new int[30];
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 4; x++)
                    row[(y + 1) * 6 + x + 1] = 10 * (x + 1) + y;
            var lines2 = RunPython(Path.Combine(dir, "out2.py"));
            // face_m gives label 1, and the single image appears as five identical data.
            Assert.Equal(new[] { "1,1,1,1,1" }.Concat(Enumerable.Repeat(string.Join(" ", row), 5)), RunPython(Path.Combine(dir, "out2.py")));
            // With a side of 2, file index i = 4x + 2y + z; the output lists z slices with x
            // fastest, giving 0, 4, 2, 6, then 1, 5, 3, 7 thousandths.
            Assert.Equal(new[] { "0,0,0,0,0" }.Concat(Enumerable.Repeat("0 0.004 0.002 0.006 0.001 0.005 0.003 0.007", 5)), RunPython(Path.Combine(dir, "out3.py")));
        }
    }
}
