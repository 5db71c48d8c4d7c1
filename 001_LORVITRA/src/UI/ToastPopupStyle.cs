using System;

namespace LORVITRA.UI
{
	/// <summary>
	/// How a toast popup opens and closes.
	/// </summary>
	public enum ToastPopupStyle
	{
		/// <summary>Slides up, then down.</summary>
		MSNMessenger,
		/// <summary>Fades in, then out.</summary>
		Outlook2003
	}
}
