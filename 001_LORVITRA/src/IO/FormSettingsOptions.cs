using System;

namespace LORVITRA.IO
{
	/// <summary>
	/// What FormSettings saves and puts back on a form.
	/// </summary>
	[Flags]
	public enum FormSettingsOptions
	{
		None = 0,
		Position = 1,
		Size = 2,
		PositionAndSize = Position | Size,
		WindowState = 4,
		PositionSizeAndWindowState = Position | Size | WindowState
	}
}
