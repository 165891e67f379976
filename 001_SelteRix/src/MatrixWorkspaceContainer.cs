/*
 * Acts as the white, double-buffered control that hosts a MatrixWorkspace. It either creates its
 * own workspace, passing itself in, or wraps one supplied by the caller, and exposes it read-only.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelteRix
{
    public class MatrixWorkspaceContainer : UserControl
    {
        private MatrixWorkspace _Workspace;
        public MatrixWorkspaceContainer()
        {
            // Passes itself so the new workspace can place panels on this control; the workspace
            // exists before the designer setup runs.
            _Workspace = new MatrixWorkspace(this);
            InitializeComponent();
        }

        /// <summary>
        /// Wraps an existing workspace, which the caller must have set up for this container.
        /// </summary>
        public MatrixWorkspaceContainer(MatrixWorkspace workspace)
        {
            _Workspace = workspace;
            InitializeComponent();
        }
        public MatrixWorkspace Workspace
        {
            get
            {
                return _Workspace;
            }
        }

        #region Boilerplate Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MatrixWorkspaceContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MatrixWorkspaceContainer";
            this.Size = new System.Drawing.Size(411, 359);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        #endregion
    }
}
