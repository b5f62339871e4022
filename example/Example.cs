using System;
using System.Threading;
using EDRE;
using FileCSV;

// Sets two D/A channels of a board, streams the two A/D channels wired to them, writes the
// samples to a CSV file and reads the file back. Usage: Example.exe [serial number]
class Example
{
	static EDREApi api = new EDREApi();

	// Prints the driver's text for an error code and stops.
	static int Check(int status)
	{
		if (status < 0)
		{
			Console.WriteLine("Error " + status + ": " + api.StrError(status));
			Environment.Exit(1);
		}
		return status;
	}

	[STAThread]
	static void Main(string[] args)
	{
		if (args.Length > 0)
			api.SerialNumber = int.Parse(args[0]);
		else
			api.SelectDialog();
		int channels = Check(api.Query(QUERY.ADNUMCHAN, 0));
		Console.WriteLine("Board " + api.SerialNumber + ": " + api.StrBoardName() + ", " + channels + " A/D channels");

		Check(api.DAWrite(0, 1000000));
		Check(api.DAWrite(1, -2500000));
		int frequency = 1000;
		Check(api.ADConfig(ref frequency, CONSTANT.CLKSRC_INTERNAL, CONSTANT.NORMAL, CONSTANT.RANGE10_10, new int[] { 0, 1 }, new int[] { CONSTANT.GAIN1, CONSTANT.GAIN1 }, 2));
		Check(api.ADStart());
		Thread.Sleep(20);
		Check(api.ADStop());
		int[] samples = new int[8];
		int size = samples.Length;
		Check(api.ADGetData(samples, ref size));
		Console.WriteLine("Streamed at " + frequency + " Hz (uV):");
		for (int i = 0; i + 1 < size; i += 2)
			Console.WriteLine(samples[i] + "," + samples[i + 1]);

		// The header names the channels by number, so ReadFile, which reads numbers only, takes it
		// as the first row.
		WriteFile file = new WriteFile("example");
		file.WriteHeader("0,1,");
		file.AddToFile(ref samples, (ulong)size, 2);
		ReadFile reader = new ReadFile(file.FileName, 2);
		int[] rows = new int[size + 2];
		int count = size / 2 + 1;
		reader.Read(ref rows, ref count);
		reader.CloseDataFile();
		Console.WriteLine("Read back from " + file.FileName + ", channels " + rows[0] + " and " + rows[1] + ":");
		for (int i = 2; i + 1 < count * 2; i += 2)
			Console.WriteLine(rows[i] + "," + rows[i + 1]);
	}
}
