using System;

namespace LORVITRA.Collections
{
	/// <summary>
	///	Filter deciding which values of a collection are kept.
	/// </summary>
	public interface IFilter
	{
		/// <summary>
		///	Returns true if specified value matches the filter.
		/// </summary>
		bool Match(object value);
	}
}
