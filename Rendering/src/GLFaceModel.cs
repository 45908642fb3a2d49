/*
 * Draws a VRML face mesh with immediate-mode OpenGL and keeps the repeated draws in display lists.
 * The constructor compiles three lists (textured triangles, per-triangle wireframe, border edges
 * and points), uploads the texture file if one exists and builds a palette of light colours.
 * Render, RenderWireframe and RenderBorder replay those lists, PrepareColors sets the material and
 * binds the texture, and the other draw methods emit geometry directly each call. VertexClasses
 * compiles a fourth list lazily and rebuilds it only when its class map changes. Dispose frees the
 * texture and all lists, after which the Render methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using Tools;
using System.Drawing;
using SOMS;
using System.Drawing.Imaging;

namespace Rendering
{
    /// <summary>
    /// Every member issues GL calls, so construction, drawing and Dispose all need the OpenGL
    /// context to be current.
    /// </summary>
    public class GLFaceModel: IDisposable
    {
        public VRMLFaceModel FaceModel;

        /// <summary>
        /// The first three lists are compiled once in the constructor; verticesList is recompiled
        /// by VertexClasses whenever its input changes.
        /// </summary>
        private GLDisplayList listModel = null, listWireframe = null, listModelBorder = null, verticesList = null;

        private Bitmap texture;

        /// <summary>
        /// Stays 0 when no texture file is found, so PrepareColors then binds texture 0, OpenGL's
        /// default texture.
        /// </summary>
        private int textureId;

        /// <summary>
        /// Palette indexed by class value modulo its length in VertexClasses; filled once in the
        /// constructor.
        /// </summary>
        private Color[] colorization;

        /// <summary>
        /// Hash of the class map that verticesList was last compiled from; -1 before any compile
        /// and after Dispose, so the next VertexClasses call normally rebuilds.
        /// </summary>
        long lastHash = -1;

        /// <summary>
        /// Reset by RawRender and RawRenderFiltered; only RawRenderFiltered increments it, once per
        /// triangle it leaves out.
        /// </summary>
        public int skipped = 0;

        public GLFaceModel(VRMLFaceModel faceModel)
        {
            FaceModel = faceModel;

            listModel = new GLDisplayList();

            listModel.Begin();
                RawRender(faceModel);
            listModel.End();

            listWireframe = new GLDisplayList();

            listWireframe.Begin();
                RawRenderWireframe(faceModel);
            listWireframe.End();

            listModelBorder = new GLDisplayList();

            listModelBorder.Begin();
                RawRenderBorder(faceModel);
            listModelBorder.End();

            // The texture URL is resolved against the model's own directory; a missing file leaves
            // texture null and textureId 0.
            var textureFilename = System.IO.Path.Combine(FaceModel.Directory, FaceModel.TextureUrl);
            
            if (System.IO.File.Exists(textureFilename)) 
            {
                // The pixels are copied into a new Bitmap so the Image, and the file handle it
                // holds, can be disposed at once.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(textureFilename))
                    texture = new Bitmap(image);

                textureId = GL.GenTexture();

                GL.BindTexture(TextureTarget.Texture2D, textureId);

                // Format32bppArgb is stored in memory as B, G, R, A bytes on little-endian
                // machines, which is why the upload below declares PixelFormat.Bgra.
                var data = texture.LockBits(new Rectangle(0, 0, texture.Width, texture.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                OpenTK.Graphics.OpenGL.GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);

                texture.UnlockBits(data);

                // A minification filter without mipmaps is needed here because only level 0 is
                // uploaded; a mipmap filter would leave the texture incomplete.
                OpenTK.Graphics.OpenGL.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int) TextureMagFilter.Linear);

                OpenTK.Graphics.OpenGL.GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int) TextureMagFilter.Linear);
            }

            List<Color> colorsUsed = new List<Color>();

            // Walks all 4096 combinations of three 4-bit components in a scrambled order, so
            // neighbouring class numbers get visibly different colours.
            for (int i = 0; i < 16 * 16 * 16; ++i)
            {
                // 7919 is odd and so shares no factor with 4096, hence c takes every value from 0
                // to 4095 exactly once; the odd multipliers 23, 31 and 29 likewise permute each
                // 4-bit component.
                int c = (i * 7919) % (16 * 16 * 16);
                int b = (c % (16)) * 23 % 16;
                int g = ((c / 16) % 16) * 31 % 16;
                int r = ((c / 16 / 16) % 16) * 29 % 16;
                // Drops dark combinations; for i = 0 all components are 0, the weighted sum is 0
                // and the entry is skipped.
                if (0.3 * b + 0.59 * g + 0.11 * r < 2)
                    continue;
                // Each component maps to n*16+15, between 15 and 255. For i = 1: c = 3823, giving
                // b = 9, g = 2, r = 6, weighted sum 4.54, and the colour FromArgb(159, 47, 111),
                // with b in the red channel.
                colorsUsed.Add(Color.FromArgb(b*16+15, g*16+15, r*16+15));
            }

            colorization = colorsUsed.ToArray();
        }

        public void RawRenderBorder(VRMLFaceModel faceModel)
        {
            GL.Begin(BeginMode.Lines);

            // Emits one segment for each neighbour that is also a border vertex, giving the
            // outline of the mesh's open edge.
            foreach (int vi in faceModel.BorderVertices)
            {
                foreach (var vj in faceModel.NeighbouringVertices[vi])
                    if(faceModel.BorderVertices.Contains(vj))
                {
                    GL.Vertex3(faceModel.Vertices[vi].ToGLVector3());
                    GL.Vertex3(faceModel.Vertices[vj].ToGLVector3());
                }
            }

            GL.End();

            // Marks every border vertex as a point, including any with no border neighbour.
            GL.Begin(BeginMode.Points);

            foreach (int vi in faceModel.BorderVertices)
            {
                GL.Vertex3(faceModel.Vertices[vi].ToGLVector3());
            }

            GL.End();
        }

        public void RawRender(VRMLFaceModel faceModel)
        {
            var norm = faceModel.TriangleNormals;

            GL.Begin(BeginMode.Triangles);

            skipped = 0;

            for (int j = 0; j < faceModel.Triangles.Count; ++j)
            {
                Triangle triangle = faceModel.Triangles[j];

                GL.Normal3(norm[j].X, norm[j].Y, norm[j].Z);
                
                // TextureIndices holds four entries per triangle, so triangle j's corners are at
                // j*4+0..2 and the fourth entry is never read.
                Vector2D tc0 = faceModel.TextureCoords[faceModel.TextureIndices[j*4+0]]; 
                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                // The V coordinate is flipped because the bitmap rows were uploaded top row first,
                // while OpenGL places texture row 0 at t = 0.
                GL.TexCoord2(tc0.X, 1-tc0.Y);
                GL.Vertex3(vert0.ToGLVector3());
                
                Vector2D tc1 = faceModel.TextureCoords[faceModel.TextureIndices[j*4+1]]; 
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                GL.TexCoord2(tc1.X, 1-tc1.Y);
                GL.Vertex3(vert1.ToGLVector3());
                
                Vector2D tc2 = faceModel.TextureCoords[faceModel.TextureIndices[j*4+2]]; 
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];
                GL.TexCoord2(tc2.X, 1-tc2.Y);
                GL.Vertex3(vert2.ToGLVector3());
            }
            GL.End();
        }

        public void RawRenderWireframe(VRMLFaceModel faceModel)
        {
            var norm = faceModel.TriangleNormals;

            for (int j = 0; j < faceModel.Triangles.Count; ++j)
            {
                Triangle triangle = faceModel.Triangles[j];

                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];

                // Each triangle gets its own LineLoop; a single loop around all vertices would
                // join one triangle to the next.
                GL.Begin(BeginMode.LineLoop);
                GL.Vertex3(vert0.ToGLVector3());
                GL.Vertex3(vert1.ToGLVector3());
                GL.Vertex3(vert2.ToGLVector3());
                GL.End();
            }
        }

        /// <summary>
        /// Must not be too strong to be off by 1 in color shade
        /// Use GL.Color3(byte[]{byte r, byte g, byte b}) {next linear number r < 256, g < 256, b < 256}
        /// and glDisable(GL_LIGHTING) and glDisable(GL_SMOOTH)
        /// </summary>
        public void ColorizedRawRender(VRMLFaceModel faceModel)
        {
            GL.Begin(BeginMode.Triangles);

            for (int j = 0; j < faceModel.Triangles.Count; ++j)
            {
                Triangle triangle = faceModel.Triangles[j];

                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];

                // Triangle j is coded as j+1 so that colour 0,0,0 never names a triangle; a pixel
                // decodes back as r + 256*g + 65536*b - 1.
                int p = j + 1;

                // For j = 300, p = 301 gives red 45, green 1, blue 0. From 16777215 triangles on,
                // the code wraps and repeats colours.
                GL.Color3(new byte[]{(byte)(p % 256), (byte)((p / 256) % 256), (byte)((p / 256 / 256) % 256)});

                GL.Vertex3(vert0.ToGLVector3());
                GL.Vertex3(vert1.ToGLVector3());
                GL.Vertex3(vert2.ToGLVector3());
            }

            GL.End();
        }

        public void PrepareColors()
        {
            OpenTK.Graphics.Color4 diffuse = new OpenTK.Graphics.Color4();
            diffuse.R = (float) (FaceModel.DiffuseColor.R / 255.0);
            diffuse.G = (float) (FaceModel.DiffuseColor.G / 255.0);
            diffuse.B = (float) (FaceModel.DiffuseColor.B / 255.0);
            // Transparency 0 is opaque, so the diffuse alpha is one minus it.
            diffuse.A = 1 - FaceModel.Transparency;

            OpenTK.Graphics.Color4 specular = new OpenTK.Graphics.Color4();
            specular.R = (float) (FaceModel.SpecularColor.R / 255.0);
            specular.G = (float) (FaceModel.SpecularColor.G / 255.0);
            specular.B = (float) (FaceModel.SpecularColor.B / 255.0);
            specular.A = 1;

            // With colour material enabled, glColor then drives ambient and diffuse. The white set
            // next is overwritten by the Diffuse and Ambient calls after it, so their order
            // decides the final material.
            GL.ColorMaterial(MaterialFace.FrontAndBack, ColorMaterialParameter.AmbientAndDiffuse);

            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.AmbientAndDiffuse, Color.White);

            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Diffuse, diffuse);

            // Ambient takes four components; the intensity gives a gray.
            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Ambient, new OpenTK.Graphics.Color4(FaceModel.AmbientIntensity, FaceModel.AmbientIntensity, FaceModel.AmbientIntensity, 1));

            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Specular, specular);

            // VRML shininess lies in 0..1 while OpenGL's specular exponent accepts 0..128, hence
            // the scaling.
            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Shininess, FaceModel.Shininess * 128);

            // Must come before the textured list is replayed, since that list carries texture
            // coordinates but no binding.
            GL.BindTexture(TextureTarget.Texture2D, textureId);
        }

        public void Render()
        {
            // The lists are null only after Dispose, which makes these calls no-ops then.
            if (listModel != null)
                listModel.Call();
        }

        public void RenderBorder()
        {
            if (listModelBorder != null) 
               listModelBorder.Call();
        }

        public void RenderWireframe()
        {
            if (listWireframe != null)
               listWireframe.Call();
        }

        public void RawRenderFiltered(VRMLFaceModel faceModel, Raw3DFilteredDifferenceTrainData filtered)
        {
            var norm = faceModel.TriangleNormals;

            GL.Begin(BeginMode.Triangles);

            skipped = 0;

            for (int j = 0; j < faceModel.Triangles.Count; ++j)
            {
                Triangle triangle = faceModel.Triangles[j];

                // Keeps a triangle if any one of its three vertices passes IsInV; only triangles
                // with none are counted in skipped.
                if(!(filtered.IsInV(triangle.Index1)||filtered.IsInV(triangle.Index2)||filtered.IsInV(triangle.Index3)))
                {
                    ++skipped;
                    continue;
                }

                GL.Normal3(norm[j].X, norm[j].Y, norm[j].Z);

                Vector2D tc0 = faceModel.TextureCoords[faceModel.TextureIndices[j * 4 + 0]];
                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                GL.TexCoord2(tc0.X, 1 - tc0.Y);
                GL.Vertex3(vert0.ToGLVector3());

                Vector2D tc1 = faceModel.TextureCoords[faceModel.TextureIndices[j * 4 + 1]];
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                GL.TexCoord2(tc1.X, 1 - tc1.Y);
                GL.Vertex3(vert1.ToGLVector3());

                Vector2D tc2 = faceModel.TextureCoords[faceModel.TextureIndices[j * 4 + 2]];
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];
                GL.TexCoord2(tc2.X, 1 - tc2.Y);
                GL.Vertex3(vert2.ToGLVector3());
            }
            GL.End();
        }

        public void RenderTrianglesOfInterest(VRMLFaceModel faceModel, HashSet<int> selected, HashSet<int> clustered)
        {
            var norm = faceModel.TriangleNormals;

            GL.Begin(BeginMode.Triangles);

            // Clustered triangles are drawn yellow first and selected ones green afterwards, so a
            // triangle in both sets is emitted twice; the colour only shows with lighting off or
            // colour material on.
            foreach(var j in clustered)
            {
                Triangle triangle = faceModel.Triangles[j];
                GL.Normal3(norm[j].X, norm[j].Y, norm[j].Z);
                GL.Color3(Color.Yellow);
                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                GL.Vertex3(vert0.ToGLVector3());
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                GL.Vertex3(vert1.ToGLVector3());
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];
                GL.Vertex3(vert2.ToGLVector3());
            }

            foreach (var j in selected)
            {
                Triangle triangle = faceModel.Triangles[j];
                GL.Normal3(norm[j].X, norm[j].Y, norm[j].Z);
                GL.Color3(Color.Green);
                Vector3D vert0 = faceModel.Vertices[triangle.Index1];
                GL.Vertex3(vert0.ToGLVector3());
                Vector3D vert1 = faceModel.Vertices[triangle.Index2];
                GL.Vertex3(vert1.ToGLVector3());
                Vector3D vert2 = faceModel.Vertices[triangle.Index3];
                GL.Vertex3(vert2.ToGLVector3());
            }

            GL.End();
        }

        public void VertexClasses(VRMLFaceModel faceModel, Dictionary<int, int> dictionary)
        {
            // An order-dependent rolling hash over the map's entries, wrapping on overflow. For a
            // map holding only {0: 2}, hash = 1*13 + 0 + 0 + 246 = 259. Two maps with equal hashes
            // would reuse the old list.
            long hash = 1;
            foreach (var d in dictionary)
            {
                hash = hash * 13 + (hash >> 16) + d.Key*7 + d.Value*123;
            }

            if (hash != lastHash)
            {
                // The old list is deleted before the new compile so its GL name is freed.
                if (verticesList != null)
                    verticesList.Dispose();
                verticesList = new GLDisplayList();
                verticesList.Begin();

                GL.Begin(BeginMode.Points);
                for (int i = 0; i < faceModel.Vertices.Count; i++)
                {
                    if (!dictionary.ContainsKey(i))
                        continue;
                    // Only vertices present in the map are drawn, as points in their class colour.
                    GL.Color3(colorization[dictionary[i] % colorization.Length]);
                    Vector3D vert = faceModel.Vertices[i];
                    GL.Vertex3(vert.ToGLVector3());
                }
                GL.End();

                GL.Begin(BeginMode.Lines);
                foreach (var t in faceModel.Triangles)
                {
                    // Missing vertices get three distinct negative values, so a triangle matches
                    // only when all three vertices are mapped to the same class.
                    int v1 = dictionary.ContainsKey(t.Index1) ? dictionary[t.Index1] : -1;
                    int v2 = dictionary.ContainsKey(t.Index2) ? dictionary[t.Index2] : -2;
                    int v3 = dictionary.ContainsKey(t.Index3) ? dictionary[t.Index3] : -3;
                    if (v1 == v2 && v2 == v3)
                    {
                        GL.Color3(colorization[v1 % colorization.Length]);
                        Vector3D vert0 = faceModel.Vertices[t.Index1];
                        Vector3D vert1 = faceModel.Vertices[t.Index2];
                        Vector3D vert2 = faceModel.Vertices[t.Index3];
                        // Six vertices make three separate Lines segments, the triangle's three
                        // edges in that class's colour.
                        GL.Vertex3(vert0.ToGLVector3());
                        GL.Vertex3(vert1.ToGLVector3());
                        GL.Vertex3(vert1.ToGLVector3());
                        GL.Vertex3(vert2.ToGLVector3());
                        GL.Vertex3(vert2.ToGLVector3());
                        GL.Vertex3(vert0.ToGLVector3());
                    }
                }
                GL.End();
                
                verticesList.End();

                lastHash = hash;

                // The list was compiled in Compile mode, which draws nothing, so it is replayed
                // here to show it on this call too.
                verticesList.Call();
            }
            else
            {
                verticesList.Call();
            }
        }

        public void Dispose()
        {
            // textureId was only generated when the texture file loaded, so the texture is deleted
            // only in that case.
            if (texture != null)
            {
                GL.DeleteTexture(textureId);
                texture.Dispose();
            }

            if (listModel != null)
                listModel.Dispose();
            listModel = null;

            if (listWireframe != null)
                listWireframe.Dispose();
            listWireframe = null;

            if (listModelBorder != null)
                listModelBorder.Dispose();
            listModelBorder = null;

            if (verticesList != null)
                verticesList.Dispose();
            verticesList = null;
            // Resetting the hash makes a later VertexClasses call compile a fresh list instead of
            // calling the null one.
            lastHash = -1;
        }
    }
}
