/*
 * Lets the user pick a network dump and an optional faces file, then turns the dump into either 2D
 * result pages or a tree of 3D feature maps drawn with OpenGL. ReadDump resolves both paths for
 * each button. The 2D button fills a list of page paths, and double-clicking an entry opens it
 * with the system's opener. The 3D button fills the tree, and selecting a leaf stores its map in
 * current, which the paint handler passes to the shared grayBox. Dragging, the track bar and the
 * contrast box change the rotation or the renderer settings and then request a repaint; any
 * failure shows up in a message box.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using Rendering;

namespace ShowLenetOutput
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One renderer for the form's lifetime, so the Regularize and contrast values set by the
        /// controls carry over from one selected map to the next.
        /// </summary>
        GLGrayBox grayBox = new GLGrayBox();
        /// <summary>
        /// Stays null until a feature-map leaf is selected, and becomes null again when a grouping
        /// node is chosen.
        /// </summary>
        FeatureMap3D current = null;
        /// <summary>
        /// Position from the previous mouse event, so each move rotates by the change since then
        /// rather than by the absolute position.
        /// </summary>
        Point lastMouse;

        private void btnDump_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK) tbDump.Text = openFileDialog1.FileName;
        }

        private void btnFaces_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK) tbFaces.Text = openFileDialog1.FileName;
        }

        /// <summary>
        /// Reads the dump; the results are written beside it, and the faces file, when given,
        /// names the samples.
        /// </summary>
        private LenetOutput ReadDump(out string toDir, out string facesFile)
        {
            // The full path is taken first, so a relative dump path such as "dump.txt" resolves
            // against the working directory; an empty box throws here, and the callers' catch
            // blocks report it.
            toDir = Path.GetDirectoryName(Path.GetFullPath(tbDump.Text));
            // A blank or whitespace-only box becomes null, so the processors get no names file;
            // any other text is passed on trimmed.
            facesFile = tbFaces.Text.Trim() == "" ? null : tbFaces.Text.Trim();
            return LenetOutput.FromFile(tbDump.Text);
        }

        private void btn2d_Click(object sender, EventArgs e)
        {
            try
            {
                var output = ReadDump(out string toDir, out string facesFile);
                Lenet2dProcessor.Process(output, toDir, facesFile);
                // The list is emptied and refilled from the processor's static resultFiles after
                // Process returns; these are the paths a double-click opens.
                lbPages.Items.Clear();
                lbPages.Items.AddRange(Lenet2dProcessor.resultFiles.ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "2D feature maps");
            }
        }

        private void lbPages_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on empty space has no selection and does nothing.
            if (lbPages.SelectedItem == null) return;
            try
            {
                // The page path is quoted so that spaces survive argument splitting, and xdg-open
                // is started directly as a program rather than through the shell.
                var page = (string)lbPages.SelectedItem;
                // Mono refuses to start a document that is not executable; xdg-open is Unix's opener.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + page + "\"") { UseShellExecute = false });
                else System.Diagnostics.Process.Start(page);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Open page");
            }
        }

        private void btn3d_Click(object sender, EventArgs e)
        {
            try
            {
                var output = ReadDump(out string toDir, out string facesFile);
                // The result nests splits, samples, layers and feature maps, and each level's
                // ToString supplies the node text (for example "Layer 0" or "Feature map 1").
                var result = Lenet3dProcessor.Process(output, toDir, facesFile);
                tvMaps.Nodes.Clear();
                foreach (var split in result)
                {
                    var splitNode = tvMaps.Nodes.Add(split.ToString());
                    foreach (var sample in split)
                    {
                        var sampleNode = splitNode.Nodes.Add(sample.ToString());
                        foreach (var layer in sample)
                        {
                            var layerNode = sampleNode.Nodes.Add(layer.ToString());
                            // Only the map leaves get a Tag, which is how AfterSelect tells maps
                            // apart from grouping nodes.
                            foreach (var fm in layer) layerNode.Nodes.Add(fm.ToString()).Tag = fm;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "3D feature maps");
            }
        }

        private void tvMaps_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The "as" cast gives null for grouping nodes, so they clear the drawing target; the
            // info label changes only when a map is chosen.
            current = e.Node.Tag as FeatureMap3D;
            if (current != null)
                lblInfo.Text = current.Name + " (" + current.Image + "): label " + current.Label + ", network's output " + current.Y;
            // Invalidate only queues a repaint, so the paint handler draws the new target on its
            // next pass.
            glControl.Invalidate();
        }

        private void glControl_Paint(object sender, PaintEventArgs e)
        {
            // The GL context is made current first so that every following GL call goes to this
            // control.
            glControl.MakeCurrent();
            // The viewport is reset on every paint, so after a resize the drawing still fills the
            // whole control.
            GL.Viewport(0, 0, glControl.Width, glControl.Height);
            GL.ClearColor(Color.Black);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            // With depth testing and a depth buffer cleared each frame, nearer cubes hide farther
            // ones.
            GL.Enable(EnableCap.DepthTest);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            // x and y show -0.25 to 1.25, so a unit cube from 0 to 1 sits with a 0.25 margin on
            // each side; z is clipped outside -2 to 2.
            GL.Ortho(-0.25, 1.25, -0.25, 1.25, -2, 2);
            GL.MatrixMode(MatrixMode.Modelview);
            // The modelview matrix starts from identity each frame, so transforms applied inside
            // Render do not pile up across paints.
            GL.LoadIdentity();
            grayBox.Render(current);
            glControl.SwapBuffers();
        }

        private void glControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Recorded on every press, so the first move of a drag has a base point.
            lastMouse = e.Location;
        }

        private void glControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || current == null) return;
            // Horizontal movement adds to rotY and vertical movement to rotX, by the pixel
            // difference; a drag of 10 px to the right adds 10 to rotY. The angles live on the
            // map, so each map keeps its own orientation.
            current.rotY += e.X - lastMouse.X;
            current.rotX += e.Y - lastMouse.Y;
            lastMouse = e.Location;
            glControl.Invalidate();
        }

        private void tbRegularize_ValueChanged(object sender, EventArgs e)
        {
            grayBox.Regularize = tbRegularize.Value;
            glControl.Invalidate();
        }

        private void nudContrast_ValueChanged(object sender, EventArgs e)
        {
            // The NumericUpDown gives a decimal, which is converted for the renderer's double
            // field.
            grayBox.contrast = (double)nudContrast.Value;
            glControl.Invalidate();
        }
    }
}
