/*
 * Turns a parsed network dump into one HTML page per data split, with PNG images of each sample's
 * feature maps and a comparison of the label with the network's output. Process optionally reads
 * sample names from a faces file, then hands each top-level element of the dump to ProcessSet,
 * which writes p{i}/index.htm and records its path in resultFiles. The static vmin, vmax and rng
 * are set by CalculateNormalization and then read by DrawPicture. cols is widened in place on the
 * first sample and keeps that width for later sets and calls.
 */
using Rendering;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ShowLenetOutput
{
    class Lenet2dProcessor
    {
        static string[] setnames = new string[] { "training", "validation", "test" };
        /// <summary>
        /// Holds one list of sample names per split, in the order the faces file lists its
        /// sections.
        /// </summary>
        static List<List<string>> faceNames = new List<List<string>>();
        public static List<string> resultFiles = new List<string>();
        
        static double vmin = double.PositiveInfinity;
        static double vmax = double.NegativeInfinity;
        static double rng;
        static bool NormalizePerFeatureMap = false;

        /// <summary>
        /// Mosaic column counts for each of up to four layers; entries are only ever increased.
        /// </summary>
        static int[] cols = new int[] { 1, 3, 2, 3 };
        static int imgzoom = 5;
        public static void Process(LenetOutput o, string toDir, string facesFile)
        {
            // Both static lists are cleared, so a second call starts without the previous names or
            // page paths.
            faceNames.Clear();
            resultFiles.Clear();
            
            if (facesFile != null)
            {
                using (var srFaces = new StreamReader(facesFile))
                {
                    List<string> listOfFaces = null;
                    while (!srFaces.EndOfStream)
                    {
                        var l = srFaces.ReadLine();
                        // A line naming a split opens a new list. Each later line containing "[ #"
                        // adds the text after its first '#' to the most recently opened list, so a
                        // header line must come before its entries.
                        if (l.Contains("train=[") || l.Contains("validate=[") || l.Contains("test=["))
                        {
                            listOfFaces = new List<string>();
                            faceNames.Add(listOfFaces);
                        }
                        if (l.Contains("[ #"))
                        {
                            listOfFaces.Add(l.Substring(l.IndexOf("#") + 1));
                        }
                    }
                }
            }

            var sn = setnames.ToArray();
            // Names only fit a dump with exactly three splits. Any other count drops the names and
            // labels each split as a user test.
            if (o.Dimension != setnames.Length)
            {
                faceNames.Clear();
                sn = new string[o.Dimension];
                for (int i = 0; i < sn.Length; i++) sn[i] = "-- user test --";
            }

            for (int i = 0; i < o.Dimension; i++)
            {
                var partdir = Path.Combine(toDir, "p" + i);
                ProcessSet(o[i], partdir, sn[i], i);
            }
        }
        /// <summary>
        /// Produces partdir/index.htm. faceindex counts samples across all batches, so it also
        /// indexes lo1's labels, the face names and the image files.
        /// </summary>
        private static void ProcessSet(LenetOutput lenetOutput, string partdir, string setname, int setindex)
        {
            Directory.CreateDirectory(partdir);
            int faceindex = 0;
            // lo0[i] is a batch whose elements are layers, and the last layer holds the network's
            // output per sample. lo1.Value holds the labels and is indexed by faceindex across
            // batches.
            var lo0 = lenetOutput[0];
            var lo1 = lenetOutput[1];
            int allCount = 0;
            int correct = 0;

            var sampleNames = new List<string>();

            string file = Path.Combine(partdir, "index.htm");
            resultFiles.Add(file);
            using (var sw = new StreamWriter(file))
            {
                sw.WriteLine("<html><head><title>Convolutional neural network - feature maps - " + setname + " set</title>");
                sw.WriteLine("<style type='text/css'> BODY { background-color: white; } IMG { margin: 1px; } </style></head><body>");
                sw.WriteLine("<h1>" + setname + " set</h1>");
                sw.WriteLine("<table>"); // layers, all analyzed in parallel

                for (int i = 0; i < lo0.Dimension; i++)
                {
                    var ftMaps = lo0[i]; // e.g. 20 5x5's

                    // ftMaps[0].Dimension is the number of samples in the batch, so each j is one
                    // sample and one table row.
                    for (int j = 0; j < ftMaps[0].Dimension; j++)
                    {
                        string faceName = "";
                        if (setindex < faceNames.Count && faceindex < faceNames[setindex].Count) faceName = faceNames[setindex][faceindex];
                        sw.WriteLine("<tr><td colspan='5'>" + faceName + "</td></tr>");
                        sw.WriteLine("<tr>");
                        // now we need to loop from 0 to ftMaps[0].Dimension, each ftMap[dim][dim]), e.g. 25 12x12
                        int c = 0; // count <td>'s till end of row
                        for (int layerI = 0; layerI < ftMaps.Dimension - 1 ; layerI++) // not last, that's target output
                        {
                            c++;
                            sw.WriteLine("<td style=''>");
                            var layerMap = ftMaps[layerI];
                            var fmap = layerMap[j];
                            // With the flag off, one range is computed over all maps of this layer
                            // for this sample, so those maps share a gray scale. With the flag on,
                            // DrawPicture recomputes the range per map.
                            if (!NormalizePerFeatureMap)
                            {
                                CalculateNormalization(fmap);
                            }

                            int xdim = fmap[0][0].Dimension;
                            int ydim = fmap[0].Dimension;

                            // Column counts are sized only from the very first sample, so a
                            // layer's maps stay within about 400 px high.
                            if (i == 0 && j == 0)
                            {
                                while (fmap.Dimension * (ydim + 2) * imgzoom > 400 * cols[layerI]) cols[layerI]++;
                            }
                            string fileName = Path.Combine(partdir, "img" + faceindex + "_l" + layerI + ".png");

                            // Example: 20 maps of 12x12 in layer 1 start at 3 columns. Because 20
                            // * 14 * 5 = 1400 exceeds 1200, cols becomes 4. The mosaic is then 14
                            // * 5 * 4 = 280 px wide and 14 * 5 * 5 = 350 px high; a partial last
                            // row rounds the row count up.
                            using (var bmp = new Bitmap((xdim + 2) * imgzoom* cols[layerI], (ydim + 2) * imgzoom * (fmap.Dimension / cols[layerI] + (fmap.Dimension % cols[layerI] > 0 ? 1 : 0))))
                            {
                                for (int fmapi = 0; fmapi < fmap.Dimension; fmapi++)
                                {
                                    var featuremap = fmap[fmapi];
                                    
                                    // With fewer than 20 maps, each map is written as its own PNG
                                    // and a line break follows every cols-th image. The bitmap
                                    // opened above is then never saved.
                                    if (fmap.Dimension < 20) // adjust so that folder of faces have a limit of file count
                                    {
                                        var u = ProcessPicture(featuremap, faceindex, layerI, fmapi, partdir);
                                        sw.WriteLine("<img src='" + u + "' alt='Image " + faceindex + " layer " + layerI + " feature map " + fmapi + "'/>");
                                        if (fmapi % cols[layerI] == cols[layerI] - 1) sw.WriteLine("<br/>"); // two rows
                                    }
                                    else
                                    {
                                        // Each tile is xdim + 2 cells wide, with one cell of
                                        // border before the map. With 4 columns and 12x12 maps,
                                        // fmapi 5 lands in column 1, row 1, at 5 * (14 + 1) = 75
                                        // px on both axes.
                                        DrawPicture(bmp, imgzoom * ((fmapi % cols[layerI]) * (xdim + 2) + 1), 
                                                      imgzoom* ((fmapi / cols[layerI]) * (ydim + 2) + 1),
                                                      featuremap);
                                    }
                                }

                                if (fmap.Dimension >= 20) // save the whole bunch if it's too many
                                {
                                    bmp.Save(fileName);
                                    sw.WriteLine("<img src='" + Path.GetFileName(fileName) + "' alt='Image " + faceindex + " layer " + layerI + "'/>");
                                }
                            }
                            sw.WriteLine("</td>");
                        }

                        // The output value is truncated to int before it is compared with the
                        // label.
                        var output = (int)ftMaps[ftMaps.Dimension - 1].Value[j];
                        var label = (int)lo1.Value[faceindex];
                        var statusColor = label == output ? "green" : "red";
                        var comparison = label == output ? " = " : " <> ";

                        allCount ++;
                        if (output == label) correct++;
                        sampleNames.Add("<span style='color:" + statusColor + ";'>" + label + "</span>");
                        sw.WriteLine("<td style='color: " + statusColor + ";'>Model label: " + label + "<br />" + comparison + "<br />Network's output: " + output + "</td>");
                        sw.WriteLine("</tr>");
                        // c counts one cell per layer plus the result cell, so the separator spans
                        // the whole row.
                        c++;
                        sw.WriteLine("<tr><td colspan='" + c + "'><hr/></td></tr>");
                        faceindex++;

                    }
                }

                sw.WriteLine("</table>");

                sw.WriteLine("<div>");
                foreach(var sampleName in sampleNames) sw.WriteLine(sampleName);
                sw.WriteLine("</div>");

                // Example: 45 correct out of 50 gives (1 - 0.9) * 100 = 10%. With no samples the
                // ratio is 0/0, and NaN is printed.
                sw.WriteLine("<div>OK " + correct + " / " + allCount + " &rarr; error=" + Math.Round((1 - (double)correct / allCount) * 100, 2) + "%</div>");
                sw.WriteLine("</body></html>");
            }


        }

        /// <summary>
        /// Paints one map scaled by imgzoom, with the outer index running down and the inner index
        /// across. The gray level is (v - vmin) / rng scaled to 0..255, so a value halfway through
        /// the range gives 127.
        /// </summary>
        private static void DrawPicture(Bitmap bmp, int offX, int offY, LenetOutput featuremap)
        {
            int xdim = featuremap[0].Dimension;
            int ydim = featuremap.Dimension;

            if (NormalizePerFeatureMap)
            {
                vmin = double.PositiveInfinity;
                vmax = double.NegativeInfinity;

                for (int y = 0; y < xdim; y++)
                {
                    for (int x = 0; x < ydim; x++)
                    {
                        vmin = Math.Min(vmin, featuremap[x].Value[y]);
                        vmax = Math.Max(vmax, featuremap[x].Value[y]);
                    }
                }
                rng = vmax - vmin;
                // A range under 0.00001 becomes 1, which avoids division by zero; a constant map
                // then draws black.
                if (rng < 0.00001) rng = 1;
            }

            for (int y = 0; y < xdim; y++)
            {
                for (int x = 0; x < ydim; x++)
                {
                    var v = featuremap[x].Value[y];
                    var v2 = (v - vmin) / rng;
                    var iv = (byte)(v2 * 255);
                    for (int dy = 0; dy < imgzoom; dy++)
                    {
                        for (int dx = 0; dx < imgzoom; dx++)
                            bmp.SetPixel(y * imgzoom + dy + offX, x * imgzoom + dx + offY, Color.FromArgb(iv, iv, iv));
                    }
                }
            }
        }
        
        /// <summary>
        /// Scans every map of one layer for one sample and leaves the shared minimum, maximum and
        /// range in the static fields for DrawPicture.
        /// </summary>
        private static void CalculateNormalization(LenetOutput image)
        {
            vmin = double.PositiveInfinity;
            vmax = double.NegativeInfinity;

            for (int i = 0; i < image.Dimension; i++)
            {
                var fm = image[i];
                for (int xdim = fm[0].Dimension, ydim = fm.Dimension, ay = 0; ay < xdim; ay++)
                {
                    for (int ax = 0; ax < ydim; ax++)
                    {
                        vmin = Math.Min(vmin, fm[ax].Value[ay]);
                        vmax = Math.Max(vmax, fm[ax].Value[ay]);
                    }
                }
            }

            rng = vmax - vmin;
            if (rng < 0.00001) rng = 1;
        }

        /// <summary>
        /// Writes one map to img{sample}_l{layer}_f{map}.png in partdir and returns the bare file
        /// name for the HTML src.
        /// </summary>
        private static string ProcessPicture(LenetOutput featuremap, int img, int layerI, int fmapi, string partdir)
        {
            string fileName = Path.Combine(partdir, "img" + img + "_l" + layerI + "_f" + fmapi + ".png");
            int xdim = featuremap[0].Dimension;
            int ydim = featuremap.Dimension;
            using(var bmp = new Bitmap(xdim * imgzoom, ydim * imgzoom))
            {
                DrawPicture(bmp, 0, 0, featuremap);
                bmp.Save(fileName);
            }

            return Path.GetFileName(fileName);
        }
    }

}
