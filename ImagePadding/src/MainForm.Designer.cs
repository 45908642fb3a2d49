namespace ImagePadding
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownHeight = new System.Windows.Forms.NumericUpDown();
            this.tbFiles = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbTargetDir = new System.Windows.Forms.TextBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.btnPad = new System.Windows.Forms.Button();
            this.btnPython2D = new System.Windows.Forms.Button();
            this.btnPython3D = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Target size";
            // 
            // numericUpDownWidth
            // 
            this.numericUpDownWidth.Location = new System.Drawing.Point(15, 27);
            this.numericUpDownWidth.Name = "numericUpDownWidth";
            this.numericUpDownWidth.Size = new System.Drawing.Size(64, 20);
            this.numericUpDownWidth.TabIndex = 1;
            this.numericUpDownWidth.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            // 
            // numericUpDownHeight
            // 
            this.numericUpDownHeight.Location = new System.Drawing.Point(85, 27);
            this.numericUpDownHeight.Name = "numericUpDownHeight";
            this.numericUpDownHeight.Size = new System.Drawing.Size(64, 20);
            this.numericUpDownHeight.TabIndex = 2;
            this.numericUpDownHeight.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            // 
            // tbFiles
            // 
            this.tbFiles.AllowDrop = true;
            this.tbFiles.Location = new System.Drawing.Point(12, 68);
            this.tbFiles.Multiline = true;
            this.tbFiles.Name = "tbFiles";
            this.tbFiles.Size = new System.Drawing.Size(408, 182);
            this.tbFiles.TabIndex = 3;
            this.tbFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.tbFiles_DragDrop);
            this.tbFiles.DragOver += new System.Windows.Forms.DragEventHandler(this.tbFiles_DragOver);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Input files";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(155, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 15);
            this.label3.TabIndex = 5;
            this.label3.Text = "Target dir";
            // 
            // tbTargetDir
            // 
            this.tbTargetDir.Location = new System.Drawing.Point(158, 27);
            this.tbTargetDir.Name = "tbTargetDir";
            this.tbTargetDir.Size = new System.Drawing.Size(184, 20);
            this.tbTargetDir.TabIndex = 6;
            this.tbTargetDir.Text = "$dir\\padded";
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(345, 25);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(75, 23);
            this.btnSelect.TabIndex = 7;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnPad
            // 
            this.btnPad.Location = new System.Drawing.Point(12, 256);
            this.btnPad.Name = "btnPad";
            this.btnPad.Size = new System.Drawing.Size(81, 26);
            this.btnPad.TabIndex = 8;
            this.btnPad.Text = "Pad";
            this.btnPad.UseVisualStyleBackColor = true;
            this.btnPad.Click += new System.EventHandler(this.btnPad_Click);
            // 
            // btnPython2D
            // 
            this.btnPython2D.Location = new System.Drawing.Point(99, 256);
            this.btnPython2D.Name = "btnPython2D";
            this.btnPython2D.Size = new System.Drawing.Size(131, 26);
            this.btnPython2D.TabIndex = 9;
            this.btnPython2D.Text = "To Python format 2d";
            this.btnPython2D.UseVisualStyleBackColor = true;
            this.btnPython2D.Click += new System.EventHandler(this.btnPython2D_Click);
            // 
            // btnPython3D
            // 
            this.btnPython3D.Location = new System.Drawing.Point(236, 256);
            this.btnPython3D.Name = "btnPython3D";
            this.btnPython3D.Size = new System.Drawing.Size(131, 26);
            this.btnPython3D.TabIndex = 10;
            this.btnPython3D.Text = "To Python format 3d";
            this.btnPython3D.UseVisualStyleBackColor = true;
            this.btnPython3D.Click += new System.EventHandler(this.btnPython3D_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(432, 287);
            this.Controls.Add(this.btnPython3D);
            this.Controls.Add(this.btnPython2D);
            this.Controls.Add(this.btnPad);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.tbTargetDir);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbFiles);
            this.Controls.Add(this.numericUpDownHeight);
            this.Controls.Add(this.numericUpDownWidth);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Image padding, Alex Sample";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownWidth;
        private System.Windows.Forms.NumericUpDown numericUpDownHeight;
        private System.Windows.Forms.TextBox tbFiles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbTargetDir;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button btnPad;
        private System.Windows.Forms.Button btnPython2D;
        private System.Windows.Forms.Button btnPython3D;
    }
}
