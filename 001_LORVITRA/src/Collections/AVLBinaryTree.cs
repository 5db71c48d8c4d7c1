using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Globalization;

namespace LORVITRA.Collections
{
	/// <summary>
	/// A container that that supports fast lookups and manages its members in a binary tree.
	/// </summary>
	[Serializable]
	public class AVLBinaryTree : BinaryTree, IDeserializationCallback, ICloneable
	{

		/// <summary>
		/// Creates the binary tree and uses a specificically defined <see cref="IComparer" />
		/// to sort the tree.
		/// </summary>
		/// <param name="keyComparer">An <see cref="IComparer" /> object.</param>
		public AVLBinaryTree(IComparer keyComparer) : base(keyComparer) {}
		
		/// <summary>
		/// Creates the binary tree and uses the specified culture to sort the tree.
		/// <seealso cref="CultureInfo" />
		/// </summary>
		/// <param name="culture">An <see cref="CultureInfo" /> object.</param>
		public AVLBinaryTree(CultureInfo culture) : this(new Comparer(culture)) {}

		/// <summary>
		/// Creates the binary using the culture of the calling thread to sort the tree.
		/// <seealso cref="CultureInfo.CurrentCulture" />
		/// </summary>
		public AVLBinaryTree() : this(CultureInfo.CurrentCulture) {}


		#region Overridden methods

		/// <summary>
		/// Creates an <see cref="AVLNode" />.
		/// </summary>
		/// <param name="key">The key for the node.</param>
		/// <param name="data">The data for the node.</param>
		/// <returns>An instance of <see cref="AVLNode" /> or one of its subclasses.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="key" /> is null</para>
		/// <para> -or- </para>
		/// <para><paramref name="data" /> is null</para>
		/// </exception>
		protected override Node CreateNode(object key, object data)
		{
			// Both key and data must be non-null; a null in either rejects the node before any
			// tree change.
			if(key == null) throw new ArgumentNullException("key");
			if(data == null) throw new ArgumentNullException("data");
			return new AVLNode(key, data);
		}

		/// <summary>
		/// Overridden. See <see cref="BinaryTree.OnAfterNodeAdded" />.
		/// </summary>
		protected override void OnAfterNodeAdded(Node node)
		{
			base.OnAfterNodeAdded(node);
			// The base class links the node first, so AdjustDepth sees it in place and walks
			// upward from it.
			AdjustDepth((AVLNode)node);
		}

		/// <summary>
		/// Overridden. See <see cref="BinaryTree.OnChildRemoved" />.
		/// </summary>
		protected override void OnChildRemoved(Node node)
		{
			// After a child is removed the stored depth of this node is stale; AdjustDepth compares
			// it with the children's depths and walks up from here.
			base.OnChildRemoved(node);
			AVLNode avlNode = (AVLNode)node;
			AdjustDepth(avlNode);
		}

		/// <summary>
		/// Overridden. See <see cref="BinaryTree.OnAfterRepositioned" />.
		/// </summary>
		protected override void OnAfterRepositioned(Node node)
		{
			base.OnAfterRepositioned(node);
			AVLNode avlNode = (AVLNode)node;
			AdjustDepth(avlNode);
		}

		#endregion



		#region AVL tree adjustment

		/// <summary>
		/// Recalculates the depths in the parent nodes and adjusts
		/// them if needed.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		protected void AdjustDepth(AVLNode node)
		{
			// Walks from the given node up to the root, updating depths and rotating where the
			// two sides differ by more than one. It does not stop where a depth is unchanged, as
			// a removal can unbalance a node without changing its depth.
			while(node != null)
			{
				int leftDepth  = DepthOf((AVLNode)node.Left);
				int rightDepth = DepthOf((AVLNode)node.Right);
				int depth = Math.Max(leftDepth, rightDepth)+1;
				node.Depth = depth;

				// Example: left depth 3 and right depth 1 differ by 2, so this node is rotated; a
				// difference of 1 or 0 is allowed.
				if(Math.Abs(leftDepth-rightDepth) > 1)
				{
					if(leftDepth > rightDepth)
					{
						// The rotation moves the node down under the new subtree root; the loop
						// checks it again, as a removal can leave it more than one level out of
						// balance, and then goes on up through the new subtree root.
						RotateRight(node);
					}
					else
					{
						RotateLeft(node);
					}					
				}
				else
				{
					node = (AVLNode)node.Parent;
				}
			}
		}


		/// <summary>
		/// This method is called if the depth in the right branch exceeds that
		/// of the left branch by 1. This method will determine which if the
		/// rotation cases LL or LR should be used.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		/// <exception cref="Exception">Internal error. See the exception message.</exception>
		private AVLNode RotateLeft(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			// Balance is right depth minus left depth, so a positive value means the right side is
			// deeper. The right child's sign picks a single or a double rotation, and any other
			// combination throws.
			if(node.Balance > 0 && ((AVLNode)node.Right).Balance >= 0)
				return RotateLeftLeft(node);
			else if(node.Balance > 0 && ((AVLNode)node.Right).Balance < 0)
				return RotateLeftRight(node);
			else
				throw new Exception("Invalid case");			
		}



		/// <summary>
		/// This method is called if the depth in the left branch exceeds that of the
		/// right branch by 1. This method will determine which if the rotation cases
		/// RR or RL should be used.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		/// <exception cref="Exception">Internal error. See the exception message.</exception>
		private AVLNode RotateRight(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			// A negative balance means the left side is deeper. A left child leaning right needs
			// the double rotation; otherwise the single rotation is enough.
			if(node.Balance < 0 && ((AVLNode)node.Left).Balance <= 0)
				return RotateRightRight(node);
			else if(node.Balance < 0 && ((AVLNode)node.Left).Balance > 0)
				return RotateRightLeft(node);
			else
				throw new Exception("Invalid case");			
		}


		/// <summary>
		/// Rotates the tree to adjust for overgrown right branch in right child.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		private AVLNode RotateLeftLeft(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			Node nA = node;
			Node nB = nA.Left;
			Node nD = nA.Right;
			Node nE = nD.Left;
			Node nF = nD.Right;
			Node nC = nA.Parent;

			// Both nodes are detached before relinking so that no child keeps a stale parent while
			// the links are rebuilt.
			nA.Unlink();
			nD.Unlink();

			nA.Left  = nB;
			nA.Right = nE;
			nD.Left  = nA;
			nD.Right = nF;

			// A null parent means A was the root, so D becomes the new root; otherwise D is
			// attached under C by key comparison.
			if(nC == null)
				Root = nD;
			else
				nC.Attach(nD, KeyComparer);


			((AVLNode)nA).CalculateDepth();
			((AVLNode)nD).CalculateDepth();

			return (AVLNode)nD;
		}


		/// <summary>
		/// Rotates the tree to adjust for overgrown left branch in right child.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		private AVLNode RotateLeftRight(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			Node nA = node;
			Node nB = nA.Left;
			Node nD = nA.Right;
			Node nE = nD.Left;
			Node nF = nD.Right;
			Node nG = nE.Left;
			Node nH = nE.Right;
			Node nC = nA.Parent;

			nA.Unlink();
			nD.Unlink();
			nE.Unlink();

			// E becomes the subtree root with A on its left and D on its right; E's old children G
			// and H go to A's right and D's left.
			nA.Left  = nB;
			nA.Right = nG;
			nD.Left  = nH;
			nD.Right = nF;
			nE.Left  = nA;
			nE.Right = nD;

			if(nC == null)
				Root = nE;
			else
				nC.Attach(nE, KeyComparer);

			
			((AVLNode)nA).CalculateDepth();
			((AVLNode)nD).CalculateDepth();
			((AVLNode)nE).CalculateDepth();

			return (AVLNode)nE;
		}


		/// <summary>
		/// Rotates the tree to adjust for overgrown right branch in left child.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		private AVLNode RotateRightLeft(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			Node nA = node;
			Node nB = nA.Left;
			Node nD = nA.Right;
			Node nE = nB.Left;
			Node nF = nB.Right;
			Node nG = nF.Left;
			Node nH = nF.Right;
			Node nC = nA.Parent;

			nA.Unlink();
			nB.Unlink();
			nF.Unlink();

			// This mirrors RotateLeftRight: F becomes the subtree root, and its old children G and
			// H go to B's right and A's left.
			nA.Left  = nH;
			nA.Right = nD;
			nB.Left  = nE;
			nB.Right = nG;
			nF.Left  = nB;
			nF.Right = nA;

			if(nC == null)
				Root = nF;
			else
				nC.Attach(nF, KeyComparer);

			
			((AVLNode)nA).CalculateDepth();
			((AVLNode)nB).CalculateDepth();
			((AVLNode)nF).CalculateDepth();

			return (AVLNode)nF;
		}


		/// <summary>
		/// Rotates the tree to adjust for overgrown left branch in left child.
		/// </summary>
		/// <param name="node">The node from which the recalculations will start in the tree.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		private AVLNode RotateRightRight(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");

			Node nA = node;
			Node nB = nA.Left;
			Node nD = nA.Right;
			Node nE = nB.Left;
			Node nF = nB.Right;
			Node nC = nA.Parent;

			nA.Unlink();
			nB.Unlink();

			// B's right child F moves under A on the left, and A becomes B's right child.
			nA.Left  = nF;
			nA.Right = nD;
			nB.Left  = nE;
			nB.Right = nA;

			if(nC == null)
				Root = nB;
			else
				nC.Attach(nB, KeyComparer);

			
			((AVLNode)nA).CalculateDepth();
			((AVLNode)nB).CalculateDepth();

			return (AVLNode)nB;
		}



		/// <summary>
		/// A helper method that returns the depth of a <see cref="AVLNode" />. It handles null references
		/// so the developer doesnt have to. They just return 0.
		/// </summary>
		/// <param name="node">A <see cref="AVLNode" /> object.</param>
		/// <returns>Depth of the node.</returns>
		private static int DepthOf(AVLNode node)
		{
			// A null child counts as depth 0, so a leaf gets depth 1.
			if(node != null) return node.Depth;

			return 0;
		}

		/// <summary>
		/// Recalculates the depth of the specified node and of all the nodes below it.
		/// </summary>
		/// <param name="node">The node to start recalculation at.</param>
		/// <exception cref="ArgumentNullException"><paramref name="node" /> is null.</exception>
		private void RecalculateDepthRecursive(AVLNode node)
		{
			if(node == null) throw new ArgumentNullException("node");
			// The children are handled first because each node's depth is computed from its
			// children's depths.
			if(node.Left != null) RecalculateDepthRecursive((AVLNode)node.Left);
			if(node.Right != null) RecalculateDepthRecursive((AVLNode)node.Right);
			node.CalculateDepth();
		}

		#endregion


		#region Serialization

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);

			// Depths are rebuilt from the children after deserialization, bottom up, so every
			// node's stored depth matches the tree shape. An empty tree is skipped.
			if(Root != null)
				RecalculateDepthRecursive((AVLNode)Root);
		}

		#endregion

		#region Cloning

		/// <summary>
		/// Implements <see cref="ICloneable.Clone" />. This call is equal to calling <see cref="Clone()" />
		/// with false as the argument. You would call this method instead of the type safe <see cref="Clone()" />
		/// only if you do not know the type you are cloning.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone(false);
		}

		/// <summary>
		/// Clones the tree and returns a recreated tree. The nodes are cloned as well, but the
		/// data object references still point towards the same data. To recreate the data object,
		/// call <see cref="Clone(bool)" /> and set deepClone to true.
		/// </summary>
		/// <returns>Recreated <see cref="AVLBinaryTree" /> instance.</returns>
		public new AVLBinaryTree Clone()
		{
			return Clone(false);
		}

		/// <summary>
		/// Clones the tree and returns a recreated tree. The nodes are cloned as well, but the
		/// data object references still point towards the same data. To recreate the data object,
		/// call <see cref="Clone(bool)" /> and set <paramref name="deepClone" /> to true.
		/// </summary>
		/// <param name="deepClone">
		/// Determines whether or not the data should be cloned as well. This
		/// requires that the data object supports <see cref="ICloneable" />.
		/// </param>
		/// <returns>Recreated <see cref="AVLBinaryTree" /> instance.</returns>
		public new AVLBinaryTree Clone(bool deepClone)
		{
			// An empty tree gets a new tree with the same comparer and no nodes copied.
			if(Root == null)
				return new AVLBinaryTree(KeyComparer);

			AVLBinaryTree clone = new AVLBinaryTree(KeyComparer);
			CloneTo(clone, deepClone);
			return clone;
		}

		#endregion


		/// <summary>
		/// Represents a node in the AVL tree.
		/// </summary>
		[Serializable]
		protected class AVLNode : Node, ICloneable
		{
			private int _Depth = 0;

			/// <summary>
			/// Initializes the node.
			/// </summary>
			/// <param name="info">The serialization info.</param>
			/// <param name="context">The stream context.</param>
			protected AVLNode(SerializationInfo info, StreamingContext context) : base(info, context) {}

			/// <summary>
			/// Creates an empty node.
			/// </summary>
			protected AVLNode() {}

			/// <summary>
			/// Creates a new <see cref="AVLNode" />.
			/// </summary>
			/// <param name="key">The key that represents the <see cref="Node" />.</param>
			/// <param name="data">The data associated with the node.</param>
			public AVLNode(object key, object data) : base(key, data) {}


			/// <summary>
			/// The depth of the tree.
			/// </summary>
			public int Depth
			{
				get { return _Depth; }
				set { _Depth = value; }
			}

			/// <summary>
			/// The balance is the difference between the left and right sub-tree depths.
			/// </summary>
			public int Balance
			{
				get
				{
					int leftDepth  = DepthOf((AVLNode)Left);
					int rightDepth = DepthOf((AVLNode)Right);
					// Positive means the right side is deeper. Example: left depth 2 and right
					// depth 4 give a balance of 2.
					return rightDepth - leftDepth;
				}
			}

			/// <summary>
			/// Calculates the depth for this node.
			/// </summary>
			public void CalculateDepth()
			{
				_Depth = Math.Max(DepthOf((AVLNode)Left), DepthOf((AVLNode)Right))+1;
			}

			#region Cloning logic

			/// <summary>
			/// Clones the node into a new instance of the same type.
			/// </summary>
			public override Node Clone(bool deepClone)
			{
				AVLNode clone = new AVLNode();
				CloneTo(clone, deepClone);
				return clone;
			}

			/// <summary>
			/// Returns a copy of this instance.
			/// </summary>
			/// <returns>New instance that is a copy of the current instance.</returns>
			public new AVLNode Clone()
			{
				return (AVLNode)Clone(false);
			}

			/// <summary>
			/// Clones the properties into the new node.
			/// </summary>
			protected override void CloneTo(Node clone, bool deepClone)
			{
				// The base copies the Node fields; the depth is copied here so the clone's tree
				// does not need recalculating.
				base.CloneTo(clone, deepClone);
				((AVLNode)clone)._Depth = _Depth;
			}

			#endregion
		}
	}
}
