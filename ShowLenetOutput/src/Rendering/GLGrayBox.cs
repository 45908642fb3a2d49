/*
 * Draws a FeatureMap3D as a lattice of gray cubes inside the unit cube, one cube per cell, in
 * immediate mode. Render turns the lattice about the unit cube's center by the map's rotX and
 * rotY. For each cell it derives a size and a gray level from the cell's value, Regularize and
 * contrast, then emits six quads through Cube. Lighting is off while the quads are drawn, so the
 * per-face gray offsets give the shading.
 */
using System;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace Rendering
{
    public class GLGrayBox : IDisposable
    {
        private int regularize = 0;
        public int Regularize { get => regularize; set => regularize = value; }

        public double contrast = 0.1;

        public void Render(ShowLenetOutput.FeatureMap3D fm )
        {
            if (fm == null) return;

            Render(fm, fm.Side);
        }

        public void Render(ShowLenetOutput.FeatureMap3D fm, int boxSize)
        {
            if (fm == null) return;

            // Lighting may only be changed outside Begin/End, so it is disabled here and enabled
            // again only after GL.End.
            GL.Disable(EnableCap.Lighting);

            GL.PushMatrix();

                GL.Translate(0.5, 0.5, 0.5);
                GL.Rotate(-fm.rotX, Vector3d.UnitX);
                GL.Rotate(-fm.rotY, Vector3d.UnitY);
                GL.Translate(-0.5, -0.5, -0.5);

                GL.Begin(BeginMode.Quads);

                var oneCube = 1.0/boxSize;
                // Centers a grid of fm.Side cells inside boxSize cells: boxSize 10 and Side 6 give
                // oneCube 0.1 and margin 0.05 * 4 = 0.2.
                var margin = 0.5 / boxSize * (boxSize - fm.Side);
                var smallCube = oneCube/4;

                for (var z = 0; z < fm.Side; z++)
                    for (var y = 0; y < fm.Side; y++)
                        for (var x = 0; x < fm.Side; x++)
                            {
                                // Regularize pulls low values toward hiding. Value 0.5 with
                                // Regularize 15 gives v = 1 - 0.5 * 0.5 = 0.75. Value 0.2 with
                                // Regularize 60 gives v = -0.6, so the cell is skipped. With
                                // Regularize 0, every cell gets v = 1.
                                double v = 1 - (1 - fm.Values[z, y, x])*(Regularize/30.0);
                                if (v < 0) continue;


                                // The quarter-cell inset on both sides leaves at most half a cell,
                                // and v2 keeps at least 20% of that. v3 lifts the gray to at least
                                // contrast: v 0.75 gives v2 0.8 and, with contrast 0.1, v3 0.775.
                                var v2 = v * 0.8 + 0.2;

                                var v3 = v*(1 - contrast) + contrast;
                                if (v < 0.001 && contrast < 0.001) continue;

                                // The map's z index goes to the GL x axis, and its x index goes to
                                // GL z.
                                Cube(margin + z * oneCube + smallCube, margin + y * oneCube + smallCube, margin + x * oneCube + smallCube,
                                     (oneCube - 2 * smallCube) * v2, v3
                                );
                            }
                GL.End();

                GL.Enable(EnableCap.Lighting);

            GL.PopMatrix();
        }

        private void Cube(double x, double y, double z, double side, double g)
        {
            GL.Color3(g - 0.05, g - 0.05, g - 0.05);
            GL.Normal3(-1, 0, 0);	
            GL.Vertex3(x, y, z); GL.Vertex3(x,y+side,z); GL.Vertex3(x, y+side, z+side); GL.Vertex3(x, y, z+side);
    
            GL.Color3(g, g, g);
            GL.Normal3(0, 0, -1);
            GL.Vertex3(x, y, z); GL.Vertex3(x+side, y,z); GL.Vertex3(x+side, y+side, z); GL.Vertex3(x, y+side, z);
    
            GL.Color3(g - 0.1, g - 0.1, g - 0.1);
            GL.Normal3(0, 0, 1);
            GL.Vertex3(x+side, y, z+side); GL.Vertex3(x, y, z+side); GL.Vertex3(x, y+side, z+side); GL.Vertex3(x+side, y+side, z+side);
    
            GL.Color3(g - 0.02, g - 0.02, g - 0.02);
            GL.Normal3(0, 1, 0);
            GL.Vertex3(x, y+side, z); GL.Vertex3(x+side, y+side,z); GL.Vertex3(x+side, y+side, z+side); GL.Vertex3(x, y+side, z+side);
    
            GL.Color3(g - 0.08, g - 0.08, g - 0.08);
    
            GL.Normal3(0, -1, 0);
            GL.Vertex3(x+side, y, z); GL.Vertex3(x,y,z); GL.Vertex3(x, y, z+side); GL.Vertex3(x+side, y, z+side);
    
            GL.Color3(g - 0.07, g - 0.07, g - 0.07);
    
            GL.Normal3(1, 0, 0);
            GL.Vertex3(x+side, y, z); GL.Vertex3(x+side,y,z+side); GL.Vertex3(x+side, y+side, z+side); GL.Vertex3(x+side, y+side, z);
        }

        public void Dispose()
        {
        }
  
    }
}
