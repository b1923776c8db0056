/*
 * Lets the user reorder the visible columns of a DataGridView in a list box and writes the new
 * order back. Setting the DataGridView property copies each visible column into a
 * ColumnSettingInfo, sorted by display index, so list row and display position line up. Up and
 * down swap the display indices of neighbouring entries and re-sort; reset makes each column's
 * Index its display index again. OK assigns every stored display index to its grid column and
 * returns DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace DataGridViewHelper
{
	public partial class OrderColumnsFrm : Form
	{
		public const int AW_HOR_POSITIVE = 1;
		public const int AW_HOR_NEGATIVE = 2;
		public const int AW_VER_POSITIVE = 4;
		public const int AW_VER_NEGATIVE = 8;
		public const int AW_CENTER = 16;
		public const int AW_HIDE = 65536; //隐藏窗口
		public const int AW_ACTIVATE = 131072; //激活窗口
		public const int AW_SLIDE = 262144; //使用滑动类型动画效果，默认为滚动动画类型。当使用AW_CENTER时，该标志被忽略
		public const int AW_BLEND = 524288; //使用淡入淡出效果。只有当hwnd为顶层窗口的时候才可以使用此标志

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "AnimateWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);

		/// <summary>
		/// Working copy of the visible columns, kept sorted by Displayindex; list box row i draws
		/// entry i. Null until a grid is assigned.
		/// </summary>
		System.Collections.Generic.List<UI.ColumnSettingInfo> _lsc = null;
		DataGridView _datagridview = null;

		public OrderColumnsFrm()
		{
			InitializeComponent();
			listBox1.DrawItem += new DrawItemEventHandler(listBox1_DrawItem);
			listBox1.MeasureItem += new MeasureItemEventHandler(listBox1_MeasureItem);
			// OwnerDrawVariable makes the list raise MeasureItem and DrawItem, so every row is
			// drawn by the two handlers below.
			listBox1.DrawMode = DrawMode.OwnerDrawVariable;
			FormClosing += new FormClosingEventHandler(OrderColumnsFrm_FormClosing);


			AnimateWindow(this.Handle, 800, AW_BLEND);
        }

		void OrderColumnsFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			AnimateWindow(this.Handle, 800, OrderColumnsFrm.AW_HIDE | OrderColumnsFrm.AW_SLIDE | OrderColumnsFrm.AW_BLEND);
		}
		void listBox1_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Every row gets a fixed 18-pixel height regardless of font.
			e.ItemHeight = 18;
		
		}
		void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (_lsc != null && e.Index >= 0 && _lsc.Count > e.Index)
			{
				UI.ColumnSettingInfo csi = _lsc[e.Index];
				// Row index left-aligned in three characters, then header text: row 2 of "Name"
				// draws as "2  Name".
				string str = string.Format("{0,-3}{1}", e.Index,csi.Text);
				using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
				{
					using (System.Drawing.SolidBrush fontBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black))
					{
						if ((e.State & DrawItemState.Selected) != 0)
						{
							brush.Color = System.Drawing.Color.Blue;
						}
						e.Graphics.FillRectangle(brush, e.Bounds);
						e.Graphics.DrawString(str, listBox1.Font, fontBrush, e.Bounds);
					}
				}
			}
		}
		public DataGridView DataGridView
		{
			set
			{
				_datagridview = value;
				if (_datagridview == null) return;
				_lsc = new List<UI.ColumnSettingInfo>();
				UI.ColumnSettingInfo csi = null;
				foreach (DataGridViewColumn dgvc in _datagridview.Columns)
				{
					// Hidden columns are left out, so OK never changes their DisplayIndex.
					if (!dgvc.Visible) continue;
					csi = new UI.ColumnSettingInfo();
					csi.Text = dgvc.HeaderText;
					csi.Index = dgvc.Index;
					csi.Displayindex = dgvc.DisplayIndex;
					csi.Width = dgvc.Width;
					csi.Visible = dgvc.Visible;
					csi.Frozen = dgvc.Frozen;
					_lsc.Add(csi);
				}
				orderList();
			}
		}
		private void tsb_Reset_Click(object sender, EventArgs e)
		{
			foreach (UI.ColumnSettingInfo csi in _lsc)
			{
				csi.Displayindex = csi.Index;
			}
			orderList();
		}

		private void tsb_Up_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex > 0)
			{
				// Swapping the two display indices keeps the same set of values, and the re-sort
				// moves the entry up: if row 2 holds 5 and row 1 holds 3, row 2 takes 3 and sorts
				// into row 1.
				int displayIndex = _lsc[listBox1.SelectedIndex - 1].Displayindex;
				_lsc[listBox1.SelectedIndex - 1].Displayindex = _lsc[listBox1.SelectedIndex].Displayindex;
				_lsc[listBox1.SelectedIndex].Displayindex = displayIndex;
				orderList();
				listBox1.SelectedIndex = listBox1.SelectedIndex - 1;

			}
		}

		private void tsb_Down_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0) return;
			// The last row has nothing below it to swap with.
			if (listBox1.SelectedIndex == listBox1.Items.Count - 1) return;
			int displayIndex = _lsc[listBox1.SelectedIndex + 1].Displayindex;
			_lsc[listBox1.SelectedIndex + 1].Displayindex = _lsc[listBox1.SelectedIndex].Displayindex;
			_lsc[listBox1.SelectedIndex].Displayindex = displayIndex;
			orderList();
			listBox1.SelectedIndex = listBox1.SelectedIndex + 1;
		}

		private void tsb_OK_Click(object sender, EventArgs e)
		{
			foreach (UI.ColumnSettingInfo csi in _lsc)
			{
				// Index is the column's position in the grid's Columns collection, so each value
				// lands on the column it was read from.
				_datagridview.Columns[csi.Index].DisplayIndex = csi.Displayindex;
			}
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		private void orderList()
		{
			if (_lsc == null) return;
			// Orders entries by display index so list position equals on-screen column position.
			_lsc.Sort((UI.ColumnSettingInfo csi1, UI.ColumnSettingInfo csi2) => { return csi1.Displayindex.CompareTo(csi2.Displayindex); });
			listBox1.DataSource = _lsc;
			listBox1.Invalidate();
			

		}
	}
}
