/*
 * Draws a clickable control showing an image, with the image's top-left pixel colour made
 * transparent. It has an optional pushed look: while the mouse is down the image shifts a few
 * pixels, and with DrawBorder set the background turns light gray and a black outline is drawn.
 * Each paint is composed into an offscreen bitmap the size of the client area and copied to the
 * screen in one call. OnPaintBackground draws nothing, so the screen is written only once per
 * paint. Mouse down and up set m_bPushed and invalidate the control, which triggers the repaint.
 */
using System.Windows.Forms;
using System.Drawing;

namespace EvvaFen
{
    public class ImageButton : Control
    {
        private bool m_bDrawBorder;
        private bool m_bPushed;
        private Image m_image;

        /// <summary>
        /// Back buffer kept across paints and replaced only when the client size changes.
        /// </summary>
        private Bitmap m_bmpOffscreen;

        public Image Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
            }
        }

        public bool DrawBorder
        {
            get
            {
                return m_bDrawBorder;
            }
            set
            {
                m_bDrawBorder = value;
            }
        }

        /// <summary>
        /// CenterImage and StretchImage are handled; any other value draws the image at its own
        /// size from the top-left corner.
        /// </summary>
        private PictureBoxSizeMode m_eSizeMode = PictureBoxSizeMode.StretchImage;

        public PictureBoxSizeMode SizeMode
        {
            get
            {
                return m_eSizeMode;
            }
            set
            {
                m_eSizeMode = value;
            }            
        }

        public ImageButton()
        {
            m_bPushed = false;
            // Default size is 21 by 21 pixels; the image is stretched to fill it unless SizeMode
            // is changed.
            this.Size = new Size(21,21) ;
            
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The bitmap is created at the first paint and again whenever the client area's size
            // changes.
            if (m_bmpOffscreen == null || m_bmpOffscreen.Size != this.ClientSize)
            {
                if (m_bmpOffscreen != null)
                    m_bmpOffscreen.Dispose();
                m_bmpOffscreen = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            }
	    	
            Graphics gBackBuffer = Graphics.FromImage(m_bmpOffscreen);

            gBackBuffer.Clear(this.BackColor);   

            if (m_bDrawBorder)
            {
                Brush pen;
                if (!m_bPushed)
                {                    
                    // When not pushed, the fill uses the parent's background colour, so this
                    // branch needs the control to have a parent.
                    pen = new SolidBrush(Parent.BackColor);
                }
                else
                {
                    pen = new SolidBrush(Color.LightGray);
                }
                gBackBuffer.FillRectangle(pen, this.ClientRectangle);
                pen.Dispose();
            }
            

            if (m_image != null)
            {
                System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
                // Every pixel matching the top-left colour is drawn transparent, so the image's
                // background shows the button's fill instead.
                Color colorKey = this.BackgroundImageColor(m_image);
                attr.SetColorKey(colorKey, colorKey);

                int maxWH = m_image.Width;
                if (maxWH < m_image.Height)
                {
                    maxWH = m_image.Height;
                }

                // This is the shift applied when pushed. For a 32-pixel image it is 32 / 20 + 1 =
                // 2; for a 200-pixel image it is (10 + 1) % 10 = 1.
                int nTranslate = (maxWH / 20 + 1) % 10;

                Rectangle rect;
                if (m_eSizeMode == System.Windows.Forms.PictureBoxSizeMode.CenterImage)
                {
                    // For a 16-pixel image in the default 21-pixel button, x = (21 - 16) / 2 = 2.
                    int x = (Width - m_image.Width) / 2;
                    int y = (Height - m_image.Height) / 2;
                    if (m_bPushed)
                    {
                        rect = new Rectangle(x + nTranslate, y + nTranslate, m_image.Width, m_image.Height);
                    }
                    else
                    {
                        rect = new Rectangle(x, y, m_image.Width, m_image.Height);
                    }
                }
                else if (m_eSizeMode == System.Windows.Forms.PictureBoxSizeMode.StretchImage)
                {
                    if (m_bPushed)
                    {
                        // The origin moves by the shift and the size shrinks by the same amount,
                        // so the right and bottom edges stay at the control's edges.
                        rect = new Rectangle(nTranslate, nTranslate, Width - nTranslate, Height - nTranslate);
                    }
                    else
                    {
                        rect = new Rectangle(0, 0, Width, Height);
                    }
                }
                else
                {
                    if (m_bPushed)
                    {
                        rect = new Rectangle(nTranslate, nTranslate, m_image.Width - nTranslate, m_image.Height - nTranslate);
                    }
                    else
                    {
                        rect = new Rectangle(0, 0, m_image.Width, m_image.Height);
                    }
                
                }

                // Draw the image
                gBackBuffer.DrawImage(m_image, rect, 0, 0, m_image.Width, m_image.Height, GraphicsUnit.Pixel, attr);
                attr.Dispose();
            }

            // Draw the border
            if (m_bDrawBorder && m_bPushed)
            {
                Rectangle rc = this.ClientRectangle;
                // DrawRectangle covers one pixel more than the given width and height, so both are
                // reduced to keep the outline inside the client area.
                rc.Width = rc.Width - 1;
                rc.Height = rc.Height - 1;
                Pen penBorder = new Pen(Color.Black);
                gBackBuffer.DrawRectangle(penBorder, rc);
                penBorder.Dispose();
                
            }

            // The back-buffer Graphics is released before the bitmap is copied to the screen; the
            // bitmap itself is kept for the next paint.
            gBackBuffer.Dispose();
            e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Nothing -- to avoid flashing
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_bPushed = true;
            Invalidate();

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_bPushed = false;
            Invalidate();

            base.OnMouseUp(e);
        }

        private Color BackgroundImageColor(Image image)
        {
            // OnPaint calls this once per paint; the copy is released before returning.
            Bitmap bmp = new Bitmap(image);
            Color color = bmp.GetPixel(0, 0);
            bmp.Dispose();
            return color;
        }
    }
}
