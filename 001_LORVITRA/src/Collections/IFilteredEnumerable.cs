using System;
using System.Collections;

namespace LORVITRA.Collections
{
	/// <summary>
	///	Collection that can be enumerated through a filter.
	/// </summary>
	public interface IFilteredEnumerable
	{
		/// <summary>
		///	Create enumerable filtered collection using specified filter.
		/// </summary>
		IEnumerable Filter(IFilter filter);
	}
}
