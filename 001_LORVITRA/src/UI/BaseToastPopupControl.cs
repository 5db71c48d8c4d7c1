using System;
using System.Windows.Forms;

namespace LORVITRA.UI
{
	/// <summary>
	/// The content of a toast popup.
	/// </summary>
	public class BaseToastPopupControl : UserControl
	{
		private ToastPopup _ToastPopup = null;

		/// <summary>
		/// The popup showing this control.
		/// </summary>
		public ToastPopup ToastPopup
		{
			get{ return _ToastPopup; }
			set{ _ToastPopup = value; }
		}

		/// <summary>
		/// Receives the click that the popup's form eats so as not to take the focus.
		/// </summary>
		protected internal new virtual void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// An Outlook2003 popup stops fading while the pointer is on it
			ToastPopupForm form = FindForm() as ToastPopupForm;
			if (form != null)
				form.MouseMovedInPopup();
		}
	}
}
