/*
 * Tests for building, saving, loading, optimizing and applying SimplePatch patches, and for their
 * cancellation and argument errors. A fixed pseudo-random old file and a new file derived from it
 * with known insertions, deletions and changes drive most checks. A patch is always applied
 * together with the stream it was built from or the stream it was saved to.
 */
using System;
using System.IO;
using LORVITRA.IO.Patcher;
using LORVITRA.IO.Patcher.Simple;
using Xunit;

namespace LORVITRA.Tests
{
	public class PatcherTests
	{
		/// <summary>
		/// The fixed seed gives the same 6000 bytes on every run.
		/// </summary>
		static byte[] OldFile()
		{
			byte[] data = new byte[6000];
			new Random(3).NextBytes(data);
			return data;
		}

		/// <summary>
		/// Keeps bytes 0 to 999, inserts 12, keeps 1000 to 2499, drops 2500 to 2699, keeps 2700 to
		/// 3999, replaces 4000 to 4039 with 40 random bytes, keeps 4040 to 5999 and appends 3, for
		/// 5815 bytes in all.
		/// </summary>
		static byte[] NewFile(byte[] old)
		{
			MemoryStream result = new MemoryStream();
			result.Write(old, 0, 1000);
			result.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, 0, 12);    // inserted
			result.Write(old, 1000, 1500);
			result.Write(old, 2700, 1300);                                              // 200 bytes deleted
			byte[] changed = new byte[40];
			new Random(9).NextBytes(changed);
			result.Write(changed, 0, changed.Length);                                   // 40 bytes changed
			result.Write(old, 4040, 1960);
			result.Write(new byte[] { 42, 43, 44 }, 0, 3);                              // appended
			return result.ToArray();
		}

		/// <summary>
		/// source is the stream the patch reads its new bytes from; old is the file the patch is
		/// applied to.
		/// </summary>
		static byte[] Apply(SimplePatch patch, Stream source, byte[] old)
		{
			MemoryStream output = new MemoryStream();
			patch.Apply(source, new MemoryStream(old), output);
			return output.ToArray();
		}

		[Fact]
		public void PatchSavedLoadedAndAppliedGivesTheNewFile()
		{
			byte[] old = OldFile(), changed = NewFile(old);
			MemoryStream newStream = new MemoryStream(changed);
			SimplePatch built = SimplePatch.Build(new MemoryStream(old), newStream);
			// The patch fresh from Build is applied with the new file's stream, the loaded one
			// further down with the saved stream.
			Assert.Equal(changed, Apply(built, newStream, old));

			MemoryStream saved = new MemoryStream();
			built.Save(newStream, saved);
			// The saved patch must be smaller than the new file itself.
			Assert.True(saved.Length < changed.Length);
			saved.Position = 0;
			SimplePatch loaded = SimplePatch.FromStream(saved);
			Assert.Equal(built.Operations.Count, loaded.Operations.Count);
			Assert.Equal(changed, Apply(loaded, saved, old));
		}

		[Fact]
		public void IdenticalFilesGiveOneCopyAndOptimizeMergesRuns()
		{
			byte[] old = OldFile();
			// A clone of the old file gives a single copy of all 6000 bytes.
			SimplePatch same = SimplePatch.Build(new MemoryStream(old), new MemoryStream((byte[])old.Clone()));
			Assert.Single(same.Operations);
			Assert.Equal(old.Length, Assert.IsType<CopyOperation>(same.Operations[0]).Amount);

			PatchOperationCollection operations = new PatchOperationCollection();
			operations.Add(new CopyOperation(3));
			operations.Add(new CopyOperation(4));
			operations.Add(new CopyOperation(5));
			operations.Add(new InsertOperation(2, 10));
			operations.Add(new InsertOperation(6, 12));
			operations.Add(new DeleteOperation(1));
			operations.Add(new DeleteOperation(1));
			// Copies of 3, 4 and 5 merge to 12; inserts of 2 bytes at 10 and 6 bytes at 12 are
			// adjacent and merge to 8 bytes at 10; the two single deletes merge to 2.
			operations.Optimize();
			Assert.Equal(3, operations.Count);
			Assert.Equal(12, operations[0].Amount);
			InsertOperation insert = Assert.IsType<InsertOperation>(operations[1]);
			Assert.Equal(8, insert.Amount);
			Assert.Equal(10, insert.Position);
			Assert.Equal(2, Assert.IsType<DeleteOperation>(operations[2]).Amount);
		}

		[Fact]
		public void ManyOperationsSaveAndLoad()
		{
			// Odd entries are deletes of 70001 and more, amounts above the 16-bit range, and each
			// loaded entry must keep its type and amount.
			foreach (int count in new[] { 253, 600 })
			{
				PatchOperationCollection operations = new PatchOperationCollection();
				for (int i = 0; i < count; i++)
					operations.Add(i % 2 == 0 ? (PatchOperation)new CopyOperation(i) : new DeleteOperation(70000 + i));
				MemoryStream saved = new MemoryStream();
				operations.Save(new MemoryStream(), saved);
				saved.Position = 0;
				PatchOperationCollection loaded = PatchOperationCollection.FromStream(saved);
				Assert.Equal(count, loaded.Count);
				for (int i = 0; i < count; i++)
				{
					Assert.Equal(operations[i].GetType(), loaded[i].GetType());
					Assert.Equal(operations[i].Amount, loaded[i].Amount);
				}
			}
		}

		[Fact]
		public void BadStreamsCancellingAndArguments()
		{
			// Eight arbitrary bytes are not read as a patch.
			Assert.Throws<InvalidOperationException>(() => SimplePatch.FromStream(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));

			byte[] old = OldFile(), changed = NewFile(old);
			PatchGenerationCancelledException generation = Assert.Throws<PatchGenerationCancelledException>(() =>
				SimplePatch.Build(new MemoryStream(old), new MemoryStream(changed), delegate(PatchProgressEventArgs e) { e.Cancel = true; }));
			Assert.True(generation.OldPosition > 0 && generation.NewPosition > 0);

			MemoryStream newStream = new MemoryStream(changed);
			SimplePatch patch = SimplePatch.Build(new MemoryStream(old), newStream);
			PatchApplicationCancelledException application = Assert.Throws<PatchApplicationCancelledException>(() =>
				patch.Apply(newStream, new MemoryStream(old), new MemoryStream(), delegate(PatchProgressEventArgs e) { e.Cancel = e.Current == 2; }));
			Assert.Equal(1, application.Index);

			MemoryStream stream = new MemoryStream(old);
			// Build rejects 255 as its third argument, and 256 together with 257.
			Assert.Throws<ArgumentOutOfRangeException>(() => SimplePatch.Build(stream, newStream, 255));
			Assert.Throws<ArgumentOutOfRangeException>(() => SimplePatch.Build(stream, newStream, 256, 257));
			Assert.Throws<ArgumentNullException>(() => SimplePatch.Build(null, newStream));
			// The old and new file may not be the same stream.
			Assert.Throws<InvalidOperationException>(() => SimplePatch.Build(stream, stream));
		}
	}
}
