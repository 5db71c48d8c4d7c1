namespace LORVITRA.Collections
{
	using System;
	using System.Runtime.Serialization;
	using System.Diagnostics;
	using System.Collections;
	using System.Globalization;

	using LORVITRA.Collections.Filters;

#pragma warning disable 1591

	///
	///	Binary tree.
	///
	[Serializable]
	public class BinaryTree : IDeserializationCallback, IDictionary, ICloneable, IFilteredEnumerable
	{
		#region Nested types

		///
		///	Binary tree node.
		///
		[Serializable]
		protected class Node : ISerializable, IDeserializationCallback, ICloneable
		{
			#region Private variables

			private object	_Key = null;
			private object	_Data;
			private Node	_Left;
			private Node	_Right;
			private Node	_Parent = null;

			#endregion

			#region Constructor(s)/Destructor

			protected Node(SerializationInfo info, StreamingContext context)
			{
				// The parent link is not serialized, as that would make every child point back up;
				// OnDeserialization restores it.
				_Key = info.GetValue("key", typeof(object));
				_Data = info.GetValue("data", typeof(object));
				_Left = (Node)info.GetValue("left", typeof(Node));
				_Right = (Node)info.GetValue("right", typeof(Node));
				// Left and Right are assigned to the fields directly, because the child nodes may
				// not be fully restored yet when this runs.
				_Parent = null;
			}

			protected Node()
			{
			}

			///
			///	Construct node.
			///
			///	<param name="key">Key to use for storing node in binary tree.</param>
			///	<param name="data">Data to attach along with key.</param>
			///
			public Node(object key, object data)
			{
				// Check parameter(s)
				if (key == null)
					throw new ArgumentNullException("key");
				if (data == null)
					throw new ArgumentNullException("data");

				// Set parent to null
				_Parent = null;

				// Store key/data
				_Key = key;
				_Data = data;

				// Clear child nodes
				_Left = null;
				_Right = null;
			}

			#endregion

			#region Public methods

			///
			///	Unlink this node from nodes it's referenced from.
			///
			public void Unlink()
			{
				// Unlink child nodes
				this.Left = null;
				// Clearing through the properties also resets each child's parent link.
				this.Right = null;

				// Unlink from parent node
				if (_Parent != null)
				{
					// Remove from parent
					_Parent.Replace(this, null);

					// Clear parent
					_Parent = null;
				}
			}

			///
			///	Attach specified node as a child node.
			///
			///	<param name="childNode">Child node to attach.</param>
			///	<param name="keyComparer">Key comparer to use for determining whether specified node should be attached as left/right child node.</param>
			///
			public void Attach(Node childNode, IComparer keyComparer)
			{
				// Check parameter(s)
				if (childNode == null)
					throw new ArgumentNullException("childNode");
				// Attaching a node to itself would make a cycle.
				if (childNode == this)
					throw new ArgumentException("Node cannot be attached to itself", "childNode");
				if (keyComparer == null)
					throw new ArgumentNullException("keyComparer");

				// Compare nodes
				int compare = keyComparer.Compare(childNode.Key, _Key);
				// Equal keys are refused, as a search tree holds each key only once.
				if (compare == 0)
					throw new ArgumentException("Child node has same key as parent", "childNode");

				// Attach node as left/right child node
				if (compare < 0)
				{
					// Check if it's safe to attach node
					if (this.Left != null)
						throw new InvalidOperationException("There is already a left node here");

					// Attach node
					this.Left = childNode;
				}
				else
				{
					// Check if it's safe to attach node
					if (this.Right != null)
						throw new InvalidOperationException("There is already a right node here");

					// Attach node
					this.Right = childNode;
				}
			}

			///
			///	Replace child node with another node.
			///
			///	<param name="node">Node to replace.</param>
			///	<param name="replacementNode">Replacement node.</param>
			///
			public void Replace(Node node, Node replacementNode)
			{
				// Locate node and replace it
				if (this.Left == node)
					this.Left = replacementNode;
				else if (this.Right == node)
					this.Right = replacementNode;
			}

			///
			///	Get first node in subtree.
			///
			///	<returns>Returns first node in tree starting at specified node.</returns>
			///
			public Node GetFirstInSubtree()
			{
				// Get first node in subtree
				Node node = this;
				while (node.Left != null)
					node = node.Left;

				// Return first node
				return node;
			}

			///
			///	Get last node in subtree.
			///
			///	<returns>Returns last node in tree starting at specified node.</returns>
			///
			public Node GetLastInSubtree()
			{
				// Get last node in subtree
				Node node = this;
				while (node.Right != null)
					node = node.Right;

				// Return last node
				return node;
			}

			///
			///	Get next node.
			///
			///	<returns>Returns next node if any, otherwise null.</returns>
			///
			public Node GetNext()
			{
				// Check if right node is set
				if (_Right != null)
				{
					// Will return leftmost node of right node
					Node node = _Right;
					// With a right subtree, the in-order successor is the smallest node of that
					// subtree.
					while (node.Left != null)
						node = node.Left;

					// Return node
					return node;
				}
				else
				{
					// Check if we have a parent node
					if (_Parent != null)
					{
						// Check if it's left parent
						if (_Parent.Left == this)
							return _Parent;

						// We're right child/node, this means we're going to have to backtrack until we find correct parent node
						Debug.Assert(_Parent.Right == this);

						// Find parent
						Node node = this;
						// Go up while coming from a right child; the first ancestor reached from
						// its left side is the successor. With none, this is the last node.
						while (node.Parent != null && node.Parent.Right == node)
							node = node.Parent;

						// Check if we found parent node, otherwise we're last node
						if (node.Parent != null && node.Parent.Left == node)
							return node.Parent;

						// We're last node
						return null;
					}
					else
						return null;
				}
			}

			///
			///	Get previous node.
			///
			///	<returns>Returns previous node if any, otherwise null.</returns>
			///
			public Node GetPrevious()
			{
				// Check if left node is set
				if (_Left != null)
				{
					// Will return rightmost node of left node
					Node node = _Left;
					// With a left subtree, the in-order predecessor is the largest node of that
					// subtree.
					while (node.Right != null)
						node = node.Right;

					// Return node
					return node;
				}
				else
				{
					// Check if we have a parent node
					if (_Parent != null)
					{
						// Check if it's right parent
						if (_Parent.Right == this)
							return _Parent;

						// We're left child/node, this means we're going to have to backtrack until we find correct parent node
						Debug.Assert(_Parent.Left == this);

						// Find parent
						Node node = this;
						// Go up while coming from a left child; the first ancestor reached from
						// its right side is the predecessor. With none, this is the first node.
						while (node.Parent != null && node.Parent.Left == node)
							node = node.Parent;

						// Check if we found parent node, otherwise we're first node
						if (node.Parent != null && node.Parent.Right == node)
							return node.Parent;

						// We're first node
						return null;
					}
					else
						return null;
				}
			}

			///
			///	Locate node in subtree.
			///
			///	<param name="key">Key to locate.</param>
			///	<param name="keyComparer">Comparer to use for comparing key against current key while looking.</param>
			///	<returns>Returns node with specified key or null if node could not be located.</returns>
			///
			public Node LocateInSubtree(object key, IComparer keyComparer)
			{
				// Check parameter(s)
				if (key == null)
					throw new ArgumentNullException("key");
				if (keyComparer == null)
					throw new ArgumentNullException("keyComparer");

				// Locate node with key
				Node node = this;
				// Each step goes down one level, so a lookup costs as many comparisons as the tree
				// is deep, up to Count for a tree built from sorted keys.
				while (node != null)
				{
					// Compare key against node
					int compare = keyComparer.Compare(key, node.Key);
					if (compare == 0)
						return node;
					else if (compare < 0)
						node = node.Left;
					else
						node = node.Right;
				}

				// Node was not found
				return null;
			}

			#endregion

			#region Public properties

			///
			///	Get key associated with node.
			///
			public object Key
			{
				get
				{
					return _Key;
				}
			}

			///
			///	Get/Set data associated with node.
			///
			public object Data
			{
				get
				{
					return _Data;
				}

				set
				{
					// Check value
					if (value == null)
						throw new ArgumentNullException("Data");

					// Null data is refused, because the tree treats a null result as a missing
					// key.
					_Data = value;
				}
			}

			///
			///	Get parent node.
			///
			public Node Parent
			{
				get
				{
					return _Parent;
				}
			}

			///
			///	Get/Set left node (will automatically update parent node).
			///
			public Node Left
			{
				get
				{
					return _Left;
				}

				set
				{
					// Detach left node if set
					if (_Left != null && _Left.Parent == this)
						_Left._Parent = null;

					// Update left node
					_Left = value;

					// Attach new left node if set
					if (_Left != null)
						_Left._Parent = this;
				}
			}

			///
			///	Get/Set right node (will automatically update parent node).
			///
			public Node Right
			{
				get
				{
					return _Right;
				}

				set
				{
					// Detach right node if set
					if (_Right != null && _Right.Parent == this)
						_Right._Parent = null;

					// Update right node
					_Right = value;

					// Attach new right node if set
					if (_Right != null)
						_Right._Parent = this;
				}
			}

			#endregion

			#region ISerializable overrides

#pragma warning disable 1591

			public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("key", _Key);
				info.AddValue("data", _Data);
				info.AddValue("left", _Left);
				info.AddValue("right", _Right);
			}

			/// <summary>
			/// Restores the parent links that the serialization constructor does not set, so
			/// GetNext and GetPrevious work again.
			/// </summary>
			public void OnDeserialization(object sender)
			{
				// Attach left/right nodes
				if (this.Left != null)
					this.Left._Parent = this;
				if (this.Right != null)
					this.Right._Parent = this;
			}
			#endregion

			# region ICloneable overrides

			object ICloneable.Clone()
			{
				return this.Clone(false);
			}

			public Node Clone()
			{
				return this.Clone(false);
			}

			public virtual Node Clone(bool deepClone)
			{
				// This always creates a base Node, so a subclass with extra fields must override
				// Clone as well as CloneTo.
				Node clone = new Node();
				this.CloneTo(clone, deepClone);
				return clone;
			}

			protected virtual void CloneTo(Node clone, bool deepClone)
			{
				object key = _Key;
				object data = _Data;
				if (deepClone)
				{
					// A deep clone copies only keys and data that implement ICloneable; the rest
					// are shared with the original.
					if (key is ICloneable)
						key = ((ICloneable)key).Clone();
					if (data is ICloneable)
						data = ((ICloneable)data).Clone();
				}

				clone._Key = key;
				clone._Data = data;

				// Children are cloned recursively, so the clone gets a separate node structure
				// even when keys and data are shared.
				if (_Left != null)
					clone.Left = _Left.Clone(deepClone);
				if (_Right != null)
					clone.Right = _Right.Clone(deepClone);
			}

#pragma warning restore 1591

			#endregion
		}

		///
		///	Enumerator for returning binary tree key/value pairs.
		///
		protected class BinaryTreeEnumerator : IDictionaryEnumerator
		{
			#region Private variables

			private BinaryTree	_Tree;							// Binary tree we're enumerating
			private IFilter		_Filter;						// Filter (optional)
			/// <summary>
			/// Taken when the enumerator is created; any later change to the tree makes every
			/// member throw.
			/// </summary>
			private long		_Version;						// Version of tree we are enumerating
			private bool		_IsReset;						// Enumerator has been reset
			private Node		_Node;							// Enumerator node.

			#endregion

			#region Constructor(s)/Destructor

			///
			///	Constructor.
			///
			///	<param name="tree">Binary tree to enumerate.</param>
			///
			public BinaryTreeEnumerator(BinaryTree tree)
			{
				// Check argument(s)
				if (tree == null)
					throw new ArgumentNullException("tree");

				// Store tree, tree version and reset enumerator
				_Tree = tree;
				_Version = tree.Version;
				_Filter = null;
				// Starts before the first node; MoveNext then moves to the smallest key.
				Reset();
			}

			///
			///	Constructor.
			///
			///	<param name="tree">Binary tree to enumerate.</param>
			/// <param name="filter">Filter to use.</param>
			///
			public BinaryTreeEnumerator(BinaryTree tree, IFilter filter) : this(tree)
			{
				// Check arguments(s)
				if (filter == null)
					throw new ArgumentNullException("filter");

				// Set filter
				_Filter = filter;
			}

			#endregion

			#region IDictionaryEnumerator overrides

			///
			///	Reset enumerator.
			///
			public void Reset()
			{
				if (_Tree.Version != _Version)
					throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");
		
				// Reset enumerator
				_Node = null;
				// This flag, not a null node, marks the start, because a null node also means the
				// end was passed.
				_IsReset = true;
			}
		
			///
			///	Get current entry.
			///
			public object Current
			{
				get
				{
					if (_Tree.Version != _Version)
						throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");

					// Return current
					return _Node.Key;
				}
			}
		
			///
			///	Move to next key/value entry in binary tree.
			///
			public bool MoveNext()
			{
				if (_Tree.Version != _Version)
					throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");
		
				// Continue
				if (_IsReset)
				{
					// Starting over
					_IsReset = false;

					// Reset node
					_Node = _Tree.Root;
					if (_Node != null)
						_Node = _Node.GetFirstInSubtree();
				}
				else if (_Node != null)
					// Continue; past the end the node stays null
					_Node = _Node.GetNext();

				// Check if we should apply filter
				if (_Filter != null)
				{
					// Move to next matching node
					while (_Node != null && !_Filter.Match(_Node.Key))
						_Node = _Node.GetNext();
				}

				// Return true if there are more entries
				return (_Node != null);
			}
		
			///
			///	Get key of current element.
			///
			public object Key
			{
				get
				{
					if (_Tree.Version != _Version)
						throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");

					return _Node.Key;
				}
			}
		
			///
			///	Get value of current element.
			///
			public object Value
			{
				get
				{
					if (_Tree.Version != _Version)
						throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");

					return _Node.Data;
				}
			}
		
			///
			///	Get dictionary entry.
			///
			public DictionaryEntry Entry
			{
				get
				{
					if (_Tree.Version != _Version)
						throw new InvalidOperationException("Binary tree that this enumerator works on has been changed");
		
					return new DictionaryEntry(_Node.Key, _Node.Data);
				}
			}
		
			#endregion
		}

		#endregion

		#region Private variables

		private IComparer	_KeyComparer = null;
		private Node		_Root = null;
		private int			_Count = 0;								// Number of nodes in tree
		/// <summary>
		/// Bumped on each change so open enumerators can tell the tree was modified.
		/// </summary>
		private long		_Version = 0;							// Binary tree version (changed each time it is modified)

		#endregion

		#region Constructor(s)/Destructor

		///
		///	Constructor.
		///
		///	<param name="keyComparer">Comparer to use for keys when inserting or looking up nodes.</param>
		///
		public BinaryTree(IComparer keyComparer)
		{
			// Check argument(s)
			if (keyComparer == null)
				throw new ArgumentNullException("keyComparer");

			_KeyComparer = keyComparer;
		}

		///
		///	Constructor.
		///
		///	<param name="culture">Comparer culture to use for keys when inserting or looking up nodes.</param>
		///
		public BinaryTree(CultureInfo culture) : this(new Comparer(culture))
		{
		}

		///
		///	Constructor.
		///
		public BinaryTree() : this(CultureInfo.CurrentCulture)
		{
		}

		#endregion

		#region Protected properties

		///
		///	Get key comparer.
		///
		protected IComparer KeyComparer
		{
			get
			{
				return _KeyComparer;
			}
		}

		///
		///	Get/Set root node.
		///
		protected Node Root
		{
			get
			{
				return _Root;
			}

			set
			{
				_Root = value;
			}
		}

		///
		///	Get binary tree version.
		///
		protected long Version
		{
			get
			{
				return _Version;
			}
		}

		#endregion

		#region IDictionary overrides

		///
		///	Get/Set data item with key.
		///
		///	<param name="key">Key of item to get/set.</param>
		///
		public virtual object this[object key]
		{
			get
			{
				// The null check comes first so a null key throws even on an empty tree.
				if (key == null)
					throw new ArgumentNullException("key");

				// Locate node in tree
				if (this.Root == null)
					return null;
				Node node = this.Root.LocateInSubtree(key, this.KeyComparer);

				// Get node data if node was located
				if (node != null)
				{
					// Notify sub-class
					this.OnBeforeAccessNode(node);

					// Get data
					object data = node.Data;

					// Notify sub-class
					this.OnAfterAccessNode(node);

					return data;
				}
				else
					return null;
			}

			set
			{
				// Check value/remove node
				if (key == null)
					throw new ArgumentNullException("key");
				else if (value == null)
					this.Remove(key);
				else
					this.Add(key, value);
			}
		}

		///
		///	Get number of nodes in binary tree.
		///
		public int Count
		{
			get
			{
				return _Count;
			}
		}

		///
		///	Returns hash code for binary tree instance which is calculated from key comparer and contents of hash table.
		///
		public override int GetHashCode()
		{
			// Hash comparer and count
			int hashCode = _KeyComparer.GetHashCode() ^ _Count.GetHashCode();

			// Combine hash with hash codes of all key/value pairs
			for (IDictionaryEnumerator entry = ((IDictionary)this).GetEnumerator(); entry.MoveNext(); )
				hashCode ^= entry.Key.GetHashCode() ^ entry.Value.GetHashCode();

			// Return hash code
			return hashCode;
		}
		#endregion

		#region Public methods

		///
		///	Balance tree.
		///
		public void BalanceTree()
		{
			// Check number of nodes
			this.IncreaseVersion();
			if (this._Count > 1)
			{
				// Get nodes & resort
				Debug.Assert(this.Root != null);
				// The nodes are collected in key order, which BalanceTreeAdd needs to rebuild a
				// valid search tree.
				Node[] nodes = new Node[_Count];
				Node n = this.Root.GetFirstInSubtree();
				for (int i=0; n != null; n = n.GetNext(), i++)
					nodes[i] = n;

				// Clear root node
				this.Root = null;

				// Unlink all nodes
				foreach (Node node in nodes)
					node.Unlink();

				// Create new balanced tree
				_Root = BalanceTreeAdd(nodes, 0, nodes.Length-1);
			}
		}

		///
		///	Add data to tree with associated key.
		///
		///	<param name="key">Key to use when locating data.</param>
		///	<param name="data">Data to add to tree.</param>
		///
		public virtual void Add(object key, object data)
		{
			// Increase version number in case we're modifying binary tree
			this.IncreaseVersion();

			// Check if we've got any nodes
			if (this.Root == null)
			{
				// No root node, create one
				Node node = this.CreateNode(key, data);
				this.OnBeforeNodeAdded(node);
				this.Root = node;
				this.OnAfterNodeAdded(node);
			}
			else
			{
				// Pick root node
				Node node = this.Root;

				// Loop until we've added data
				while (true)
				{
					// Compare current node with key
					int compare = this.KeyComparer.Compare(key, node.Key);
					if (compare == 0)
					{
						// Notify sub-class
						this.OnBeforeAccessNode(node);

						// Replace data
						node.Data = data;

						// Notify sub-class
						this.OnAfterAccessNode(node);

						// We're done
						break;
					}
					else if (compare < 0)
					{
						// We've been leftmost, check if we've got a left child node
						if (node.Left == null)
						{
							// We've got a free spot, create a new node
							Node addNode = this.CreateNode(key, data);

							// Notify sub-class
							this.OnBeforeNodeAdded(addNode);

							// Attach it on the left side
							node.Left = addNode;

							// Notify sub-class
							this.OnAfterNodeAdded(addNode);

							// We're done
							break;
						}
						else
							// Check with left child node
							node = node.Left;
					}
					else
					{
						// We've been rightmost, check if we've got a right child node
						if (node.Right == null)
						{
							// We've got a free spot, create a new node
							Node addNode = this.CreateNode(key, data);

							// Notify sub-class
							this.OnBeforeNodeAdded(addNode);

							// Attach it on the right side
							node.Right = addNode;

							// Notify sub-class
							this.OnAfterNodeAdded(addNode);

							// We're done
							break;
						}
						else
							// Check with right child node
							node = node.Right;
					}
				}
			}
		}

		///
		///	Remove data with specified key from tree.
		///
		///	<param name="key">Key to use when locating data.</param>
		///
		public virtual void Remove(object key)
		{
			// Check if we've got any nodes
			if (this.Root != null)
			{
				// Locate node
				Node node = this.Root.LocateInSubtree(key, this.KeyComparer);
				// Removing a missing key does nothing and leaves the version unchanged.
				if (node != null)
				{
					// Save parent, left and right nodes for later notifications
					Node leftNode = node.Left;
					Node rightNode = node.Right;
					Node parentNode = node.Parent;

					// Notify sub-class
					this.OnBeforeRemoveNode(node);

					// Increase version number for binary tree
					this.IncreaseVersion();

					// Check node we need to remove
					if (node.Left == null && node.Right == null)
					{
						// No child nodes
						if (this.Root == node)
							this.Root = null;
					}
					else if (node.Left != null && node.Right == null)
					{
						// Left node is set
						if (this.Root == node)
							this.Root = node.Left;
						else
						{
							Debug.Assert(node.Parent != null);
							node.Parent.Replace(node, node.Left);
						}
					}
					else if (node.Left == null && node.Right != null)
					{
						// Right node is set
						if (this.Root == node)
							this.Root = node.Right;
						else
						{
							Debug.Assert(node.Parent != null);
							node.Parent.Replace(node, node.Right);
						}
					}
					else
					{
						// Replace node we want to delete with left node
						if (this.Root == node)
							this.Root = leftNode;
						else
						{
							Debug.Assert(node.Parent != null);
							node.Parent.Replace(node, leftNode);
						}

						// Locate last node in left node and attach right node to it
						Node lastNode = leftNode.GetLastInSubtree();
						// Every key on the right is greater than every key on the left, so the
						// whole right subtree hangs below the rightmost left node.
						lastNode.Right = rightNode;
					}

					// Unlink node and notify sub-class
					node.Unlink();
					this.OnAfterRemoveNode(node);

					// Notify sub-class
					if (parentNode != null)
						this.OnChildRemoved(parentNode);
					if (leftNode != null)
						this.OnAfterRepositioned(leftNode);
					if (rightNode != null)
						this.OnAfterRepositioned(rightNode);
				}
			}
		}

		///
		///	Check whether specified key exists.
		///
		///	<param name="key">Key to check for in tree.</param>
		///
		public virtual bool ContainsKey(object key)
		{
			// Check argument(s)
			if (key == null)
				throw new ArgumentNullException("key");

			// Check wether key exists by getting value
			return (this[key] != null);
		}

		///
		///	Map specified key to key with binary tree.
		///
		///	<param name="key">Key to map in tree.</param>
		///	<returns>Returns key from tree if it was found, otherwise key instance passed is returned.</returns>
		///
		public virtual object MapKey(object key)
		{
			// Check if key is null
			if (key == null)
				return key;
			else
			{
				// Check if we've got a root node
				if (this.Root != null)
				{
					// Locate node in tree
					Node node = this.Root.LocateInSubtree(key, this._KeyComparer);
					if (node != null)
						return node.Key;
				}

				// Key was not mapped, return key passed as argument
				return key;
			}
		}

		///
		///	Get all keys from binary tree.
		///
		///	<returns>Returns all keys from binary tree.</returns>
		///
		public virtual object[] GetKeys()
		{
			// Create key array
			object[] keys = new object[this._Count];

			// Create array of keys
			if (this.Root != null)
			{
				// Get nodes & resort
				Node node = this.Root.GetFirstInSubtree();
				// Filled in key order; the array is sized from Count, so it must match the actual
				// number of nodes.
				for (int i=0; node != null; node = node.GetNext(), i++)
					keys[i] = node.Key;
			}

			// Return keys
			return keys;
		}

		///
		///	Get key of first item in tree.
		///
		///	<returns>Returns key of first item in tree.</returns>
		///
		public virtual object GetFirstKey()
		{
			// Check if we've got any root nodes
			if (this.Root == null)
				return null;

			// Get first node
			Node node = this.Root.GetFirstInSubtree();

			// Notify sub-class
			this.OnBeforeAccessNode(node);

			// Get key of first node in subtree
			object key = node.Key;

			// Notify sub-class
			this.OnAfterAccessNode(node);

			// Return key
			return key;
		}

		///
		///	Get key of last item in tree.
		///
		///	<returns>Returns key of last item in tree.</returns>
		///
		public virtual object GetLastKey()
		{
			// Check if we've got any root nodes
			if (this.Root == null)
				return null;

			// Get last node
			Node node = this.Root.GetLastInSubtree();

			// Notify sub-class
			this.OnBeforeAccessNode(node);

			// Get key of last node in subtree
			object key = node.Key;

			// Notify sub-class
			this.OnAfterAccessNode(node);

			// Return key
			return key;
		}

		///
		///	Get next key of key in tree.
		///
		///	<param name="key">Key whose next key should be located.</param>
		///	<returns>Returns next key or null if no other items exist in tree or specified key did not exist.</returns>
		///
		public virtual object GetNextKey(object key)
		{
			// Check argument(s)
			if (key == null)
				throw new ArgumentNullException("key");

			// Check if we've got any root nodes
			if (this.Root != null)
			{
				// Locate node
				Node node = this.Root.LocateInSubtree(key, this.KeyComparer);
				if (node != null)
				{
					// Get next node
					node = node.GetNext();
					if (node != null)
					{
						// Notify sub-class
						this.OnBeforeAccessNode(node);

						// Get key of next node
						key = node.Key;

						// Notify sub-class
						this.OnAfterAccessNode(node);

						// Return key
						return key;
					}
				}
			}

			// No more keys in tree
			return null;
		}

		///
		///	Get previous key of key in tree.
		///
		///	<param name="key">Key whose previous key should be located.</param>
		///	<returns>Returns previous key or null if no other items exist in tree or specified key did not exist.</returns>
		///
		public virtual object GetPreviousKey(object key)
		{
			// Check if we've got any root nodes
			if (this.Root != null)
			{
				// Locate node
				Node node = this.Root.LocateInSubtree(key, this.KeyComparer);
				if (node != null)
				{
					// Get previous node
					node = node.GetPrevious();
					if (node != null)
					{
						// Notify sub-class
						this.OnBeforeAccessNode(node);

						// Get key of node
						key = node.Key;

						// Notify sub-class
						this.OnAfterAccessNode(node);

						// Return key
						return key;
					}
				}
			}

			// No more nodes in tree
			return null;
		}

		///
		///	Clear all entries in binary tree.
		///
		///	<remarks>NOTE: This method will clear all entries in binary tree.</remarks>
		///
		public void Clear()
		{
			// Clear binary tree
			_Count = 0;
			this.IncreaseVersion();

			// Clear root node
			this.Root = null;
		}

		#endregion

		#region Protected methods

		///
		///	Virtual method to create new node instance. This can be used to wrap additional information in node in sub-classes.
		///
		///	<param name="key">Key to associate with node.</param>
		///	<param name="data">Data to associate with node.</param>
		///
		protected virtual Node CreateNode(object key, object data)
		{
			// Check parameter(s)
			if (key == null)
				throw new ArgumentNullException("key");
			if (data == null)
				throw new ArgumentNullException("data");

			// Create binary tree node
			return new Node(key, data);
		}

		///
		///	Increase binary tree version.
		///
		protected void IncreaseVersion()
		{
			// Increase version number
			_Version++;
		}

		#endregion

		#region Notification methods

		///
		///	Notification method invoked before node is added to binary tree.
		///
		///	<param name="node">Node that is to be added to binary tree.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnBeforeNodeAdded(Node node)
		{
			// Does nothing here
		}

		///
		///	Notification method invoked after node has been added to binary tree.
		///
		///	<param name="node">Node that has been added to binary tree.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnAfterNodeAdded(Node node)
		{
			// Increase node counter
			_Count++;
		}

		///
		///	Notification method invoked before node is removed from binary tree.
		///
		///	<param name="node">Node that is to be removed from binary tree.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnBeforeRemoveNode(Node node)
		{
			// Does nothing here
		}

		///
		///	Notification method invoked after node has been removed from binary tree.
		///
		///	<param name="node">Node that has been removed from binary tree.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnAfterRemoveNode(Node node)
		{
			// Decrease node counter
			_Count--;
		}

		///
		///	Notification method invoked before node data is accessed in binary tree, this includes adding nodes without an existing node before adding node.
		///
		///	<param name="node">Node whose data is about to be accessed.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnBeforeAccessNode(Node node)
		{
			// Does nothing here
		}

		///
		///	Notification method invoked after node data has been accessed in binary tree.
		///
		///	<param name="node">Node whose data has been accessed.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnAfterAccessNode(Node node)
		{
			// Does nothing here
		}

		///
		///	Notification method invoked after a child has been removed.
		///
		///	<param name="node">Node whose child node has been removed.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnChildRemoved(Node node)
		{
			// Does nothing here
		}

		///
		///	Notification method invoked after node indexes have been changed due to insert of delete in tree.
		///
		///	<param name="node">Node that has been repositioned by insert or delete i tree.</param>
		///	<remarks>NOTE: Sub-class should override this method if they need to be notified about event.</remarks>
		///
		protected virtual void OnAfterRepositioned(Node node)
		{
			// Does nothing here
		}

		#endregion

		#region Private methods

		///
		///	Balance tree.
		///
		///	<param name="nodes">Nodes to balance.</param>
		///	<param name="lower">Lower (first) index.</param>
		///	<param name="upper">Uppder (last) index.</param>
		///	<returns>Returns top node of balanced tree (all other nodes are referenced by this node).</returns>
		///
		private Node	BalanceTreeAdd(Node[] nodes, int lower, int upper)
		{
			// Find mid index
			int	mid = (lower+upper)/2;
			Node	node = nodes[mid];

			// Check lower/upper bounds to balance
			if (mid > lower)
				// Balance lower nodes
				node.Left = this.BalanceTreeAdd(nodes, lower, mid-1);
			if (mid < upper)
				// Balance upper nodes
				node.Right = this.BalanceTreeAdd(nodes, mid+1, upper);

			return node;
		}
		#endregion

		#region IEnumerable overrides
		
		public IEnumerator GetEnumerator()
		{
			// Return dictionary enumerator
			return new BinaryTreeEnumerator(this);
		}

		#endregion

		#region IDeserializationCallback overrides

#pragma warning disable 1591

		public virtual void OnDeserialization(object sender)
		{
			// Rebuild count and the parent links, as the nodes' own callbacks may run after this one
			_Count = 0;
			Stack nodes = new Stack();
			if (this.Root != null)
				nodes.Push(this.Root);
			while (nodes.Count > 0)
			{
				Node node = (Node)nodes.Pop();
				node.OnDeserialization(sender);
				_Count++;
				if (node.Left != null)
					nodes.Push(node.Left);
				if (node.Right != null)
					nodes.Push(node.Right);
			}
		}

#pragma warning restore 1591

		#endregion

		#region ICollection overrides

		///
		///	Check if binary tree is synchronized.
		///
		public bool IsSynchronized
		{
			get
			{
				// Binary trees cannot be synchronized
				return false;
			}
		}

		///
		///	Copy items from this collection to an array.
		///
		///	<param name="array">Array to copy to.</param>
		///	<param name="index">Index in array to copy to.</param>
		///
		public void CopyTo(Array array, int index)
		{
			// Loop over items and copy them
			foreach (object key in this)
			{
				// Copy element to array
				object value = this[key];
				// Each item is written as a DictionaryEntry; the array must have room from index
				// up to index plus Count.
				array.SetValue(new DictionaryEntry(key, value), index);
				index++;
			}
		}

		///
		///	Get object to use for synchronized.
		///
		///	<remarks>NOTE: Returns current instance since binary tree cannot be syncrhonized.</remarks>
		///
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		#endregion

		#region IDictionary overrides

		///
		///	Check if collection is read-only.
		///
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			// Return enumerator
			return new BinaryTreeEnumerator(this);
		}

		///
		///	Check if collection contains specified key.
		///
		///	<param name="key">Key to check for.</param>
		///
		public bool Contains(object key)
		{
			// Check if key exists
			return this.ContainsKey(key);
		}

		///
		///	Get values in binary tree.
		///
		public ICollection Values
		{
			get
			{
				// Build array of values
				ArrayList arrayValues = new ArrayList();
				// Each value is fetched with its own lookup, so this costs a search per key.
				foreach (object key in this)
					arrayValues.Add(this[key]);

				return arrayValues;
			}
		}

		///
		///	Get keys in binary tree.
		///
		public ICollection Keys
		{
			get
			{
				// Build array of keys
				ArrayList arrayKeys = new ArrayList();
				foreach (object key in this)
					arrayKeys.Add(key);

				return arrayKeys;
			}
		}

		#endregion

		#region IDictionary overrides
		public bool IsFixedSize
		{
			get
			{
				// Doesn't have a fixed size
				return false;
			}
		}

		#endregion

		#region ICloneable overrides

		object ICloneable.Clone()
		{
			return this.Clone(false);
		}

		public BinaryTree Clone()
		{
			return this.Clone(false);
		}

		public BinaryTree Clone(bool deepClone)
		{
			// Check if root exists
			if (_Root == null)
				return new BinaryTree(_KeyComparer);
			else
			{
				// Create new binary tree
				BinaryTree clone = new BinaryTree();
				this.CloneTo(clone, deepClone);
				return clone;
			}
		}

		protected virtual void CloneTo(BinaryTree clone, bool deepClone)
		{
			// Check argument(s)
			if (clone == null)
				throw new ArgumentNullException("clone");

			// Copy count
			clone._Count = _Count;

			// Copy key comparer
			clone._KeyComparer = _KeyComparer;

			// Copy root node
			clone._Root = _Root.Clone(deepClone);
		}
		#endregion

		#region IFilteredEnumerable overrides

		///
		///	Create enumerable filtered collection from collection using specified filter.
		///
		///	<param name="filter">Filter to apply to collection.</param>
		///	<returns>Returns enumerable collection of items from collection matching specified filter.</returns>
		///
		public IEnumerable	Filter(IFilter filter)
		{
			// Check argument(s)
			if (filter == null)
				throw new ArgumentNullException("filter");

			// Return iterator filter collection
			return new EnumeratorWrapper(new BinaryTreeEnumerator(this, filter));
		}

		#endregion
	}
}
