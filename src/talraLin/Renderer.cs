using System.Drawing;
using System.Drawing.Drawing2D;

namespace talraLin
{
    /// <summary>
    /// Fills rectangles with the Office 2007 style gradients used by RibbonGrid.
    /// </summary>
    public class Renderer
    {
        /// <summary>
        /// 绘制样式
        /// </summary>
        public enum RenderingMode
        {
            /// <summary>
            /// 橙色悬停
            /// </summary>
            Office2007OrangeHover
        }

        /// <summary>
        /// Fills the rectangle in two bands: a light orange upper 40% and a deeper orange lower part.
        /// </summary>
        public void Fill3DRectangle(Rectangle rect, RenderingMode mode, Graphics g)
        {
            int upper = (int)(rect.Height * 0.4);
            if (rect.Width <= 0 || upper <= 0 || rect.Height - upper <= 0)
                return;
            Rectangle rcUpper = new Rectangle(rect.X, rect.Y, rect.Width, upper);
            Rectangle rcLower = new Rectangle(rect.X, rect.Y + upper, rect.Width, rect.Height - upper);
            using (LinearGradientBrush top = new LinearGradientBrush(rcUpper, Color.FromArgb(255, 252, 217), Color.FromArgb(255, 232, 166), LinearGradientMode.Vertical))
            using (LinearGradientBrush bottom = new LinearGradientBrush(rcLower, Color.FromArgb(255, 215, 103), Color.FromArgb(255, 232, 166), LinearGradientMode.Vertical))
            {
                g.FillRectangle(top, rcUpper);
                g.FillRectangle(bottom, rcLower);
            }
        }
    }
}
