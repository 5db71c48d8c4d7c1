using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

using LORVITRA.Interop;

namespace LORVITRA.IO
{
	/// <summary>
	/// Saves and loads window settings to/from a ini file
	/// </summary>
	public class FormSettings : Settings
	{
		private Form _Form;
		private FormSettingsOptions _Options;
		private int _NewLeft = 0;
		private int _NewTop = 0;
		private int _NewHeight = 0;
		private int _NewWidth = 0;
		private FormWindowState _NewWindowState = FormWindowState.Normal;

		/// <summary>
		/// Initializes a new instance of the FormSettings class
		/// </summary>
		/// <param name="form">The form to wrap settings for</param>
		public FormSettings(Form form) : base(form.GetType().Name)
		{
			// Sections are named after the form's short type name, so two forms of the same class
			// share one section unless a name is given.
			Initialize(form, FormSettingsOptions.PositionSizeAndWindowState);
		}

		/// <summary>
		/// Initializes a new instance of the FormSettings class
		/// </summary>
		/// <param name="form">The form to wrap settings for</param>
		/// <param name="sectionName">The name of the section to use in the ini file</param>
		public FormSettings(Form form, string sectionName) : base(sectionName)
		{
			Initialize(form, FormSettingsOptions.PositionSizeAndWindowState);
		}

		/// <summary>
		/// Initializes a new instance of the FormSettings class
		/// </summary>
		/// <param name="form">The form to wrap settings for</param>
		/// <param name="options">Determines which settigns to restore/remember</param>
		public FormSettings(Form form, FormSettingsOptions options) : base(form.GetType().Name)
		{
			Initialize(form, options);
		}

		/// <summary>
		/// Initializes a new instance of the FormSettings class
		/// </summary>
		/// <param name="form">The form to wrap settings for</param>
		/// <param name="options">Determines which settigns to restore/remember</param>
		/// <param name="sectionName">The name of the section to use in the ini file</param>
		public FormSettings(Form form, FormSettingsOptions options, string sectionName) : base(sectionName)
		{
			Initialize(form, options);
		}

		private void Initialize(Form form, FormSettingsOptions options)
		{
			if (form == null)
				throw new ArgumentNullException("form", "The form parameter cannot be null");
			// With no option set, nothing would be restored, so that is rejected.
			if (options == FormSettingsOptions.None)
				throw new ArgumentOutOfRangeException("options", "The options parameter cannot be 0");

			_Form = form;
			_Options = options;
		}

		/// <summary>
		/// Called before settings are saved
		/// </summary>
		protected override void BeforeSave()
		{
			base.BeforeSave ();

			// Saving takes the live window placement first, so the values written are the form's
			// current bounds and state.
			BeforeLoad();
		}

		/// <summary>
		/// Called before settings are loaded
		/// </summary>
		protected override void BeforeLoad()
		{
			base.BeforeLoad ();

			// Only writes to the debug output; it has no effect on the values captured.
			if (_Form.WindowState == FormWindowState.Maximized)
			{
				Debug.WriteLine("Bounds = " +
					_Form.Left.ToString() + "," + _Form.Top.ToString() +
					" - " +
					_Form.Width.ToString() + "," + _Form.Height.ToString());
			}

			Interop.Types.WindowPlacement placment = Interop.Types.WindowPlacement.Default;
			// The normal bounds from GetWindowPlacement are kept even while maximized or
			// minimized, so a restored window gets its normal size rather than the full screen.
			if (User32.GetWindowPlacement(_Form.Handle, ref placment) == 0)
				throw new Win32Exception();

			_NewLeft			= placment.rcNormalPosition.topLeft.x;
			_NewTop				= placment.rcNormalPosition.topLeft.y;
			// Width and height come from the corners, e.g. a left of 100 and a right of 900 give a
			// width of 800.
			_NewWidth			= placment.rcNormalPosition.lowerRight.x - placment.rcNormalPosition.topLeft.x;
			_NewHeight			= placment.rcNormalPosition.lowerRight.y - placment.rcNormalPosition.topLeft.y;
			_NewWindowState	= _Form.WindowState;
		}

		/// <summary>
		/// Called after settings have been loaded
		/// </summary>
		protected override void AfterLoad()
		{
			base.AfterLoad ();

			// PositionAndSize is tested as all its bits together; otherwise position alone takes
			// precedence over size alone.
			if ((_Options & FormSettingsOptions.PositionAndSize) == FormSettingsOptions.PositionAndSize)
			{
				// A Manual start position keeps Windows Forms from moving the window from these
				// bounds when it is first shown.
				_Form.StartPosition = FormStartPosition.Manual;
				_Form.SetBounds(
					_NewLeft, _NewTop, _NewWidth, _NewHeight);
			}
			else
			if ((_Options & FormSettingsOptions.Position) != 0)
			{
				_Form.SetBounds(
					_NewLeft, _NewTop,
					_Form.Width, _Form.Height);
			}
			else
			if ((_Options & FormSettingsOptions.Size) != 0)
			{
				_Form.SetBounds(
					_Form.Left, _Form.Top,
					_NewWidth, _NewHeight);
			}

			// The state is set after the bounds, so a window restored from maximized returns to
			// the loaded normal bounds.
			if ((_Options & FormSettingsOptions.WindowState) != 0)
				_Form.WindowState = _NewWindowState;
		}

		/// <summary>
		/// Gets or sets the left position of the window
		/// </summary>
		public int Left
		{
			get{ return _NewLeft; }
			set{ _NewLeft = value; }
		}

		/// <summary>
		/// Gets or sets the top position of the window
		/// </summary>
		public int Top
		{
			get{ return _NewTop; }
			set{ _NewTop = value; }
		}

		/// <summary>
		/// Gets or sets the width of the window
		/// </summary>
		public int Width
		{
			get{ return _NewWidth; }
			set{ _NewWidth = value; }
		}

		/// <summary>
		/// Gets or sets the height of the window
		/// </summary>
		public int Height
		{
			get{ return _NewHeight; }
			set{ _NewHeight = value; }
		}

		/// <summary>
		/// Gets or sets the window state of the window
		/// </summary>
		public FormWindowState WindowState
		{
			get{ return _NewWindowState; }
			set{ _NewWindowState = value; }
		}
	}
}
