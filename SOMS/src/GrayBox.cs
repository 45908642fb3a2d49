/*
 * Builds a cubic voxel grid of gray values from a classified triangle mesh and writes it to a text
 * file. BoxFromFaces copies the cluster representants and gray values out of a GrayFaces and drops
 * each triangle into the cell that holds its centroid, weighted by its size. Each cell then takes
 * the gray of its heaviest cluster. CalculateGrayFromRepresentants can later recompute the gray
 * values and repaint the cells from the stored BoxClass, so BoxFromFaces must run first. The
 * rotating BoxFromFaces overload turns the vertices about the unit cube's center before binning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Tools;

namespace SOMS
{
    public class GrayBox
    {
        public int Padding;
        public int Side;
        public double[][] Representants;
        public double[] GrayValues;

        /// <summary>
        /// A koztes értékeket is tároljuk
        /// </summary> 
        public double[] BoxGray;
        /// <summary>
        /// Winning cluster per cell, or -1 where no triangle landed.
        /// </summary>
        public int[, ,] BoxClass;

        public float rotX = 0;
        public float rotY = 0;

        /// <summary>
        /// Keeps '.' as the decimal separator in Save3DFile whatever the current culture is.
        /// </summary>
        System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo()
        {
            NumberDecimalSeparator = "."
        };

        public GrayBox()
        {
            // Default grid is 10 cells per side with one padding cell on each face.
            Init(1, 10);
        }

        public void Init(int padding, int side)
        {
            Side = side;
            Padding = padding;
            // Flat array indexed x*Side*Side + y*Side + z, as GetGray and SetGray compute it; Init
            // leaves every cell at 0.
            BoxGray = new Double[side * side * side];
            BoxClass = new int[side, side, side];
        }

        public void BoxFromFaces(TrainData inputData, List<Vector3D> vertexSource, GrayFaces gf, List<int> triangles)
        {
            Representants = new Double[gf.Representants.Length][];
            for (int i = 0; i < gf.Representants.Length; i++) Representants[i] = (double[])gf.Representants[i].Clone();  // Referencia vektorok

            GrayValues = (double[])gf.GrayValues.Clone(); // Szürkeségi értékek
            Dictionary<int, double>[, ,] cubeClass = new Dictionary<int, double>[Side, Side, Side]; // Kockánként a klaszterekhez tartozó felület

            // inicializás
            for (int i = 0; i < Side; i++)
                for (int j = 0; j < Side; j++)
                    for (int k = 0; k < Side; k++)
                        cubeClass[i, j, k] = new Dictionary<int, double>();

            // Width of one cell when the inner Side-2*Padding cells span 0..1. With Side 10 and
            // Padding 1 this is 0.125, so a centroid at x=0.3 lands in cell 1+floor(2.4)=3.
            double size = 1.0 / (Side - 2 * Padding);
            foreach (int triangle in triangles)
            {
                // A háromszög csúcsai
                Vector3D[] v = inputData.TriangleToInputs(triangle).Select(i => vertexSource[i]).ToArray();
                // For this input type the corners come from OriginalTriangleToInputVectors, so
                // vertexSource, and any rotation applied to it, is not used for the positions.
                if (inputData is Raw3DFilteredDifferenceTrainData)
                {
                    v = (inputData as Raw3DFilteredDifferenceTrainData).
                           OriginalTriangleToInputVectors(triangle).
                           Select(v2 => Vector3D.FromArray(v2)).ToArray();
                }

                int c = gf.TriangleToCluster[triangle]; // A háromszög klasztere
                Vector3D v1 = v[0];
                Vector3D v2 = v[1];
                Vector3D v3 = v[2];
                // The cross-product length is twice the triangle's area; the constant factor does
                // not change which cluster wins.
                double size1 = ((v2 - v1).CrossProduct(v3 - v1)).Size();  // Felülettel arányos súly
                Vector3D center = (v1 + v2 + v3) / 3;
                int gridx = Padding + (int)Math.Floor(center.X / size);  // Lokalizálás
                int gridy = Padding + (int)Math.Floor(center.Y / size);
                int gridz = Padding + (int)Math.Floor(center.Z / size);
                // Centroids outside the padded range are clamped onto the border cells.
                if (gridx >= Side) gridx = Side - 1;
                if (gridy >= Side) gridy = Side - 1;
                if (gridz >= Side) gridz = Side - 1;
                if (gridx < 0) gridx = 0;
                if (gridy < 0) gridy = 0;
                if (gridz < 0) gridz = 0;
                if (!cubeClass[gridx, gridy, gridz].ContainsKey(c)) cubeClass[gridx, gridy, gridz][c] = 0;
                cubeClass[gridx, gridy, gridz][c] += size1;
            }

            for (int i = 0; i < Side; i++)
                for (int j = 0; j < Side; j++)
                    for (int k = 0; k < Side; k++)
                    {
                        // On equal weights the key met first in the dictionary's enumeration is
                        // kept.
                        int maxClass = -1;
                        foreach (int c in cubeClass[i, j, k].Keys)
                        {
                            if (maxClass == -1 || cubeClass[i, j, k][c] > cubeClass[i, j, k][maxClass])
                                maxClass = c;
                        }
                        BoxClass[i, j, k] = maxClass;
                        // Only indices that GrayValues covers are painted; other cells keep their
                        // earlier gray.
                        if (maxClass != -1 && maxClass < GrayValues.Length)
                        {
                            SetGray(i, j, k, GrayValues[maxClass]);
                        }
                    }
        }

        public double GetGray(int cubeX, int cubeY, int cubeZ)
        {
            return BoxGray[cubeX * Side * Side + cubeY * Side + cubeZ];
        }

        public void SetGray(int cubeX, int cubeY, int cubeZ, double gray)
        {
            BoxGray[cubeX * Side * Side + cubeY * Side + cubeZ] = gray;
        }

        public void CalculateGrayFromRepresentants()
        {
            CalculateGrayFromRepresentants(0.5);
        }

        public void CalculateGrayFromRepresentants(double middle)
        {

            // The component count is read from the first representant only.
            int xlen = Representants.Length > 0 ? Representants[0].Length : 0;

            GrayValues = new double[Representants.Length];
            if (xlen == 0) return;
            double biggerr = Math.Max(1 - middle, middle);

            // Components 0..2 are taken as position and the rest as features. Gray is the
            // features' Euclidean distance from middle, divided by sqrt(n*biggerr^2), which is 1
            // for features in 0..1. With middle 0.5 and features {1.0, 0.5}, this gives 0.5/0.707
            // ≈ 0.707.
            if (xlen > 3) 
            { 
                    for (int i=0;i<Representants.Length;i++)
                {
                    double gray = 0;
                    double[] w = Representants[i];

                    for (int j=3;j<w.Length;j++)
                    {
                        double d = w[j] - middle;
                        gray += d * d;
                    }
                    gray = Math.Sqrt(gray);
                    gray /= Math.Sqrt((w.Length - 3) * (biggerr*biggerr));
                    GrayValues[i] = gray;
                }
            }
            else
            {
                // With three or fewer components, the last one is used directly as the gray value.
                for (int i = 0; i < Representants.Length; i++)
                {
                    GrayValues[i] = Representants[i].Last();
                }
            }

            // Repaints the cells from the BoxClass that BoxFromFaces filled.
            for (int i = 0; i < Side; i++)
                for (int j = 0; j < Side; j++)
                    for (int k = 0; k < Side; k++)
                    {
                        int c = BoxClass[i, j, k];
                        if (c != -1 && c < GrayValues.Length)
                            SetGray(i, j, k, GrayValues[c]);
                    }


        }

        /// <summary>
        /// Writes the file name without extension, then Side, then Side³ values separated by ';' in
        /// x, y, z loop order on one line.
        /// </summary>
        public void Save3DFile(string targetf)
        {
            using (StreamWriter wr = new StreamWriter(targetf))
            {
                wr.WriteLine(Path.GetFileNameWithoutExtension(targetf));
                wr.WriteLine(Side);
                bool first = true;

                for (int i = 0; i < Side; i++)
                    for (int j = 0; j < Side; j++)
                        for (int k = 0; k < Side; k++)
                        {
                            if (first) first = false; else wr.Write(";");
                            wr.Write(GetGray(i, j, k).ToString(nfi));
                        }
            }
        }

        public void BoxFromFaces(TrainData inputData, List<Vector3D> vertices, GrayFaces grayFaces, List<int> triangles, float rotX, float rotY)
        {
            this.rotX = rotX;
            this.rotY = rotY;
            List<Vector3D> rerotatedVertices = new List<Vector3D>();
            foreach (Vector3D v in vertices)
            {
                // Shifts the vertex so the cube center is at the origin, rotates it about X and
                // then Y, and shifts it back.
                rerotatedVertices.Add(v.Move(-.5f, -0.5f, -.5f).rotateAxisX(rotX).rotateAxisY(rotY).Move(.5f, .5f, .5f));
            }
            BoxFromFaces(inputData, rerotatedVertices, grayFaces, triangles);
        }
    }
}
