/*
 * Unit tests for the sorted binary and AVL trees, the Set type with its operators and complements,
 * the filter classes and the sort helpers. Each check builds its collection, changes it and
 * compares the result with a literal object array. A nested AVL subclass walks the nodes to check
 * the stored depths and balance after each removal.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using LORVITRA.Collections;
using LORVITRA.Collections.Filters;
using Xunit;

namespace LORVITRA.Tests
{
	public class CollectionsTests
	{
		/// <summary>
		/// Boxes any sequence into object[] so Assert.Equal compares it element by element with a
		/// literal object array.
		/// </summary>
		static object[] List(IEnumerable items) { return items.Cast<object>().ToArray(); }

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TreeIsASortedDictionary(bool avl)
		{
			// Both kinds run the same checks with the invariant culture.
			BinaryTree tree = avl ? new AVLBinaryTree(CultureInfo.InvariantCulture) : new BinaryTree(CultureInfo.InvariantCulture);
			foreach (int key in new[] { 50, 20, 80, 10, 30, 70, 90 })
				tree.Add(key, "v" + key);
			Assert.Equal(7, tree.Count);
			Assert.Equal("v30", tree[30]);
			Assert.True(tree.ContainsKey(70));
			Assert.Equal(new object[] { 10, 20, 30, 50, 70, 80, 90 }, tree.GetKeys());
			Assert.Equal(10, tree.GetFirstKey());
			Assert.Equal(90, tree.GetLastKey());
			Assert.Equal(70, tree.GetNextKey(50));
			Assert.Equal(30, tree.GetPreviousKey(50));
			// Adding a key that is already there replaces its value and leaves Count at 7.
			tree.Add(30, "again");
			Assert.Equal("again", tree[30]);
			Assert.Equal(7, tree.Count);

			// The clone is taken before the removal, so it still holds key 50 and the replaced
			// value of 30, which shows the two trees share no structure.
			BinaryTree clone = avl ? ((AVLBinaryTree)tree).Clone() : tree.Clone();
			tree.Remove(50);
			Assert.False(tree.ContainsKey(50));
			Assert.Equal(new object[] { 10, 20, 30, 70, 80, 90 }, tree.GetKeys());
			Assert.Equal(7, clone.Count);
			Assert.Equal("v50", clone[50]);
			Assert.Equal("again", clone[30]);
		}

		[Fact]
		public void AvlTreeStaysOrderedThroughSortedInsertsAndRemoves()
		{
			CheckedAvlTree tree = new CheckedAvlTree();
			foreach (int key in new[] { 20, 10, 30, 5 })
				tree.Add(key, key);
			// 10 has the child 5 and the parent 20, and the test expects the removal hook to
			// report key 20.
			tree.Remove(10);
			Assert.Equal(20, tree.ChildRemovedFrom);
			tree.Clear();
			// Ascending keys are the worst order for an unbalanced tree, so the removals below run
			// on a tree that only rotations kept shallow.
			for (int i = 0; i < 500; i++)
				tree.Add(i, i * 2);
			for (int i = 0; i < 500; i += 3)
			{
				tree.Remove(i);
				// Check returns -1 for a bad node and the depth otherwise, so any value above zero
				// means the non-empty tree is valid.
				Assert.True(tree.Check() > 0, "stale depth or unbalanced after removing " + i);
			}
			object[] keys = tree.GetKeys();
			// Every third key from 0 to 498 is gone, 167 in all, leaving 333 keys such as 1, 2, 4,
			// 5, 7.
			int[] expected = Enumerable.Range(0, 500).Where(i => i % 3 != 0).ToArray();
			Assert.Equal(expected.Cast<object>().ToArray(), keys);
			foreach (int key in expected)
				Assert.Equal(key * 2, tree[key]);
			Assert.Equal(expected.Cast<object>().ToArray(), List(tree.Keys));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TreeComesBackWholeFromSerialization(bool avl)
		{
			BinaryTree tree = avl ? new AVLBinaryTree(CultureInfo.InvariantCulture) : new BinaryTree(CultureInfo.InvariantCulture);
			// 37 and 50 share no factor, so i * 37 % 50 visits each key from 0 to 49 once, in the
			// order 0, 37, 24, 11, 48 and so on.
			for (int i = 0; i < 50; i++)
				tree.Add(i * 37 % 50, "v" + i * 37 % 50);
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, tree);
			stream.Position = 0;
			BinaryTree copy = (BinaryTree)new BinaryFormatter().Deserialize(stream);

			Assert.Equal(50, copy.Count);
			Assert.Equal(tree.GetKeys(), copy.GetKeys());
			Assert.Equal(List(tree.Values), List(copy.Values));
			Assert.Equal(21, copy.GetNextKey(20));
			copy.Add(50, "v50");
			copy.Remove(0);
			// Enumerating the tree itself yields its keys, here 1 to 50 after adding 50 and
			// removing 0.
			Assert.Equal(Enumerable.Range(1, 50).Cast<object>().ToArray(), List(copy));
			Assert.Equal(50, copy.Count);
		}

		[Fact]
		public void SetAlgebra()
		{
			Set a = new Set(1, 2, 3, 4);
			Set b = new Set(3, 4, 5);
			// The operators are union (+), intersection (*), difference (-) and symmetric
			// difference (^); below, < is a proper subset and <= a subset.
			Assert.Equal(new Set(1, 2, 3, 4, 5), a + b);
			Assert.Equal(new Set(3, 4), a * b);
			Assert.Equal(new Set(1, 2), a - b);
			Assert.Equal(new Set(1, 2, 5), a ^ b);
			Assert.True(new Set(3, 4) < a);
			Set same = a.Clone();
			Assert.False(a < same);
			Assert.True(a <= same);
			Assert.True(a > new Set(1));
			Assert.False(b >= a);

			// A complement holds every value outside a, so it contains 99 but not 1.
			Set notA = !a;
			Assert.True(notA.IsComplement);
			Assert.False(notA.Contains(1));
			Assert.True(notA.Contains(99));
			// a joined with its complement holds everything, so {1} is a proper subset of it.
			Assert.True(new Set(1) < (a + notA));
			// Complements reverse inclusion: {1} lies inside {1, 2}, so !{1, 2} lies inside !{1}.
			Assert.True(!new Set(1) >= !new Set(1, 2));
			Assert.False(!new Set(1, 2) >= !new Set(1));
			Assert.True(!new Set(1, 2) < !new Set(1));

			Set ci = Set.CreateCaseInsensitive("Alpha", "beta");
			Assert.True(ci.Contains("ALPHA"));
			Assert.Equal(2, ci.Count);
			// Copying an empty set into a zero-length array must not throw.
			new Set().CopyTo(new object[0], 0);

			int changes = 0;
			Set watched = new Set();
			// Changed is raised once for the Add and once for the Remove.
			watched.Changed += delegate { changes++; };
			watched.Add(7);
			watched.Remove(7);
			Assert.Equal(2, changes);
		}

		[Fact]
		public void ComplementedSetErrorsCarryTheirMessages()
		{
			// A complement has no finite list of members, so counting, enumerating, listing,
			// copying and filtering it each throw with a message.
			Set notA = !new Set(1, 2);
			string message = Assert.Throws<InvalidOperationException>(() => { int n = notA.Count; }).Message;
			Assert.False(string.IsNullOrEmpty(message));
			Assert.False(string.IsNullOrEmpty(Assert.Throws<InvalidOperationException>(() => notA.GetEnumerator()).Message));
			Assert.False(string.IsNullOrEmpty(Assert.Throws<InvalidOperationException>(() => notA.GetValues()).Message));
			Assert.False(string.IsNullOrEmpty(Assert.Throws<InvalidOperationException>(() => notA.CopyTo(new object[5], 0)).Message));
			Assert.False(string.IsNullOrEmpty(Assert.Throws<InvalidOperationException>(() => notA.Filter(new NullFilter())).Message));
		}

		[Fact]
		public void FiltersThroughCollectionsTreesAndSets()
		{
			int[] values = { 1, 5, 10, 15, 20 };
			Assert.Equal(new object[] { 5, 10, 15 }, List(CollectionFilter.Filter(values, new RangeFilter(5, 15))));
			// The two false arguments exclude both ends, so the range 1 to 15 keeps only 5 and 10.
			Assert.Equal(new object[] { 5, 10 }, List(CollectionFilter.Filter(values, new RangeFilter(1, 15, false, false))));
			Assert.Equal(new object[] { 10 }, List(CollectionFilter.Filter(values, new EqualFilter(10))));
			Assert.Equal(new object[] { 1, 20 }, List(CollectionFilter.Filter(values, new OrFilter(new EqualFilter(1), new EqualFilter(20)))));
			// Only 10 is both within 5 to 15 and in the set {10, 20}.
			Assert.Equal(new object[] { 10 }, List(CollectionFilter.Filter(values, new AndFilter(new RangeFilter(5, 15), new SetFilter(10, 20)))));
			Assert.Equal(new object[] { 15, 20 }, List(CollectionFilter.Filter(values, new DelegateFilter(delegate(object v, ref bool match) { match = (int)v > 10; }))));
			Assert.Equal(new object[] { null }, List(CollectionFilter.Filter(new object[] { "a", null }, new NullFilter())));
			Assert.Equal(new object[] { "a" }, List(CollectionFilter.Filter(new object[] { "a", null, 1 }, new InheritsFromFilter(typeof(string)))));
			Assert.Equal(new object[] { "apple", "avocado" }, List(CollectionUtils.Filter(new[] { "apple", "pear", "avocado" }, new RegexFilter("^a"))));
			// An AndFilter built from a single filter is rejected.
			Assert.Throws<ArgumentException>(() => new AndFilter(new NullFilter()));

			BinaryTree tree = new BinaryTree(CultureInfo.InvariantCulture);
			foreach (int v in values)
				tree.Add(v, v.ToString());
			// A tree is filtered on its keys, the ints, not on the string values.
			Assert.Equal(new object[] { 10, 15, 20 }, List(tree.Filter(new RangeFilter(10, 99))));

			Set set = new Set(1, 5, 10);
			Assert.Equal(new object[] { 5 }, List(set.Filter(new EqualFilter(5))));
			// GetFilteredSet returns a Set, compared with Set equality rather than as a list.
			Assert.Equal(new Set(1, 10), set.GetFilteredSet(new InequalFilter(5)));
		}

		[Fact]
		public void CollectionUtilsSorts()
		{
			Assert.Equal(new object[] { 1, 2, 3 }, CollectionUtils.Sort(new[] { 3, 1, 2 }));
			Assert.Equal(new object[] { 3, 2, 1 }, CollectionUtils.Sort(new ReverseComparer(), new[] { 3, 1, 2 }));
		}

		class CheckedAvlTree : AVLBinaryTree
		{
			public CheckedAvlTree() : base(CultureInfo.InvariantCulture) {}
			// The tree's depth, or -1 where a stored depth is stale or the two sides of a node differ by more than one
			public int Check() { return Check((AVLNode)Root); }
			public object ChildRemovedFrom;
			/// <summary>
			/// Records the key of the node the hook receives and then calls the base so the tree's
			/// own handling still runs.
			/// </summary>
			protected override void OnChildRemoved(Node node) { ChildRemovedFrom = node.Key; base.OnChildRemoved(node); }
			/// <summary>
			/// An empty subtree has depth 0 and a leaf 1; a node with sides of depth 2 and 0
			/// differs by 2 and returns -1, and any -1 passes up to the root.
			/// </summary>
			static int Check(AVLNode node)
			{
				if (node == null) return 0;
				int left = Check((AVLNode)node.Left), right = Check((AVLNode)node.Right);
				int depth = Math.Max(left, right) + 1;
				return left < 0 || right < 0 || Math.Abs(left - right) > 1 || node.Depth != depth ? -1 : depth;
			}
		}

		class ReverseComparer : IComparer
		{
			/// <summary>
			/// Swapping the arguments reverses the default order, so 3, 1, 2 sorts to 3, 2, 1.
			/// </summary>
			public int Compare(object x, object y) { return Comparer.Default.Compare(y, x); }
		}
	}
}
