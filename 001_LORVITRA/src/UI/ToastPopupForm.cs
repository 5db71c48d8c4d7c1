/*
 * Hosts a toast popup's content control in a borderless, topmost tool window and animates it with
 * a timer through opening, waiting and closing states. Assigning the ToastPopup property docks the
 * popup's control into the form and records its height and style. Each tick then runs either the
 * sliding MSNMessenger animation or the fading Outlook2003 animation. When closing finishes, the
 * popup's OnTimeout and Close are called. The window is shown without activation, and clicks are
 * passed to the content control instead of activating the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LORVITRA.Interop;

namespace LORVITRA.UI {
	internal	class ToastPopupForm : Form {
		private const int WM_MOUSEACTIVATE	= 0x0021;
		private const int MA_NOACTIVATE			= 0x0003;
		private const int MA_NOACTIVATEANDEAT	= 0x0004;
		private const int WS_POPUP				= unchecked((int)0x80000000);
		private const int WS_EX_TOOLWINDOW		= 0x00000080;
		private const int WS_EX_TOPMOST			= 0x00000008;
		public  const int SW_SHOWNA				= 8;

		private System.ComponentModel.IContainer	components;
		private System.Windows.Forms.Timer			OpenCloseWaitTimer;

		private ToastPopup				_ToastPopup			= null;
		private BaseToastPopupControl	_Control			= null;
		private ToastPopupStyle			_Style;
		private ToastPopupState			_State				= ToastPopupState.Opening;

		/// <summary>
		/// Target height for the opening slide; replaced by the content control's height when
		/// ToastPopup is set.
		/// </summary>
		private int						_Height				= 116;

		public ToastPopupForm() {
			InitializeComponent();
		}

		protected override void WndProc(ref Message m) {
			if ( m.Msg == WM_MOUSEACTIVATE ) {
				MouseButtons	buttons	= MouseButtons.None;
				if ( ((int)m.LParam & 0xFF0000) == 0x010000 ) buttons |= MouseButtons.Left;
				if ( ((int)m.LParam & 0xFF0000) == 0x040000 ) buttons |= MouseButtons.Right;
				if ( ((int)m.LParam & 0xFF0000) == 0x070000 ) buttons |= MouseButtons.Middle;
				// Forwards a single press at (0,0) to the content control.
				_Control.OnMouseDown(new MouseEventArgs(buttons, 1, 0, 0, 0));

				// The window is not activated and the click is discarded, so the content sees it
				// only through OnMouseDown above.
				m.Result	= (IntPtr)MA_NOACTIVATEANDEAT;
			} else base.WndProc(ref m);
		}


		protected override void Dispose(System.Boolean disposing) {
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			components						= new System.ComponentModel.Container();
			OpenCloseWaitTimer				= new System.Windows.Forms.Timer(components);
			OpenCloseWaitTimer.Enabled		= true;
			OpenCloseWaitTimer.Interval		= 10;
			OpenCloseWaitTimer.Tick			+= new EventHandler(WaitTimer_Tick);
			AutoScaleBaseSize				= new Size(5, 13);
			ClientSize						= new Size(181, 116);
			FormBorderStyle					= FormBorderStyle.None;
			MaximizeBox						= false;
			MinimizeBox						= false;
			Name							= "ToastPopupForm";
			ShowInTaskbar					= false;
			StartPosition					= FormStartPosition.Manual;
			Text							= "ToastPopupForm";
			Closed							+= new EventHandler(ToastPopupForm_Closed);
		}

		private void ToastPopupForm_Closed(object sender, EventArgs e) {
			_ToastPopup.Close();
		}

		private void TickMSNMessengerStyle() {
			switch ( _State ) {
				case ToastPopupState.Opening : {
					// The step is one fifteenth of the remaining height, at least 2, and cut so it
					// never overshoots. With _Height 116: from 0 the step is 7; at 115 it is 2,
					// clamped to 1. Top moves up by the same amount, so the bottom edge stays put.
					int	height	= (_Height - Bounds.Height) / 15;
					if ( height < 2 ) height = 2;
					if ( Bounds.Height+height > _Height ) height = _Height - Bounds.Height;
					Bounds	= new Rectangle(Bounds.Left, Bounds.Top-height, Bounds.Width, Bounds.Height+height);
					if ( Bounds.Height == _Height ) {
						_State	= ToastPopupState.Waiting;
						// Duration is in seconds; zero stops the timer, so the popup stays open
						// until closed some other way.
						if ( _ToastPopup.Duration == 0 )
							OpenCloseWaitTimer.Enabled	= false;
						else
							OpenCloseWaitTimer.Interval	= _ToastPopup.Duration * 1000;
					}
				}
				break;
				case ToastPopupState.Waiting : {
					// One tick in Waiting means the display time is over; animation resumes at 10
					// ms.
					OpenCloseWaitTimer.Interval	= 10;
					_State	= ToastPopupState.Closing;
				}
				break;
				case ToastPopupState.Closing : {
					// The step grows as the window shrinks, so closing speeds up. With _Height 116
					// the step is 2 at full height and 5 at a height of 30.
					int	height	= (_Height - Bounds.Height) / 15;
					if ( height < 2 ) height = 2;
					if ( Bounds.Height < height ) height = Bounds.Height;
					Bounds	= new Rectangle(Bounds.Left, Bounds.Top+height, Bounds.Width, Bounds.Height-height);
					if ( Bounds.Height <= 2 ) {
						_ToastPopup.OnTimeout(EventArgs.Empty);
						_ToastPopup.Close();
					}
				}
				break;
			}
		}

		private void TickOutlook2003Style() {
			switch ( _State ) {
				case ToastPopupState.Opening : {
					// On the first tick the window jumps to full height at opacity 0.05. Later
					// ticks multiply opacity by 1.05, which passes 1.0 after about 62 ticks.
					if ( _Height != this.Bounds.Height ) {
						this.Opacity		= 0.05;
						int	diffHeight	= _Height - this.Bounds.Height;
						this.Bounds			= new Rectangle(this.Bounds.Left, this.Bounds.Top-diffHeight, this.Bounds.Width, this.Bounds.Height+diffHeight);
					} else {
						double	opacity	= this.Opacity * 1.05;
						if ( opacity > 1.0 ) {
							opacity	= 1.0;
							_State	= ToastPopupState.Waiting;
							if ( _ToastPopup.Duration == 0 )
								OpenCloseWaitTimer.Enabled	= false;
							else
								OpenCloseWaitTimer.Interval	= _ToastPopup.Duration * 1000;
						}
						this.Opacity	= opacity;
					}
				} break;
				case ToastPopupState.Waiting : {
					OpenCloseWaitTimer.Interval	= 10;
					_State						= ToastPopupState.Closing;
				} break;
				case ToastPopupState.Closing : {
					// Fades by 1% per tick until opacity drops below 0.1.
					this.Opacity	*= 0.99;
					if ( this.Opacity < 0.1 ) {
						this.Opacity	= 0.0;
						_ToastPopup.OnTimeout(EventArgs.Empty);
						_ToastPopup.Close();
					}
				} break;
			}
		}

		private void WaitTimer_Tick(object sender, EventArgs e) {
			switch ( _Style ) {
				case ToastPopupStyle.MSNMessenger	: TickMSNMessengerStyle(); break;
				case ToastPopupStyle.Outlook2003		: TickOutlook2003Style(); break;
			}
		}

		public ToastPopup ToastPopup {
			get {
				return _ToastPopup;
			}
			set {
				_ToastPopup	= value;
				if ( _ToastPopup == null ) {
					if ( _Control != null ) {
						_Control.Parent	= null;
						_Control.Dock		= DockStyle.None;
						Controls.Remove(_Control);
					}
					_Control				= null;
				} else {
					_Style					= value.Style;
					Width						= _ToastPopup.Control.Width;
					Height					= _ToastPopup.Control.Height;
					_Height				= _ToastPopup.Control.Height;
					_Control				= _ToastPopup.Control;
					_Control.Dock		= DockStyle.Fill;
					_Control.Parent	= this;
					Controls.Add(_Control);
				}
			}
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams	cp	= base.CreateParams;
				// Adds the tool-window and topmost extended styles to the popup style.
				cp.Style	|= WS_POPUP;
				cp.ExStyle	|= WS_EX_TOOLWINDOW | WS_EX_TOPMOST;
				return cp;
			}
		}

		protected override void SetVisibleCore(bool value) {
			// SW_SHOWNA shows the window without activating it, so focus stays where it was.
			if ( value )	User32.ShowWindow(Handle, SW_SHOWNA);
			else			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Applies only to Outlook2003. Opacity returns to full, and a closing popup goes back to
		/// Waiting with a 5000 ms interval, so fading restarts on the next tick.
		/// </summary>
		public void MouseMovedInPopup() {
			if ( _Style == ToastPopupStyle.Outlook2003 ) {
				switch ( _State ) {
					case ToastPopupState.Opening : {
						Opacity	= 1.0;
					} break;
					case ToastPopupState.Closing : {
						Opacity						= 1.0;
						_State						= ToastPopupState.Waiting;
						OpenCloseWaitTimer.Interval	= 5000;
					} break;
				}
			}
		}

		private enum ToastPopupState {
			Opening,
			Waiting,
			Closing,
		}
	}
}
