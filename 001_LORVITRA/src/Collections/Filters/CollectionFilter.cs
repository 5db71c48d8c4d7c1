using System;
using System.Collections;

#pragma warning disable 1591

namespace LORVITRA.Collections.Filters
{
	/// <summary>
	///	Collection filter.
	/// </summary>
	public abstract class CollectionFilter : IFilter
	{
		/// <summary>
		///	Constructor.
		/// </summary>
		protected CollectionFilter()
		{
		}

		/// <summary>
		///	Apply collection filter to an enumerator.
		/// </summary>
		public static IEnumerable Filter(IEnumerator enumerator, IFilter filter)
		{
			// Check argument(s)
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");
			if (filter == null)
				throw new ArgumentNullException("filter");

			// Create and return wrapper
			return new EnumeratorWrapper(new CollectionFilterEnumerator(enumerator, filter));
		}

		/// <summary>
		///	Apply collection filter to an enumerable collection.
		/// </summary>
		public static IEnumerable Filter(IEnumerable collection, IFilter filter)
		{
			// Check argument(s)
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (filter == null)
				throw new ArgumentNullException("filter");

			// Create and return wrapper
			return Filter(collection.GetEnumerator(), filter);
		}

		/// <summary>
		///	When overridden, returns truth of specified match.
		/// </summary>
		public abstract bool Match(object value);

		/// <summary>
		///	Collection filter enumerator.
		/// </summary>
		protected class CollectionFilterEnumerator : IEnumerator
		{
			private IEnumerator	_Enumerator;
			private IFilter		_Filter;

			public CollectionFilterEnumerator(IEnumerator enumerator, IFilter filter)
			{
				// The source enumerator is not advanced here, so filtering starts only on the
				// first MoveNext.
				_Enumerator = enumerator;
				_Filter = filter;
			}

			/// <summary>
			///	Reset enumerator.
			/// </summary>
			public void Reset()
			{
				// Reset only rewinds the wrapped enumerator; many source enumerators throw
				// NotSupportedException here.
				_Enumerator.Reset();
			}

			/// <summary>
			///	Get current.
			/// </summary>
			public object Current
			{
				get
				{
					// Valid only after MoveNext returned true; before that or after the end,
					// behaviour is whatever the wrapped enumerator does.
					return _Enumerator.Current;
				}
			}

			/// <summary>
			///	Move enumerator to next item in collection.
			/// </summary>
			public bool MoveNext()
			{
				// Stays false when the source runs out, so an empty source or one with no matching
				// item ends enumeration at once.
				bool more = false;

				// Move to next item
				while (_Enumerator.MoveNext())
				{
					// Apply filter
					if (_Filter.Match(_Enumerator.Current))
					{
						more = true;
						break;
					}
				}

				return more;
			}
		}
	}

	/// <summary>
	///	And filter (AND logic to apply multiple filters).
	/// </summary>
	public class AndFilter : CollectionFilter
	{
		private IFilter[]	_Filters;

		public AndFilter(params IFilter[] filters) : base()
		{
			// Check argument(s)
			if (filters == null)
				throw new ArgumentNullException("filters");
			// A single filter would make the AND pointless, so at least two are required.
			if (filters.Length < 2)
				throw new ArgumentException("Too few filters specified, AndFilter requires at least two");
			// Every element is checked up front so Match never meets a null filter.
			foreach (IFilter filter in filters)
			{
				if (filter == null)
					throw new ArgumentNullException("filters[]");
			}

			// The caller's array is kept, not copied; changing it afterwards changes what this
			// filter matches.
			_Filters = filters;
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Loop over filters
			foreach (IFilter filter in _Filters)
			{
				// Execute filter
				if (!filter.Match(value))
					return false;
			}

			// Values match
			return true;
		}
	}

	/// <summary>
	///	Comparer filter.
	/// </summary>
	public abstract class ComparerFilter : CollectionFilter
	{
		private IComparer	_Comparer;

		/// <summary>
		///	Constructor.
		/// </summary>
		protected ComparerFilter(IComparer comparer) : base()
		{
			// Check argument(s)
			if (comparer == null)
				throw new ArgumentNullException("comparer");

			// The comparer is stored once and shared by every Match call of the subclass.
			_Comparer = comparer;
		}

		/// <summary>
		///	Get comparer.
		/// </summary>
		protected IComparer Comparer
		{
			get
			{
				return _Comparer;
			}
		}
	}

	/// <summary>
	///	Delegate filter, it uses a delegate to get matching confirmation of a value.
	/// </summary>
	public class DelegateFilter : CollectionFilter
	{
		private FilterDelegate	_Delegate;

		/// <summary>
		///	Constructor.
		/// </summary>
		public DelegateFilter(FilterDelegate filterDelegate)
		{
			// Check argument(s)
			if (filterDelegate == null)
				throw new ArgumentNullException("filterDelegate");

			_Delegate = filterDelegate;
		}

		/// <summary>
		///	Returns true if specified value matches criteria.
		/// </summary>
		public override bool Match(object value)
		{
			// The delegate receives this by reference and must set it to true to accept the value;
			// leaving it alone rejects the value.
			bool match = false;

			// Invoke delegate
			_Delegate(value, ref match);

			return match;
		}
	}

	/// <summary>
	///	Equality filter.
	/// </summary>
	public class EqualFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public EqualFilter(IComparer comparer, object value) : base(comparer)
		{
			// Unlike the other comparison filters, a null value is accepted here, so it can match
			// null items if the comparer allows it.
			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public EqualFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) == 0;
		}
	}

	/// <summary>
	///	Greater than filter.
	/// </summary>
	public class GreaterThanFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public GreaterThanFilter(IComparer comparer, object value) : base(comparer)
		{
			// Check argument(s)
			if (value == null)
				throw new ArgumentNullException("value");

			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public GreaterThanFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) > 0;
		}
	}

	/// <summary>
	///	Equal to or greater than filter.
	/// </summary>
	public class GreaterThanOrEqualFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public GreaterThanOrEqualFilter(IComparer comparer, object value) : base(comparer)
		{
			// Check argument(s)
			if (value == null)
				throw new ArgumentNullException("value");

			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public GreaterThanOrEqualFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) >= 0;
		}
	}

	/// <summary>
	///	Inequality filter.
	/// </summary>
	public class InequalFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public InequalFilter(IComparer comparer, object value) : base(comparer)
		{
			// Check argument(s)
			if (value == null)
				throw new ArgumentNullException("value");

			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public InequalFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) != 0;
		}
	}

	/// <summary>
	///	Filter to test inheritance.
	/// </summary>
	public class InheritsFromFilter : CollectionFilter
	{
		private Type	_Type;

		/// <summary>
		///	Constructor.
		/// </summary>
		public InheritsFromFilter(Type type) : base()
		{
			// Check argument(s)
			if (type == null)
				throw new ArgumentNullException("type");

			_Type = type;
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Check inheritance
			if (value == null)
				return false;
			return _Type.IsAssignableFrom(value.GetType());
		}
	}

	/// <summary>
	///	Less than filter.
	/// </summary>
	public class LessThanFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public LessThanFilter(IComparer comparer, object value) : base(comparer)
		{
			// Check argument(s)
			if (value == null)
				throw new ArgumentNullException("value");

			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public LessThanFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) < 0;
		}
	}

	/// <summary>
	///	Equal to or less than filter.
	/// </summary>
	public class LessThanOrEqualFilter : ComparerFilter
	{
		private object	_Value;

		/// <summary>
		///	Constructor.
		/// </summary>
		public LessThanOrEqualFilter(IComparer comparer, object value) : base(comparer)
		{
			// Check argument(s)
			if (value == null)
				throw new ArgumentNullException("value");

			_Value = value;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public LessThanOrEqualFilter(object value) : this(System.Collections.Comparer.Default, value)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return Comparer.Compare(value, _Value) <= 0;
		}
	}

	/// <summary>
	///	Not null filter.
	/// </summary>
	public class NonNullFilter : CollectionFilter
	{
		/// <summary>
		///	Constructor.
		/// </summary>
		public NonNullFilter() : base()
		{
		}

		/// <summary>
		///	Compare specified object instance with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return value != null;
		}
	}

	/// <summary>
	///	Null filter.
	/// </summary>
	public class NullFilter : CollectionFilter
	{
		/// <summary>
		///	Constructor.
		/// </summary>
		public NullFilter() : base()
		{
		}

		/// <summary>
		///	Compare specified object instance with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return value == null;
		}
	}

	/// <summary>
	///	Or filter (OR logic to apply multiple filters).
	/// </summary>
	public class OrFilter : CollectionFilter
	{
		private IFilter[]	_Filters;

		public OrFilter(params IFilter[] filters) : base()
		{
			// Check argument(s)
			if (filters == null)
				throw new ArgumentNullException("filters");
			// A single filter would make the OR pointless, so at least two are required.
			if (filters.Length < 2)
				throw new ArgumentException("Too few filters specified, OrFilter requires at least two");
			foreach (IFilter filter in filters)
			{
				if (filter == null)
					throw new ArgumentNullException("filters[]");
			}

			// The caller's array is kept, not copied; changing it afterwards changes what this
			// filter matches.
			_Filters = filters;
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Loop over filters
			foreach (IFilter filter in _Filters)
			{
				// Execute filter
				if (filter.Match(value))
					return true;
			}

			// No match at all
			return false;
		}
	}

	/// <summary>
	///	Range filter.
	/// </summary>
	public class RangeFilter : ComparerFilter
	{
		private object	_ValueFrom;
		private object	_ValueTo;
		/// <summary>
		/// Each bound may be inclusive or exclusive; from 1 to 5 with only the upper bound
		/// exclusive matches 1, 2, 3 and 4.
		/// </summary>
		private bool	_InclusiveFrom;
		private bool	_InclusiveTo;

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(IComparer comparer, object valueFrom, object valueTo, bool inclusiveFrom, bool inclusiveTo) : base(comparer)
		{
			// Check argument(s)
			if (valueFrom == null)
				throw new ArgumentNullException("valueFrom");
			if (valueTo == null)
				throw new ArgumentNullException("valueTo");

			// The bounds are not checked against each other; when valueFrom is above valueTo,
			// nothing can match.
			_ValueFrom = valueFrom;
			_ValueTo = valueTo;

			_InclusiveFrom = inclusiveFrom;
			_InclusiveTo = inclusiveTo;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(IComparer comparer, object valueFrom, object valueTo, bool inclusive) : this(comparer, valueFrom, valueTo, inclusive, inclusive)
		{
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(IComparer comparer, object valueFrom, object valueTo) : this(comparer, valueFrom, valueTo, true, true)
		{
 		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(object valueFrom, object valueTo, bool inclusiveFrom, bool inclusiveTo) : this(System.Collections.Comparer.Default, valueFrom, valueTo, inclusiveFrom, inclusiveTo)
		{
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(object valueFrom, object valueTo, bool inclusive) : this(System.Collections.Comparer.Default, valueFrom, valueTo, inclusive, inclusive)
		{
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public RangeFilter(object valueFrom, object valueTo) : this(System.Collections.Comparer.Default, valueFrom, valueTo, true, true)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			bool geFrom;
			bool leTo;

			// Compare from
			if (_InclusiveFrom)
				geFrom = (Comparer.Compare(value, _ValueFrom) >= 0);
			else
				geFrom = (Comparer.Compare(value, _ValueFrom) > 0);

			// Compare to
			if (geFrom)
			{
				if (_InclusiveTo)
					leTo = (Comparer.Compare(value, _ValueTo) <= 0);
				else
					leTo = (Comparer.Compare(value, _ValueTo) < 0);
			}
			else
				leTo = false;
			
			// Match if both match
			return geFrom && leTo;
		}
	}

	/// <summary>
	///	Regex filter.
	/// </summary>
	public class RegexFilter : CollectionFilter
	{
		private System.Text.RegularExpressions.Regex	_Regex;

		/// <summary>
		///	Constructor.
		/// </summary>
		public RegexFilter(System.Text.RegularExpressions.Regex regex) : base()
		{
			// Check argument(s)
			if (regex == null)
				throw new ArgumentNullException("regex");

			_Regex = regex;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		/// <param name="pattern">Pattern for regular expression.</param>
		public RegexFilter(string pattern) : base()
		{
			// Check argument(s)
			if (pattern == null || pattern.Length == 0)
				throw new ArgumentNullException("pattern");

			_Regex = new System.Text.RegularExpressions.Regex(pattern);
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		/// <param name="pattern">Pattern for regular expression.</param>
		/// <param name="options">Options for regular expression.</param>
		public RegexFilter(string pattern, System.Text.RegularExpressions.RegexOptions options) : base()
		{
			// Check argument(s)
			if (pattern == null || pattern.Length == 0)
				throw new ArgumentNullException("pattern");

			_Regex = new System.Text.RegularExpressions.Regex(pattern, options);
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Match string representation
			if (value == null)
				return false;
			// Non-string items are matched through ToString, so the result depends on each type's
			// string form; 42 is matched as "42".
			return _Regex.Match(value.ToString()).Success;
		}
	}

	/// <summary>
	///	Set filter.
	/// </summary>
	public class SetFilter : CollectionFilter
	{
		private Set	_Set;

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(Set set) : base()
		{
			// Check argument(s)
			if (set == null)
				throw new ArgumentNullException("set");

			_Set = set;
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(params object[] values) : base()
		{
			// Check argument(s)
			if (values == null || values.Length == 0)
				throw new ArgumentNullException("values");
			// Null values are rejected so the set never has to hold or compare null.
			foreach (object value in values)
			{
				if (value == null)
					throw new ArgumentNullException("values[]");
			}

			// Create set
			_Set = new Set(values);
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(IComparer comparer, params object[] values) : base()
		{
			// Check argument(s)
			if (comparer == null)
				throw new ArgumentNullException("comparer");
			if (values == null || values.Length == 0)
				throw new ArgumentNullException("values");
			// Null values are rejected so the set never has to hold or compare null.
			foreach (object value in values)
			{
				if (value == null)
					throw new ArgumentNullException("values[]");
			}

			// Create set
			_Set = new Set(comparer, values);
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(IComparer comparer, System.Collections.IEnumerator enumerator) : base()
		{
			// Check argument(s)
			if (comparer == null)
				throw new ArgumentNullException("comparer");
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");

			// Create set
			_Set = new Set(comparer);

			// Add elements from enumerator
			while (enumerator.MoveNext())
				_Set.Add(enumerator.Current);
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(System.Collections.IEnumerator enumerator) : this(System.Collections.Comparer.Default, enumerator)
		{
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(IComparer comparer, System.Collections.IEnumerable enumerable) : base()
		{
			// Check argument(s)
			if (comparer == null)
				throw new ArgumentNullException("comparer");
			if (enumerable == null)
				throw new ArgumentNullException("enumerable");

			// Create set
			_Set = new Set(comparer);

			// Add elements from enumerator
			foreach (object value in enumerable)
				_Set.Add(value);
		}

		/// <summary>
		///	Constructor.
		/// </summary>
		public SetFilter(System.Collections.IEnumerable enumerable) : this(System.Collections.Comparer.Default, enumerable)
		{
		}

		/// <summary>
		///	Compare specified value with set.
		/// </summary>
		public override bool Match(object value)
		{
			// Compare with set
			return _Set.Contains(value);
		}
	}
}
