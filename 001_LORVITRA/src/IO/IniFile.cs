using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace LORVITRA.IO
{
	/// <summary>
	/// Reads and writes the program's own ini file (the executable's path with the extension .ini),
	/// made of [section] lines and key=value lines.
	/// </summary>
	public class IniFile
	{
		private string _FileName;

		public IniFile()
		{
			_FileName = Path.ChangeExtension(Application.ExecutablePath, ".ini");
		}

		/// <summary>
		/// Returns the value of a key, or defaultValue when the file, the section or the key is missing.
		/// </summary>
		public string ReadString(string section, string key, string defaultValue)
		{
			ArrayList lines = ReadLines();
			int index = FindKey(lines, section, key);

			if (index < 0)
				return defaultValue;

			string line = (string) lines[index];
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// Writes the value of a key, keeping the other sections and keys.
		/// </summary>
		public void WriteString(string section, string key, string value)
		{
			ArrayList lines = ReadLines();
			string entry = key + "=" + value;
			int index = FindKey(lines, section, key);

			if (index >= 0)
				lines[index] = entry;
			else
			{
				int sectionIndex = FindSection(lines, section);

				if (sectionIndex < 0)
				{
					lines.Add("[" + section + "]");
					lines.Add(entry);
				}
				else
				{
					// After the section's last key, before any blank lines that end it
					int last = sectionIndex;
					for (int i = sectionIndex + 1; i < lines.Count && !IsSection((string) lines[i]); i++)
						if (((string) lines[i]).Trim().Length > 0)
							last = i;
					lines.Insert(last + 1, entry);
				}
			}

			using (StreamWriter writer = new StreamWriter(_FileName, false))
				foreach (string line in lines)
					writer.WriteLine(line);
		}

		private ArrayList ReadLines()
		{
			ArrayList lines = new ArrayList();

			if (File.Exists(_FileName))
				lines.AddRange(File.ReadAllLines(_FileName));

			return lines;
		}

		private static bool IsSection(string line)
		{
			line = line.Trim();
			return line.StartsWith("[") && line.EndsWith("]");
		}

		private static int FindSection(ArrayList lines, string section)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				string line = ((string) lines[i]).Trim();
				if (IsSection(line) && string.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0)
					return i;
			}

			return -1;
		}

		private static int FindKey(ArrayList lines, string section, string key)
		{
			int sectionIndex = FindSection(lines, section);

			if (sectionIndex >= 0)
			{
				for (int i = sectionIndex + 1; i < lines.Count && !IsSection((string) lines[i]); i++)
				{
					string line = (string) lines[i];
					int equals = line.IndexOf('=');
					if (equals > 0 && string.Compare(line.Substring(0, equals).Trim(), key, true) == 0)
						return i;
				}
			}

			return -1;
		}
	}
}
