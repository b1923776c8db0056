using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talraLin
{
    /// <summary>
    /// The custom DataGridView that derived 
    /// from the DataGridView class.
    /// </summary>
    public class RibbonGrid : DataGridView
    {
        private System.ComponentModel.IContainer components = null;

        #region Constructor...
        /// <summary>
        /// Constructor of the RibbonGrid class.
        /// </summary>
        public RibbonGrid()
            : base()
        {
            // These three styles together route all drawing through WM_PAINT into an off-screen
            // buffer, which keeps the custom gradients from flickering on repaint.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();
        }
        #endregion

        #region Overridden methods...
        /// <summary>
        /// Overridden to draw the DataGrid painting.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.TextRenderingHint =
                System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Marking the event handled suppresses the default cell drawing, so for every cell
            // only what this method paints appears.
            e.Handled = true;
            //We check if we are painting the header row.
            if (e.RowIndex < 0)
            {
                DrawColumnHeader(e);
            }
            // Content is drawn for every cell, after the header gradient, so the header text lands
            // on top of the fill.
            e.PaintContent(e.CellBounds);
        }

        /// <summary>
        /// Overridden to draw the DataGrid painting.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRowPostPaint(
            DataGridViewRowPostPaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.TextRenderingHint =
                System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            //We check if we are painting the header row.
            if (e.RowIndex >= 0)
            {
                DrawRow(e);
            }
            // The row fill in DrawRow covers what was painted during cell painting, so the cell
            // content has to be drawn again afterwards.
            e.PaintCellsContent(e.RowBounds);
        }
        #endregion

        #region Private methods...
        /// <summary>
        /// Function to draw Header painting.
        /// </summary>
        /// <param name="e"></param>
        protected void DrawColumnHeader(DataGridViewCellPaintingEventArgs e)
        {
            int height = e.CellBounds.Height;
            int width = e.CellBounds.Width;
            // For a 25-pixel header, border is 10, the upper band is 11 high and the lower band is
            // 16 high. The extra pixel on each band makes them overlap, so no seam shows between
            // the two gradients.
            int border = (int)(height * 0.4);
            OfficeColorTable ct = new OfficeColorTable();
            Rectangle rectUpperSide =
                new Rectangle(e.CellBounds.X, e.CellBounds.Y, width, border + 1);
            Rectangle rectLowerSide =
                new Rectangle(e.CellBounds.X, border, width, height - border + 1);
            using (LinearGradientBrush topBrush = new LinearGradientBrush(
				    rectUpperSide,
				    ct.ColumnHeaderStartColor,
				    ct.ColumnHeaderMidColor1,
				    LinearGradientMode.Vertical))
            {
                using (LinearGradientBrush downBrush = new LinearGradientBrush(
                    rectLowerSide,
                    ct.ColumnHeaderMidColor2,
                    ct.ColumnHeaderEndColor,
                    LinearGradientMode.Vertical))
                {
                    using (Pen pen = new Pen(ct.GridColor, 1))
                    {
                        //Set alignmentmake the text center
                        StringFormat StrFormat = new StringFormat();
                        StrFormat.Alignment = StringAlignment.Center;
                        //Set column header text be vertical or horizontal.
                        StrFormat.FormatFlags = StringFormatFlags.DisplayFormatControl;
                        StrFormat.LineAlignment = StringAlignment.Center;
                        //Draw upper side of DataGrid column header
                        e.Graphics.FillRectangle(topBrush, rectUpperSide);
                        //Draw lower side of DataGrid column header
                        e.Graphics.FillRectangle(downBrush, rectLowerSide);
                        e.Graphics.DrawRectangle(pen, e.CellBounds);
                        StrFormat.Dispose();
                        pen.Dispose();
                    }
                }
            }
        }

        protected void DrawRow(DataGridViewRowPostPaintEventArgs e)
        {
            Rectangle RowContent = new Rectangle(e.RowBounds.X, e.RowBounds.Y, e.RowBounds.Width, e.RowBounds.Height);
            Rectangle FillRect = new Rectangle(e.RowBounds.X, e.RowBounds.Y, e.RowBounds.Width, e.RowBounds.Height);


            OfficeColorTable ct = new OfficeColorTable();
            Color DefaultBackColor;
            Color GridColor;
            Pen pen;
            // The tests match the whole state combination exactly, leaving out ResizableSet, which
            // only records that Resizable was set explicitly (Mono sets it on every row). Any other
            // extra state flag falls through to the default cell colour.
            int state = (int)(e.State & ~DataGridViewElementStates.ResizableSet);
            if (state == 97 ||   //Normal
                state == 105)    //Selected
            {
                GridColor = ct.GridColor;
                DefaultBackColor = ct.ActiveCellColor;
                pen = new Pen(GridColor, 1);
            }
            else    //Other
            {
                GridColor = ct.GridColor;
                pen = new Pen(GridColor, 1);
                if (state == 109)   //ReadOnly
                {
                    DefaultBackColor = ct.ReadonlyCellColor;
                }
                else    //Combobox etc....
                {
                    DefaultBackColor = ct.DefaultCellColor;
                }
            }

            SolidBrush back = new SolidBrush(DefaultBackColor);
            e.Graphics.FillRectangle(back, e.RowBounds);
            back.Dispose();

            Renderer render = new Renderer();
            // The hover shading is drawn over the plain fill and only in this one state.
            if (state == 97) //normal state is selected when mouse enter the row
            {
                render.Fill3DRectangle(e.RowBounds, Renderer.RenderingMode.Office2007OrangeHover, e.Graphics);
            }

            //画框
            e.Graphics.DrawRectangle(pen, e.RowBounds);
            e.Graphics.DrawRectangle(pen, new Rectangle(e.RowBounds.X, e.RowBounds.Y, e.RowBounds.Width, this.Height));
            if (pen != null)
                pen.Dispose();
            // Calling the base after the custom drawing still raises RowPostPaint for outside
            // subscribers.
            base.OnRowPostPaint(e);
        }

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
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
