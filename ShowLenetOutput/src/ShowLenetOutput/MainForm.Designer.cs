namespace ShowLenetOutput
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
            this.label1 = new System.Windows.Forms.Label();
            this.tbDump = new System.Windows.Forms.TextBox();
            this.btnDump = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tbFaces = new System.Windows.Forms.TextBox();
            this.btnFaces = new System.Windows.Forms.Button();
            this.btn2d = new System.Windows.Forms.Button();
            this.btn3d = new System.Windows.Forms.Button();
            this.lbPages = new System.Windows.Forms.ListBox();
            this.tvMaps = new System.Windows.Forms.TreeView();
            this.glControl = new OpenTK.GLControl();
            this.label3 = new System.Windows.Forms.Label();
            this.tbRegularize = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.nudContrast = new System.Windows.Forms.NumericUpDown();
            this.lblInfo = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.tbRegularize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudContrast)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "LeNet dump";
            // 
            // tbDump
            // 
            this.tbDump.Location = new System.Drawing.Point(12, 27);
            this.tbDump.Name = "tbDump";
            this.tbDump.Size = new System.Drawing.Size(300, 20);
            this.tbDump.TabIndex = 1;
            // 
            // btnDump
            // 
            this.btnDump.Location = new System.Drawing.Point(318, 25);
            this.btnDump.Name = "btnDump";
            this.btnDump.Size = new System.Drawing.Size(75, 23);
            this.btnDump.TabIndex = 2;
            this.btnDump.Text = "Open...";
            this.btnDump.UseVisualStyleBackColor = true;
            this.btnDump.Click += new System.EventHandler(this.btnDump_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 15);
            this.label2.TabIndex = 3;
            this.label2.Text = "Faces file (optional)";
            // 
            // tbFaces
            // 
            this.tbFaces.Location = new System.Drawing.Point(12, 71);
            this.tbFaces.Name = "tbFaces";
            this.tbFaces.Size = new System.Drawing.Size(300, 20);
            this.tbFaces.TabIndex = 4;
            // 
            // btnFaces
            // 
            this.btnFaces.Location = new System.Drawing.Point(318, 69);
            this.btnFaces.Name = "btnFaces";
            this.btnFaces.Size = new System.Drawing.Size(75, 23);
            this.btnFaces.TabIndex = 5;
            this.btnFaces.Text = "Open...";
            this.btnFaces.UseVisualStyleBackColor = true;
            this.btnFaces.Click += new System.EventHandler(this.btnFaces_Click);
            // 
            // btn2d
            // 
            this.btn2d.Location = new System.Drawing.Point(12, 100);
            this.btn2d.Name = "btn2d";
            this.btn2d.Size = new System.Drawing.Size(185, 26);
            this.btn2d.TabIndex = 6;
            this.btn2d.Text = "2D pages";
            this.btn2d.UseVisualStyleBackColor = true;
            this.btn2d.Click += new System.EventHandler(this.btn2d_Click);
            // 
            // btn3d
            // 
            this.btn3d.Location = new System.Drawing.Point(208, 100);
            this.btn3d.Name = "btn3d";
            this.btn3d.Size = new System.Drawing.Size(185, 26);
            this.btn3d.TabIndex = 7;
            this.btn3d.Text = "3D feature maps";
            this.btn3d.UseVisualStyleBackColor = true;
            this.btn3d.Click += new System.EventHandler(this.btn3d_Click);
            // 
            // lbPages
            // 
            this.lbPages.HorizontalScrollbar = true;
            this.lbPages.Location = new System.Drawing.Point(12, 134);
            this.lbPages.Name = "lbPages";
            this.lbPages.Size = new System.Drawing.Size(381, 82);
            this.lbPages.TabIndex = 8;
            this.lbPages.DoubleClick += new System.EventHandler(this.lbPages_DoubleClick);
            // 
            // tvMaps
            // 
            this.tvMaps.Location = new System.Drawing.Point(12, 224);
            this.tvMaps.Name = "tvMaps";
            this.tvMaps.Size = new System.Drawing.Size(381, 300);
            this.tvMaps.TabIndex = 9;
            this.tvMaps.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMaps_AfterSelect);
            // 
            // glControl
            // 
            this.glControl.BackColor = System.Drawing.Color.Black;
            this.glControl.Location = new System.Drawing.Point(405, 9);
            this.glControl.Name = "glControl";
            this.glControl.Size = new System.Drawing.Size(460, 460);
            this.glControl.TabIndex = 10;
            this.glControl.VSync = false;
            this.glControl.Paint += new System.Windows.Forms.PaintEventHandler(this.glControl_Paint);
            this.glControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.glControl_MouseDown);
            this.glControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.glControl_MouseMove);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(405, 480);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 15);
            this.label3.TabIndex = 11;
            this.label3.Text = "Regularize";
            // 
            // tbRegularize
            // 
            this.tbRegularize.Location = new System.Drawing.Point(475, 475);
            this.tbRegularize.Maximum = 35;
            this.tbRegularize.Name = "tbRegularize";
            this.tbRegularize.Size = new System.Drawing.Size(200, 45);
            this.tbRegularize.TabIndex = 12;
            this.tbRegularize.TickFrequency = 5;
            this.tbRegularize.ValueChanged += new System.EventHandler(this.tbRegularize_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(690, 480);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 15);
            this.label4.TabIndex = 13;
            this.label4.Text = "Contrast";
            // 
            // nudContrast
            // 
            this.nudContrast.DecimalPlaces = 2;
            this.nudContrast.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.nudContrast.Location = new System.Drawing.Point(755, 478);
            this.nudContrast.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudContrast.Name = "nudContrast";
            this.nudContrast.Size = new System.Drawing.Size(64, 20);
            this.nudContrast.TabIndex = 14;
            this.nudContrast.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudContrast.ValueChanged += new System.EventHandler(this.nudContrast_ValueChanged);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(405, 510);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(460, 15);
            this.lblInfo.TabIndex = 15;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(877, 536);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.nudContrast);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbRegularize);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.glControl);
            this.Controls.Add(this.tvMaps);
            this.Controls.Add(this.lbPages);
            this.Controls.Add(this.btn3d);
            this.Controls.Add(this.btn2d);
            this.Controls.Add(this.btnFaces);
            this.Controls.Add(this.tbFaces);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnDump);
            this.Controls.Add(this.tbDump);
            this.Controls.Add(this.label1);
            this.Name = "MainForm";
            this.Text = "LeNet feature maps";
            ((System.ComponentModel.ISupportInitialize)(this.tbRegularize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudContrast)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbDump;
        private System.Windows.Forms.Button btnDump;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbFaces;
        private System.Windows.Forms.Button btnFaces;
        private System.Windows.Forms.Button btn2d;
        private System.Windows.Forms.Button btn3d;
        private System.Windows.Forms.ListBox lbPages;
        private System.Windows.Forms.TreeView tvMaps;
        private OpenTK.GLControl glControl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TrackBar tbRegularize;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown nudContrast;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
