/*
 * Takes one file path, prints its size before and after zlib compression, then builds a patch from
 * the file to a copy with a few bytes flipped, saves, reloads and applies it, and exits 0 only
 * when the result equals the copy.
 */
using System;
using System.IO;
using System.Linq;
using LORVITRA.IO.Compression.Zlib;
using LORVITRA.IO.Patcher.Simple;

// Compresses a file with ZlibCompressionStream, then patches it into a copy with a few bytes changed.
class Program
{
	static int Main(string[] args)
	{
		// Exit code 2 means wrong usage; 1 means the patched bytes differ from the changed copy.
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: CompressAndPatch.exe FILE");
			return 2;
		}
		byte[] original = File.ReadAllBytes(args[0]);

		MemoryStream compressed = new MemoryStream();
		using (ZlibCompressionStream zlib = new ZlibCompressionStream(compressed))
			zlib.Write(original, 0, original.Length);
		Console.WriteLine("{0}: {1} bytes, compressed {2} bytes", args[0], original.Length, compressed.ToArray().Length);

		byte[] changed = (byte[])original.Clone();
		// The step is a quarter of the length, so a 1000-byte file has bytes 0, 250, 500 and 750
		// flipped; below 4 bytes the step is 1 and every byte changes.
		for (int i = 0; i < changed.Length; i += Math.Max(1, changed.Length / 4))
			changed[i] ^= 0x5A;

		MemoryStream newFile = new MemoryStream(changed);
		MemoryStream saved = new MemoryStream();
		// Save gets the new file's stream as well, and the loaded patch is then applied with saved
		// as its source stream, the same pairing the patcher tests use.
		SimplePatch.Build(new MemoryStream(original), newFile).Save(newFile, saved);
		saved.Position = 0;
		SimplePatch loaded = SimplePatch.FromStream(saved);
		MemoryStream patched = new MemoryStream();
		loaded.Apply(saved, new MemoryStream(original), patched);

		bool equal = patched.ToArray().SequenceEqual(changed);
		Console.WriteLine("patch: {0} operations, {1} bytes; patched file equals the changed copy: {2}", loaded.Operations.Count, saved.Length, equal);
		return equal ? 0 : 1;
	}
}
