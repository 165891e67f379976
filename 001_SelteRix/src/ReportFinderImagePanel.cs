/*
 * Shows one image scaled to ZoomFactor percent and centred over a vertical gradient, lets the user
 * drag it with the left button, and raises OpenReport on double-click. ConfigureRectangles turns
 * the image and zoom into a source rectangle that covers the whole image and a destination
 * rectangle in control coordinates. OnPaint draws from one to the other, and panning only shifts
 * the destination. Anything that rebuilds the rectangles, such as a zoom change, a new image or
 * ResetPicture, re-centres the picture and drops the pan offset.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SelteRix
{
    public  class ReportFinderImagePanel : UserControl
    {
        private Color _GradientTop = System.Drawing.ColorTranslator.FromHtml(@"#00BFDBFF");
        private Color _GradientBottom = System.Drawing.ColorTranslator.FromHtml(@"#FFBFDBFF");

        public event EventHandler OpenReport;

        public ReportFinderImagePanel()
        {
            InitializeComponent();
        }

        public bool HasPicture
        {
            get { return (_Image != null); }
        }

        private int _ZoomFactor;
        public int ZoomFactor
        {
            get
            {
                return _ZoomFactor;
            }
            set
            {
                // Setting the same value is ignored, so it keeps the current pan position.
                if (_ZoomFactor != value)
                {
                    _ZoomFactor = value;
                    ConfigureRectangles();
                    Invalidate();
                }
            }
        }

        private Image _Image;
        public Image Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                ConfigureRectangles();
            }
        }

        public void ResetPicture()
        {
            _PanStart = new Point();
            // Writes the field directly so the rectangles are rebuilt exactly once; zoom 100 maps
            // one image pixel to one screen pixel.
            _ZoomFactor = 100;
            ConfigureRectangles();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_Image != null)
            {
                e.Graphics.DrawImage(Image, _DestinationRectangle, _SourceRectangle, GraphicsUnit.Pixel);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The brush exists only after the first resize, so until then the default background
            // is painted.
            if (_BackgroundBrush == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            e.Graphics.FillRectangle(_BackgroundBrush, e.ClipRectangle);
        }

        private Point _PanStart;
        private LinearGradientBrush _BackgroundBrush;
        private Rectangle _SourceRectangle, _DestinationRectangle;

        protected override void OnResize(EventArgs e)
        {
            // The gradient runs from white at the top to _GradientBottom at the control's current
            // height (at least 1 pixel, as a brush needs two different points), which is why it
            // is rebuilt on every resize.
            if (_BackgroundBrush != null) _BackgroundBrush.Dispose();
            _BackgroundBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Math.Max(1, Size.Height)), Color.White, _GradientBottom);
            base.OnResize(e);
        }

        private void ReportFinderImagePanel_MouseDown(object sender, MouseEventArgs e)
        {
            _PanStart = new Point(e.X, e.Y);
        }

        private void ReportFinderImagePanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Resets the drag anchor to the origin and restores the parent's cursor, which
            // MouseMove switches to a hand while dragging.
            _PanStart = new Point();
            Parent.Cursor = Cursors.Default;
        }

        private void ReportFinderImagePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Parent.Cursor = Cursors.Hand;
                PanPicture(new Point(e.X, e.Y));
            }
        }

        private void ReportFinderImagePanel_DoubleClick(object sender, EventArgs e)
        {
            if (OpenReport != null)
            {
                OpenReport(sender, e);
            }
        }

        private void CenterPicture()
        {
        }

        private void PanPicture(Point mousePosition)
        {
            // Offsets are incremental: the change from the last anchor moves the destination, then
            // the anchor becomes the current point. From anchor (10,10), a move to (14,7) shifts
            // the picture by (4,-3).
            Point panEnd = new Point(mousePosition.X, mousePosition.Y);

            if ((mousePosition.X != _PanStart.X) || (mousePosition.Y != _PanStart.Y))
            {
                mousePosition.Offset(-_PanStart.X, -_PanStart.Y);
                _DestinationRectangle.Offset(mousePosition);
                Invalidate();
            }
            _PanStart = panEnd;
        }

        private void ConfigureRectangles()
        {
            _SourceRectangle = new Rectangle();
            _DestinationRectangle = new Rectangle();

            if (_Image != null)
            {
                _SourceRectangle.Width = _Image.Width;
                _SourceRectangle.Height = _Image.Height;

                // Scaled sizes are floored and centred, and the corner is clamped at zero so a
                // picture larger than the control starts at the top-left. A 400x300 image at zoom
                // 50 in a 500x400 control becomes 200x150 at (150,125); at zoom 150 it becomes
                // 600x450 at (0,0).
                _DestinationRectangle.Width = (int)Math.Floor(_Image.Width * (_ZoomFactor / 100.0));
                _DestinationRectangle.Height = (int)Math.Floor(_Image.Height * (_ZoomFactor / 100.0));
                _DestinationRectangle.X = Math.Max((int)Math.Floor((Width - _DestinationRectangle.Width) / 2.0), 0);
                _DestinationRectangle.Y = Math.Max((int)Math.Floor((Height - _DestinationRectangle.Height) / 2.0), 0);

            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && (_BackgroundBrush != null))
            {
                _BackgroundBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ReportFinderImagePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "ReportFinderImagePanel";
            this.DoubleClick += new System.EventHandler(this.ReportFinderImagePanel_DoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ReportFinderImagePanel_MouseUp);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
