/*
 * Models a set of objects that can also stand for its own complement. A Hashtable stores each
 * member as both key and value, and a flag says whether those keys are the members or the only
 * values left out. Membership, Add and Remove XOR their table lookup with that flag. Count,
 * enumeration, copying and listing throw on a complement, since it has no finite list of members.
 * Add, Remove and Clear change this instance and raise Changed, while Intersect, Union,
 * Difference, ExclusiveOr, Complement and the operators return new sets built through
 * CreateEmptySet and Clone, so results keep this set's comparer pair and, if CreateEmptySet is
 * overridden, its type.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Diagnostics;

namespace LORVITRA.Collections
{
	/// <summary>
	/// Serialization goes through ISerializable: GetObjectData writes the four fields by name and
	/// the protected constructor reads them back.
	/// </summary>
	[Serializable]
	public class Set
		: ICollection, ICloneable, ISerializable, IFilteredEnumerable
	{
		#region FIELDS

		/// <summary>
		/// Each entry maps a value to itself, which lets Map return the stored instance. With the
		/// flag off the keys are the members; with it on they are the only values not in the set.
		/// </summary>
		private Hashtable _Values;
		/// <summary>
		/// When true the set holds everything except the keys of _Values, so a value is a member
		/// exactly when table lookup XOR this flag is true.
		/// </summary>
		private bool _IsComplement;
		/// <summary>
		/// Passed with the hash provider to every Hashtable this class creates; null means the
		/// keys' own Equals and GetHashCode. CreateEmptySet and CloneTo copy both to derived sets.
		/// </summary>
		private IComparer _Comparer;
		private IHashCodeProvider _HashCodeProvider;

		#endregion
		#region CONSTRUCTORS

		/// <summary>
		/// Reads the same four names GetObjectData writes; a null info throws before any field is
		/// read.
		/// </summary>
		protected Set(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			_IsComplement=info.GetBoolean("_IsComplement");
			_Comparer=(IComparer)info.GetValue("_Comparer", typeof(IComparer));
			_HashCodeProvider=(IHashCodeProvider)info.GetValue("_HashCodeProvider", typeof(IHashCodeProvider));

			_Values = new Hashtable(_HashCodeProvider, _Comparer);
			_Values=(Hashtable)info.GetValue("_Values", typeof(Hashtable));
		}

		public Set()
		{
			_HashCodeProvider=null;
			_Comparer=null;
			_Values = new Hashtable(_HashCodeProvider, _Comparer);
			_IsComplement=false;
		}

		/// <summary>
		/// The comparer and hash provider must agree: values the comparer calls equal must hash
		/// alike, or duplicates can slip into the table.
		/// </summary>
		public Set(IComparer comparer, IHashCodeProvider hashCodeProvider)
		{
			_HashCodeProvider=hashCodeProvider;
			_Comparer=comparer;
			_Values = new Hashtable(_HashCodeProvider, _Comparer);
			_IsComplement=false;
		}

		/// <summary>
		/// Each item goes through Add, so duplicates collapse (new Set(1, 2, 2) has two members)
		/// and a null item throws ArgumentNullException.
		/// </summary>
		public Set(params object[] values)
			: this()
		{
			if (values == null)
				throw new ArgumentNullException("values");

			foreach (object v in values)
				Add(v);
		}

		public Set(IComparer comparer, IHashCodeProvider hashCodeProvider, params object[] values)
			: this(comparer, hashCodeProvider)
		{
			if (values == null)
				throw new ArgumentNullException("values");

			foreach (object v in values)
				Add(v);
		}

		/// <summary>
		/// Enumerates the collection and adds each item to a set with default equality; the
		/// overload below takes a comparer pair instead.
		/// </summary>
		public static Set From(ICollection collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			return From(collection.GetEnumerator());
		}

		public static Set From(IComparer comparer, IHashCodeProvider hashCodeProvider, ICollection collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			return From(comparer, hashCodeProvider, collection.GetEnumerator());
		}

		/// <summary>
		/// Reads from the enumerator's current position without resetting it, so a partly consumed
		/// enumerator contributes only its remaining items.
		/// </summary>
		public static Set From(IEnumerator enumerator)
		{
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");

			Set tRet=new Set();

			while (enumerator.MoveNext())
				tRet.Add(enumerator.Current);

			return tRet;
		}

		public static Set From(IComparer comparer, IHashCodeProvider hashCodeProvider, IEnumerator enumerator)
		{
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");

			Set tRet=new Set(comparer, hashCodeProvider);

			while (enumerator.MoveNext())
				tRet.Add(enumerator.Current);
			
			return tRet;
		}

		/// <summary>
		/// Strings differing only in case count as one member. Add keeps the first spelling, so
		/// CreateCaseInsensitive("Abc", "ABC") stores only "Abc".
		/// </summary>
		public static Set CreateCaseInsensitive()
		{
			return new Set(CaseInsensitiveComparer.Default, CaseInsensitiveHashCodeProvider.Default);
		}

		public static Set CreateCaseInsensitive(params object[] values)
		{
			return new Set(CaseInsensitiveComparer.Default, CaseInsensitiveHashCodeProvider.Default, values);
		}

		#endregion CONSTRUCTORS
		#region ICollection IMPLEMENTATION

		public bool IsSynchronized { get { return _Values.IsSynchronized; } }

		/// <summary>
		/// The index may range from the lower bound to one past the upper bound, and every value
		/// must fit. For a 0-based array of length 5 and 3 values, index 2 fills 2..4, while index
		/// 3 fails because 3+3-1 = 5 exceeds 4.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			if (index<array.GetLowerBound(0) || index>array.GetUpperBound(0)+1)
				throw new ArgumentOutOfRangeException("index");
			if (index+_Values.Count-1>array.GetUpperBound(0))
				throw new ArgumentOutOfRangeException("index");
			// The range checks run first, so a bad index on a complemented set reports the range
			// error rather than this one.
			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotCopyComplementedSetToArray"));

			_Values.Keys.CopyTo(array, index);
		}

		public object SyncRoot { get { return _Values.SyncRoot; } }

		#endregion ICOLLECTION_IMPLEMENTATION
		#region IENUMERABLE IMPLEMENTATION

		/// <summary>
		/// The enumerator walks the table keys in table order. A complement would have to list
		/// everything outside the table, so it throws instead.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetEnumeratorForComplementedSet"));

			return new SetEnumerator(this);
		}

		#endregion IENUMERABLE_IMPLEMENTATION
		#region EVENTS

		/// <summary>
		/// Backing delegate for Changed; OnChanged reads it without the lock the accessors take.
		/// </summary>
		private event EventHandler OnChangedE;

		/// <summary>
		/// Synchronized accessors lock the instance while a handler is added or removed.
		/// </summary>
		public event EventHandler Changed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { OnChangedE+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { OnChangedE-=value; }
		}

		#endregion EVENTS
		#region INTERNAL_METHODS

		/// <summary>
		/// Chooses a case from the two flags. For both plain sets it keeps this set's keys that
		/// otherSet contains. For a plain and a complemented set it computes A minus B's
		/// exclusions, and for two complements it computes not(A union B). When only this set is
		/// complemented it swaps operands and passes the result through MapTo(this).
		/// </summary>
		private Set InternalIntersection(Set otherSet)
		{
			Set intersection=null;

			if (!_IsComplement && !otherSet._IsComplement)
			{
				intersection=CreateEmptySet();

				foreach (DictionaryEntry e in _Values)
				{
					if (otherSet.Contains(e.Key) && !intersection._Values.ContainsKey(e.Key))
						intersection._Values.Add(e.Key, e.Key);
				}
			}
			else if (!_IsComplement && otherSet._IsComplement)
			{
				// A and not B: cloning A and dropping B's excluded values gives {1,2,3} and not{2}
				// = {1,3}.
				intersection=Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					intersection._Values.Remove(e.Key);
				}
			}
			else if (_IsComplement && otherSet._IsComplement)
			{
				// Both are complements, so the clone keeps its flag and its exclusions grow by
				// otherSet's: not{1} and not{2} = not{1,2}.
				intersection=Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					if (!intersection._Values.ContainsKey(e.Key))
						intersection._Values.Add(e.Key, e.Key);
				}
			}
			else
				intersection=otherSet.InternalIntersection(this).MapTo(this);

			return intersection;
		}

		/// <summary>
		/// With equal flags, not A XOR not B equals A XOR B, so the result is the plain symmetric
		/// difference of the two tables. With different flags the same table difference is flagged
		/// as a complement: {1,2} XOR not{2,3} is everything except 1 and 3.
		/// </summary>
		private Set InternalExclusiveOr(Set otherSet)
		{
			Set exclusiveOr=null;

			if (_IsComplement==otherSet._IsComplement)
			{
				exclusiveOr=CreateEmptySet();

				foreach (DictionaryEntry e in _Values)
				{
					if (!otherSet._Values.Contains(e.Key) && !exclusiveOr._Values.ContainsKey(e.Key))
						exclusiveOr._Values.Add(e.Key, e.Key);
				}

				foreach (DictionaryEntry e in otherSet._Values)
				{
					if (!_Values.ContainsKey(e.Key) && !exclusiveOr._Values.ContainsKey(e.Key))
						exclusiveOr._Values.Add(e.Key, e.Key);
				}
			}
			else
			{
				// The first loop reads a single table, so it cannot produce duplicate keys and
				// needs no ContainsKey guard.
				exclusiveOr=CreateEmptySet();

				foreach (DictionaryEntry e in _Values)
				{
					if (!otherSet._Values.ContainsKey(e.Key))
						exclusiveOr._Values.Add(e.Key, e.Key);
				}

				foreach (DictionaryEntry e in otherSet._Values)
				{
					if (!_Values.Contains(e.Key) && !exclusiveOr._Values.ContainsKey(e.Key))
						exclusiveOr._Values.Add(e.Key, e.Key);
				}

				exclusiveOr._IsComplement=true;
			}
			
			return exclusiveOr;
		}

		/// <summary>
		/// Union by flag case: plain sets merge their tables. A or not B is not(B minus A), two
		/// complements give not(A and B), and not A or B is not(A minus B). Example: {1,2} or
		/// not{2,3} = not{3}.
		/// </summary>
		private Set InternalUnion(Set otherSet)
		{
			Set union=null;

			if (!_IsComplement && !otherSet._IsComplement)
			{
				union=Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					if (!union._Values.ContainsKey(e.Key))
						union._Values.Add(e.Key, e.Key);
				}
			}
			else if (!_IsComplement && otherSet._IsComplement)
			{
				union=otherSet.Clone();

				foreach (DictionaryEntry e in _Values)
				{
					union._Values.Remove(e.Key);
				}

				union=union.MapTo(this);
			}
			else if (_IsComplement && otherSet._IsComplement)
			{
				// The clone keeps only exclusions shared by both sets, since a value is missing
				// from the union only when both sets lack it.
				union=otherSet.Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					if (!_Values.Contains(e.Key))
						union._Values.Remove(e.Key);
				}

				union=union.MapTo(this);
			}
			else if (_IsComplement && !otherSet._IsComplement)
			{
				union=Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					union._Values.Remove(e.Key);
				}
			}

			return union;
		}

		/// <summary>
		/// Difference by flag case. A minus not B is A and B: {1,2,3} minus not{2} = {2}. Not A
		/// minus not B is B minus A. Not A minus B is not(A union B): not{1} minus {2} = not{1,2}.
		/// </summary>
		private Set InternalDifference(Set otherSet)
		{
			Set difference=null;

			if (!_IsComplement && !otherSet._IsComplement)
			{
				difference=Clone();

				foreach (DictionaryEntry e in otherSet._Values)
				{
					difference._Values.Remove(e.Key);
				}
			}
			else if (!_IsComplement && otherSet._IsComplement)
			{
				difference=Clone();

				foreach (DictionaryEntry e in _Values)
				{
					if (!otherSet._Values.Contains(e.Key))
						difference._Values.Remove(e.Key);
				}
			}
			else if (_IsComplement && otherSet._IsComplement)
			{
				// Not A minus not B is B minus A, so the clone of otherSet drops its flag before
				// A's values are removed.
				difference=otherSet.Clone();
				difference._IsComplement=false;

				foreach (DictionaryEntry e in _Values)
				{
					difference._Values.Remove(e.Key);
				}

				difference=difference.MapTo(this);
			}
			else if (_IsComplement && !otherSet._IsComplement)
			{
				// Not A minus B excludes both tables' values, so the clone is flagged and A's
				// values are merged in.
				difference=otherSet.Clone();
				difference._IsComplement=true;

				foreach (DictionaryEntry e in _Values)
				{
					if (!difference._Values.ContainsKey(e.Key))
						difference._Values.Add(e.Key, e.Key);
				}

				difference=difference.MapTo(this);
			}

			return difference;
		}

		/// <summary>
		/// Flips the flag on a shallow clone, so the original is unchanged and a double complement
		/// equals the original.
		/// </summary>
		private Set InternalComplement()
		{
			Set complement=Clone();
			complement._IsComplement=!_IsComplement;
			return complement;
		}

		#endregion INTERNAL_METHODS
		#region VIRTUAL_METHODS

		/// <summary>
		/// Factory for every derived set in Clone, MapTo and the set operations. It passes this
		/// set's comparer pair; an override can return a subclass.
		/// </summary>
		protected virtual Set CreateEmptySet()
		{
			return new Set(_Comparer, _HashCodeProvider);
		}
		
		#endregion VIRTUAL_METHODS
		#region PROPERTIES

		/// <summary>
		/// Only a plain set has a finite member count; the table of a complement lists its
		/// exclusions.
		/// </summary>
		public int Count
		{
			get
			{
				if (_IsComplement)
					throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetCountFromComplementedSet"));

				return _Values.Count;
			}
		}

		public bool IsComplement { get { return _IsComplement; } }

		/// <summary>
		/// A complement is never empty here, because a finite exclusion table always leaves values
		/// outside it.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if (_IsComplement)
					return false;
				else
					return _Values.Count==0;
			}
		}

		#endregion PROPERTIES
		#region PUBLIC_METHODS

		/// <summary>
		/// Raises Changed synchronously on the caller's thread; Add, Remove and Clear call it after
		/// every change, even when nothing was added or removed.
		/// </summary>
		public virtual void OnChanged(EventArgs e)
		{
			if (OnChangedE!=null)
				OnChangedE(this, e);
		}

		public virtual void OnChanged()
		{
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// A non-Set argument becomes null through the as cast, and Equals(Set) then returns false.
		/// </summary>
		public override bool Equals(Object obj)
		{
			Set set=obj as Set;
			if (obj==null)
				return false;

			return Equals(set);
		}

		public override int GetHashCode()
		{
			// Mixes the flag and every stored key (hashed by the provider, as the table does) with
			// XOR, so the result does not depend on table order. Equals does not compare the
			// comparers, so neither does the hash.
			int hashCode=this._IsComplement.GetHashCode();

			foreach (DictionaryEntry entry in this._Values)
				hashCode ^= this._HashCodeProvider!=null ? this._HashCodeProvider.GetHashCode(entry.Key) : entry.Key.GetHashCode();

			return hashCode;
		}

		/// <summary>
		/// Empties the table and raises Changed. The flag is left as it is, so a complemented set
		/// becomes the set of all values.
		/// </summary>
		public void Clear()
		{
			_Values.Clear();
			OnChanged();
		}

		/// <summary>
		/// All items are checked for null before any change, so a null item leaves the set
		/// untouched. On a complement, adding a value means removing it from the exclusions.
		/// </summary>
		public virtual Set Add(params object[] values)
		{
			if (values==null)
				throw new ArgumentNullException("values");

			foreach (object value in values)
			{
				if (value==null)
					throw new ArgumentNullException("values[]");
			}

			foreach (object value in values)
			{
				if (_IsComplement)
					_Values.Remove(value);
				else
				{
					if (!_Values.ContainsKey(value))
						_Values.Add(value, value);
				}
			}

			OnChanged();
			return this;
		}

		/// <summary>
		/// A plain argument is merged key by key. A complemented argument goes through Union, and
		/// this set adopts the result's table and flag.
		/// </summary>
		public virtual Set Add(Set set)
		{
			if (set==null)
				throw new ArgumentNullException("set");

			if (!set._IsComplement)
			{
				foreach (DictionaryEntry e in set._Values)
				{
					if (_IsComplement)
						_Values.Remove(e.Key);
					else
					{
						if (!_Values.ContainsKey(e.Key))
							_Values.Add(e.Key, e.Key);
					}
				}
			}
			else
			{
				Set tRet=Union(set);

				_Values=tRet._Values;
				_IsComplement=tRet._IsComplement;
			}

			OnChanged();
			return this;
		}

		/// <summary>
		/// Mirror of Add: on a complement, removing a value adds it to the exclusions. All items
		/// are null-checked before any change.
		/// </summary>
		public virtual Set Remove(params object[] values)
		{
			if (values==null)
				throw new ArgumentNullException("values");

			foreach (object value in values)
			{
				if (value==null)
					throw new ArgumentNullException("values[]");
			}

			foreach (object value in values)
			{
				if (_IsComplement)
				{
					if (!_Values.ContainsKey(value))
						_Values.Add(value, value);
				}
				else
				{
					_Values.Remove(value);
				}
			}

			OnChanged();
			return this;
		}

		/// <summary>
		/// A complemented argument is handled through Difference, and this set adopts the resulting
		/// table and flag.
		/// </summary>
		public Set Remove(Set set)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			
			if (!set._IsComplement)
			{
				foreach (DictionaryEntry e in set._Values)
				{
					if (_IsComplement)
					{
						if (!_Values.ContainsKey(e.Key))
							_Values.Add(e.Key, e.Key);
					}
					else
					{
						_Values.Remove(e.Key);
					}
				}
			}
			else
			{
				Set tRet=Difference(set);

				_Values=tRet._Values;
				_IsComplement=tRet._IsComplement;
			}

			OnChanged();
			return this;
		}

		/// <summary>
		/// Builds a copy whose values are replaced by otherSet's stored instances where otherSet
		/// holds an equal key. For a case-insensitive S holding "Abc", {"ABC"}.MapTo(S) holds
		/// "Abc". The flag is copied after Add, so Add inserts into the new table instead of
		/// removing from it.
		/// </summary>
		public virtual Set MapTo(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			Set mapped=CreateEmptySet();

			object[] values=new object[this._Values.Count];
			if (this._Values.Count>0)
			{
				int i=0;
				foreach (DictionaryEntry e in this._Values)
					values[i++]=otherSet.Map(e.Key);
			}
			mapped.Add(values);

			mapped._IsComplement=this._IsComplement;
			return mapped;
		}

		/// <summary>
		/// Returns the stored instance equal to value under this set's comparer, or value itself.
		/// It ignores the flag.
		/// </summary>
		public virtual object Map(object value)
		{
			if (_Values.ContainsKey(value))
				return _Values[value];
			else
				return value;
		}

		/// <summary>
		/// Example: for not{2}, Contains(2) is true XOR true = false, and Contains(5) is false XOR
		/// true = true.
		/// </summary>
		public virtual bool Contains(object value)
		{
			if (value==null)
				throw new ArgumentNullException("value");

			return _Values.Contains(value) ^ _IsComplement;
		}

		public virtual bool Contains(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			// A complemented set is infinite, so only another complement can contain it. That
			// holds when each of this set's exclusions is also excluded from otherSet, since
			// otherSet's table lists the values it lacks.
			if (otherSet._IsComplement)
			{
				if (!_IsComplement)
					return false;

				foreach (DictionaryEntry e in _Values)
					if (!otherSet._Values.Contains(e.Key))
						return false;
			}
			else
			{
				// A plain otherSet is contained when each of its values passes this set's
				// flag-aware membership test.
				foreach (DictionaryEntry e in otherSet._Values)
					if (!(_Values.Contains(e.Key) ^ _IsComplement))
						return false;
			}

			return true;
		}

		/// <summary>
		/// The public set operations check for null and pass to the private case methods;
		/// overriding them does not change what the operators do, since the operators call the
		/// private methods directly.
		/// </summary>
		public virtual Set Intersect(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			return InternalIntersection(otherSet);
		}

		public virtual Set Union(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			return InternalUnion(otherSet);
		}

		public virtual Set ExclusiveOr(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			return InternalExclusiveOr(otherSet);
		}

		public virtual Set Difference(Set otherSet)
		{
			if (otherSet==null)
				throw new ArgumentNullException("otherSet");

			return InternalDifference(otherSet);
		}

		public virtual Set Complement()
		{
			return InternalComplement();
		}

		/// <summary>
		/// Values come out in hash table order, not sorted or in insertion order.
		/// </summary>
		public virtual object[] GetValues()
		{
			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetValuesFromComplementedSet"));

			object[] values=new object[_Values.Count];

			int i=0;
			foreach (DictionaryEntry e in _Values)
				values[i++]=e.Key;

			return values;
		}

		/// <summary>
		/// The filter is applied to the table's DictionaryEntry items, and only keys are returned.
		/// </summary>
		public virtual object[] GetFilteredValues(IFilter filter)
		{
			if (filter==null)
				throw new ArgumentNullException("filter");

			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetValuesFromComplementedSet"));

			ArrayList values=new ArrayList();
			foreach (DictionaryEntry e in LORVITRA.Collections.Filters.CollectionFilter.Filter(_Values, filter))
				values.Add(e.Key);

			object[] tRet=new object[values.Count];
			if (values.Count>0)
				values.CopyTo(tRet);

			return tRet;
		}

		/// <summary>
		/// Returns only the items in this set that fulfill the filter.
		/// </summary>
		public Set GetFilteredSet(IFilter filter)
		{
			// The result is built with new Set(), so it uses default equality and the base type,
			// not this set's comparer or CreateEmptySet.
			if (filter==null)
				throw new ArgumentNullException("filter");

			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetValuesFromComplementedSet"));

			Set tRet=new Set();
			foreach (object key in LORVITRA.Collections.Filters.CollectionFilter.Filter(_Values.Keys, filter))
				tRet.Add(key);

			return tRet;
		}

		public virtual bool Equals(Set otherSet)
		{
			//
			// If parameter is null return false.
			//
			if (Object.ReferenceEquals(otherSet, null))
				return false;

			//
			// Optimization for a common success case.
			//
			if (Object.ReferenceEquals(this, otherSet))
				return true;

			//
			// Check whether the sets' complement status are equal.
			//
			if (this._IsComplement!=otherSet._IsComplement)
				return false;

			//
			// When we are here both sets are either complemented or not complemented.
			// If they are both complemented, they can be tested equal by complementing them again.
			// Case: !setA == !setB -> setA == setB 
			//
			if (this._IsComplement)
			{
				Debug.Assert(otherSet._IsComplement);
				return Complement().Equals(otherSet.Complement());
			}
			else
			{
				//
				// When we are here both sets are not complemented.
				// If they are equal both sets should contain the same amount of values.
				//
				if (this._Values.Count!=otherSet._Values.Count)
					return false;

				//
				// If any value found, in the first set, which isn't in the second set,
				// then we can immediately return false.
				//
				foreach (DictionaryEntry e in this._Values)
					if (!otherSet._Values.ContainsKey(e.Key))
						return false;

				//
				// If any value found, in the second set, which isn't in the first set,
				// then we can immediately return false.
				//
				foreach (DictionaryEntry e in otherSet._Values)
					if (!this._Values.ContainsKey(e.Key))
						return false;

				return true;
			}
		}

		#endregion PUBLIC_METHODS
		#region OPERATORS

		/// <summary>
		/// The operators * and &amp; both mean intersection.
		/// </summary>
		public static Set operator* (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.InternalIntersection(setB);
		}

		public static Set operator& (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA*setB;
		}

		/// <summary>
		/// The operators + and | both mean union.
		/// </summary>
		public static Set operator+ (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.InternalUnion(setB);
		}

		public static Set operator| (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.InternalUnion(setB);
		}

		/// <summary>
		/// The operators - and / both mean difference.
		/// </summary>
		public static Set operator- (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.InternalDifference(setB);
		}

		public static Set operator/ (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA-setB;
		}

		public static Set operator! (Set set)
		{
			if (set==null)
				throw new ArgumentNullException("set");

			return set.Complement();
		}

		/// <summary>
		/// ReferenceEquals avoids calling this operator again. Two null operands are equal; a null
		/// left operand is unequal to any set.
		/// </summary>
		public static bool operator== (Set setA, Set setB)
		{
			if (Object.ReferenceEquals(setA, null))
				if (Object.ReferenceEquals(setB, null))
					return true;
				else
					return false;
			else
				return setA.Equals(setB);
		}

		public static bool operator!= (Set setA, Set setB)
		{
			if (Object.ReferenceEquals(setA, null))
				if (Object.ReferenceEquals(setB, null))
					return false;
				else
					return true;
			else
				return !setA.Equals(setB);
		}

		/// <summary>
		/// Proper subset: after the containment check, strictness depends on the flags. Two plain
		/// sets need more members in setB. A plain setA under a complemented setB is always strict.
		/// Two complements need setB to exclude fewer values, so not{1,2} &lt; not{1} is true.
		/// </summary>
		public static bool operator< (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			// ... check that the right hand set contains the left hand set...
			if (!setB.Contains(setA))
				return false;

			// ...and if it does, return if it has more values (depends on the complement status).

			if (!setB.IsComplement && !setA.IsComplement)
				return setB._Values.Count>setA._Values.Count;
			else if (setB.IsComplement && !setA.IsComplement)
				return true;
			else if (setB.IsComplement && setA.IsComplement)
				return setB._Values.Count<setA._Values.Count;
			else if (!setB.IsComplement && setA.IsComplement)
				return false;
			else
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("InternalErrorSetCombination"));
		}

		/// <summary>
		/// Subset or equal is containment alone.
		/// </summary>
		public static bool operator<= (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			// Also, if the sets are equal, then the right hand contains the left hand and we can just return that.
			return setB.Contains(setA);
		}

		/// <summary>
		/// Proper superset: mirror of operator&lt; with the operands swapped.
		/// </summary>
		public static bool operator> (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			// ... check that the left hand set contains the right hand set...
			if (!setA.Contains(setB))
				return false;

			// ...and if it does, return if it has more values (depends on the complement status).

			if (!setA.IsComplement && !setB.IsComplement)
				return setA._Values.Count>setB._Values.Count;
			else if (setA.IsComplement && !setB.IsComplement)
				return true;
			else if (setA.IsComplement && setB.IsComplement)
				return setA._Values.Count<setB._Values.Count;
			else if (!setA.IsComplement && setB.IsComplement)
				return false;
			else
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("InternalErrorSetCombination"));
		}

		public static bool operator>= (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.Contains(setB);
		}

		/// <summary>
		/// Clones before adding, so the operand is unchanged and only the clone raises Changed.
		/// </summary>
		public static Set operator+(Set set, object value)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			if (value==null)
				throw new ArgumentNullException("value");

			Set tRet=set.Clone();
			tRet.Add(value);
			return tRet;
		}

		public static Set operator|(Set set, object value)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			if (value==null)
				throw new ArgumentNullException("value");

			return set + value;
		}

		/// <summary>
		/// The operators - and / with a single value both remove it from a clone.
		/// </summary>
		public static Set operator-(Set set, object value)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			if (value==null)
				throw new ArgumentNullException("value");

			Set tRet=set.Clone();
			tRet.Remove(value);
			return tRet;
		}

		public static Set operator/(Set set, object value)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			if (value==null)
				throw new ArgumentNullException("value");

			Set tRet=set.Clone();
			tRet.Remove(value);
			return tRet;
		}

		/// <summary>
		/// The operator % tests membership through the flag-aware Contains.
		/// </summary>
		public static bool operator% (Set set, object value)
		{
			if (set==null)
				throw new ArgumentNullException("set");
			if (value==null)
				throw new ArgumentNullException("value");

			return set.Contains(value);
		}

		/// <summary>
		/// Unlike the other set operators, ^ goes through the virtual ExclusiveOr.
		/// </summary>
		public static Set operator^ (Set setA, Set setB)
		{
			if (setA==null)
				throw new ArgumentNullException("setA");
			if (setB==null)
				throw new ArgumentNullException("setB");

			return setA.ExclusiveOr(setB);
		}

		#endregion OPERATORS
		#region ICLONEABLE_IMPLEMENTATION

		/// <summary>
		/// Shallow clone: the table is copied, but the stored objects are shared.
		/// </summary>
		public Set Clone()
		{
			return Clone(false);
		}

		public Set Clone(bool deepClone)
		{
			Set clone=CreateEmptySet();

			CloneTo(clone, deepClone);

			return clone;
		}

		/// <summary>
		/// Copies the flag and comparer pair. A deep clone replaces each ICloneable key with its
		/// clone in the table CreateEmptySet built; a shallow clone takes a copy of the Hashtable.
		/// </summary>
		protected virtual void CloneTo(Set clone, bool deepClone)
		{
			if (clone==null)
				throw new ArgumentNullException("clone");

			clone._IsComplement=this._IsComplement;
			clone._Comparer=this._Comparer;
			clone._HashCodeProvider=this._HashCodeProvider;

			if (deepClone)
			{
				foreach (DictionaryEntry e in this._Values)
				{
					object v=e.Key;

					ICloneable cv=v as ICloneable;
					if (cv!=null)
						v=cv.Clone();

					clone._Values.Add(v, v);
				}
			}
			else
				clone._Values=(Hashtable)this._Values.Clone();
		}

		object ICloneable.Clone()
		{
			return this.Clone(false);
		}
		#endregion ICLONEABLE_IMPLEMENTATION
		#region ISERIALIZABLE_IMPLEMENTATION

		/// <summary>
		/// Writes the names the protected deserialization constructor reads.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info==null)
				throw new ArgumentNullException("info");

			info.AddValue("_IsComplement", _IsComplement);
			info.AddValue("_Comparer", _Comparer);
			info.AddValue("_HashCodeProvider", _HashCodeProvider);
			info.AddValue("_Values", _Values);
		}
		#endregion ISERIALIZABLE_IMPLEMENTATION
		#region IFILTEREDENUMERABLE_IMPLEMENTATION

		/// <summary>
		/// Filters the table's keys lazily through CollectionFilter; complements throw for the same
		/// reason as GetEnumerator.
		/// </summary>
		public IEnumerable Filter(IFilter filter)
		{
			if (filter==null)
				throw new ArgumentNullException("filter");

			if (_IsComplement)
				throw new InvalidOperationException(new ResourceManager(typeof(Set)).GetString("CannotGetEnumeratorForComplementedSet"));

			return LORVITRA.Collections.Filters.CollectionFilter.Filter(_Values.Keys, filter);
		}
		#endregion IFILTEREDENUMERABLE_IMPLEMENTATION
		#region SETENUMERATOR

		/// <summary>
		/// Yields the table's keys; the underlying Hashtable enumerator throws if the set changes
		/// during enumeration.
		/// </summary>
		protected class SetEnumerator
			: IEnumerator
		{
			private IDictionaryEnumerator _Enumerator;

			public SetEnumerator(Set set)
			{
				if (set==null)
					throw new ArgumentNullException("set");

				_Enumerator=set._Values.GetEnumerator();
			}

			public void Reset()
			{ _Enumerator.Reset(); }

			/// <summary>
			/// Returns the key, which equals the stored value, for the current entry.
			/// </summary>
			public object Current
			{ get { return _Enumerator.Key; } }

			public bool MoveNext()
			{ return _Enumerator.MoveNext(); }
		}

		#endregion SETENUMERATOR
	}
}
