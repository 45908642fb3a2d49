/*
 * Pads images onto a fixed-size black canvas, and turns bitmaps or voxel text files into a Python
 * module whose get_faces() returns shuffled train, validation and test sets with 0/1 labels. Paths
 * reach the form by drag-and-drop into the file box, one per line. The Pad button writes centered
 * .bmp copies, and the two Python buttons write faces2d.py or faces3d.py beside the last existing
 * listed file. Both converters fill parallel data, label and name lists, shuffle them with a fixed
 * seed, split them and write each datum as run-length list arithmetic. With command-line
 * arguments, Load runs one conversion and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;

namespace ImagePadding
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }
        char[] split_semicolon = ";".ToCharArray();
        /// <summary>
        /// Forces '.' as the decimal separator whatever the user's culture, both when parsing .3d
        /// values and when writing constants, so the Python literals stay valid.
        /// </summary>
        System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo() { NumberDecimalSeparator = "." };

        /// <summary>
        /// Shared state between FilesToPython3D and valconst: each distinct voxel value gets one
        /// short identifier, and generator counts candidate names; both are reset at the start of
        /// every 3D export so names restart at "a".
        /// </summary>
        Dictionary<double, string> valueConsts = new Dictionary<double, string>();
        string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        int generator = 0;
        /// <summary>
        /// Generated constant names whose lowercase form appears here are skipped, so a value is
        /// never bound to a reserved word such as "if" or "IF".
        /// </summary>
        string[] python_keywords = new string[] { "and" , "del" ,"from" , "not" , "while"
               , "as" , "elif"  , "global"  , "or"  , "with"
              , "assert" , "else"  , "if"  , "pass"  , "yield"
              , "break" , "except"  , "import"  , "print"
              , "class" , "exec"  , "in"  , "raise"
              , "continue" , "finally"  , "is"  , "return"
              , "def" , "for"  , "lambda"  , "try"  };

        private void tbFiles_DragDrop(object sender, DragEventArgs e)
        {
            // Dropped paths are added one per line after any existing text, so repeated drops
            // build up a single list.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            string newStr = string.Join(Environment.NewLine, files);

            if(tbFiles.Text != "") tbFiles.AppendText(Environment.NewLine + newStr);
            else tbFiles.Text = newStr;
        }

        private void tbFiles_DragOver(object sender, DragEventArgs e)
        {

            // Without this the effect stays None and the box refuses the drop; only file drops are
            // accepted.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.All;
            }
        }
        private void PadFile(string inputf, string outputf, int width, int height)
        {
            // The Bitmap constructor gives a width x height canvas holding a scaled copy of the
            // source, but Clear then wipes it, so only the unscaled draw below shows on black.
            using (Image source = Image.FromFile(inputf))
            using (Bitmap img = new Bitmap(source, width, height))
            {
                using (Graphics imgout = Graphics.FromImage(img))
                {
                    imgout.Clear(Color.Black);
                    // Centers the source by integer halving; a 20x10 image on 32x32 lands at (6,
                    // 11), and a source larger than the target gets a negative offset and is
                    // cropped evenly on both sides.
                    imgout.DrawImageUnscaled(source, (width - source.Width) / 2, (height - source.Height) / 2);
                }
                img.Save(outputf, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }
        private void btnPad_Click(object sender, EventArgs e)
        {
            int width = (int)numericUpDownWidth.Value;
            int height = (int)numericUpDownHeight.Value;
            // Lines that are not .bmp, .jpg or .png (any case) or do not exist are skipped without
            // a message.
            foreach (string file in tbFiles.Lines)
            {
                string ext = Path.GetExtension(file).ToLower();
                if (ext != ".bmp" && ext != ".jpg" && ext != ".png") continue;
                if (File.Exists(file))
                {                    
                    string filew = Path.GetFileNameWithoutExtension(file);
                    string outdir = tbTargetDir.Text;
                    // "$dir" in the target directory is replaced by each input file's own folder,
                    // so the default "$dir\padded" writes next to each source; backslashes are
                    // folder separators on every system.
                    outdir = outdir.Replace("$dir", Path.GetDirectoryName(file));
                    // Collapses doubled backslashes but keeps the first character out of the
                    // search, so a leading "\\server" share prefix survives while "C:\a\\b"
                    // becomes "C:\a\b".
                    outdir = outdir.Substring(0, 1) + outdir.Substring(1).Replace("\\\\", "\\");
                    outdir = outdir.Replace('\\', Path.DirectorySeparatorChar);
                    if(!Directory.Exists(outdir)) Directory.CreateDirectory(outdir);
                    // Output is always .bmp named after the source, so inputs that differ only in
                    // extension in one folder write the same file and the later one wins.
                    string output = Path.Combine(outdir, filew + ".bmp");
                    PadFile(file, output, width, height);
                }
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = tbTargetDir.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                tbTargetDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }
        private void FilesToPython2D(string[] files, int width, int height, string targetfile, bool forcedFormat)
        {
            List<int[,]> data = new List<int[,]>();
            List<int> labels = new List<int>();
            List<string> names = new List<string>();
            string last_passed = null;
            foreach (string file in files)
            {
                // Only .bmp files are read, so other files listed in the box are ignored here;
                // last_passed stays null only when none qualified.
                if (!file.ToLower().EndsWith(".bmp")) continue;
                last_passed = file;
                using (var img = new Bitmap(file))
                {
                    // Only the red channel is stored, indexed [x, y]; pixels past the image's own
                    // size stay 0, so a smaller image is padded with zeros.
                    int[,] d = new int[width, height];
                    for (int x = 0; x < width && x < img.Width; x++)
                        for (int y = 0; y < height && y < img.Height; y++)
                        {
                            d[x, y] = img.GetPixel(x, y).R;
                        }
                    data.Add(d);
                    string name = Path.GetFileNameWithoutExtension(file);
                    // Label 1 when the name ends in "_m" or contains "_m_", else 0; "face_m" gives
                    // 1, "face_f" gives 0.
                    labels.Add(name.EndsWith("_m") || name.Contains("_m_")?1:0);
                    names.Add(name);
                }
            }
            // A forced split needs at least three images; an unforced call writes whenever one
            // image was read.
            if (last_passed != null && (data.Count >= 3 || !forcedFormat))
            {
                using (var sw = new StreamWriter(targetfile))
                {
                    // Example with 5 images in forced mode: 5*7/10 = 3 train, 5/10 = 0 raised to 1
                    // validation, leaving 1 for test; with 3 images it is 2, 1 and 0.
                    int train_count = data.Count*7/10;
                    int valid_count= data.Count / 10;
                    if (forcedFormat)
                    {
                        if (train_count < 1) train_count = 1;
                        if (valid_count < 1) valid_count = 1;
                    }
                    else
                    {
                        // Unforced output puts everything in train and leaves validate and test
                        // empty.
                        train_count = data.Count;
                        valid_count = 0;
                    }

                    // Fisher–Yates shuffle with a fixed seed, so the same inputs give the same
                    // order every run; j ranges 0..count-i-1 and all three lists swap together to
                    // keep label and name aligned with each datum.
                    Random r = new Random(123);
                    for (int i = 0; i < data.Count-1; i++)
                    {
                        var old = data[i];
                        var old_label = labels[i];
                        var old_name = names[i];
                        int j = r.Next(data.Count - i);
                        data[i] = data[i + j];
                        labels[i] = labels[i + j];
                        names[i] = names[i + j];
                        labels[i + j] = old_label;
                        data[i + j] = old;
                        names[i + j] = old_name;
                    }
                    sw.WriteLine("import numpy as N");
                    sw.WriteLine("def get_faces():");
                    sw.WriteLine("   c=255.0");
                    sw.WriteLine("   train=[");
                    for (int i = 0; i < train_count; i++)
                    {
                        WriteDatumPython2d(sw, data[i], width, height, i==0, names[i]);
                    }
                    sw.WriteLine("         ]");
                    sw.WriteLine("   trainlbl=["+(string.Join(",",labels.Take(train_count).Select(x=>x.ToString()).ToArray()))+"]");
                    sw.WriteLine("   validate=[");
                    for (int i = 0; i < valid_count; i++) WriteDatumPython2d(sw, data[i+train_count], width, height, i==0, names[i+train_count]);
                    sw.WriteLine("         ]");
                    sw.WriteLine("   vallbl=["+(string.Join(",",labels.Skip(train_count).Take(valid_count).Select(x=>x.ToString()).ToArray()))+"]");
                    sw.WriteLine("   test=[");
                    for (int i = train_count+valid_count; i < data.Count; i++) WriteDatumPython2d(sw, data[i], width, height, i==train_count+valid_count, names[i]);
                    sw.WriteLine("         ]");
                    sw.WriteLine("   testlbl=["+(string.Join(",",labels.Skip(train_count+valid_count).Select(x=>x.ToString()).ToArray()))+"]");
                    // Pixel values were written as 0..255 integers; dividing by c in Python scales
                    // them to 0..1.
                    sw.WriteLine("   return (N.array(train)/c, trainlbl), (N.array(validate)/c, vallbl), (N.array(test)/c, testlbl)");
                    sw.WriteLine();
                }
            }
        }
        private void btnPython2D_Click(object sender, EventArgs e)
        {
            int width = (int)numericUpDownWidth.Value;
            int height = (int)numericUpDownHeight.Value;
            var existingFiles = tbFiles.Lines.Where(l => File.Exists(l)).ToArray();
            // The script is written into the folder of the last existing file listed; with no
            // existing lines nothing is written.
            if (existingFiles.Length == 0) return;
            // Only the folder is taken from this path; the file itself may be skipped later if it
            // is not .bmp.
            string targetfile = Path.Combine(Path.GetDirectoryName(existingFiles.Last()), "faces2d.py");
            FilesToPython2D(existingFiles, width, height, targetfile, true);
        }
        private void WriteDatumPython2d(StreamWriter sw, int[,] p, int width, int height, bool first, string name)
        {
            if (!first)
                sw.WriteLine(",");
            // The name sits in a Python comment, so the datum starts as an empty list "[ ]"
            // followed by "+" and the run terms.
            sw.WriteLine("   [ #"+name);
            sw.Write("   ]+");

            int ycode = 0;
            // Walks the pixels as one flat index with x = ijc % width fastest, extends ijn while
            // the next value repeats, and writes "[v]*n" for runs; for the values 0,0,0,5 it
            // writes "[0]+... " as "[0]*3+[5]", which Python expands into a flat width*height
            // list.
            for (int ijc = 0; ijc < width * height; )
            {
                int i = ijc % width;
                int j =  ijc / width;
                int ijn = ijc;
                while (ijn + 1 < (width* height) && p[(ijn+1)%width, (ijn+1)/width] == p[i, j]) ijn++;
                sw.Write("["+p[i, j]+"]");
                if (ijn > ijc)
                {
                    sw.Write("*"+(ijn-ijc+1));
                }
                ijc = ijn + 1;
                if(ijc < width * height) sw.Write("+");
                // Breaks the output line when the run ends on a new row; a run crossing several
                // rows gives one line break.
                if(ycode != (ijc / width)) sw.WriteLine();
                ycode = ijc / width;
            }
        }


        private void FilesToPython3D(string[] files, string output, bool forceFormat)
        {
            // Resetting here keeps constants from an earlier export out of this file.
            valueConsts = new Dictionary<double, string>();
            generator = 0;
            List<double[,,]> data = new List<double[,,]>();
            List<int> labels = new List<int>();
            List<string> names = new List<string>();
            string last_passed = null;
            foreach (string file in files)
            {
                if (!file.ToLower().EndsWith(".3d")) continue;
                last_passed = file;
                using (var img = new StreamReader(file))
                {
                    // A .3d file holds the name on line one, the cube side on line two, and side^3
                    // semicolon-separated numbers on line three, filled with z varying fastest,
                    // then y, then x.
                    string name = img.ReadLine();
                    int side = Int32.Parse(img.ReadLine());
                    double[,,] d = new double[side, side, side];
                    var positions = img.ReadLine().Split(split_semicolon);
                    int count=0;
                    for (int x = 0; x < side; x++)
                        for (int y = 0; y < side; y++)
                            for (int z = 0; z < side; z++)
                                d[x, y, z] = Double.Parse(positions[count++],nfi);

                    data.Add(d);
                    labels.Add(name.EndsWith("_m") || name.Contains("_m_") ? 1 : 0);
                    names.Add(name);
                }
            }
            // Unlike the 2D export, at least three volumes are required even when the split is not
            // forced.
            if (last_passed != null && data.Count >= 3)
            {
                using (var sw = new StreamWriter(output))
                {
                    int train_count = data.Count*7/10;
                    int valid_count= data.Count / 10;
                    if (forceFormat)
                    {
                        if (train_count < 1) train_count = 1;
                        if (valid_count < 1) valid_count = 1;
                    }
                    else
                    {
                        train_count = data.Count;
                        valid_count = 0;
                    }

                    Random r = new Random(123);
                    for (int i = 0; i < data.Count-1; i++)
                    {
                        var old = data[i];
                        var old_label = labels[i];
                        var old_name = names[i];
                        int j = r.Next(data.Count - i);
                        data[i] = data[i + j];
                        labels[i] = labels[i + j];
                        names[i] = names[i + j];

                        labels[i + j] = old_label;
                        data[i + j] = old;
                        names[i + j] = old_name;
                    }
                    sw.WriteLine("import numpy");
                    sw.WriteLine("def get_faces():");
                    sw.WriteLine("   train=[");
                    for (int i = 0; i < train_count; i++)
                    {
                        // The side is read back from each array because every .3d file carries its
                        // own size.
                        int side = data[i].GetUpperBound(0)+1;
                        WriteDatumPython3d(sw, data[i], side, i==0, names[i]);
                    }
                    sw.WriteLine("         ]");
                    sw.WriteLine("   trainlbl=["+(string.Join(",",labels.Take(train_count).Select(x=>x.ToString()).ToArray()))+"]");
                    sw.WriteLine("   validate=[");
                    for (int i = 0; i < valid_count; i++)
                    {
                        int side = data[i+train_count].GetUpperBound(0)+1;
                        WriteDatumPython3d(sw, data[i + train_count], side, i == 0, names[i + train_count]);
                    }
                    sw.WriteLine("         ]");
                    sw.WriteLine("   vallbl=["+(string.Join(",",labels.Skip(train_count).Take(valid_count).Select(x=>x.ToString()).ToArray()))+"]");
                    sw.WriteLine("   test=[");
                    for (int i = train_count+valid_count; i < data.Count; i++)
                    {
                        int side = data[i].GetUpperBound(0)+1;
                        WriteDatumPython3d(sw, data[i], side, i == train_count + valid_count, names[i]);
                    }
                    sw.WriteLine("         ]");
                    sw.WriteLine("   testlbl=["+(string.Join(",",labels.Skip(train_count+valid_count).Select(x=>x.ToString()).ToArray()))+"]");
                    sw.WriteLine("   return (numpy.array(train), trainlbl), (numpy.array(validate), vallbl), (numpy.array(test), testlbl)");
                    sw.WriteLine();
                    // Constants are written at module level after get_faces, which works because
                    // Python looks up global names only when the function is called.
                    foreach (var c in valueConsts)
                    {
                        sw.WriteLine(c.Value + "=" + c.Key.ToString(nfi));
                    }
                }
            }
        }
       
        private void btnPython3D_Click(object sender, EventArgs e)
        {
            var existingFiles = tbFiles.Lines.Where(f => File.Exists(f)).ToArray();
            if (existingFiles.Length == 0) return;
            string targetfile = Path.Combine(Path.GetDirectoryName(existingFiles.Last()), "faces3d.py");
            FilesToPython3D(existingFiles, targetfile, true);
        }
        private void WriteDatumPython3d(StreamWriter sw, double[,,] p, int side, bool first, string name)
        {
            if (!first)
                sw.WriteLine(",");
            sw.WriteLine("   [ #"+name);
            // Writes one row per z slice; inside a slice the first index varies fastest, and runs
            // of equal values become "[name]*n", so each datum becomes side lists of side*side
            // entries.
            for (int e = 0; e < side; e++)
            {
                for (int ijc = 0; ijc < side * side; )
                {
                    int i = ijc % side;
                    int j =  ijc / side;
                    int ijn = ijc + 1;
                    while (ijn < (side * side) && p[ijn % side, ijn / side, e] == p[i, j, e])
                        ijn++;

                    //constants used here    
                    sw.Write("["+valconst(p[i, j, e]) + "]");
                        
                    if (ijn-ijc > 1)
                        sw.Write("*" + (ijn - ijc));
                    ijc = ijn;
                    if (ijc < (side * side)) sw.Write("+");
                }
                // e is always below side inside the loop, so every slice row ends with a comma,
                // which Python accepts inside a list.
                if (e < side) sw.Write(",");
                sw.WriteLine();
            }
            sw.Write("   ]");
        }
        private string valconst(double p)
        {
            if (valueConsts.ContainsKey(p)) return valueConsts[p];
            while (true)
            {
                // Turns the counter into base-52 digits, least significant first: 0 gives "a", 51
                // gives "Z", 52 gives "ab"; a skipped keyword uses up its counter value.
                int c = generator++;
                string result = chars[c % chars.Length].ToString();
                c /= chars.Length;
                while (c > 0)
                {
                    result += chars[c % chars.Length].ToString();
                    c /= chars.Length;
                }
                string lowerCase = result.ToLower();
                if (!python_keywords.Contains(lowerCase))
                {
                    valueConsts[p] = result;
                    return result;
                }
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            var args = Environment.GetCommandLineArgs();
            // Expected arguments: mode ("2d" or "3d"), input path, output script path, then for 2d
            // an optional width and height; args[0] is the program itself.
            if (args.Length >= 4)
            {
                string typ = args[1];
                string input = args[2];
                string output = args[3];
                int size = 32, height = 32;
                if (typ == "2d")
                {
                    size = 32;
                    height = 32;
                    int parsed;
                    if (args.Length >= 5) {
                        if (Int32.TryParse(args[4], out parsed)) size = parsed;
                        // With only a width given the image is square, so "2d a.png out.py 28"
                        // pads to 28x28 and writes pad.a.bmp next to a.png.
                        height = size;
                    }
                    if(args.Length >= 6 && Int32.TryParse(args[5], out parsed)) height = parsed;

                    string outfile = Path.Combine(Path.GetDirectoryName(input), "pad."+Path.GetFileNameWithoutExtension(input)+".bmp");
                    PadFile(input, outfile, size, height);
                    tbFiles.Text = outfile;
                    // The up-down controls keep their default 0–100 range, so sizes outside it
                    // throw here after the files are already written.
                    numericUpDownWidth.Value = size;
                    numericUpDownHeight.Value = height;
                    // The single padded file is passed five times with an unforced split, so the
                    // script holds five identical training entries.
                    FilesToPython2D(new string[] { outfile, outfile, outfile, outfile, outfile }, size, height, output, false);
                    Close(); 
                }
                if (typ == "3d")
                {   
                    // The 3D path likewise repeats the input five times, which also meets
                    // FilesToPython3D's minimum of three.
                    FilesToPython3D(new string[] { input, input, input, input, input }, output, false);
                    Close();
                }
            }
        }
    }
}
