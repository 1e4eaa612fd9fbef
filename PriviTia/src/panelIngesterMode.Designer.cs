namespace PriviTia
{
    partial class panelIngesterMode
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
            if (disposing && (_ingester != null))
            {
                _ingester.PropertyChanged -= ingester_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioMCFieldMode = new System.Windows.Forms.RadioButton();
            this.radioStackSwapMode = new System.Windows.Forms.RadioButton();
            this.radioExtensionMode = new System.Windows.Forms.RadioButton();
            this.radioStandardMode = new System.Windows.Forms.RadioButton();
            this.groupBoxMode = new System.Windows.Forms.GroupBox();
            this.groupBoxMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioMCFieldMode
            // 
            this.radioMCFieldMode.AutoSize = true;
            this.radioMCFieldMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioMCFieldMode.Location = new System.Drawing.Point(574, 20);
            this.radioMCFieldMode.Name = "radioMCFieldMode";
            this.radioMCFieldMode.Size = new System.Drawing.Size(135, 22);
            this.radioMCFieldMode.TabIndex = 3;
            this.radioMCFieldMode.Text = "Using MC Fields";
            this.radioMCFieldMode.UseVisualStyleBackColor = true;
            this.radioMCFieldMode.CheckedChanged += new System.EventHandler(this.radioMCFieldMode_CheckedChanged);
            // 
            // radioStackSwapMode
            // 
            this.radioStackSwapMode.AutoSize = true;
            this.radioStackSwapMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioStackSwapMode.Location = new System.Drawing.Point(395, 19);
            this.radioStackSwapMode.Name = "radioStackSwapMode";
            this.radioStackSwapMode.Size = new System.Drawing.Size(105, 22);
            this.radioStackSwapMode.TabIndex = 2;
            this.radioStackSwapMode.Text = "Stack Swap";
            this.radioStackSwapMode.UseVisualStyleBackColor = true;
            this.radioStackSwapMode.CheckedChanged += new System.EventHandler(this.radioStackSwapMode_CheckedChanged);
            // 
            // radioExtensionMode
            // 
            this.radioExtensionMode.AutoSize = true;
            this.radioExtensionMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioExtensionMode.Location = new System.Drawing.Point(175, 19);
            this.radioExtensionMode.Name = "radioExtensionMode";
            this.radioExtensionMode.Size = new System.Drawing.Size(146, 22);
            this.radioExtensionMode.TabIndex = 1;
            this.radioExtensionMode.Text = "Change Extension";
            this.radioExtensionMode.UseVisualStyleBackColor = true;
            this.radioExtensionMode.CheckedChanged += new System.EventHandler(this.radioExtensionMode_CheckedChanged);
            // 
            // radioStandardMode
            // 
            this.radioStandardMode.AutoSize = true;
            this.radioStandardMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioStandardMode.Location = new System.Drawing.Point(16, 19);
            this.radioStandardMode.Name = "radioStandardMode";
            this.radioStandardMode.Size = new System.Drawing.Size(85, 22);
            this.radioStandardMode.TabIndex = 0;
            this.radioStandardMode.Text = "Standard";
            this.radioStandardMode.UseVisualStyleBackColor = true;
            this.radioStandardMode.CheckedChanged += new System.EventHandler(this.radioStandardMode_CheckedChanged);
            // 
            // groupBoxMode
            // 
            this.groupBoxMode.Controls.Add(this.radioMCFieldMode);
            this.groupBoxMode.Controls.Add(this.radioStackSwapMode);
            this.groupBoxMode.Controls.Add(this.radioExtensionMode);
            this.groupBoxMode.Controls.Add(this.radioStandardMode);
            this.groupBoxMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxMode.Location = new System.Drawing.Point(0, 1);
            this.groupBoxMode.Name = "groupBoxMode";
            this.groupBoxMode.Size = new System.Drawing.Size(730, 52);
            this.groupBoxMode.TabIndex = 3;
            this.groupBoxMode.TabStop = false;
            this.groupBoxMode.Text = "Mode:";
            // 
            // panelIngesterMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMode);
            this.Name = "panelIngesterMode";
            this.Size = new System.Drawing.Size(730, 55);
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton radioMCFieldMode;
        private System.Windows.Forms.RadioButton radioStackSwapMode;
        private System.Windows.Forms.RadioButton radioExtensionMode;
        private System.Windows.Forms.RadioButton radioStandardMode;
        private System.Windows.Forms.GroupBox groupBoxMode;
    }
}
