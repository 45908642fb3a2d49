namespace FaceDisplay
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.glControl = new OpenTK.GLControl();
            this.cbModel = new System.Windows.Forms.CheckBox();
            this.cbWireframe = new System.Windows.Forms.CheckBox();
            this.cbBorder = new System.Windows.Forms.CheckBox();
            this.cbNetwork = new System.Windows.Forms.CheckBox();
            this.cbGrayFaces = new System.Windows.Forms.CheckBox();
            this.cbGrayBox = new System.Windows.Forms.CheckBox();
            this.cbSelection = new System.Windows.Forms.CheckBox();
            this.cbClasses = new System.Windows.Forms.CheckBox();
            this.cbSelectorMap = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbFactories = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbSettings = new System.Windows.Forms.ComboBox();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.panelActions = new System.Windows.Forms.FlowLayoutPanel();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnCreate = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.nudPeriods = new System.Windows.Forms.NumericUpDown();
            this.btnTrain = new System.Windows.Forms.Button();
            this.btnPerturbate = new System.Windows.Forms.Button();
            this.nudStrength = new System.Windows.Forms.NumericUpDown();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnGrayFaces = new System.Windows.Forms.Button();
            this.btnGrayBox = new System.Windows.Forms.Button();
            this.btnDirect = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnDetect = new System.Windows.Forms.Button();
            this.btnClearSelection = new System.Windows.Forms.Button();
            this.btnUseFiltered = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panelActions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPeriods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStrength)).BeginInit();
            this.SuspendLayout();
            // 
            // glControl
            // 
            this.glControl.BackColor = System.Drawing.Color.Black;
            this.glControl.Location = new System.Drawing.Point(8, 8);
            this.glControl.Name = "glControl";
            this.glControl.Size = new System.Drawing.Size(560, 560);
            this.glControl.TabIndex = 0;
            this.glControl.VSync = false;
            this.glControl.Paint += new System.Windows.Forms.PaintEventHandler(this.glControl_Paint);
            this.glControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.glControl_MouseDown);
            this.glControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.glControl_MouseMove);
            this.glControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.glControl_MouseUp);
            // 
            // cbModel
            // 
            this.cbModel.AutoSize = true;
            this.cbModel.Checked = true;
            this.cbModel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbModel.Location = new System.Drawing.Point(576, 8);
            this.cbModel.Name = "cbModel";
            this.cbModel.Size = new System.Drawing.Size(100, 19);
            this.cbModel.TabIndex = 1;
            this.cbModel.Text = "Model";
            this.cbModel.UseVisualStyleBackColor = true;
            this.cbModel.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbWireframe
            // 
            this.cbWireframe.AutoSize = true;
            this.cbWireframe.Location = new System.Drawing.Point(686, 8);
            this.cbWireframe.Name = "cbWireframe";
            this.cbWireframe.Size = new System.Drawing.Size(100, 19);
            this.cbWireframe.TabIndex = 2;
            this.cbWireframe.Text = "Wireframe";
            this.cbWireframe.UseVisualStyleBackColor = true;
            this.cbWireframe.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbBorder
            // 
            this.cbBorder.AutoSize = true;
            this.cbBorder.Location = new System.Drawing.Point(796, 8);
            this.cbBorder.Name = "cbBorder";
            this.cbBorder.Size = new System.Drawing.Size(100, 19);
            this.cbBorder.TabIndex = 3;
            this.cbBorder.Text = "Border";
            this.cbBorder.UseVisualStyleBackColor = true;
            this.cbBorder.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbNetwork
            // 
            this.cbNetwork.AutoSize = true;
            this.cbNetwork.Checked = true;
            this.cbNetwork.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbNetwork.Location = new System.Drawing.Point(576, 31);
            this.cbNetwork.Name = "cbNetwork";
            this.cbNetwork.Size = new System.Drawing.Size(100, 19);
            this.cbNetwork.TabIndex = 4;
            this.cbNetwork.Text = "Network";
            this.cbNetwork.UseVisualStyleBackColor = true;
            this.cbNetwork.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbGrayFaces
            // 
            this.cbGrayFaces.AutoSize = true;
            this.cbGrayFaces.Location = new System.Drawing.Point(686, 31);
            this.cbGrayFaces.Name = "cbGrayFaces";
            this.cbGrayFaces.Size = new System.Drawing.Size(100, 19);
            this.cbGrayFaces.TabIndex = 5;
            this.cbGrayFaces.Text = "Gray faces";
            this.cbGrayFaces.UseVisualStyleBackColor = true;
            this.cbGrayFaces.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbGrayBox
            // 
            this.cbGrayBox.AutoSize = true;
            this.cbGrayBox.Location = new System.Drawing.Point(796, 31);
            this.cbGrayBox.Name = "cbGrayBox";
            this.cbGrayBox.Size = new System.Drawing.Size(100, 19);
            this.cbGrayBox.TabIndex = 6;
            this.cbGrayBox.Text = "Gray box";
            this.cbGrayBox.UseVisualStyleBackColor = true;
            this.cbGrayBox.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbSelection
            // 
            this.cbSelection.AutoSize = true;
            this.cbSelection.Location = new System.Drawing.Point(576, 54);
            this.cbSelection.Name = "cbSelection";
            this.cbSelection.Size = new System.Drawing.Size(100, 19);
            this.cbSelection.TabIndex = 7;
            this.cbSelection.Text = "Selection";
            this.cbSelection.UseVisualStyleBackColor = true;
            this.cbSelection.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbClasses
            // 
            this.cbClasses.AutoSize = true;
            this.cbClasses.Location = new System.Drawing.Point(686, 54);
            this.cbClasses.Name = "cbClasses";
            this.cbClasses.Size = new System.Drawing.Size(100, 19);
            this.cbClasses.TabIndex = 8;
            this.cbClasses.Text = "Vertex classes";
            this.cbClasses.UseVisualStyleBackColor = true;
            this.cbClasses.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // cbSelectorMap
            // 
            this.cbSelectorMap.AutoSize = true;
            this.cbSelectorMap.Location = new System.Drawing.Point(796, 54);
            this.cbSelectorMap.Name = "cbSelectorMap";
            this.cbSelectorMap.Size = new System.Drawing.Size(100, 19);
            this.cbSelectorMap.TabIndex = 9;
            this.cbSelectorMap.Text = "Selector map";
            this.cbSelectorMap.UseVisualStyleBackColor = true;
            this.cbSelectorMap.CheckedChanged += new System.EventHandler(this.view_Changed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(576, 84);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 15);
            this.label1.TabIndex = 10;
            this.label1.Text = "Network";
            // 
            // cbFactories
            // 
            this.cbFactories.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFactories.Location = new System.Drawing.Point(650, 80);
            this.cbFactories.Name = "cbFactories";
            this.cbFactories.Size = new System.Drawing.Size(256, 21);
            this.cbFactories.TabIndex = 11;
            this.cbFactories.SelectedIndexChanged += new System.EventHandler(this.ShowSettings);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(576, 111);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 15);
            this.label2.TabIndex = 12;
            this.label2.Text = "Settings";
            // 
            // cbSettings
            // 
            this.cbSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSettings.Items.AddRange(new object[] {
            "Factory",
            "Network",
            "Feature selection",
            "Direct box"});
            this.cbSettings.Location = new System.Drawing.Point(650, 107);
            this.cbSettings.Name = "cbSettings";
            this.cbSettings.Size = new System.Drawing.Size(256, 21);
            this.cbSettings.TabIndex = 13;
            this.cbSettings.SelectedIndexChanged += new System.EventHandler(this.ShowSettings);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Location = new System.Drawing.Point(576, 134);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(330, 260);
            this.propertyGrid.TabIndex = 14;
            // 
            // panelActions
            // 
            this.panelActions.Controls.Add(this.btnOpen);
            this.panelActions.Controls.Add(this.btnCreate);
            this.panelActions.Controls.Add(this.label3);
            this.panelActions.Controls.Add(this.nudPeriods);
            this.panelActions.Controls.Add(this.btnTrain);
            this.panelActions.Controls.Add(this.btnPerturbate);
            this.panelActions.Controls.Add(this.nudStrength);
            this.panelActions.Controls.Add(this.btnReset);
            this.panelActions.Controls.Add(this.btnGrayFaces);
            this.panelActions.Controls.Add(this.btnGrayBox);
            this.panelActions.Controls.Add(this.btnDirect);
            this.panelActions.Controls.Add(this.btnSave);
            this.panelActions.Controls.Add(this.btnDetect);
            this.panelActions.Controls.Add(this.btnClearSelection);
            this.panelActions.Controls.Add(this.btnUseFiltered);
            this.panelActions.Location = new System.Drawing.Point(576, 400);
            this.panelActions.Name = "panelActions";
            this.panelActions.Size = new System.Drawing.Size(330, 200);
            this.panelActions.TabIndex = 15;
            // 
            // btnOpen
            // 
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(150, 26);
            this.btnOpen.TabIndex = 16;
            this.btnOpen.Text = "Open model...";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnCreate
            // 
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(150, 26);
            this.btnCreate.TabIndex = 17;
            this.btnCreate.Text = "Create";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // label3
            // 
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 26);
            this.label3.TabIndex = 18;
            this.label3.Text = "Periods";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudPeriods
            // 
            this.nudPeriods.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nudPeriods.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPeriods.Name = "nudPeriods";
            this.nudPeriods.Size = new System.Drawing.Size(70, 20);
            this.nudPeriods.TabIndex = 19;
            this.nudPeriods.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // btnTrain
            // 
            this.btnTrain.Name = "btnTrain";
            this.btnTrain.Size = new System.Drawing.Size(170, 26);
            this.btnTrain.TabIndex = 20;
            this.btnTrain.Text = "Train";
            this.btnTrain.UseVisualStyleBackColor = true;
            this.btnTrain.Click += new System.EventHandler(this.btnTrain_Click);
            // 
            // btnPerturbate
            // 
            this.btnPerturbate.Name = "btnPerturbate";
            this.btnPerturbate.Size = new System.Drawing.Size(100, 26);
            this.btnPerturbate.TabIndex = 21;
            this.btnPerturbate.Text = "Perturbate";
            this.btnPerturbate.UseVisualStyleBackColor = true;
            this.btnPerturbate.Click += new System.EventHandler(this.btnPerturbate_Click);
            // 
            // nudStrength
            // 
            this.nudStrength.DecimalPlaces = 3;
            this.nudStrength.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudStrength.Name = "nudStrength";
            this.nudStrength.Size = new System.Drawing.Size(70, 20);
            this.nudStrength.TabIndex = 22;
            this.nudStrength.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // btnReset
            // 
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(130, 26);
            this.btnReset.TabIndex = 23;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnGrayFaces
            // 
            this.btnGrayFaces.Name = "btnGrayFaces";
            this.btnGrayFaces.Size = new System.Drawing.Size(100, 26);
            this.btnGrayFaces.TabIndex = 24;
            this.btnGrayFaces.Text = "Gray faces";
            this.btnGrayFaces.UseVisualStyleBackColor = true;
            this.btnGrayFaces.Click += new System.EventHandler(this.btnGrayFaces_Click);
            // 
            // btnGrayBox
            // 
            this.btnGrayBox.Name = "btnGrayBox";
            this.btnGrayBox.Size = new System.Drawing.Size(100, 26);
            this.btnGrayBox.TabIndex = 25;
            this.btnGrayBox.Text = "Gray box";
            this.btnGrayBox.UseVisualStyleBackColor = true;
            this.btnGrayBox.Click += new System.EventHandler(this.btnGrayBox_Click);
            // 
            // btnDirect
            // 
            this.btnDirect.Name = "btnDirect";
            this.btnDirect.Size = new System.Drawing.Size(100, 26);
            this.btnDirect.TabIndex = 26;
            this.btnDirect.Text = "Direct box";
            this.btnDirect.UseVisualStyleBackColor = true;
            this.btnDirect.Click += new System.EventHandler(this.btnDirect_Click);
            // 
            // btnSave
            // 
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 26);
            this.btnSave.TabIndex = 27;
            this.btnSave.Text = "Save .3d...";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnDetect
            // 
            this.btnDetect.Name = "btnDetect";
            this.btnDetect.Size = new System.Drawing.Size(100, 26);
            this.btnDetect.TabIndex = 28;
            this.btnDetect.Text = "Detect";
            this.btnDetect.UseVisualStyleBackColor = true;
            this.btnDetect.Click += new System.EventHandler(this.btnDetect_Click);
            // 
            // btnClearSelection
            // 
            this.btnClearSelection.Name = "btnClearSelection";
            this.btnClearSelection.Size = new System.Drawing.Size(100, 26);
            this.btnClearSelection.TabIndex = 29;
            this.btnClearSelection.Text = "Clear selection";
            this.btnClearSelection.UseVisualStyleBackColor = true;
            this.btnClearSelection.Click += new System.EventHandler(this.btnClearSelection_Click);
            // 
            // btnUseFiltered
            // 
            this.btnUseFiltered.Name = "btnUseFiltered";
            this.btnUseFiltered.Size = new System.Drawing.Size(150, 26);
            this.btnUseFiltered.TabIndex = 30;
            this.btnUseFiltered.Text = "Use filtered data";
            this.btnUseFiltered.UseVisualStyleBackColor = true;
            this.btnUseFiltered.Click += new System.EventHandler(this.btnUseFiltered_Click);
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(576, 606);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(100, 26);
            this.btnStop.TabIndex = 31;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(8, 640);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(898, 18);
            this.lblStatus.TabIndex = 32;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "3d";
            this.saveFileDialog1.Filter = "Gray box (*.3d)|*.3d";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "VRML face model (*.wrl)|*.wrl";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(914, 664);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.panelActions);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.cbSettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbFactories);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbSelectorMap);
            this.Controls.Add(this.cbClasses);
            this.Controls.Add(this.cbSelection);
            this.Controls.Add(this.cbGrayBox);
            this.Controls.Add(this.cbGrayFaces);
            this.Controls.Add(this.cbNetwork);
            this.Controls.Add(this.cbBorder);
            this.Controls.Add(this.cbWireframe);
            this.Controls.Add(this.cbModel);
            this.Controls.Add(this.glControl);
            this.Name = "MainForm";
            this.Text = "Face display";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudPeriods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStrength)).EndInit();
            this.panelActions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private OpenTK.GLControl glControl;
        private System.Windows.Forms.CheckBox cbModel;
        private System.Windows.Forms.CheckBox cbWireframe;
        private System.Windows.Forms.CheckBox cbBorder;
        private System.Windows.Forms.CheckBox cbNetwork;
        private System.Windows.Forms.CheckBox cbGrayFaces;
        private System.Windows.Forms.CheckBox cbGrayBox;
        private System.Windows.Forms.CheckBox cbSelection;
        private System.Windows.Forms.CheckBox cbClasses;
        private System.Windows.Forms.CheckBox cbSelectorMap;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbFactories;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbSettings;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.FlowLayoutPanel panelActions;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown nudPeriods;
        private System.Windows.Forms.Button btnTrain;
        private System.Windows.Forms.Button btnPerturbate;
        private System.Windows.Forms.NumericUpDown nudStrength;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnGrayFaces;
        private System.Windows.Forms.Button btnGrayBox;
        private System.Windows.Forms.Button btnDirect;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnDetect;
        private System.Windows.Forms.Button btnClearSelection;
        private System.Windows.Forms.Button btnUseFiltered;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    }
}
