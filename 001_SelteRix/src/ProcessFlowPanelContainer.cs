/*
 * Hosts a ProcessFlowDrawingPanel inside a scrolling, double-buffered control painted with a
 * vertical gradient. Shell, BuildPanel, EnableLink and EnableAllLinks only forward to the drawing
 * panel, which owns the diagram itself. On every resize the drawing panel is resized first, and
 * then the background brush is rebuilt to span the new height. Until the first resize there is no
 * brush, and the default background is painted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace SelteRix
{
    public class ProcessFlowPanelContainer : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;
        private ProcessFlowDrawingPanel DrawingPanel;
        private System.Drawing.Drawing2D.LinearGradientBrush _BackgroundBrush;
        private Color _GradientTop = ColorTranslator.FromHtml("#00BFDBFF");
        private Color _GradientBottom = ColorTranslator.FromHtml("#FFBFDBFF");

        public ProcessFlowPanelContainer()
        {
            DoubleBuffered = true;
            InitializeComponent();
            DrawingPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // Set after InitializeComponent, so it replaces the designer's (1, 1) location and
            // leaves a 10 pixel band above the diagram.
            DrawingPanel.Left = 1;
            DrawingPanel.Top = 10;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                if (_BackgroundBrush != null) _BackgroundBrush.Dispose();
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
            this.DrawingPanel = new ProcessFlowDrawingPanel();
            this.SuspendLayout();
            // 
            // DrawingPanel
            // 
            this.DrawingPanel.BackColor = System.Drawing.Color.Transparent;
            this.DrawingPanel.BackgroundImageLayout = ImageLayout.None;
            this.DrawingPanel.Location = new System.Drawing.Point(1, 1);
            this.DrawingPanel.Name = "DrawingPanel";
            this.DrawingPanel.Shell = null;
            this.DrawingPanel.Size = new System.Drawing.Size(112, 91);
            this.DrawingPanel.TabIndex = 1;
            // 
            // ProcessFlowPanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.DrawingPanel);
            this.Name = "ProcessFlowPanelContainer";
            this.ResumeLayout(false);
        }
        #endregion

        public IShell Shell
        {
            get { return DrawingPanel.Shell; }
            set { DrawingPanel.Shell = value; }
        }

        public void BuildPanel(XmlNode processFlowDefinition)
        {
            DrawingPanel.BuildPanel(processFlowDefinition);
        }

        public void EnableLink(string commandId, bool value)
        {
            DrawingPanel.EnableLink(commandId, value);
        }

        public void EnableAllLinks(bool value)
        {
             DrawingPanel.EnableAllLinks(value);
        }

        protected override void OnResize(EventArgs e)
        {
            DrawingPanel.ResizePanel();
            base.OnResize(e);
            // The brush runs from y = 0 to the control's height, at least 1 pixel, as a brush
            // needs two different points. A 300 pixel tall control therefore shades from white at
            // the top to _GradientBottom at y = 300. A new brush replaces the old one on every
            // resize.
            if (_BackgroundBrush != null) _BackgroundBrush.Dispose();
            _BackgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, Math.Max(1, this.Size.Height)), Color.White, _GradientBottom);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // OnResize has not run yet, so no gradient brush exists.
            if (_BackgroundBrush == null)
            {
                base.OnPaintBackground(e);
                return;
            }

            // Only the clip rectangle is filled. The brush is defined in control coordinates, so a
            // partial repaint still matches the full gradient.
            e.Graphics.FillRectangle(_BackgroundBrush, e.ClipRectangle);

        }
    }
}
