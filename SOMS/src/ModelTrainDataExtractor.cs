/*
 * Converts a VRMLFaceModel into one of several TrainData variants, with one static factory per
 * feature layout. Each factory copies every vertex into a row of a jagged array indexed by vertex
 * number and attaches the model's border vertices. Each also installs a TriangleToInputs delegate
 * that turns a triangle index into its three vertex indices. The variants differ in row width, in
 * which per-vertex data they attach, and, for the filtered variant, in passing those indices
 * through InputsFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools;

namespace SOMS
{
    public class ModelTrainDataExtractor
    {
        /// <summary>
        /// Builds the plain three-column layout, where each row holds X, Y and Z of the vertex with
        /// the same index.
        /// </summary>
        public static TrainData ExtractPoints(VRMLFaceModel faceModel)
        {
            TrainData tdata = new TrainData();

            double[][] points = new double[faceModel.Vertices.Count][];
            for (int i = 0; i < faceModel.Vertices.Count; i++)
            { 
                Vector3D vec = faceModel.Vertices[i];
                points[i] = new double[] { vec.X, vec.Y, vec.Z };
            }
            tdata.V = points;

            tdata.Border = faceModel.BorderVertices.ToArray();
            // Interior gets exactly the vertices not listed as border, and its length assumes the
            // border indices are distinct and within the vertex range. The loop fills it in
            // ascending vertex order, with j counting filled slots; for example, 5 vertices with
            // border {0, 3} give Interior {1, 2, 4}.
            tdata.Interior = new int[faceModel.Vertices.Count - faceModel.BorderVertices.Count];
            for (int i = 0, j = 0; i < faceModel.Vertices.Count; i++)
            {
                if (! faceModel.BorderVertices.Contains(i))
                    tdata.Interior[j++] = i;
            }

            List<Triangle> Triangles = faceModel.Triangles;
            // The anonymous method captures the Triangles local, so it reads the model's list
            // object when called. Changes made to that list later are reflected, and an index
            // outside the list throws.
            tdata.TriangleToInputs = delegate(int tInd)
            {
                Triangle t = Triangles[tInd];
                return new int[] { t.Index1, t.Index2, t.Index3 };
            };

            return tdata;
        }


        /// <summary>
        /// Uses the same layout as ExtractPoints, but the normals travel alongside the points with
        /// the weight the caller supplies.
        /// </summary>
        public static TrainData ExtractPointNormals(VRMLFaceModel faceModel, double normalsWeight)
        {
            VertexNormalTrainData tdata = new VertexNormalTrainData();

            double[][] points = new double[faceModel.Vertices.Count][];
            double[][] normalizedNormals = new double[faceModel.Vertices.Count][];
            for (int i = 0; i < faceModel.Vertices.Count; i++)
            {
                Vector3D vec = faceModel.Vertices[i];
                Vector3D n = faceModel.NormalizedVertexNormals[i];
                
                normalizedNormals[i] = new double[] { n.X, n.Y, n.Z };
                // Rows have six slots, but only the coordinates are written here. Slots 3 to 5
                // stay at the default 0.0, and the unit normals are stored separately in
                // NormalizedNormals.
                points[i] = new double[6];
                points[i][0] = vec.X;
                points[i][1] = vec.Y;
                points[i][2] = vec.Z;
            }
            tdata.V = points;
            tdata.NormalizedNormals = normalizedNormals;
            tdata.NormalWeight = normalsWeight;

            tdata.Border = faceModel.BorderVertices.ToArray();
            tdata.Interior = new int[faceModel.Vertices.Count - faceModel.BorderVertices.Count];
            for (int i = 0, j = 0; i < faceModel.Vertices.Count; i++)
            {
                if (!faceModel.BorderVertices.Contains(i))
                    tdata.Interior[j++] = i;
            }

            List<Triangle> Triangles = faceModel.Triangles;
            tdata.TriangleToInputs = delegate(int tInd)
            {
                Triangle t = Triangles[tInd];
                return new int[] { t.Index1, t.Index2, t.Index3 };
            };

            return tdata;
        }


        public static TrainData ExtractPointNormalDifference(VRMLFaceModel faceModel, double differenceWeight)
        {
            NormalDifferenceTrainData tdata = new NormalDifferenceTrainData();

            //Vertices
            double[][] points = new double[faceModel.Vertices.Count][];
            for (int i = 0; i < faceModel.Vertices.Count; i++)
            {
                Vector3D vec = faceModel.Vertices[i];
                // The fourth slot stays 0.0. The per-vertex difference values are attached as a
                // whole through NormalDifferences instead of being copied into the rows.
                points[i] = new double[4];
                points[i][0] = vec.X;
                points[i][1] = vec.Y;
                points[i][2] = vec.Z;
            }
            tdata.V = points;
            
            //Normal differences
            tdata.NormalDifferences = faceModel.VertexNormalDifference;
            tdata.NormalDifferenceWeight = differenceWeight;

            tdata.Border = faceModel.BorderVertices.ToArray();
            tdata.Interior = new int[faceModel.Vertices.Count - faceModel.BorderVertices.Count];
            for (int i = 0, j = 0; i < faceModel.Vertices.Count; i++)
            {
                if (!faceModel.BorderVertices.Contains(i))
                    tdata.Interior[j++] = i;
            }

            List<Triangle> Triangles = faceModel.Triangles;
            tdata.TriangleToInputs = delegate(int tInd)
            {
                Triangle t = Triangles[tInd];
                return new int[] { t.Index1, t.Index2, t.Index3 };
            };

            return tdata;
        }


        /// <summary>
        /// Unlike the other factories, this one sets no Border or Interior arrays. It hands over
        /// the border collection itself through _Border, along with the original triangle list.
        /// </summary>
        public static TrainData ExtractRaw3DFilteredDifference(VRMLFaceModel faceModel, double differenceThreshold)
        {
            Raw3DFilteredDifferenceTrainData data = new Raw3DFilteredDifferenceTrainData();

            //Points
            double[][] points = new double[faceModel.Vertices.Count][];
            for (int i = 0; i < faceModel.Vertices.Count; i++)
            {
                Vector3D vec = faceModel.Vertices[i];
                points[i] = new double[] { vec.X, vec.Y, vec.Z };
            }
// The mixing share is fixed at 0.2 whatever the arguments, while the caller's threshold becomes
// FilterPercentage.
data.MixingPercentage=0.2;
            //Normal differences
            data.NormalDifferences = faceModel.VertexNormalDifference;
            data.Vertices = points;
            data._Border = faceModel.BorderVertices;
            data.FilterPercentage = differenceThreshold;

            List<Triangle> Triangles = faceModel.Triangles;
            data.originalTriangles = Triangles;
            // The delegate closes over data itself, so InputsFilter works with whatever state the
            // object holds when a triangle is requested, not the state it has when this method
            // returns.
            data.TriangleToInputs = delegate(int tInd)
            {
                Triangle t = Triangles[tInd];
                return data.InputsFilter(new int[] { t.Index1, t.Index2, t.Index3 });
            };

            return data;
        }


        /// <summary>
        /// Produces eight columns per vertex, in the order named by SetDimensions: the coordinates,
        /// the unit normal, the normal-difference value and a scaled neighbour count.
        /// </summary>
        public static FullFlexTrainData ExtractFullFlex(VRMLFaceModel faceModel)
        {
            FullFlexTrainData tdata = new FullFlexTrainData();
            tdata.SetDimensions(new string[] { "X-axis", "Y-axis", "Z-axis", "Normal-X", "Normal-Y", "Normal-Z", "NormalDifference", "Triangles" });

            //Points
            double[][] points = new double[faceModel.Vertices.Count][];
            // Max and Min throw on an empty NeighbouringVertices sequence, so this factory needs
            // at least one vertex.
            int maxConnections = faceModel.NeighbouringVertices.Select(x => x.Count).Max();
            int minConnections = faceModel.NeighbouringVertices.Select(x => x.Count).Min();
            // The spread of neighbour counts is clamped to at least 1 before inverting, so equal
            // counts never divide by zero. For example, counts from 3 to 8 give a weight of 0.2,
            // and a vertex with 5 neighbours maps to 0.4; when all counts are equal, every vertex
            // maps to 0.
            double normalizationWeight = maxConnections - minConnections;
            if (normalizationWeight < 1) normalizationWeight = 1;
            normalizationWeight = 1.0 / normalizationWeight;

            for (int i = 0; i < faceModel.Vertices.Count; i++)
            {
                Vector3D vec = faceModel.Vertices[i];
                Vector3D n = faceModel.NormalizedVertexNormals[i];
                points[i] = new double[8];
                points[i][0] = vec.X;
                points[i][1] = vec.Y;
                points[i][2] = vec.Z;
                points[i][3] = n.X;
                points[i][4] = n.Y;
                points[i][5] = n.Z;
                points[i][6] = faceModel.VertexNormalDifference[i];
                //Number of neighbours mapped to [0, 1]
                points[i][7] = (faceModel.NeighbouringVertices[i].Count - minConnections) * normalizationWeight;
            }
            tdata.V = points;

            //Border points
            tdata._Border = faceModel.BorderVertices;
            // _Border keeps the model's own collection, while Border holds an array copy of it
            // taken at this point.
            tdata.Border = tdata._Border.ToArray();
            tdata.Interior = new int[faceModel.Vertices.Count - faceModel.BorderVertices.Count];
            for (int i = 0, j = 0; i < faceModel.Vertices.Count; i++)
            {
                if (!faceModel.BorderVertices.Contains(i))
                    tdata.Interior[j++] = i;
            }


            List<Triangle> Triangles = faceModel.Triangles;
            // Only the triangle count is stored here; the delegate below still resolves indices
            // against the captured list.
            tdata._Triangles = faceModel.Triangles.Count;
            tdata.TriangleToInputs = delegate(int tInd)
            {
                Triangle t = Triangles[tInd];
                return new int[] { t.Index1, t.Index2, t.Index3 };
            };

            // The model's texture URL is attached under _debug.
            tdata._debug = faceModel.TextureUrl;

            return tdata;
        }
    }
}
