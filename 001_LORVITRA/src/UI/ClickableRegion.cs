/*
 * Describes rectangles of a toast popup that answer to the mouse, with a typed collection to hold
 * them and the event data they send. A ClickableRegion only stores its rectangle and its Enabled
 * flag and does no hit testing itself. Its events fire only when code in this assembly, or a
 * subclass, calls the matching On method. Each On method passes the region itself as sender and
 * hands the arguments on unchanged.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace LORVITRA.UI
{
	/// <summary>
	/// Handlers get the ClickableRegion as sender, not the popup or its control; the popup is in
	/// the event data.
	/// </summary>
	public delegate void RegionEventHandler(object sender, RegionEventArgs e);
	public delegate void RegionMouseEventHandler(object sender, RegionMouseEventArgs e);

	/// <summary>
	/// A clickable rectangle of a RegionBasedToastPopupControl.
	/// </summary>
	public class ClickableRegion
	{
		private Rectangle _Region;
		/// <summary>
		/// Regions start out enabled.
		/// </summary>
		private bool _Enabled = true;

		public event RegionEventHandler MouseEnter;
		public event RegionEventHandler MouseLeave;
		public event RegionMouseEventHandler MouseMove;
		public event RegionMouseEventHandler MouseDown;
		public event RegionMouseEventHandler MouseUp;

		/// <summary>
		/// Leaves Region as the empty rectangle at 0,0 with zero size until Region is set.
		/// </summary>
		public ClickableRegion()
		{
		}

		public ClickableRegion(Rectangle region)
		{
			_Region = region;
		}

		public Rectangle Region
		{
			get{ return _Region; }
			set{ _Region = value; }
		}

		public bool Enabled
		{
			get{ return _Enabled; }
			set{ _Enabled = value; }
		}

		protected internal virtual void OnMouseEnter(RegionEventArgs e)
		{
			// With no handler attached the call does nothing; otherwise each attached handler runs
			// in turn on the calling thread.
			if (MouseEnter != null)
				MouseEnter(this, e);
		}

		protected internal virtual void OnMouseLeave(RegionEventArgs e)
		{
			if (MouseLeave != null)
				MouseLeave(this, e);
		}

		protected internal virtual void OnMouseMove(RegionMouseEventArgs e)
		{
			if (MouseMove != null)
				MouseMove(this, e);
		}

		protected internal virtual void OnMouseDown(RegionMouseEventArgs e)
		{
			if (MouseDown != null)
				MouseDown(this, e);
		}

		protected internal virtual void OnMouseUp(RegionMouseEventArgs e)
		{
			if (MouseUp != null)
				MouseUp(this, e);
		}
	}

	/// <summary>
	/// A typed collection of ClickableRegion.
	/// </summary>
	public class ClickableRegionCollection : CollectionBase
	{
		public ClickableRegion this[int index]
		{
			get{ return (ClickableRegion) List[index]; }
			set{ List[index] = value; }
		}

		public int Add(ClickableRegion region)
		{
			return List.Add(region);
		}

		public void Remove(ClickableRegion region)
		{
			List.Remove(region);
		}
	}

	/// <summary>
	/// Event data of a region event.
	/// </summary>
	public class RegionEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are set only by the constructor; the class has no setters.
		/// </summary>
		private ClickableRegion _Region;
		private ToastPopup _ToastPopup;

		public RegionEventArgs(ClickableRegion region, ToastPopup popup)
		{
			_Region = region;
			_ToastPopup = popup;
		}

		public ClickableRegion Region
		{
			get{ return _Region; }
		}

		public ToastPopup ToastPopup
		{
			get{ return _ToastPopup; }
		}
	}

	/// <summary>
	/// Event data of a region mouse event; X and Y are relative to the region.
	/// </summary>
	public class RegionMouseEventArgs : RegionEventArgs
	{
		private MouseButtons _Button;
		private int _X;
		private int _Y;

		public RegionMouseEventArgs(ClickableRegion region, ToastPopup popup, MouseButtons button, int x, int y) : base(region, popup)
		{
			_Button = button;
			_X = x;
			_Y = y;
		}

		public MouseButtons Button
		{
			get{ return _Button; }
		}

		public int X
		{
			get{ return _X; }
		}

		public int Y
		{
			get{ return _Y; }
		}
	}
}
