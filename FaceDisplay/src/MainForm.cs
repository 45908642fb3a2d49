/*
 * A Windows Forms window that loads a VRML face model, draws it with OpenGL and lets the user
 * build, train and inspect networks made by the factory chosen in the combo box. Opening a model
 * sets the shared state that everything else reads: the model and its GL wrapper, the triangle
 * index list, and the full-flex data given to every factory and to the filter. Create then makes
 * the network, its input and its drawable from that state. Training and detection run on a worker
 * thread through RunWorker. Gray faces, gray boxes, saving and triangle picking all work from what
 * is open or created at that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using Rendering;
using SOMS;
using Tools;

namespace FaceDisplay
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The first use of the registry here runs the factories' static constructors, so the combo
        /// box lists every registered name. Setting SelectedIndex fires ShowSettings, so the grid
        /// opens on the Factory entry.
        /// </summary>
        public MainForm(string modelFile)
        {
            InitializeComponent();
            // Only stored here; MainForm_Load opens it when the form loads, and a null name starts
            // with no model.
            this.modelFile = modelFile;
            cbFactories.Items.AddRange(ANNFactoryRegistry.Instance.Factories.Keys.ToArray());
            if (cbFactories.Items.Count > 0) cbFactories.SelectedIndex = 0;
            cbSettings.SelectedIndex = 0;
        }

        string modelFile;
        VRMLFaceModel model;
        GLFaceModel glModel;
        /// <summary>
        /// Triangle indices 0 to Count-1, passed wherever all triangles are needed, as for gray
        /// faces.
        /// </summary>
        List<int> allTriangles;
        FullFlexTrainData fullFlexData;

        /// <summary>
        /// The factory that made ann, kept so PrepareDrawable uses it even after the combo box
        /// moves to another factory.
        /// </summary>
        ANNFactory annFactory;
        ControllableANN ann;
        TrainData input;
        GLSelectable drawable;
        GrayFaces grayFaces;
        GLGrayFace glGrayFace = new GLGrayFace();
        GrayBox box;
        /// <summary>
        /// One instance for the form's lifetime, so its settings edited under the grid's Direct box
        /// entry persist between builds.
        /// </summary>
        GrayBoxDirect direct = new GrayBoxDirect();
        GLGrayBox glGrayBox = new GLGrayBox();

        /// <summary>
        /// Lives across models; OpenModel resets it and gives it the new data.
        /// </summary>
        TrainDataFilter filter = new TrainDataFilter();
        /// <summary>
        /// The open model's data that Use filtered data handed on; null until then.
        /// </summary>
        FullFlexTrainData filteredData;
        /// <summary>
        /// Drawing of filter.FilterSOM, rebuilt after each detection.
        /// </summary>
        GLBasicSOM glSom;

        /// <summary>
        /// View rotation in degrees; the gray box is built in it.
        /// </summary>
        float rotX, rotY;
        /// <summary>
        /// mouseDown tells a click from a drag; lastMouse is the previous move point, for rotating
        /// by steps.
        /// </summary>
        Point mouseDown, lastMouse;

        ANNFactory Factory
        {
            // Casting a null selection gives a null key, which the dictionary rejects, so
            // ShowSettings checks the selection before reading this.
            get { return ANNFactoryRegistry.Instance.Factories[(string)cbFactories.SelectedItem]; }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            if (modelFile != null) OpenModel(modelFile);
        }

        private void ShowError(Exception ex)
        {
            MessageBox.Show(this, ex.Message, "Face display", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Status(string text)
        {
            // Posts to the UI thread so worker callbacks can call it; before the handle exists the
            // text is dropped.
            if (IsHandleCreated) BeginInvoke((Action)(() => lblStatus.Text = text));
        }

        /// <summary>
        /// Runs work on a worker thread with the actions disabled, then done on this thread.
        /// </summary>
        private void RunWorker(Action work, Action done)
        {
            // Disabling the panel keeps a second run from starting while the worker uses ann or
            // filter; Stop sits outside the panel and stays usable.
            panelActions.Enabled = false;
            btnStop.Enabled = true;
            // A background thread does not keep the process alive once the window closes.
            new Thread(() =>
            {
                // The worker's exception is kept and rethrown on the UI thread, so ShowError runs
                // there and done runs only after a clean finish.
                Exception error = null;
                try { work(); }
                catch (Exception ex) { error = ex; }
                BeginInvoke((Action)(() =>
                {
                    panelActions.Enabled = true;
                    btnStop.Enabled = false;
                    try
                    {
                        if (error != null) throw error;
                        done();
                    }
                    catch (Exception ex) { ShowError(ex); }
                    glControl.Invalidate();
                }));
            }) { IsBackground = true }.Start();
        }

        internal void OpenModel(string file)
        {
            try
            {
                // Loaded into a local first, so a file that fails to load leaves the previous
                // model and its state untouched.
                var m = new VRMLFaceModel(file);
                // The old GL objects are freed and new ones made with this control's context
                // current.
                glControl.MakeCurrent();
                if (glModel != null) glModel.Dispose();
                model = m;
                glModel = new GLFaceModel(model);
                allTriangles = Enumerable.Range(0, model.Triangles.Count).ToList();
                fullFlexData = ModelTrainDataExtractor.ExtractFullFlex(model);
                // Every factory gets the new data, not only the selected one.
                foreach (var factory in ANNFactoryRegistry.Instance.Factories.Values) factory.FullFlexData = fullFlexData;
                // The selector map, vertex classes and filtered data of the previous data do not
                // fit the new data.
                filter.Reset();
                filter.InputData = fullFlexData;
                filter.VerticesClustered.Clear();
                filteredData = null;
                if (drawable != null) drawable.Dispose();
                if (glSom != null) glSom.Dispose();
                // Network, input, drawables and gray results came from the old model, so they are
                // dropped and Create is needed again.
                ann = null;
                input = null;
                drawable = glSom = null;
                grayFaces = null;
                box = null;
                Text = "Face display - " + Path.GetFileName(file);
                lblStatus.Text = model.Vertices.Count + " vertices, " + model.Triangles.Count + " triangles";
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            glControl.Invalidate();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK) OpenModel(openFileDialog1.FileName);
        }

        private void ShowSettings(object sender, EventArgs e)
        {
            if (cbFactories.SelectedItem == null || cbSettings.SelectedIndex < 0) return;
            // The array order matches the cbSettings items: 0 Factory, 1 network, 2 filter, 3
            // direct box. Before Create the network entry is null and the grid is empty.
            propertyGrid.SelectedObject = new object[] { Factory, ann, filter, direct }[cbSettings.SelectedIndex];
        }

        private void view_Changed(object sender, EventArgs e)
        {
            glControl.Invalidate();
        }

        private void PrepareDrawable()
        {
            glControl.MakeCurrent();
            if (drawable != null) drawable.Dispose();
            // The factory that created ann turns it into something drawable; the previous drawable
            // is freed first.
            drawable = annFactory.PrepareResult(ann);
            glControl.Invalidate();
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            try
            {
                annFactory = Factory;
                ann = annFactory.CreateANN();
                input = annFactory.CreateInput(ann, model);
                grayFaces = null;
                box = null;
                PrepareDrawable();
                // Reads the length of the first input vector, so with no input vectors V[0] throws
                // and the catch shows the message.
                lblStatus.Text = ann.InputType + ": " + input.V.Length + " inputs of dimension " + input.V[0].Length;
                // Refreshes the grid so its Network entry shows the new network.
                ShowSettings(sender, e);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void btnTrain_Click(object sender, EventArgs e)
        {
            if (ann == null)
            {
                MessageBox.Show(this, "Create a network first.", "Face display");
                return;
            }
            // The network, data and period count are captured on the UI thread, so the worker does
            // not read form fields or controls.
            var network = ann;
            var data = input;
            int periods = (int)nudPeriods.Value;
            // Called from the worker; Status moves the text to the UI thread.
            network.OnProgress = p => Status("Training: step " + p.Step);
            RunWorker(() => network.RunFor(periods, data, TrainingSet.Both), () =>
            {
                PrepareDrawable();
                lblStatus.Text = "Trained";
            });
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Either a detection or a training may be running, so both are asked to stop.
            filter.ForceStop();
            if (ann != null) ann.Stop();
        }

        private void btnPerturbate_Click(object sender, EventArgs e)
        {
            if (ann == null) return;
            // Strength comes from nudStrength, which defaults to 0.01 and steps by 0.01.
            ann.Perturbate((double)nudStrength.Value);
            PrepareDrawable();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (ann == null) return;
            ann.Reset();
            // The gray faces came from the old weights, so they are dropped; the box is kept.
            grayFaces = null;
            PrepareDrawable();
        }

        private void btnGrayFaces_Click(object sender, EventArgs e)
        {
            try
            {
                grayFaces = ann.GetGrayFaces(input, allTriangles);
                cbGrayFaces.Checked = true;
                lblStatus.Text = grayFaces.GrayValues.Length + " gray values";
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            glControl.Invalidate();
        }

        private void btnGrayBox_Click(object sender, EventArgs e)
        {
            try
            {
                // Recomputes the gray faces, then builds the box at the current view rotation. It
                // is stored only after BoxFromFaces returns, so a failure keeps the old box.
                grayFaces = ann.GetGrayFaces(input, allTriangles);
                var b = new GrayBox();
                b.BoxFromFaces(input, model.Vertices, grayFaces, allTriangles, rotX, rotY);
                box = b;
                cbGrayBox.Checked = true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            glControl.Invalidate();
        }

        private void btnDirect_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the data from Use filtered data when that ran since the model was opened,
                // otherwise the full data.
                direct.PrepareDirect(filteredData ?? fullFlexData, model, 0.5, direct.Clustered);
                box = direct;
                cbGrayBox.Checked = true;
                lblStatus.Text = direct.Classes + " classes";
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            glControl.Invalidate();
        }

        internal void SaveBox(string file)
        {
            // Needs a built box; btnSave_Click checks for one before calling this.
            box.Save3DFile(file);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (box == null)
            {
                MessageBox.Show(this, "Build a gray box first.", "Face display");
                return;
            }
            if (saveFileDialog1.ShowDialog() == DialogResult.OK) SaveBox(saveFileDialog1.FileName);
        }

        private void btnDetect_Click(object sender, EventArgs e)
        {
            filter.OnProgress = p => Status("Detection: step " + p.Step);
            filter.OnStageEnd = s => Status("Detection: distortion " + s.Error);
            // Detection runs on the worker. The selector map drawing is rebuilt afterwards on the
            // UI thread, with the GL context current.
            RunWorker(filter.PerformDetection, () =>
            {
                glControl.MakeCurrent();
                if (glSom != null) glSom.Dispose();
                glSom = new GLBasicSOM(filter.FilterSOM);
                cbSelection.Checked = cbClasses.Checked = cbSelectorMap.Checked = true;
                // With three of eight flags true, this shows "Kept 3 of 8 dimensions".
                lblStatus.Text = "Kept " + filter.SelectedDimensions.Count(d => d) + " of " + filter.SelectedDimensions.Length + " dimensions";
            });
        }

        private void btnClearSelection_Click(object sender, EventArgs e)
        {
            // Clears the filter's selection and the highlights in both drawings.
            filter.ClearSelection();
            if (drawable != null) drawable.ClearSelection();
            if (glSom != null) glSom.ClearSelection();
            glControl.Invalidate();
        }

        private void btnUseFiltered_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the selected factory receives the filtered data. It is also kept for Direct
                // box until the next model is opened.
                Factory.FullFlexData = filteredData = filter.ProcessData();
                lblStatus.Text = "Filtered data: " + string.Join(", ", Factory.FullFlexData.DimensionNames);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void SetupView()
        {
            glControl.MakeCurrent();
            // The orthographic range shows the unit cube with a margin of 0.25 on each side.
            GL.Viewport(0, 0, glControl.Width, glControl.Height);
            GL.Enable(EnableCap.DepthTest);
            // Lequal lets overlays drawn at the model's own depth, such as the wireframe and
            // border, pass the depth test.
            GL.DepthFunc(DepthFunction.Lequal);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            GL.Ortho(-0.25, 1.25, -0.25, 1.25, -3, 3);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            // About the centre of the unit cube, the same turn GrayBox.BoxFromFaces gives the
            // vertices, so the box it builds lines up with the screen.
            GL.Translate(0.5, 0.5, 0.5);
            // OpenGL multiplies these matrices onto the current one, so vertices turn about x
            // first and then about y.
            GL.Rotate(rotY, 0, 1, 0);
            GL.Rotate(rotX, 1, 0, 0);
            GL.Translate(-0.5, -0.5, -0.5);
        }

        private void glControl_Paint(object sender, PaintEventArgs e)
        {
            SetupView();
            GL.ClearColor(Color.Black);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            if (model != null && cbModel.Checked)
            {
                GL.Enable(EnableCap.Lighting);
                GL.Enable(EnableCap.Light0);
                GL.Light(LightName.Light0, LightParameter.Position, new float[] { 0, 0, 1, 0 });
                GL.Enable(EnableCap.Texture2D);
                glModel.PrepareColors();
                // Input of this type draws the model through its filter and reports how many
                // triangles it skipped.
                if (input is Raw3DFilteredDifferenceTrainData)
                {
                    glModel.RawRenderFiltered(model, (Raw3DFilteredDifferenceTrainData)input);
                    lblStatus.Text = "Skipped " + glModel.skipped + " triangles";
                }
                else glModel.Render();
                GL.Disable(EnableCap.Texture2D);
            }
            GL.Disable(EnableCap.Lighting);
            if (model != null && cbWireframe.Checked)
            {
                GL.Color3(Color.Gray);
                glModel.RenderWireframe();
            }
            if (model != null && cbBorder.Checked)
            {
                GL.Color3(Color.Blue);
                glModel.RenderBorder();
            }
            if (drawable != null && cbNetwork.Checked)
            {
                GL.PointSize(3);
                drawable.Render();
                drawable.RenderActivated();
            }
            if (grayFaces != null && cbGrayFaces.Checked) glGrayFace.Render(model, grayFaces);
            if (box != null && cbGrayBox.Checked) glGrayBox.Render(model, box);
            GL.Disable(EnableCap.Lighting);
            if (model != null && cbSelection.Checked) glModel.RenderTrianglesOfInterest(model, filter.TrianglesOfInterest, filter.TrianglesClustered);
            if (model != null && cbClasses.Checked) glModel.VertexClasses(model, filter.VerticesClustered);
            if (glSom != null && cbSelectorMap.Checked)
            {
                glSom.Render();
                glSom.RenderActivated();
            }
            // Shows the frame drawn above.
            glControl.SwapBuffers();
        }

        /// <summary>
        /// Draws the triangles in their pick colours into the back buffer and reads the one under
        /// the mouse; -1 where there is none.
        /// </summary>
        private int Pick(int x, int y)
        {
            // Draws into the back buffer without swapping, so the pick colours are never shown.
            // The Invalidate in MouseUp repaints over them.
            SetupView();
            GL.ClearColor(Color.Black);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            GL.Disable(EnableCap.Lighting);
            GL.Disable(EnableCap.Texture2D);
            GL.ShadeModel(ShadingModel.Flat);
            glModel.ColorizedRawRender(model);
            GL.ShadeModel(ShadingModel.Smooth);
            var pixel = new byte[4];
            // GL rows count from the bottom, so the mouse y is flipped.
            GL.ReadPixels(x, glControl.Height - 1 - y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixel);
            // Red is the low byte, green the middle, blue the high. Pixel (5,0,0) gives triangle
            // 4, and the black background (0,0,0) gives -1.
            return pixel[0] + pixel[1] * 256 + pixel[2] * 65536 - 1;
        }

        /// <summary>
        /// Highlights the neurons that the selected triangles' inputs of the drawn network activate.
        /// </summary>
        private void Activate(GLSelectable selectable, TrainData data)
        {
            if (selectable == null || data == null) return;
            // Gathers the input vectors that each selected triangle maps to and passes them for
            // highlighting.
            selectable.PrepareActivation(filter.TrianglesOfInterest.SelectMany(t => data.TriangleToInputs(t)).Select(i => data.V[i]));
        }

        private void glControl_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDown = lastMouse = e.Location;
        }

        private void glControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a left drag rotates, by one degree per pixel: dragging 30 pixels right adds 30
            // to rotY.
            if (e.Button != MouseButtons.Left) return;
            rotY += e.X - lastMouse.X;
            rotX += e.Y - lastMouse.Y;
            lastMouse = e.Location;
            glControl.Invalidate();
        }

        private void glControl_MouseUp(object sender, MouseEventArgs e)
        {
            // A click without a drag picks a triangle; with Shift it is deselected.
            if (model == null || Math.Abs(e.X - mouseDown.X) + Math.Abs(e.Y - mouseDown.Y) > 2) return;
            int triangle = Pick(e.X, e.Y);
            // Colours outside the triangle range, the background included, select nothing.
            if (triangle >= 0 && triangle < model.Triangles.Count)
            {
                if ((ModifierKeys & Keys.Shift) != 0) filter.DeSelect(new[] { triangle });
                else filter.Select(new[] { triangle });
                cbSelection.Checked = true;
                // Each drawing is activated with its own network's default input; a missing
                // network or map is skipped.
                Activate(drawable, ann == null ? null : ann.DefaultInput);
                Activate(glSom, filter.FilterSOM == null ? null : filter.FilterSOM.DefaultInput);
                lblStatus.Text = "Triangle " + triangle + ", " + filter.TrianglesOfInterest.Count + " selected";
            }
            glControl.Invalidate();
        }
    }
}
