/*
 * Runs the toast popup on the real message loop. Each test shows a popup, pumps
 * Application.DoEvents and finds the window among the open forms by its name. The tests check
 * where the window sits when fully open, that Timeout fires once and the window is then gone, that
 * a second Close adds no close, and how a region-based control routes pointer moves to its
 * clickable regions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LORVITRA.UI;
using Xunit;

namespace LORVITRA.Tests
{
	public class ToastPopupTests
	{
		static Form FindPopupForm()
		{
			// Returns null when no form with that name is open, which the tests use to show the
			// popup has closed.
			return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "ToastPopupForm");
		}

		[Theory]
		[InlineData(ToastPopupStyle.MSNMessenger)]
		[InlineData(ToastPopupStyle.Outlook2003)]
		public void PopupOpensAtTheBottomRightThenClosesByItself(ToastPopupStyle style)
		{
			BaseToastPopupControl content = new BaseToastPopupControl { Size = new Size(200, 80) };
			ToastPopup popup = new ToastPopup { Control = content, Style = style, Duration = 1 };
			int timeouts = 0;
			popup.Timeout += delegate { timeouts++; };
			popup.Show();

			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Rectangle opened = Rectangle.Empty;
			Stopwatch clock = Stopwatch.StartNew();
			// Pumps messages until the Timeout handler runs, capped at 20 seconds so a popup that
			// never times out fails the assertions.
			while (timeouts == 0 && clock.ElapsedMilliseconds < 20000)
			{
				Application.DoEvents();
				Form form = FindPopupForm();
				// Only frames at the content's full height of 80 are kept, so opened ends as the
				// last bounds seen while fully open.
				if (form != null && form.Height == 80)
					opened = form.Bounds;
				Thread.Sleep(5);
			}
			Application.DoEvents();

			Assert.Equal(new Size(200, 80), opened.Size);
			Assert.Equal(area.Right, opened.Right);
			// Mono gives a window of no height 2 pixels, so the popup starts that much lower
			Assert.InRange(opened.Bottom, area.Bottom, area.Bottom + 2);
			Assert.Equal(1, timeouts);
			Assert.Null(FindPopupForm());
		}

		[Fact]
		public void ClosingTwiceClosesOnce()
		{
			ToastPopup popup = new ToastPopup { Control = new BaseToastPopupControl(), Duration = 0 };
			popup.Show();
			Application.DoEvents();
			Form form = FindPopupForm();
			int closed = 0;
			// The handler is attached after Show, so it counts only closes caused by the two Close
			// calls below.
			form.Closed += delegate { closed++; };
			popup.Close();
			popup.Close();
			Application.DoEvents();
			Assert.Equal(1, closed);
			Assert.Null(FindPopupForm());
		}

		class PointedRegionControl : RegionBasedToastPopupControl
		{
			/// <summary>
			/// Calling the protected handlers directly feeds pointer positions without a real
			/// mouse.
			/// </summary>
			public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
			public void PointerLeaves() { OnMouseLeave(EventArgs.Empty); }
		}

		[Fact]
		public void RegionsRaiseEnterMoveAndLeave()
		{
			PointedRegionControl control = new PointedRegionControl();
			// disabled also covers (30,20) but must never report, and the expected events show
			// first taking the point where it overlaps second.
			ClickableRegion disabled = new ClickableRegion(new Rectangle(0, 0, 50, 50)) { Enabled = false };
			ClickableRegion first = new ClickableRegion(new Rectangle(10, 5, 30, 30));
			ClickableRegion second = new ClickableRegion(new Rectangle(0, 0, 100, 100));
			control.Regions.Add(disabled);
			control.Regions.Add(first);
			control.Regions.Add(second);
			List<string> events = new List<string>();
			foreach (ClickableRegion region in new[] { disabled, first, second })
			{
				string name = region == disabled ? "disabled" : region == first ? "first" : "second";
				region.MouseEnter += delegate { events.Add("enter " + name); };
				region.MouseLeave += delegate { events.Add("leave " + name); };
				// Coordinates are relative to the region: (30,20) inside first, which starts at
				// (10,5), arrives as 20,15.
				region.MouseMove += delegate(object sender, RegionMouseEventArgs e) { events.Add("move " + name + " " + e.X + "," + e.Y); };
			}

			control.MoveTo(30, 20);
			control.MoveTo(31, 20);
			// (80,80) lies outside first, which ends at (40,35), so first gets leave before second
			// gets enter.
			control.MoveTo(80, 80);
			control.PointerLeaves();

			Assert.Equal(new[] { "enter first", "move first 20,15", "move first 21,15", "leave first", "enter second", "move second 80,80", "leave second" }, events);
		}
	}
}
