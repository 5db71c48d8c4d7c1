using System;
using System.Drawing;
using System.Windows.Forms;

namespace LORVITRA.UI
{
	/// <summary>
	/// A borderless topmost popup at the bottom right of the screen that opens, waits Duration
	/// seconds (0: until it is closed), closes and raises Timeout. Its content is Control.
	/// </summary>
	public class ToastPopup
	{
		private BaseToastPopupControl _Control = null;
		private ToastPopupStyle _Style = ToastPopupStyle.MSNMessenger;
		private int _Duration = 5;
		private ToastPopupForm _Form = null;

		/// <summary>
		/// Raised when the popup has closed by itself.
		/// </summary>
		public event EventHandler Timeout;

		public BaseToastPopupControl Control
		{
			get{ return _Control; }
			set
			{
				_Control = value;
				if (_Control != null)
					_Control.ToastPopup = this;
			}
		}

		public ToastPopupStyle Style
		{
			get{ return _Style; }
			set{ _Style = value; }
		}

		/// <summary>
		/// Seconds the popup stays open; 0 keeps it open until it is closed.
		/// </summary>
		public int Duration
		{
			get{ return _Duration; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				_Duration = value;
			}
		}

		/// <summary>
		/// Shows the popup with no height at the bottom right of the screen's working area; the
		/// form's timer opens it.
		/// </summary>
		public void Show()
		{
			if (_Control == null)
				throw new InvalidOperationException("ToastPopup has no Control to show");

			Close();
			_Form = new ToastPopupForm();
			// The popup takes its control's size, which scaling to the screen font would change
			_Form.AutoScale = false;
			_Form.ToastPopup = this;
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			_Form.Bounds = new Rectangle(area.Right - _Form.Width, area.Bottom, _Form.Width, 0);
			_Form.Show();
		}

		/// <summary>
		/// Closes the popup once; the form's Closed handler calls it again.
		/// </summary>
		public void Close()
		{
			ToastPopupForm form = _Form;
			if (form == null)
				return;

			_Form = null;
			// The control outlives the form, so the popup can be shown again
			form.Controls.Remove(_Control);
			form.Close();
		}

		protected internal virtual void OnTimeout(EventArgs e)
		{
			if (Timeout != null)
				Timeout(this, e);
		}
	}
}
