using System.Drawing;

namespace talraLin
{
    /// <summary>
    /// Office-blue colours for the grid headers and rows drawn by RibbonGrid and MutilColumnDGV.
    /// </summary>
    public class OfficeColorTable
    {
        /// <summary>
        /// 表头上半部渐变起始色
        /// </summary>
        public Color ColumnHeaderStartColor
        {
            get { return Color.FromArgb(249, 252, 253); }
        }

        /// <summary>
        /// 表头上半部渐变结束色
        /// </summary>
        public Color ColumnHeaderMidColor1
        {
            get { return Color.FromArgb(227, 236, 248); }
        }

        /// <summary>
        /// 表头下半部渐变起始色
        /// </summary>
        public Color ColumnHeaderMidColor2
        {
            get { return Color.FromArgb(213, 227, 245); }
        }

        /// <summary>
        /// 表头下半部渐变结束色
        /// </summary>
        public Color ColumnHeaderEndColor
        {
            get { return Color.FromArgb(196, 216, 242); }
        }

        /// <summary>
        /// 网格线颜色
        /// </summary>
        public Color GridColor
        {
            get { return Color.FromArgb(158, 182, 206); }
        }

        /// <summary>
        /// 当前行颜色
        /// </summary>
        public Color ActiveCellColor
        {
            get { return Color.FromArgb(255, 231, 162); }
        }

        /// <summary>
        /// 只读行颜色
        /// </summary>
        public Color ReadonlyCellColor
        {
            get { return Color.FromArgb(234, 240, 248); }
        }

        /// <summary>
        /// 普通行颜色
        /// </summary>
        public Color DefaultCellColor
        {
            get { return Color.White; }
        }
    }
}
