using System;
using System.Collections;
using LORVITRA.Collections.Filters;

namespace LORVITRA.Collections
{
	/// <summary>
	/// Contains useful helper methodss for manipulating <see cref="ICollection" /> implementers.
	/// </summary>
	public class CollectionUtils
	{
		#region Sort methods

		/// <summary>
		/// Sorts the enumerable using the specified comparer.
		/// </summary>
		/// <param name="comparer">Comparer to sort the collection with.</param>
		/// <param name="enumerator">Collection to sort.</param>
		/// <returns>Sorted list of <see cref="object" />s.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="comparer" /> is null.</para>
		/// <para> -or- </para>
		/// <para><paramref name="enumerator" /> is null.</para>
		/// </exception>
		public static object[] Sort(IComparer comparer, IEnumerator enumerator)
		{
			if(comparer == null) throw new ArgumentNullException("comparer");
			if(enumerator == null) throw new ArgumentNullException("enumerator");

			// The enumerator is consumed once from its current position. It is not reset first, so
			// items it has already passed are not included.
			ArrayList list = new ArrayList();
			while(enumerator.MoveNext()) list.Add(enumerator.Current);
			object[] values = new object[list.Count];
			// The items are copied into a fresh array, so sorting never changes the source
			// collection's order.
			list.CopyTo(values);
			// The comparer's exceptions propagate; for example, Comparer.Default throws when items
			// are neither IComparable nor of one comparable type.
			Array.Sort(values, comparer);
			return values;
		}

		/// <summary>
		/// Sorts the enumerable, as defined in the Sort method.
		/// </summary>
		/// <param name="enumerator">Enumerator.</param>
		/// <returns>Sorted list of <see cref="Object" />s.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="enumerator" /> is null.</exception>
		public static object[] Sort(IEnumerator enumerator)
		{
			if(enumerator == null) throw new ArgumentNullException("enumerator");
			// Comparer.Default uses the culture of the calling thread when it compares.
			return Sort(Comparer.Default, enumerator);
		}

		/// <summary>
		/// Sorts the enumerable using the specified comparer.
		/// </summary>
		/// <param name="comparer">Comparer to sort the collection with.</param>
		/// <param name="collection">Collection to sort.</param>
		/// <returns>Sorted list of <see cref="object" />s.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="comparer" /> is null.</para>
		/// <para> -or- </para>
		/// <para><paramref name="collection" /> is null.</para>
		/// </exception>
		public static object[] Sort(IComparer comparer, IEnumerable collection)
		{
			if(comparer == null) throw new ArgumentNullException("comparer");
			if(collection == null) throw new ArgumentNullException("collection");
			// A new enumerator is taken from the collection, so sorting starts from the first
			// element.
			return Sort(comparer, collection.GetEnumerator());
		}

		/// <summary>
		/// Sorts the enumerable, as defined in the Sort method.
		/// </summary>
		/// <param name="collection">Collection to sort.</param>
		/// <returns>Sorted list of <see cref="object" />s.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="collection" /> is null.</exception>
		public static object[] Sort(IEnumerable collection)
		{
			if(collection == null) throw new ArgumentNullException("collection");
			return Sort(Comparer.Default, collection.GetEnumerator());
		}
		#endregion

		#region Filter methods

		/// <summary>
		/// Filters the enumerator with the specified filter.
		/// <seealso cref="IFilter" />
		/// </summary>
		/// <param name="enumerator">The enumerator to filter.</param>
		/// <param name="filter">The filter to apply.</param>
		/// <returns>An enumerable.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="enumerator" /> is null.</para>
		/// <para> -or- </para>
		/// <para><paramref name="filter" /> is null.</para>
		/// </exception>
		public static IEnumerable Filter(IEnumerator enumerator, IFilter filter)
		{
			if(enumerator == null) throw new ArgumentNullException("enumerator");
			if(filter == null) throw new ArgumentNullException("filter");
			// The null checks here run eagerly, before the filter itself is applied.
			return CollectionFilter.Filter(enumerator, filter);
		}

		/// <summary>
		/// Filters the collection with the specified filter.
		/// <seealso cref="IFilter" />
		/// </summary>
		/// <param name="collection">The collection to filter.</param>
		/// <param name="filter">The filter to apply.</param>
		/// <returns>An enumerable.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="collection" /> is null.</para>
		/// <para> -or- </para>
		/// <para><paramref name="filter" /> is null.</para>
		/// </exception>
		public static IEnumerable Filter(IEnumerable collection, IFilter filter)
		{
			if(collection == null) throw new ArgumentNullException("collection");
			if(filter == null) throw new ArgumentNullException("filter");
			return CollectionFilter.Filter(collection, filter);
		}
		#endregion
	}

	/// <summary>
	/// Determines which member of the key value pair should be wrapped.
	/// </summary>
	public enum DictionaryEntryEnumeratorWrapperMember
	{
		/// <summary>
		/// Wrap the key.
		/// </summary>
		Key,
		/// <summary>
		/// Wrap the value.
		/// </summary>
		Value
	}

	/// <summary>
	/// Wraps a dictionary enumerator and exposes either the keys or the values.
	/// </summary>
	public class DictionaryEntryEnumeratorWrapper : IEnumerator
	{
		private IDictionaryEnumerator _InnerEnumerator;
		private DictionaryEntryEnumeratorWrapperMember _Member;
		

		/// <summary>
		/// Creates the wrapper around the specified dictionary enumerator.
		/// </summary>
		/// <param name="innerEnumerator">The dictionary enumerator to wrap.</param>
		/// <param name="member">Determines whether keys or values are returned.</param>
		public DictionaryEntryEnumeratorWrapper(IDictionaryEnumerator innerEnumerator, DictionaryEntryEnumeratorWrapperMember member)
		{
			if(innerEnumerator == null) throw new ArgumentNullException("innerEnumerator");
			_InnerEnumerator = innerEnumerator;
			_Member = member;
		}

		/// <summary>
		/// Resets the enumerator to its initialize position.
		/// </summary>
		public void Reset() { _InnerEnumerator.Reset(); }

		/// <summary>
		/// Gets the current key/value from the key/value pair.
		/// </summary>
		public object Current
		{
			get {
				// Current reads the inner enumerator's Key or Value, so it is only valid after
				// MoveNext returns true, as the inner enumerator requires.
				switch(_Member)
				{
					case DictionaryEntryEnumeratorWrapperMember.Key:   return _InnerEnumerator.Key;
					case DictionaryEntryEnumeratorWrapperMember.Value: return _InnerEnumerator.Value;
					// This branch is reached only when the member value is outside the two defined
					// enum values.
					default: throw new InvalidOperationException("DictionaryEntryEnumeratorWrapper.Current internal failure");
				}
			}
		}

		/// <summary>
		/// Used to move the cursor within the enumerator.
		/// </summary>
		public bool MoveNext() { return _InnerEnumerator.MoveNext(); }

	}



	/// <summary>
	/// This exposes a single enumerator as an enumerable. Every GetEnumerator call returns the same
	/// instance, so the items can be enumerated only once unless the enumerator is reset.
	/// </summary>
	internal class EnumeratorWrapper : IEnumerable
	{
		private IEnumerator _Enumerator;

		public EnumeratorWrapper(IEnumerator enumerator)
		{
			// A null enumerator is not rejected here.
			_Enumerator = enumerator;
		}

		public IEnumerator GetEnumerator() { return _Enumerator; }
	}
}
