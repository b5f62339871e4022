/*
 * Tests WriteFile and ReadFile from FileCSV against files in a fresh temporary directory. xUnit
 * creates one instance per fact, so each fact gets its own directory, deleted again in Dispose.
 * Writers append ".CSV" to the name they get, which is why facts read "data.CSV" after writing
 * "data". Rows are lines of comma-terminated fields. ReadFile sizes are counted in rows of
 * Channels values, not in single values.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using FileCSV;
using Xunit;

public class FileCSVTests : IDisposable
{
	/// <summary>
	/// A GUID in the name keeps runs that happen at the same time from sharing a directory.
	/// </summary>
	private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "FileCSVTests" + Guid.NewGuid().ToString("N"));

	public FileCSVTests()
	{
		Directory.CreateDirectory(m_Dir);
	}

	public void Dispose()
	{
		Directory.Delete(m_Dir, true);
	}

	private string Name(string name)
	{
		return Path.Combine(m_Dir, name);
	}

	[Fact]
	public void WriteFileWritesHeaderAndRows()
	{
		WriteFile file = new WriteFile(Name("data"));
		int[] rows = { 1, 2, 3, 4 };
		Assert.True(file.WriteHeader("a,b,"));
		// Four values at two per row give two rows, and every field, the last one too, ends with a
		// comma.
		Assert.True(file.AddToFile(ref rows, 4, 2));
		Assert.Equal(new[] { "a,b,", "1,2,", "3,4," }, File.ReadAllLines(Name("data.CSV")));
	}

	[Fact]
	public void NewFileReplacesOldTextAndAppendStartsOnANewLine()
	{
		File.WriteAllText(Name("data.CSV"), "old,");
		// A WriteFile without Append replaces the old "old," text.
		Assert.True(new WriteFile(Name("data.CSV")).WriteHeader("head,"));
		WriteFile more = new WriteFile(Name("data.CSV"));
		more.Append = true;
		int[] rows = { 5 };
		Assert.True(more.AddToFile(ref rows, 1, 1));
		// Appending starts a new line, which leaves the empty line after the header.
		Assert.Equal(new[] { "head,", "", "5," }, File.ReadAllLines(Name("data.CSV")));
	}

	[Fact]
	public void RowSplitOverTwoCallsIsJoined()
	{
		WriteFile file = new WriteFile(Name("data"));
		int[] first = { 1, 2 };
		int[] second = { 3, 4, 5, 6 };
		// Two values with three channels leave a row open, and the next call finishes it, so
		// WriteFile carries a partial row between calls.
		file.AddToFile(ref first, 2, 3);
		file.AddToFile(ref second, 4, 3);
		Assert.Equal(new[] { "1,2,3,", "4,5,6," }, File.ReadAllLines(Name("data.CSV")));
	}

	[Fact]
	public void TimeStampPrecedesEveryFloatValue()
	{
		WriteFile file = new WriteFile(Name("data"));
		file.TimeStamp = true;
		float[] rows = { 1.5f, 2.5f };
		Assert.True(file.AddToFile(ref rows, 2, 2));
		string[] fields = File.ReadAllLines(Name("data.CSV"))[0].Split(',');
		// Two stamp-and-value pairs give four fields, plus an empty one after the final comma.
		Assert.Equal(5, fields.Length);
		DateTime.Parse(fields[0]);
		Assert.Equal("1.5", fields[1]);
		DateTime.Parse(fields[2]);
		Assert.Equal("2.5", fields[3]);
	}

	[Fact]
	public void FileNameGetsTheCsvExtension()
	{
		WriteFile file = new WriteFile("data.txt");
		Assert.Equal("data.CSV", file.FileName);
		file.FileName = "plain";
		Assert.Equal("plain.CSV", file.FileName);
		file.FileName = ".hidden";
		// A leading dot is part of the name, not an extension.
		Assert.Equal(".hidden.CSV", file.FileName);
		file.FileName = Path.Combine("my.dir", "run.1.txt");
		// Dots in directory names are left alone; only the last extension of the file name is
		// replaced.
		Assert.Equal(Path.Combine("my.dir", "run.1.CSV"), file.FileName);
		file.FileName = Path.Combine("my.dir", "plain");
		Assert.Equal(Path.Combine("my.dir", "plain.CSV"), file.FileName);
	}

	[Fact]
	public void FloatsReadBackUnderACultureWithDecimalCommas()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// de-DE writes decimal commas, which would clash with the comma separator if numbers
		// followed the current culture.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			float[] rows = { 1.5f, -2.25f };
			Assert.True(new WriteFile(Name("data")).AddToFile(ref rows, 2, 2));
			float[] back = new float[2];
			int size = 1;
			// A size of 1 asks for one row, which is two values with two channels.
			Assert.True(new ReadFile(Name("data.CSV"), 2).Read(ref back, ref size));
			Assert.Equal(rows, back);
		}
		finally
		{
			// The culture is restored even when an assertion fails, so later facts on this thread
			// are unaffected.
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ReadFileReadsBlocksOfRows()
	{
		File.WriteAllText(Name("data.CSV"), "1.5,2,\n3,4,\n5,6.5,\n");
		ReadFile file = new ReadFile(Name("data.CSV"), 2);
		int[] first = new int[4];
		int size = 2;
		Assert.True(file.Read(ref first, ref size));
		// Reading 1.5 into an int buffer gives 1.
		Assert.Equal(new[] { 1, 2, 3, 4 }, first);
		float[] second = new float[2];
		size = 1;
		// A second Read continues after the rows already read, and may use a float buffer.
		Assert.True(file.Read(ref second, ref size));
		Assert.Equal(new[] { 5f, 6.5f }, second);
		Assert.True(file.CloseDataFile());
	}

	[Fact]
	public void EndOfFileGivesFalseAndTheRowsRead()
	{
		File.WriteAllText(Name("data.CSV"), "1,2,\n3,4,\n");
		ReadFile file = new ReadFile(Name("data.CSV"), 2);
		int[] buffer = new int[10];
		int size = 5;
		Assert.False(file.Read(ref buffer, ref size));
		// Asking for five rows from a two-row file gives false, with size set to the two rows read
		// and the rest of the buffer untouched.
		Assert.Equal(2, size);
		Assert.Equal(new[] { 1, 2, 3, 4, 0 }, new ArraySegment<int>(buffer, 0, 5));
		file.CloseDataFile();
	}

	[Fact]
	public void ABadRowFailsOnlyItsOwnRead()
	{
		File.WriteAllText(Name("data.CSV"), "a,b,\n1,2,\n");
		ReadFile file = new ReadFile(Name("data.CSV"), 2);
		int[] buffer = new int[2];
		int size = 1;
		Assert.False(file.Read(ref buffer, ref size));
		// The failed header row is used up, so the next Read gets the numeric row.
		Assert.True(file.Read(ref buffer, ref size));
		Assert.Equal(new[] { 1, 2 }, buffer);
		file.CloseDataFile();
	}

	[Fact]
	public void ReadNeedsFileNameAndChannels()
	{
		File.WriteAllText(Name("data.CSV"), "1,2,\n");
		int[] buffer = new int[2];
		int size = 1;
		ReadFile file = new ReadFile();
		Assert.False(file.Read(ref buffer, ref size));
		file.FileName = Name("data.CSV");
		Assert.False(file.Read(ref buffer, ref size));
		file.Channels = 2;
		Assert.True(file.Read(ref buffer, ref size));
		Assert.Equal(new[] { 1, 2 }, buffer);
		File.WriteAllText(Name("other.CSV"), "3,4,\n");
		file.FileName = Name("other.CSV");
		// Changing FileName makes the next Read start at the beginning of the new file.
		Assert.True(file.Read(ref buffer, ref size));
		Assert.Equal(new[] { 3, 4 }, buffer);
		file.CloseDataFile();
	}
}
