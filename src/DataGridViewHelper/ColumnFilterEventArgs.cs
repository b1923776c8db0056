using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DataGridViewHelper
{
	// add/remove column filter event on the DataGrid
	public delegate void ColumnFilterEventHandler(object sender, ColumnFilterEventArgs e);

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
