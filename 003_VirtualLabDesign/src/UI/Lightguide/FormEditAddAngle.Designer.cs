namespace VirtualLab.Design.UI.Lightguide {
    partial class FormEditAddAngle {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelAlpha;
        private System.Windows.Forms.Label labelBeta;
        private System.Windows.Forms.Label labelEfficiency;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox putbAlpha;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox putbBeta;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox putbEfficiency;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.labelAlpha = new System.Windows.Forms.Label();
            this.labelBeta = new System.Windows.Forms.Label();
            this.labelEfficiency = new System.Windows.Forms.Label();
            this.putbAlpha = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.putbBeta = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.putbEfficiency = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelAlpha
            // 
            this.labelAlpha.AutoSize = true;
            this.labelAlpha.Location = new System.Drawing.Point(12, 15);
            this.labelAlpha.Name = "labelAlpha";
            this.labelAlpha.Text = "Field of View Angle Alpha (x)";
            // 
            // labelBeta
            // 
            this.labelBeta.AutoSize = true;
            this.labelBeta.Location = new System.Drawing.Point(12, 45);
            this.labelBeta.Name = "labelBeta";
            this.labelBeta.Text = "Field of View Angle Beta (y)";
            // 
            // labelEfficiency
            // 
            this.labelEfficiency.AutoSize = true;
            this.labelEfficiency.Location = new System.Drawing.Point(12, 75);
            this.labelEfficiency.Name = "labelEfficiency";
            this.labelEfficiency.Text = "Desired Efficiency";
            // 
            // putbAlpha
            // 
            this.putbAlpha.Location = new System.Drawing.Point(180, 12);
            this.putbAlpha.MaximumDouble = 1.5707963267948966;
            this.putbAlpha.MinimumDouble = -1.5707963267948966;
            this.putbAlpha.Name = "putbAlpha";
            this.putbAlpha.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.putbAlpha.Size = new System.Drawing.Size(120, 24);
            this.putbAlpha.TabIndex = 0;
            // 
            // putbBeta
            // 
            this.putbBeta.Location = new System.Drawing.Point(180, 42);
            this.putbBeta.MaximumDouble = 1.5707963267948966;
            this.putbBeta.MinimumDouble = -1.5707963267948966;
            this.putbBeta.Name = "putbBeta";
            this.putbBeta.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.putbBeta.Size = new System.Drawing.Size(120, 24);
            this.putbBeta.TabIndex = 1;
            // 
            // putbEfficiency
            // 
            this.putbEfficiency.Location = new System.Drawing.Point(180, 72);
            this.putbEfficiency.MaximumDouble = 1;
            this.putbEfficiency.MinimumDouble = 0;
            this.putbEfficiency.Name = "putbEfficiency";
            this.putbEfficiency.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Efficiency;
            this.putbEfficiency.Size = new System.Drawing.Size(120, 24);
            this.putbEfficiency.TabIndex = 2;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(144, 110);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(225, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormEditAddAngle
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(this.labelAlpha);
            this.Controls.Add(this.labelBeta);
            this.Controls.Add(this.labelEfficiency);
            this.Controls.Add(this.putbAlpha);
            this.Controls.Add(this.putbBeta);
            this.Controls.Add(this.putbEfficiency);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEditAddAngle";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Field of View Angle";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
