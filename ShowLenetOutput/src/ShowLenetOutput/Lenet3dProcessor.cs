/*
 * Rebuilds the parsed network dump as an in-memory tree of FeatureMap3D volumes. Process reads
 * sample names the same way as the 2D path, then adds one named list per split. ProcessSet fills
 * each split with one list per sample, one per layer and one FeatureMap3D per feature map. Each
 * layer is read as a stack of slices that all hold the same feature maps. CalculateNormalization
 * sets the shared static vmin and rng, which ProcessSet then uses to scale every value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ShowLenetOutput
{
    /// <summary>
    /// A List with a display name: ToString returns Name when it is set and otherwise falls back to
    /// the base implementation.
    /// </summary>
    class NamedList<T> : List<T>
    {
        public NamedList(string name)
        {
            Name = name;
        }

        private string name;

        public string Name { get => name; set => name = value; }

        public override string ToString()
        {
            if (Name != null) return Name;
            return base.ToString();
        }
    }
    /// <summary>
    /// The nesting runs split, then sample, then layer, then one FeatureMap3D per feature map.
    /// </summary>
    class ResultFeatureMaps3d : List<NamedList<NamedList<NamedList<FeatureMap3D>>>>
    {

    }
    class Lenet3dProcessor
    {
        static string[] setnames = new string[] { "training", "validation", "test" };
        static List<List<string>> faceNames = new List<List<string>>();
        
        static double vmin = double.PositiveInfinity;
        static double vmax = double.NegativeInfinity;
        static double rng;
        static bool NormalizePerFeatureMap = false;

        static int[] cols = new int[] { 1, 3, 2, 3 };
        static int imgzoom = 5;
        public static ResultFeatureMaps3d Process(LenetOutput o, string toDir, string facesFile)
        {
            ResultFeatureMaps3d result = new ResultFeatureMaps3d();
            faceNames.Clear();
            if (facesFile != null)
            {
                using (var srFaces = new StreamReader(facesFile))
                {
                    List<string> listOfFaces = null;
                    while (!srFaces.EndOfStream)
                    {
                        var l = srFaces.ReadLine();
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
            if (o.Dimension != setnames.Length)
            {
                faceNames.Clear();
                sn = new string[o.Dimension];
                for (int i = 0; i < sn.Length; i++) sn[i] = "-- user test --";
            }

            for (int i = 0; i < o.Dimension; i++)
            {
                var partdir = Path.Combine(toDir, "p" + i);
                // The list takes the split's name from sn, so a dump without three splits shows
                // its lists as user tests.
                result.Add(new NamedList<NamedList<NamedList<FeatureMap3D>>>(sn[i]));
                ProcessSet(o[i], partdir, sn[i], i, result[i]);
            }
            return result;
        }
        // Insert cube into NamedList<NamedList<FeatureMap3D>>
        private static void ProcessSet(LenetOutput lenetOutput, string partdir, string setname, int setindex, 
                                       NamedList<NamedList<NamedList<FeatureMap3D>>> result)
        {
            int imageIdx = 0;

            var lo0 = lenetOutput[0];
            var lo1 = lenetOutput[1];

            for (int i = 0; i < lo0.Dimension; i++)
            {
                var ftMaps = lo0[i]; // e.g. 20 5x5's

                for (int j = 0; j < ftMaps[0].Dimension; j++,imageIdx++)
                {
                    string faceName = "";
                    if (setindex < faceNames.Count && imageIdx < faceNames[setindex].Count) faceName = faceNames[setindex][imageIdx];

                    // imageIdx counts samples across all batches, so it indexes the face names,
                    // lo1's labels and this list's name.
                    var sampleList = new NamedList<NamedList<FeatureMap3D>>(imageIdx + " " + faceName);
                    result.Add(sampleList);
                    // now we need to loop from 0 to ftMaps[0].Dimension, each ftMap[dim][dim]), e.g. 25 12x12
                    for(int layerI = 0; layerI < ftMaps.Dimension - 1 ; layerI++) // not last, that's target output
                    {
                        var layerList = new NamedList<FeatureMap3D>("Layer " + layerI);
                        sampleList.Add(layerList);

                        var layerMap = ftMaps[layerI];
                        var fmap = layerMap[j];
                        // The slice count is taken as the cube's side, and each 2D map is read as
                        // size by size. For example, a layer of 4 slices of 4x4 maps gives a 4x4x4
                        // volume.
                        int size = fmap.Dimension;
                        if (!NormalizePerFeatureMap)
                        {
                            CalculateNormalization(fmap, size);
                        }

                        // Label and output are copied into every volume of the sample, so each
                        // volume carries its own match status.
                        var output = (int)ftMaps[ftMaps.Dimension - 1].Value[j];
                        var label = (int)lo1.Value[imageIdx];

                        for(int ftMapI = 0; ftMapI < fmap[0].Dimension; ftMapI++)
                        {
                            var fm3d = new FeatureMap3D();
                            fm3d.Name = faceName;
                            fm3d.Image = imageIdx;
                            fm3d.Label = label;
                            fm3d.Y = output;
                            fm3d.Side = size;
                            fm3d.SideSize = 1.0 / size;
                            fm3d.Values = new double[size, size, size];
                            fm3d.FeatureMap = ftMapI;
                            for (int layer = 0; layer < size; layer++)
                            {
                                var temp = fmap[layer];
                                var tempmap = temp[ftMapI];
                                for (int z = 0; z < size; z++)
                                    for (int y = 0; y < size; y++)
                                    {
                                        // The slice index becomes the last axis. With vmin -1 and
                                        // rng 2, a value of 0 is stored as 0.5.
                                        fm3d.Values[y, z, layer] = (tempmap[z].Value[y] - vmin) / rng;
                                    }
                            }
                            layerList.Add(fm3d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans every slice and every feature map of one layer for one sample, so all volumes of
        /// that layer share one scale. It must run before ProcessSet fills the values.
        /// </summary>
        private static void CalculateNormalization(LenetOutput image, int side)
        {
            vmin = double.PositiveInfinity;
            vmax = double.NegativeInfinity;

            for (int layer = 0; layer < side; layer++)
            {
                var temp = image[layer]; // 2x feature maps, e.g. 20
                for (int fmap = 0; fmap < temp.Dimension; fmap++)
                {
                    var tempmap = temp[fmap];
                    for (int ay = 0; ay < side; ay++)
                    {
                        for (int ax = 0; ax < side; ax++)
                        {
                            var v = tempmap[ax].Value[ay];
                            vmin = Math.Min(vmin, v);
                            vmax = Math.Max(vmax, v);
                        }
                    }
                }
            }

            rng = vmax - vmin;
            // A near-zero range becomes 1, so a constant layer stores all zeros.
            if (rng < 0.00001) rng = 1;
        }
  
    }

}
