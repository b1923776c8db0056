using System;
using System.Windows.Forms;

namespace RssBandit.WinGui.Controls
{
	///<summary>
	/// An enum to reflect the State of our SplitterControl instance.
	///</summary>
	public enum SplitterState
	{
		///<summary>Splitter is in collapsed state</summary>
		Collapsed,
		///<summary>Splitter is currently expanding</summary>
		Expanding,
		///<summary>Splitter is in expanded state</summary>
		Expanded,
		///<summary>Splitter is currently collapsing</summary>
		Collapsing
	}

	///<summary>
	/// An enum to represent the painted visual state of our SplitterControl instance.
	///</summary>
	public enum VisualStyles
	{
		///<summary>Mozilla look/feel</summary>
		Mozilla,
		///<summary>MS Windows XP look/feel</summary>
		XP,
		///<summary>MS Windows 9x look/feel</summary>
		Win9x,
		///<summary>Double Dots look/feel</summary>
		DoubleDots,
		///<summary>Lines look/feel</summary>
		Lines
	}
}
