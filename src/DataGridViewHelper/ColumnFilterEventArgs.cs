using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DataGridViewHelper
{
	// add/remove column filter event on the DataGrid
	public delegate void ColumnFilterEventHandler(object sender, ColumnFilterEventArgs e);

	/// <summary>
	/// The column whose filter is being added, and that filter.
	/// </summary>
	public class ColumnFilterEventArgs : System.EventArgs
	{
		private DataGridViewColumn _column;
		private DgvColumnFilter _columnFilter;

		public ColumnFilterEventArgs(DataGridViewColumn column, DgvColumnFilter columnFilter)
		{
			_column = column;
			_columnFilter = columnFilter;
		}

		public DataGridViewColumn Column
		{
			get { return _column; }
		}

		public DgvColumnFilter ColumnFilter
		{
			get { return _columnFilter; }
		}
	}

	/// <summary>
	/// Vertical placement of a column filter control.
	/// </summary>
	public enum HFilterAlignment
	{
		Top=0,
		Bottom=1,
		Middle=2
	}

	/// <summary>
	/// Horizontal placement of a column filter control.
	/// </summary>
	public enum VFilterAlignment
	{
		Left=0,
		Right=1,
		Center=2
	}

    
}
