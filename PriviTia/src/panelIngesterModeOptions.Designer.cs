namespace PriviTia
{
    partial class panelIngesterModeOptions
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
            this.usingMCFieldsOptionsPanel = new PriviTia.panelMCFieldsOptions();
            this.stackSwapOptionsPanel = new PriviTia.panelStackSwapOptions();
            this.changeExtOptionsPanel = new PriviTia.panelChangeExtensionOptions();
            this.standardOptionsPanel = new PriviTia.panelStandardOptions();
            this.SuspendLayout();
            // 
            // usingMCFieldsOptionsPanel
            // 
            this.usingMCFieldsOptionsPanel.Enabled = false;
            this.usingMCFieldsOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.usingMCFieldsOptionsPanel.Name = "usingMCFieldsOptionsPanel";
            this.usingMCFieldsOptionsPanel.Size = new System.Drawing.Size(462, 282);
            this.usingMCFieldsOptionsPanel.TabIndex = 0;
            // 
            // stackSwapOptionsPanel
            // 
            this.stackSwapOptionsPanel.Enabled = false;
            this.stackSwapOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.stackSwapOptionsPanel.Name = "stackSwapOptionsPanel";
            this.stackSwapOptionsPanel.Size = new System.Drawing.Size(462, 282);
            this.stackSwapOptionsPanel.TabIndex = 1;
            // 
            // changeExtOptionsPanel
            // 
            this.changeExtOptionsPanel.Enabled = false;
            this.changeExtOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.changeExtOptionsPanel.Name = "changeExtOptionsPanel";
            this.changeExtOptionsPanel.Size = new System.Drawing.Size(462, 282);
            this.changeExtOptionsPanel.TabIndex = 2;
            // 
            // standardOptionsPanel
            // 
            this.standardOptionsPanel.Enabled = false;
            this.standardOptionsPanel.Location = new System.Drawing.Point(0, 0);
            this.standardOptionsPanel.Name = "standardOptionsPanel";
            this.standardOptionsPanel.Size = new System.Drawing.Size(462, 282);
            this.standardOptionsPanel.TabIndex = 3;
            // 
            // panelIngesterModeOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.standardOptionsPanel);
            this.Controls.Add(this.changeExtOptionsPanel);
            this.Controls.Add(this.stackSwapOptionsPanel);
            this.Controls.Add(this.usingMCFieldsOptionsPanel);
            this.Name = "panelIngesterModeOptions";
            this.Size = new System.Drawing.Size(462, 282);
            this.ResumeLayout(false);

        }

        #endregion

        private panelMCFieldsOptions usingMCFieldsOptionsPanel;
        private panelStackSwapOptions stackSwapOptionsPanel;
        private panelChangeExtensionOptions changeExtOptionsPanel;
        private panelStandardOptions standardOptionsPanel;
    }
}
