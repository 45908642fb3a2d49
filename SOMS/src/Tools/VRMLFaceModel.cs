using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tools
{
    /// <summary>
    /// A face scan read from a VRML 2.0 file holding one IndexedFaceSet of triangles. The vertices
    /// are scaled uniformly into the unit cube, centred, as the networks and gray boxes expect.
    /// </summary>
    public class VRMLFaceModel
    {
        public List<Vector3D> Vertices = new List<Vector3D>();
        public List<Triangle> Triangles = new List<Triangle>();
        public List<Vector2D> TextureCoords = new List<Vector2D>();
        /// <summary>
        /// texCoordIndex as written: four entries per triangle, the last the -1 separator.
        /// </summary>
        public List<int> TextureIndices = new List<int>();

        /// <summary>
        /// Unit normal of each triangle.
        /// </summary>
        public Vector3D[] TriangleNormals;
        /// <summary>
        /// Unit vertex normals mapped from [-1,1] to [0,1] per coordinate.
        /// </summary>
        public Vector3D[] NormalizedVertexNormals;
        /// <summary>
        /// Per vertex, the mean of (1 - cos) / 2 of the angles between its normal and its
        /// neighbours' normals: 0 where they agree, 1 where they are opposite.
        /// </summary>
        public double[] VertexNormalDifference;
        /// <summary>
        /// Vertices on an edge that only one triangle uses.
        /// </summary>
        public HashSet<int> BorderVertices = new HashSet<int>();
        /// <summary>
        /// Per vertex, the vertices that share an edge with it.
        /// </summary>
        public List<HashSet<int>> NeighbouringVertices = new List<HashSet<int>>();

        /// <summary>
        /// Folder of the file, against which TextureUrl is read.
        /// </summary>
        public string Directory;
        public string TextureUrl = "";

        // VRML's Material defaults
        public Color DiffuseColor = ToColor(new[] { 0.8, 0.8, 0.8 });
        public Color SpecularColor = Color.Black;
        public float AmbientIntensity = 0.2f;
        public float Shininess = 0.2f;
        public float Transparency = 0;

        public VRMLFaceModel(string filename)
        {
            Directory = Path.GetDirectoryName(Path.GetFullPath(filename));
            // Strings, comments, brackets and words; commas count as white space.
            var tokens = Regex.Matches(File.ReadAllText(filename), "\"[^\"]*\"|#[^\n]*|[\\[\\]{}]|[^\\s,\\[\\]{}\"#]+")
                .Cast<Match>().Select(m => m.Value).Where(t => t[0] != '#').ToList();

            List<double> points = null, texPoints = null, coordIndex = null, texCoordIndex = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                switch (tokens[i])
                {
                    case "Coordinate": points = ReadList(tokens, i); break;
                    case "TextureCoordinate": texPoints = ReadList(tokens, i); break;
                    case "coordIndex": coordIndex = ReadList(tokens, i); break;
                    case "texCoordIndex": texCoordIndex = ReadList(tokens, i); break;
                    case "diffuseColor": DiffuseColor = ToColor(ReadNumbers(tokens, i + 1, 3)); break;
                    case "specularColor": SpecularColor = ToColor(ReadNumbers(tokens, i + 1, 3)); break;
                    case "ambientIntensity": AmbientIntensity = (float)ReadNumbers(tokens, i + 1, 1)[0]; break;
                    case "shininess": Shininess = (float)ReadNumbers(tokens, i + 1, 1)[0]; break;
                    case "transparency": Transparency = (float)ReadNumbers(tokens, i + 1, 1)[0]; break;
                    case "url": TextureUrl = tokens.Skip(i + 1).First(t => t[0] == '"').Trim('"'); break;
                }
            }
            if (points == null || coordIndex == null) throw new InvalidDataException(filename + " holds no IndexedFaceSet coordinates");

            double[] min = new double[3], max = new double[3];
            for (int d = 0; d < 3; d++)
            {
                min[d] = Enumerable.Range(0, points.Count / 3).Min(p => points[p * 3 + d]);
                max[d] = Enumerable.Range(0, points.Count / 3).Max(p => points[p * 3 + d]);
            }
            double scale = Math.Max(max[0] - min[0], Math.Max(max[1] - min[1], max[2] - min[2]));
            if (scale <= 0) scale = 1;
            for (int p = 0; p + 2 < points.Count; p += 3)
                Vertices.Add(new Vector3D((points[p] - (min[0] + max[0]) / 2) / scale + 0.5,
                    (points[p + 1] - (min[1] + max[1]) / 2) / scale + 0.5, (points[p + 2] - (min[2] + max[2]) / 2) / scale + 0.5));
            for (int p = 0; texPoints != null && p + 1 < texPoints.Count; p += 2)
                TextureCoords.Add(new Vector2D() { X = (float)texPoints[p], Y = (float)texPoints[p + 1] });

            var face = new List<int>();
            foreach (int index in coordIndex)
            {
                if (index >= 0) face.Add(index);
                else if (face.Count > 0)
                {
                    Triangles.Add(new Triangle() { Index1 = face[0], Index2 = face[1], Index3 = face[2] });
                    face.Clear();
                }
            }
            if (face.Count >= 3) Triangles.Add(new Triangle() { Index1 = face[0], Index2 = face[1], Index3 = face[2] });
            // Without texCoordIndex, VRML takes the texture coordinates by coordIndex.
            TextureIndices = (texCoordIndex ?? coordIndex).Select(x => (int)x).ToList();

            PrepareTopology();
        }

        private void PrepareTopology()
        {
            var edgeUse = new Dictionary<long, int>();
            var vertexNormals = new Vector3D[Vertices.Count];
            TriangleNormals = new Vector3D[Triangles.Count];
            for (int v = 0; v < Vertices.Count; v++) NeighbouringVertices.Add(new HashSet<int>());
            for (int t = 0; t < Triangles.Count; t++)
            {
                var tr = Triangles[t];
                int[] idx = { tr.Index1, tr.Index2, tr.Index3 };
                // Twice the area, so larger triangles weigh more in the vertex normals.
                var n = (Vertices[idx[1]] - Vertices[idx[0]]).CrossProduct(Vertices[idx[2]] - Vertices[idx[0]]);
                TriangleNormals[t] = Unit(n);
                for (int k = 0; k < 3; k++)
                {
                    int a = idx[k], b = idx[(k + 1) % 3];
                    vertexNormals[a] = vertexNormals[a] + n;
                    NeighbouringVertices[a].Add(b);
                    NeighbouringVertices[b].Add(a);
                    long key = (long)Math.Min(a, b) * int.MaxValue + Math.Max(a, b);
                    edgeUse[key] = edgeUse.TryGetValue(key, out int used) ? used + 1 : 1;
                }
            }
            foreach (var e in edgeUse.Where(e => e.Value == 1))
            {
                BorderVertices.Add((int)(e.Key / int.MaxValue));
                BorderVertices.Add((int)(e.Key % int.MaxValue));
            }

            var unit = vertexNormals.Select(Unit).ToArray();
            NormalizedVertexNormals = unit.Select(n => new Vector3D((n.X + 1) / 2, (n.Y + 1) / 2, (n.Z + 1) / 2)).ToArray();
            VertexNormalDifference = new double[Vertices.Count];
            for (int v = 0; v < Vertices.Count; v++)
            {
                if (NeighbouringVertices[v].Count == 0) continue;
                VertexNormalDifference[v] = NeighbouringVertices[v].Average(w =>
                    (1 - (unit[v].X * unit[w].X + unit[v].Y * unit[w].Y + unit[v].Z * unit[w].Z)) / 2);
            }
        }

        private static Vector3D Unit(Vector3D v)
        {
            double size = v.Size();
            return size > 0 ? v / size : v;
        }

        private static Color ToColor(double[] rgb)
        {
            Func<double, int> c = x => (int)Math.Round(Math.Max(0, Math.Min(1, x)) * 255);
            return Color.FromArgb(c(rgb[0]), c(rgb[1]), c(rgb[2]));
        }

        /// <summary>
        /// The numbers between the first "[" after position from and its "]".
        /// </summary>
        private static List<double> ReadList(List<string> tokens, int from)
        {
            int start = tokens.IndexOf("[", from) + 1;
            int end = tokens.IndexOf("]", start);
            return ReadNumbers(tokens, start, end - start).ToList();
        }

        private static double[] ReadNumbers(List<string> tokens, int from, int count)
        {
            return tokens.GetRange(from, count).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
