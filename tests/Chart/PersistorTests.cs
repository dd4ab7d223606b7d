/*
 * Round-trips one settings object through each persistence format. Sample supplies the values, one
 * persistor writes them, and a matching reader loads them into a fresh PersistedSettings that
 * AssertLoaded checks. PersistedSettings serializes the same names in the same order through both
 * interface families, which lets a stream from the chart's core binary writer be read by the
 * designer's BinaryPersister. Readers are started with the root object before Serialize is called
 * on it. Writers are started before the fields are written and disposed after. The registry test
 * writes its own values and removes its key afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using DravoTec.Designer;
using Microsoft.Win32;
using Xunit;
using CoreBase = DravoTec.WinForms.Internal.IPersistBase;
using CorePersistable = DravoTec.WinForms.Internal.IPersistable;
using CoreFlags = DravoTec.WinForms.Internal.ObjFlags;

namespace Tests.Chart
{
	using Chart = DravoTec.WinForms.Chart;

	/// <summary>Settings saved through either family of persistors, field by field in the same order.</summary>
	public class PersistedSettings : IPersistable, CorePersistable
	{
		public string Title;
		public int Count;
		public float Size;
		public bool Flag;
		public Color Back = Color.Empty, Fore = Color.Empty;
		public Font Font;
		public DayOfWeek Day;
		/// <summary>
		/// Nested instance: on load it takes the object the reader returns, which is null when the
		/// type named in the file cannot be filled.
		/// </summary>
		public PersistedSettings Child;

		/// <summary>
		/// The same calls both save and load. On save each ref field's value is written, and on
		/// load it is replaced by the stored value. The third argument is the default passed for
		/// that field.
		/// </summary>
		public void Serialize(bool saving, IPersistBase p)
		{
			p.Serialize("Title", ref Title);
			p.Serialize("Count", ref Count, 0);
			p.Serialize("Size", ref Size, 0f);
			p.Serialize("Flag", ref Flag, false);
			p.Serialize("Back", ref Back);
			p.Serialize("Fore", ref Fore);
			p.Serialize("Font", ref Font);
			// Day and Child use the overload that returns the value, so the result is cast and
			// assigned back; Sunday is passed as the default.
			Day = (DayOfWeek)p.Serialize("Day", Day, DayOfWeek.Sunday);
			Child = (PersistedSettings)p.Serialize("Child", Child, null, ObjFlags.None);
		}

		/// <summary>
		/// Explicitly implemented for the core family so the class can be handed to the chart's
		/// binary writer; it mirrors the method above field by field, which the binary round trip
		/// relies on.
		/// </summary>
		void CorePersistable.Serialize(bool saving, CoreBase p)
		{
			p.Serialize("Title", ref Title);
			p.Serialize("Count", ref Count, 0);
			p.Serialize("Size", ref Size, 0f);
			p.Serialize("Flag", ref Flag, false);
			p.Serialize("Back", ref Back);
			p.Serialize("Fore", ref Fore);
			p.Serialize("Font", ref Font);
			Day = (DayOfWeek)p.Serialize("Day", Day, DayOfWeek.Sunday);
			Child = (PersistedSettings)p.Serialize("Child", Child, null, CoreFlags.None);
		}

		/// <summary>
		/// The values exercise escaping and parsing. The angle brackets in Title must be escaped in
		/// XML, and Fore's alpha of 200 must survive. 2.5 and 9.75 have fractional parts that a
		/// comma decimal separator would garble. Child sets only Title and Count.
		/// </summary>
		public static PersistedSettings Sample()
		{
			return new PersistedSettings
			{
				Title = "Load <time>", Count = 3, Size = 2.5f, Flag = true, Back = Color.SteelBlue,
				Fore = Color.FromArgb(200, 10, 20, 30), Font = new Font("Arial", 9.75f, FontStyle.Bold), Day = DayOfWeek.Friday,
				Child = new PersistedSettings { Title = "inner", Count = 7 }
			};
		}

		/// <summary>
		/// Colors are compared by ToArgb because Color equality also compares whether a color is
		/// named, and a loaded SteelBlue may come back as a plain ARGB value. The font is compared
		/// by name, size and style rather than as an object.
		/// </summary>
		public static void AssertLoaded(PersistedSettings loaded)
		{
			Assert.Equal("Load <time>", loaded.Title);
			Assert.Equal(new object[] { 3, 2.5f, true, DayOfWeek.Friday }, new object[] { loaded.Count, loaded.Size, loaded.Flag, loaded.Day });
			Assert.Equal(Color.SteelBlue.ToArgb(), loaded.Back.ToArgb());
			Assert.Equal(Color.FromArgb(200, 10, 20, 30).ToArgb(), loaded.Fore.ToArgb());
			// The expected name is taken from a freshly built font, since the Font constructor may
			// substitute another family when Arial is not installed.
			Assert.Equal(new object[] { Sample().Font.Name, 9.75f, FontStyle.Bold }, new object[] { loaded.Font.Name, loaded.Font.Size, loaded.Font.Style });
			Assert.Equal(new object[] { "inner", 7 }, new object[] { loaded.Child.Title, loaded.Child.Count });
		}
	}

	public class PersistorTests
	{
		// The persistors' culture is the invariant one, whatever the thread's culture writes numbers with.
		[Theory]
		[InlineData("en-US")]
		[InlineData("de-DE")]
		public void XmlWriterAndXmlReaderSaveAndLoadSettings(string threadCulture)
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterPersistor writer = new XmlWriterPersistor(stream, CultureInfo.InvariantCulture, PersFlags.None);
			writer.Start(null, "CHART", PersFlags.None);
			// The culture is switched only around Serialize and restored in finally, so later code
			// on this thread sees the original. Under de-DE, 2.5 would format as "2,5" unless the
			// persistor applies its invariant culture.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(threadCulture);
			try
			{
				PersistedSettings.Sample().Serialize(true, writer);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			// Disposing ends the written document before it is read. The MemoryStream is used
			// afterwards, so it must still be readable once the writer is disposed.
			writer.Dispose();

			PersistedSettings loaded = new PersistedSettings();
			stream.Position = 0;
			XmlDocumentPersistor reader = new XmlDocumentPersistor(stream, loaded, CultureInfo.InvariantCulture);
			reader.Start(loaded, null, PersFlags.None);
			loaded.Serialize(false, reader);

			PersistedSettings.AssertLoaded(loaded);
		}

		// A file names the types to create; one the persistor cannot fill is not created.
		[Fact]
		public void XmlReaderCreatesNoTypeItCannotFillThatAFileNames()
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterPersistor writer = new XmlWriterPersistor(stream, CultureInfo.InvariantCulture, PersFlags.None);
			writer.Start(null, "CHART", PersFlags.None);
			PersistedSettings.Sample().Serialize(true, writer);
			writer.Dispose();
			string xml = new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
			// Every quoted occurrence of PersistedSettings' full name becomes PersistorTests', a
			// class implementing neither persistence interface. The reader therefore meets a type
			// it cannot fill where Child was saved.
			xml = xml.Replace("\"" + typeof(PersistedSettings).FullName + "\"", "\"" + typeof(PersistorTests).FullName + "\"");

			PersistedSettings loaded = new PersistedSettings();
			// Title still loads because the caller supplies the root object rather than the reader
			// creating it from the file.
			XmlDocumentPersistor reader = new XmlDocumentPersistor(new MemoryStream(Encoding.UTF8.GetBytes(xml)), loaded, CultureInfo.InvariantCulture);
			reader.Start(loaded, null, PersFlags.None);
			loaded.Serialize(false, reader);

			Assert.Equal("Load <time>", loaded.Title);
			Assert.Null(loaded.Child);
		}

		[Fact]
		public void XmlReaderKeepsValuesTheFileLacksAndReadsNothingFromBrokenXml()
		{
			PersistedSettings loaded = new PersistedSettings { Title = "kept", Count = 5 };
			// No Start is called and the stream is broken XML, so Serialize finds nothing to read
			// and the preset Title and Count remain.
			XmlDocumentPersistor reader = new XmlDocumentPersistor(new MemoryStream(new byte[] { 60, 61 }), loaded, CultureInfo.InvariantCulture);

			loaded.Serialize(false, reader);

			Assert.Equal("kept", loaded.Title);
			Assert.Equal(5, loaded.Count);
		}

		[Fact]
		public void BinaryPersisterLoadsWhatTheChartsBinaryWriterSaves()
		{
			MemoryStream stream = new MemoryStream();
			// The core writer comes from a Chart instance and is started with the "TEST" signature
			// that the reader later checks.
			CoreBase writer = new Chart().CreateBinaryWriter(stream);
			PersistedSettings saved = PersistedSettings.Sample();
			writer.Start(saved, "TEST");
			((CorePersistable)saved).Serialize(true, writer);
			writer.Dispose();

			PersistedSettings loaded = new PersistedSettings();
			stream.Position = 0;
			BinaryPersister reader = new BinaryPersister(stream);
			// Start returns whether the stream's signature matches the one requested.
			Assert.True(reader.Start(loaded, "TEST", PersFlags.None));
			loaded.Serialize(false, reader);

			PersistedSettings.AssertLoaded(loaded);
		}

		[Fact]
		public void BinaryPersisterRefusesAnotherSignature()
		{
			MemoryStream stream = new MemoryStream();
			CoreBase writer = new Chart().CreateBinaryWriter(stream);
			writer.Start(new PersistedSettings(), "CHART");
			writer.Dispose();
			stream.Position = 0;

			// Only a header with the signature "CHART" is written, and Start reports false when
			// "TEST" is requested.
			Assert.False(new BinaryPersister(stream).Start(new PersistedSettings(), "TEST", PersFlags.None));
		}

		[Fact]
		public void RegistryPersistorLoadsSettingsSavedInTheRegistry()
		{
			// A fresh GUID in "N" form gives each run its own key under HKCU, so runs do not see
			// each other's values.
			string path = @"Software\DravoTecTests\" + Guid.NewGuid().ToString("N");
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
			{
				key.SetValue("Title", "from registry");
				// Count is stored as a DWORD and Flag as the string "True", so the reader has to
				// convert both kinds of value; Child becomes a subkey.
				key.SetValue("Count", 12);
				key.SetValue("Flag", "True");
				using (RegistryKey child = key.CreateSubKey("Child"))
					child.SetValue("Title", "inner");
			}
			try
			{
				// Child is created beforehand, so the reader fills an existing object from the
				// subkey.
				PersistedSettings loaded = new PersistedSettings { Child = new PersistedSettings() };
				RegistryPersistor reader = new RegistryPersistor(Registry.CurrentUser, path);
				Assert.True(reader.Start(loaded, null, PersFlags.None));
				loaded.Serialize(false, reader);
				reader.Dispose();

				Assert.Equal(new object[] { "from registry", 12, true, "inner" }, new object[] { loaded.Title, loaded.Count, loaded.Flag, loaded.Child.Title });
			}
			finally
			{
				// Runs in finally so the test key is removed even when an assertion fails.
				Registry.CurrentUser.DeleteSubKeyTree(path);
			}
		}

		[Fact]
		public void WithoutTheProductsRegistryKeyTheMachineConfigurationIsEmpty()
		{
			// With no product key, GetSubdirectory hands back its argument unchanged, and the
			// empty designer host reads a license with no company.
			Assert.Equal("bin", ProductInfo.GetSubdirectory("bin"));
			Assert.Null(((ISFXDesignerHostService)new ELDEVEXDesignerHostEmpty()).ReadLicense().Company);
		}
	}
}
