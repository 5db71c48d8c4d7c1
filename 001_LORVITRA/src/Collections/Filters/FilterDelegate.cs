using System;

namespace LORVITRA.Collections.Filters
{
	/// <summary>
	///	Delegate used by DelegateFilter: sets match to true to accept the value.
	/// </summary>
	public delegate void FilterDelegate(object value, ref bool match);
}
