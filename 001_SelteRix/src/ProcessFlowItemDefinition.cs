/*
 * Describes one clickable item of a process-flow diagram: an 80 by 80 button with an optional 48
 * pixel icon and a caption, placed on a grid. The constructor positions the item from grid
 * rectangles, reads its title, command and icon from an XML node, and then computes connector
 * points from the resulting icon layout. The normal image is prerendered into a bitmap and rebuilt
 * whenever Enabled changes. A highlighted hot image is built lazily the first time the item is
 * drawn hot. DrawItem paints whichever image applies, then the caption on top.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;


namespace SelteRix
{
    internal class ProcessFlowItemDefinition
    {
        private const double _BUTTON_WIDTH = 80;
        private const double _BUTTON_HEIGHT = 80;
        private const double _BUTTON_MARGIN = 10;
        private const double _CONNECTOR_MARGIN = 10;
        private Image _Icon;
        private string _Caption = "";
        private string _CommandId = "";
        private string _CommandData = "";
        private bool _Hot;
        private bool _Enabled = true;
        private bool _HasIcon;
        private string _IconLocation = "";
        private Size _IconSize;
        private ImageAttributes _IconAttributes;
        private int _IconWidth;
        private int _IconHeight;
        private int _IconTop;
        private int _IconLeft;
        private Rectangle _NormalCaptionBounds;
        private Font _NormalFont;
        private StringFormat _NormalCaptionFormat;
        private Font _HotFont;
        private Rectangle _HotIconBounds;
        /// <summary>
        /// Width and height are fixed at the button size, and all layout arithmetic below assumes
        /// these values.
        /// </summary>
        private double _Width = BUTTON_WIDTH;
        private double _Height = BUTTON_HEIGHT;
        private double _Top;
        private double _Left;
        private Bitmap _HotIcon;
        private Point _LeftConnector;
        private Point _RightConnector;
        private Point _TopConnector;
        private Point _BottomConnector;

        public ProcessFlowItemDefinition(Rectangle forkBounds, Rectangle branchBounds, Rectangle parentBranchBounds, int itemOffset, XmlNode information)
        {
            _IconSize = new Size(48, 48);
            _NormalFont = SystemFonts.DefaultFont;
            _HotFont = new Font(_NormalFont.FontFamily, _NormalFont.Size, FontStyle.Underline);
            // Order matters. The caption bounds computed while the image is built use _Left and
            // _Top from DefineBounds. DefineConnectors then needs the icon metrics that building
            // the image sets.
            DefineBounds(forkBounds, branchBounds, parentBranchBounds, itemOffset);
            GatherInformation(information);
            DefineConnectors();
        }

        #region Public Properties
        public static double BUTTON_WIDTH { get { return _BUTTON_WIDTH; } }
        public static double BUTTON_HEIGHT { get { return _BUTTON_HEIGHT; } }
        public static double BUTTON_MARGIN { get { return _BUTTON_MARGIN; } }

        public string Caption { get { return _Caption; } }
        /// <summary>
        /// Changing the value rerenders the normal image from the stored icon location (greyed when
        /// disabled) and rebuilds the hot image if one already exists. Setting the same value does
        /// no drawing work.
        /// </summary>
        public bool Enabled { get { return _Enabled; } set { if (_Enabled != value) { _Enabled = value; CreateNormalImage(_IconLocation); if (_HotIcon != null) CreateHotImage(); } else _Enabled = value; } }
        public bool Hot { get { return _Hot; } set { _Hot = value; } }

        /// <summary>
        /// Positions are stored as doubles and rounded on read. Right and Bottom round the sum
        /// rather than adding two rounded parts.
        /// </summary>
        public int Top { get { return Convert.ToInt32(_Top); } }
        public int Left { get { return Convert.ToInt32(_Left); } }
        public int Width { get { return Convert.ToInt32(_Width); } }
        public int Height { get { return Convert.ToInt32(_Height); } }
        public int Right { get { return Convert.ToInt32(_Left + _Width); } }
        public int Bottom { get { return Convert.ToInt32(_Top + _Height); } }

        public string CommandData { get { return _CommandData; } }
        public string CommandId { get { return _CommandId; } }
        public Point TopConnector { get { return _TopConnector; } }
        public Point BottomConnector { get { return _BottomConnector; } }
        public Point LeftConnector { get { return _LeftConnector; } }
        public Point RightConnector { get { return _RightConnector; } }
        public Rectangle HotItemBounds { get { return _HotIconBounds; } }
        #endregion

        public bool MouseOver(int x, int y)
        {
            bool result = false;

            // The hit test is inclusive on every edge, so a point exactly at Left + 80, Top + 80
            // still counts as over the item.
            result = (y >= _Top) && (y <= _Top + _Height) && (x >= _Left) && (x <= _Left + _Width);

            return result;
        }

        public void DrawItem(Graphics g)
        {
            // Draw the image
            if (_Hot)
            {
                // The hot image is built on the first hot draw and cached afterwards.
                if (_HotIcon == null)
                    CreateHotImage();
                // The hot image is drawn at _HotIconBounds, which lies _IconTop - 2 pixels below
                // _Top for enabled items and exactly at _Top for disabled ones.
                g.DrawImage(_HotIcon, _HotIconBounds.Location);
            }
            else if (_Icon != null)
            {
                // The normal bitmap covers the whole button, so it is drawn at the item's top-left
                // corner.
                g.DrawImage(_Icon, Convert.ToInt32(_Left), Convert.ToInt32(_Top));
            }

            // The caption is part of neither bitmap. It is drawn over the image on every paint, in
            // window text colour, or grey text when disabled.
            if (_Enabled)
            {
                g.DrawString(_Caption, _NormalFont, SystemBrushes.WindowText, _NormalCaptionBounds, _NormalCaptionFormat);
            }
            else
                g.DrawString(_Caption, _NormalFont, SystemBrushes.GrayText, _NormalCaptionBounds, _NormalCaptionFormat);
        }

        #region Private Methods
        private void GatherInformation(XmlNode information)
        {
            // Title and CommandData attributes are required, and a node missing either throws. Id
            // is optional and stays empty when absent.
            _Caption = information.Attributes["Title"].Value;
            _CommandData = information.Attributes["CommandData"].Value;

            if (information.Attributes["Id"] != null)
                this._CommandId = information.Attributes["Id"].Value;

            // Create the icons
            if (information.Attributes["Icon"] != null)
            {
                // Without an Icon attribute, the image is built with an empty location. Loading
                // then goes through the catch path and the item is caption-only.
                CreateNormalImage(information.Attributes["Icon"].Value);
            }
            else
                CreateNormalImage();
        }

        private void DefineBounds(Rectangle forkBounds, Rectangle branchBounds, Rectangle parentBranchBounds, int itemOffset)
        {
            // Heights count grid rows, and n rows span n * 90 - 10 pixels. For example, 3 rows
            // give 260 pixels and 1 row gives 80.
            double forkHeight = Convert.ToDouble(forkBounds.Height) * (_BUTTON_HEIGHT + _BUTTON_MARGIN) - _BUTTON_MARGIN;
            double branchHeight = Convert.ToDouble(branchBounds.Height) * (_BUTTON_HEIGHT + _BUTTON_MARGIN) - _BUTTON_MARGIN;
            double parentBranchHeight = Convert.ToDouble(parentBranchBounds.Height) * (_BUTTON_HEIGHT + _BUTTON_MARGIN) - _BUTTON_MARGIN;

            // Column x maps to x * 90 + 10. A fork at column 2 with item offset 1 gets _Left = 3 *
            // 90 + 10 = 280.
            _Left = Convert.ToDouble(forkBounds.X + itemOffset) * (_BUTTON_WIDTH + _BUTTON_MARGIN) + _BUTTON_MARGIN;
            // The row is fork Y plus branch Y. Row 1 gives _Top = 1 * 90 + 10 = 100.
            _Top = Convert.ToDouble(forkBounds.Y + branchBounds.Y) * (_BUTTON_HEIGHT + _BUTTON_MARGIN) + _BUTTON_MARGIN;

            if (branchBounds.Height > 1)
                _Top += (branchHeight - _BUTTON_HEIGHT) / 2;
            if (parentBranchHeight > forkHeight)
                _Top += (parentBranchHeight - forkHeight) / 2;

            // Flooring keeps the item on whole pixels, so the rounded int properties equal the
            // stored values.
            _Top = Math.Floor(_Top);
            _Left = Math.Floor(_Left);

        }

        private void DefineConnectors()
        {
            // Side connectors sit 10 pixels inside the left and right edges, at the icon's
            // vertical middle. Top and bottom connectors sit 10 pixels inside those edges, at the
            // horizontal centre. With _Top 100, _IconTop 2 and a 48 pixel icon, the side
            // connectors are at y = 100 + 2 + 24 = 126.
            double iconCenter = _Left + _Width / 2;
            double iconMid = _Top + _IconTop + _IconHeight / 2;
            _LeftConnector = new Point(Convert.ToInt32(Left + _CONNECTOR_MARGIN), Convert.ToInt32(iconMid));
            _RightConnector = new Point(Convert.ToInt32(Right - _CONNECTOR_MARGIN), Convert.ToInt32(iconMid));
            _TopConnector = new Point(Convert.ToInt32(iconCenter), Convert.ToInt32(Top + _CONNECTOR_MARGIN));
            _BottomConnector = new Point(Convert.ToInt32(iconCenter), Convert.ToInt32(Bottom - _CONNECTOR_MARGIN));
        }

        private void CreateNormalImage()
        {
            CreateNormalImage("");
        }

        private void CreateNormalImage(string iconLocation)
        {
            _IconLocation = iconLocation;

            if (_Icon != null)
                _Icon.Dispose();
            // The bitmap is button-sized and drawn at the item's corner. Icon positions inside it
            // are relative to the button, while the caption bounds are in panel coordinates.
            _Icon = new Bitmap(Convert.ToInt32(_Width), Convert.ToInt32(_Height));
            Graphics g = Graphics.FromImage(_Icon);

            _NormalFont = SystemFonts.DefaultFont;
            _NormalCaptionFormat = new StringFormat();
            _NormalCaptionFormat.Alignment = StringAlignment.Center;
            SizeF txtSize = g.MeasureString(_Caption, _NormalFont);

            // A caption wider than the button is treated as wrapped. Its height is multiplied by
            // the number of button widths it needs. For example, a 200 pixel caption in an 80
            // pixel button becomes Math.Ceiling(2.5) = 3 lines tall and 80 wide.
            if ((int)txtSize.Width > (int)_Width)
            {
                txtSize.Height = (int)(txtSize.Height * Math.Ceiling(Convert.ToDouble(txtSize.Width / _Width)));
                txtSize.Width = (int)_Width;
            }

            try
            {
                // Icon metrics are preset to the requested 48 by 48 before loading. The caption
                // layout in finally then still has an icon height to work with if the load fails.
                _IconTop = 2;
                _IconWidth = _IconSize.Width;
                _IconHeight = _IconSize.Height;
                _IconAttributes = new ImageAttributes();
                // Any failure opening the icon goes to the catch block and marks the item as
                // having no icon.
                Icon icon = new Icon(iconLocation, _IconSize);
                if (!_Enabled)
                {
                    // Disabled items get a colour matrix that sets each colour channel to half of
                    // R + G + B and keeps alpha, turning the icon grey.
                    float[][] matrixItems ={ new float[]{0.5f,0.5f,0.5f,0,0},
											 new float[]{0.5f,0.5f,0.5f,0,0},
											 new float[]{0.5f,0.5f,0.5f,0,0},
											 new float[]{0,0,0,1,0},
											 new float[]{0,0,0,0,1},
											 new float[]{0,0,0,0,1} };
                    ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
                    _IconAttributes.SetColorMatrix(colorMatrix);
                }
                // The icon is centred horizontally in the button. A 48 pixel icon in an 80 pixel
                // button gets _IconLeft = 16.
                _IconLeft = (int)((_Width - icon.Width) / 2.0);
                _IconWidth = icon.Width;
                _IconHeight = icon.Height;
                Bitmap iconImage = icon.ToBitmap();
                g.DrawImage(iconImage, new Rectangle(_IconLeft, _IconTop, _IconWidth, _IconHeight),
                    0, 0, icon.Width, icon.Height, GraphicsUnit.Pixel, _IconAttributes);
                iconImage.Dispose();
                icon.Dispose();
                _HasIcon = true;
            }
            catch (Exception)
            {
                _HasIcon = false;
            }
            finally
            {
                if (_IconTop == 0)
                    _IconTop = (int)((_Height - txtSize.Height) / 2.0 - 2);
                _NormalCaptionBounds = new Rectangle();
                // The caption is centred on the button in panel coordinates. With an icon it
                // starts 2 pixels below the icon; without one it starts half an icon height below
                // _IconTop.
                _NormalCaptionBounds.X = (int)(_Left + (_Width - txtSize.Width) / 2.0);
                if (_HasIcon)
                    _NormalCaptionBounds.Y = Convert.ToInt32(_Top + _IconTop + _IconHeight + 2);
                else
                    _NormalCaptionBounds.Y = Convert.ToInt32(_Top + _IconTop + _IconHeight / 2);
                _NormalCaptionBounds.Width = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(txtSize.Width)));
                _NormalCaptionBounds.Height = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(txtSize.Height)));
                g.Dispose();
            }
        }

        private void CreateHotImage()
        {
            // A rebuild after an Enabled change replaces the previous hot bitmap, unless that
            // was the normal one a disabled item shares.
            if (_HotIcon != null && _HotIcon != _Icon)
                _HotIcon.Dispose();
            // Enabled items get a gradient-filled, bordered bitmap four pixels taller than the
            // button, with the icon redrawn near its top.
            if (_Enabled)
            {
                int x = 0;
                int y = 0;
                int w = 0;
                int h = 0;
                Point loc = new Point(x, y);
                w = Convert.ToInt32(_Width);
                h = Convert.ToInt32(_Height);
                Size simSize = new Size(w, h + 4);

                _HotIcon = new Bitmap(simSize.Width, simSize.Height);
                // Placed _IconTop - 2 pixels below the button top, so with _IconTop = 2 it starts
                // exactly at _Top.
                _HotIconBounds = new Rectangle(Convert.ToInt32(_Left), Convert.ToInt32(_Top) + _IconTop - 2, Convert.ToInt32(_Width), Convert.ToInt32(_Height));
                Graphics g = Graphics.FromImage(_HotIcon);
                Color col1 = Color.FromArgb(255, 255, 245, 204);
                Color col2 = Color.FromArgb(255, 255, 219, 117);
                System.Drawing.Drawing2D.LinearGradientBrush bg = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, _HotIconBounds.Height), col1, col2);
                g.FillRectangle(bg, 0, 0, _HotIconBounds.Width, _HotIconBounds.Height);
                Color borderCol = Color.FromArgb(255, 255, 189, 105);
                Pen p = new System.Drawing.Pen(borderCol);
                g.DrawRectangle(p, 0, 0, _HotIconBounds.Width - 1, _HotIconBounds.Height - 1);
                if (_HasIcon)
                {
                    Icon icon = new Icon(_IconLocation, _IconSize);
                    // The icon is drawn at y = 2 inside a bitmap offset by _IconTop - 2, which
                    // puts it at _Top + _IconTop, the same spot as in the normal image.
                    Bitmap iconImage = icon.ToBitmap();
                    g.DrawImage(iconImage, Convert.ToInt32(Math.Floor((Convert.ToDouble(_HotIcon.Width) - Convert.ToDouble(_IconWidth)) / 2.0)), 2);
                    iconImage.Dispose();
                    icon.Dispose();
                }
                bg.Dispose();
                p.Dispose();
                g.Dispose();

                // Only create images for enabled commands, use the normal one for disabled ones
            }
            else
            {
                // Disabled items reuse the normal bitmap at the normal position, so hovering over
                // them shows no highlight.
                _HotIcon = (Bitmap)_Icon;
                _HotIconBounds = new Rectangle(Convert.ToInt32(_Left), Convert.ToInt32(_Top), Convert.ToInt32(_Width), Convert.ToInt32(_Height));
            }
        }
        #endregion
    }
}
