/*
 * Routes mouse input on a toast popup to the enabled sub-areas in its region collection. Moves
 * pick the hovered area, fire leave then enter when it changes, and forward pointer coordinates
 * relative to that area's top-left corner. Down and up go to the area found by the last move, and
 * leaving the control clears it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LORVITRA.UI
{
	public class RegionBasedToastPopupControl : BaseToastPopupControl
	{
		private ClickableRegionCollection _Regions;
		private ClickableRegion _CurrentRegion = null;

		public RegionBasedToastPopupControl() {
			_Regions = new ClickableRegionCollection();
		}

		private void InitializeComponent() {
			// RegionBasedToastPopupControl
			this.Name = "RegionBasedToastPopupControl";

		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove (e);

			ClickableRegion hoveredRegion = null;
			// The first enabled match in enumeration order wins, so earlier regions take priority
			// where regions overlap.
			foreach (ClickableRegion r in _Regions) {
				if (!r.Enabled) continue;
				if (r.Region.Contains(e.X, e.Y)) {
					hoveredRegion = r;
					break;
				}
			}

			if (hoveredRegion != _CurrentRegion) {
				if (_CurrentRegion != null) {
					_CurrentRegion.OnMouseLeave(new RegionEventArgs(_CurrentRegion, this.ToastPopup));
				}
				_CurrentRegion = hoveredRegion;
				if (_CurrentRegion != null) {
					_CurrentRegion.OnMouseEnter(new RegionEventArgs(_CurrentRegion, this.ToastPopup));
				}
			}


			if (_CurrentRegion != null) {
				// Example: a region with Left 10 and Top 5, with the pointer at (25, 12), receives
				// (15, 7).
				_CurrentRegion.OnMouseMove(new RegionMouseEventArgs(_CurrentRegion, this.ToastPopup, e.Button, e.X - _CurrentRegion.Region.Left, e.Y - _CurrentRegion.Region.Top));
			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave (e);
			if (_CurrentRegion != null) {
				_CurrentRegion.OnMouseLeave(new RegionEventArgs(_CurrentRegion, this.ToastPopup));
				// Clearing the region makes the next move fire enter again.
				_CurrentRegion = null;
			}
		}

		protected internal override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);

			// Down is not hit-tested here; it relies on the region tracked by the last mouse move.
			if (_CurrentRegion != null) {
				_CurrentRegion.OnMouseDown(new RegionMouseEventArgs(_CurrentRegion, this.ToastPopup, e.Button, e.X - _CurrentRegion.Region.Left, e.Y - _CurrentRegion.Region.Top));
			}
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);

			if (_CurrentRegion != null) {
				_CurrentRegion.OnMouseUp(new RegionMouseEventArgs(_CurrentRegion, this.ToastPopup, e.Button, e.X - _CurrentRegion.Region.Left, e.Y - _CurrentRegion.Region.Top));
			}
		}

		public ClickableRegionCollection Regions {
			get {
				return _Regions;
			}
		}

	}
}
