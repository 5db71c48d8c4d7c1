/*
 * Tests for Settings subclasses that save and load their properties in an ini file beside the
 * executable, for FormSettings restoring a form's bounds, and for Sound.Play. The constructor and
 * Dispose delete the ini file, so each test starts and ends without it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LORVITRA.IO;
using Xunit;

namespace LORVITRA.Tests
{
	public enum Colour { Red, Green, Blue }

	public class SampleSettings : Settings
	{
		public SampleSettings() : base("Sample") { }
		public string Name { get; set; }
		public int Count { get; set; }
		public bool Enabled { get; set; }
		public Colour Colour { get; set; }
	}

	public class SampleForm : Form { }

	/// <summary>
	/// Tests in the same xUnit collection never run in parallel, which matters because they all
	/// share one ini file.
	/// </summary>
	[Collection("ini file")]
	public class SettingsTests : IDisposable
	{
		static readonly string IniPath = Path.ChangeExtension(Application.ExecutablePath, ".ini");

		public SettingsTests() { File.Delete(IniPath); }
		public void Dispose() { File.Delete(IniPath); }

		[Fact]
		public void SettingsSaveAndLoadThroughTheIniFile()
		{
			// The [Other] section written beforehand must survive the Save of the Sample section.
			File.WriteAllText(IniPath, "[Other]\r\nkey=kept\r\n");
			new SampleSettings { Name = "Ada", Count = 42, Enabled = true, Colour = Colour.Blue }.Save();
			SampleSettings loaded = new SampleSettings();
			loaded.Load();
			Assert.Equal("Ada", loaded.Name);
			Assert.Equal(42, loaded.Count);
			Assert.True(loaded.Enabled);
			Assert.Equal(Colour.Blue, loaded.Colour);
			Assert.Equal("kept", new IniFile().ReadString("Other", "key", null));
		}

		[Fact]
		public void MissingKeysKeepValuesAndBadNumbersThrow()
		{
			// Only Name is in the file, written with spaces around =, so Count and Colour keep the
			// values set before Load.
			File.WriteAllText(IniPath, "[Sample]\nName = Bob\n");
			SampleSettings settings = new SampleSettings { Name = "x", Count = 5, Colour = Colour.Green };
			settings.Load();
			Assert.Equal("Bob", settings.Name);
			Assert.Equal(5, settings.Count);
			Assert.Equal(Colour.Green, settings.Colour);

			File.WriteAllText(IniPath, "[Sample]\nCount=many\n");
			// A non-numeric Count makes Load throw rather than keep the old value.
			Assert.Throws<FormatException>(() => new SampleSettings().Load());
		}

		[Fact]
		public void FormSettingsRestoreAFormsBounds()
		{
			using (SampleForm form = new SampleForm { StartPosition = FormStartPosition.Manual })
			{
				form.Show();
				form.SetBounds(120, 90, 400, 300);
				Application.DoEvents();
				// Bounds saved from one form are restored into a new form of the same type.
				new FormSettings(form).Save();
				using (SampleForm restored = new SampleForm())
				{
					new FormSettings(restored).Load();
					Assert.Equal(new Rectangle(120, 90, 400, 300), restored.Bounds);
					Assert.Equal(FormWindowState.Normal, restored.WindowState);
				}
			}
			// FormSettingsOptions.None is rejected by the constructor.
			Assert.Throws<ArgumentOutOfRangeException>(() => new FormSettings(new SampleForm(), FormSettingsOptions.None));
		}

		[Fact]
		public void SoundPlaysAnExistingFileWithoutWaiting()
		{
			string wave = Path.Combine(Path.GetTempPath(), "lorvitra-test.wav");
			// The test only needs Play not to throw, and the file is deleted right after the call
			// returns.
			File.WriteAllBytes(wave, new byte[44]);
			Sound.Play(wave);
			File.Delete(wave);
		}
	}
}
