using System;
using System.Windows.Forms;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLab.Design.UI.Lightguide
    {
    /// <summary>
    /// Dialog to add or edit one field of view angle of the light guide grating design with its desired efficiency.
    /// </summary>
    public partial class FormEditAddAngle : Form
        {
        /// <summary>
        /// Creates the dialog with the angles 0, 0 and a desired efficiency of 0.01.
        /// </summary>
        public FormEditAddAngle()
            {
            this.InitializeComponent();
            this.AngleAndDesiredEfficiency = new Vector3D(0, 0, 0.01);
            }

        /// <summary>
        /// Gets or sets the field of view angles (X and Y, in radians) and the desired efficiency (Z, between 0 and 1).
        /// </summary>
        public Vector3D AngleAndDesiredEfficiency
            {
            get
                {
                return new Vector3D(this.putbAlpha.DoubleValue, this.putbBeta.DoubleValue, this.putbEfficiency.DoubleValue);
                }
            set
                {
                this.putbAlpha.DoubleValue = value.X;
                this.putbBeta.DoubleValue = value.Y;
                this.putbEfficiency.DoubleValue = value.Z;
                }
            }
        }
    }
