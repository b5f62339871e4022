/*
 * Runs xUnit facts against the board driver's two boards through EDREApi. Each fact picks a board
 * by index with Board. Stream sets up two-channel A/D streaming at the top rate, runs it for about
 * 20 ms and collects the samples, and the streaming, stream-file and interrupt facts all build on
 * it. Pick drives the modal select dialog from an Application.Idle handler, because SelectDialog
 * does not return until the dialog closes. Listen and Next turn Interrupt events into a queue that
 * a fact can wait on with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EDRE;
using Xunit;

// These run against the board driver's stand-in in stubs/, which simulates two boards with
// their D/A outputs wired to their A/D inputs.
public class EDRETests
{
	private static EDREApi Board(int index)
	{
		EDREApi api = new EDREApi();
		// Board numbers are positions in the driver's list, so index 0 and 1 name the same two
		// boards in every fact.
		api.SerialNumber = api.Query(QUERY.BRDSERIALNO, index);
		return api;
	}

	private static int Pick(int index)
	{
		// The handler starts as null so the delegate can refer to itself and unsubscribe.
		EventHandler pick = null;
		pick = delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (!(form is dialog.select))
					continue;
				// Unsubscribing first matters: otherwise the handler would stay on Idle and act on
				// the dialog opened by the next Pick with its old index.
				Application.Idle -= pick;
				// The select constructor adds the list before the OK button, so Controls[0] is the
				// ListBox and Controls[1] is the button.
				ListBox list = (ListBox)form.Controls[0];
				Assert.Equal(2, list.Items.Count);
				// A negative index closes the dialog without OK, and GetSerialNumber then gives 0.
				if (index < 0)
					form.Close();
				else
				{
					list.SelectedIndex = index;
					((Button)form.Controls[1]).PerformClick();
				}
				return;
			}
		};
		Application.Idle += pick;
		EDREApi api = new EDREApi();
		api.SelectDialog();
		return api.SerialNumber;
	}

	[Fact]
	public void SelectDialogSetsThePickedBoard()
	{
		// Pick(-1) closes the dialog unpicked, so SelectDialog leaves SerialNumber at 0.
		Assert.Equal(Board(1).SerialNumber, Pick(1));
		Assert.Equal(0, Pick(-1));
	}

	[Fact]
	public void BoardNameAndErrorText()
	{
		string name = Board(0).StrBoardName();
		Assert.NotEqual("", name);
		Assert.NotEqual(name, Board(1).StrBoardName());
		Assert.Equal("Bad serial number", new EDREApi().StrError(ERROR.EDRE_BAD_SN));
		Assert.Equal("OK", new EDREApi().StrError(ERROR.EDRE_OK));
	}

	[Fact]
	public void QueryDriverAndBoards()
	{
		// APINUMDEV is a driver-wide query, so the board argument is 0 and the result is the board
		// count.
		Assert.Equal(2, new EDREApi().Query(QUERY.APINUMDEV, 0));
		Assert.NotEqual(Board(0).SerialNumber, Board(1).SerialNumber);
		// The two boards report different A/D channel counts, so a query answered for the wrong
		// board would fail here.
		Assert.NotEqual(Board(0).Query(QUERY.ADNUMCHAN, 0), Board(1).Query(QUERY.ADNUMCHAN, 0));
		Assert.True(Board(1).Query(QUERY.DANUMCHAN, 0) > 1);
	}

	[Fact]
	public void DigitalPortsKeepWhatWasWritten()
	{
		EDREApi api = Board(0);
		int first = 0, second = 0;
		Assert.Equal(ERROR.EDRE_OK, api.MIOConfig(0, 1));
		// 0x5A and 0xA5 are bit complements, so swapped ports or a stuck bit would show up.
		Assert.Equal(ERROR.EDRE_OK, api.DIOWrite(0, 0x5A));
		Assert.Equal(ERROR.EDRE_OK, api.DIOWrite(1, 0xA5));
		Assert.Equal(ERROR.EDRE_OK, api.DIORead(0, ref first));
		Assert.Equal(ERROR.EDRE_OK, api.DIORead(1, ref second));
		Assert.Equal(0x5A, first);
		Assert.Equal(0xA5, second);
	}

	[Fact]
	public void SingleInputReadsTheWiredOutput()
	{
		EDREApi api = Board(1);
		int first = 0, second = 0;
		Assert.Equal(ERROR.EDRE_OK, api.DAWrite(0, 1500000));
		Assert.Equal(ERROR.EDRE_OK, api.DAWrite(1, -2000000));
		Assert.Equal(ERROR.EDRE_OK, api.ADSingle(0, CONSTANT.GAIN1, CONSTANT.RANGE10_10, ref first));
		Assert.Equal(ERROR.EDRE_OK, api.ADSingle(1, CONSTANT.GAIN1, CONSTANT.RANGE10_10, ref second));
		// D/A outputs are wired to the A/D inputs, so the readings must equal the written
		// microvolt values exactly.
		Assert.Equal(1500000, first);
		Assert.Equal(-2000000, second);
	}

	private static int Stream(EDREApi api, int[] buf)
	{
		// int.MaxValue asks for more than the board can do; ADConfig writes back the rate it used,
		// which must equal ADMAXFREQ.
		int frequency = int.MaxValue;
		Assert.Equal(ERROR.EDRE_OK, api.ADConfig(ref frequency, CONSTANT.CLKSRC_INTERNAL, CONSTANT.NORMAL, CONSTANT.RANGE10_10, new[] { 0, 1 }, new[] { CONSTANT.GAIN1, CONSTANT.GAIN1 }, 2));
		Assert.Equal(api.Query(QUERY.ADMAXFREQ, 0), frequency);
		Assert.Equal(ERROR.EDRE_OK, api.ADStart());
		Thread.Sleep(20);
		Assert.Equal(ERROR.EDRE_OK, api.ADStop());
		// size goes in as the buffer capacity and comes back as the number of samples delivered.
		int size = buf.Length;
		Assert.Equal(ERROR.EDRE_OK, api.ADGetData(buf, ref size));
		return size;
	}

	[Fact]
	public void StreamedInputScansTheChannelList()
	{
		EDREApi api = Board(0);
		api.DAWrite(0, 1000000);
		api.DAWrite(1, 2000000);
		int[] buf = new int[100000];
		int size = Stream(api, buf);
		// An upper bound below buf.Length shows that every sample fitted and none were cut off.
		Assert.InRange(size, 100, buf.Length - 1);
		for (int i = 0; i < size; i++)
			Assert.Equal(i % 2 == 0 ? 1000000 : 2000000, buf[i]);

		api.ADStart();
		Thread.Sleep(5);
		api.ADStop();
		ushort[] raw = new ushort[4];
		size = 2;
		Assert.Equal(ERROR.EDRE_OK, api.ADGetDataRaw(raw, ref size));
		Assert.Equal(2, size);
		// Only the two requested raw codes are written; the last two entries keep their initial 0.
		Assert.Equal(new ushort[] { 36044, 39321, 0, 0 }, raw);
	}

	[Fact]
	public void StreamFileHoldsTheSamplesHandedOut()
	{
		EDREApi api = Board(1);
		string name = Path.GetTempFileName();
		try
		{
			api.DAWrite(0, -1000000);
			api.DAWrite(1, 3000000);
			// The file name is passed as a char array ending in '\0'.
			Assert.Equal(ERROR.EDRE_OK, api.ADOpenStreamFile(CONSTANT.ADC_STREAM_MODE_NEW, (name + "\0").ToCharArray()));
			int[] streamed = new int[1000];
			int size = Stream(api, streamed);
			Assert.Equal(ERROR.EDRE_OK, api.ADCloseStreamFile());
			Assert.True(new FileInfo(name).Length > 0);

			int[] buf = new int[size + 10];
			// The buffer is 10 larger than the stream, so count == size shows the file holds
			// exactly the streamed samples.
			int count = buf.Length;
			Assert.Equal(ERROR.EDRE_OK, api.GetDataFromFile(0, buf, ref count));
			Assert.Equal(size, count);
			Assert.Equal(new ArraySegment<int>(streamed, 0, size), new ArraySegment<int>(buf, 0, size));
			ushort[] raw = new ushort[2];
			count = 2;
			Assert.Equal(ERROR.EDRE_OK, api.GetDataRawFromFile(1, raw, ref count));
			Assert.Equal(new ushort[] { 42597, 29490 }, raw);

			Assert.Equal(ERROR.EDRE_OK, api.ADOpenStreamFile(CONSTANT.ADC_STREAM_MODE_APPEND, (name + "\0").ToCharArray()));
			// Append mode adds the second run after the first, so the file then holds size + more
			// samples.
			int more = Stream(api, streamed);
			Assert.Equal(ERROR.EDRE_OK, api.ADCloseStreamFile());
			buf = new int[size + more + 10];
			count = buf.Length;
			api.GetDataFromFile(0, buf, ref count);
			Assert.Equal(size + more, count);
		}
		finally
		{
			// The temporary file is deleted whether or not an assertion failed.
			File.Delete(name);
		}
	}

	[Fact]
	public void OutputListsFeedTheInputs()
	{
		EDREApi api = Board(0);
		int uvolt = 0;
		Func<int, int> read = delegate(int channel)
		{
			Assert.Equal(ERROR.EDRE_OK, api.ADSingle(channel, CONSTANT.GAIN1, CONSTANT.RANGE10_10, ref uvolt));
			return uvolt;
		};
		Assert.Equal(ERROR.EDRE_OK, api.DAConfig(0, 1000, CONSTANT.DA_CLK_INTERNAL1, CONSTANT.DA_GATE_SOFT, 1, 3, new[] { 1000000, 2000000, 3000000 }));
		Assert.Equal(ERROR.EDRE_OK, api.DAConfig(1, 1000, CONSTANT.DA_CLK_INTERNAL1, CONSTANT.DA_GATE_SOFT, 0, 2, new[] { -1000000, -2000000 }));
		Assert.Equal(ERROR.EDRE_OK, api.DAControl(0, CONSTANT.DA_COMMAND_START));
		Assert.Equal(ERROR.EDRE_OK, api.DAControl(1, CONSTANT.DA_COMMAND_START));
		// Each single read advances the output one list entry. Channel 0, configured with 1, wraps
		// from 3000000 back to 1000000.
		Assert.Equal(new[] { 1000000, 2000000, 3000000, 1000000 }, new[] { read(0), read(0), read(0), read(0) });
		// Channel 1, configured with 0, stops at its last entry and keeps returning -2000000.
		Assert.Equal(new[] { -1000000, -2000000, -2000000 }, new[] { read(1), read(1), read(1) });
		Assert.Equal(ERROR.EDRE_OK, api.DAUpdateData(0, 2, new[] { 4000000, 5000000 }));
		// After four reads channel 0 is on its second entry, so the read after the update returns
		// the new second value, 5000000.
		Assert.Equal(5000000, read(0));
		Assert.Equal(ERROR.EDRE_OK, api.DAControl(0, CONSTANT.DA_COMMAND_STOP));
		Assert.Equal(ERROR.EDRE_OK, api.DAControl(1, CONSTANT.DA_COMMAND_STOP));
		// After stopping, the output keeps the last value it reached.
		Assert.Equal(5000000, read(0));
	}

	[Fact]
	public void CountersCountSoftGatePulses()
	{
		EDREApi api = Board(1);
		int first = -1, second = -1;
		Assert.Equal(ERROR.EDRE_OK, api.CTCfg(0, CONSTANT.CT_MODE_2, 0));
		Assert.Equal(ERROR.EDRE_OK, api.CTConfig(1, 2, 0, CONSTANT.CT_CLK_INT, CONSTANT.CT_GATE_DISABLE));
		Assert.Equal(ERROR.EDRE_OK, api.CTWrite(0, 3));
		Assert.Equal(ERROR.EDRE_OK, api.CTWrite(1, 3));
		Assert.Equal(ERROR.EDRE_OK, api.CTSoftGate(0, 1));
		Assert.Equal(ERROR.EDRE_OK, api.CTSoftGate(0, 1));
		Assert.Equal(ERROR.EDRE_OK, api.CTSoftGate(1, 1));
		Assert.Equal(ERROR.EDRE_OK, api.CTRead(0, ref first));
		Assert.Equal(ERROR.EDRE_OK, api.CTRead(1, ref second));
		// The reads equal the pulses sent (two and one), not the 3 written.
		Assert.Equal(2, first);
		Assert.Equal(1, second);
	}

	[Fact]
	public void TemperatureConversions()
	{
		EDREApi api = new EDREApi();
		Assert.Equal(25000, api.CalcCJCmC(250000));
		Assert.Equal(100000, api.CalcRTDmC(138500));
		Assert.Equal(125000, api.CalcTCmC('K', 4100, 25000));
		Assert.Equal(125000, api.CalcTCmC('J', 5200, 25000));
		// An unknown thermocouple type gives int.MinValue rather than an error code.
		Assert.Equal(int.MinValue, api.CalcTCmC('X', 5200, 25000));
	}

	private static BlockingCollection<int> Listen(EDREApi api)
	{
		BlockingCollection<int> events = new BlockingCollection<int>();
		// The Interrupt handler may run on another thread, so events go into a thread-safe
		// BlockingCollection.
		api.Interrupt += delegate(object sender, int i) { events.Add(i); };
		return events;
	}

	private static int Next(BlockingCollection<int> events)
	{
		int i;
		// The fact fails if no event arrives within 5 seconds.
		Assert.True(events.TryTake(out i, 5000));
		return i;
	}

	[Fact]
	public void InterruptsRaiseEvents()
	{
		EDREApi api = Board(0);
		BlockingCollection<int> events = Listen(api);
		Assert.Equal(ERROR.EDRE_OK, api.IntConfigure(4, 4, 0));
		Assert.Equal(ERROR.EDRE_OK, api.IntEnable());
		// Disabling another board's interrupts leaves this board's on.
		EDREApi other = Board(1);
		Assert.Equal(ERROR.EDRE_OK, other.IntEnable());
		Assert.Equal(ERROR.EDRE_OK, other.IntDisable());
		try
		{
			Stream(api, new int[10]);
			// Each streaming run after IntConfigure(4, 4, 0) raises one event with value 4.
			Assert.Equal(4, Next(events));
			Stream(api, new int[10]);
			Assert.Equal(4, Next(events));
		}
		finally
		{
			// Interrupts are disabled even if a check fails, so no worker keeps running after the
			// fact.
			api.IntDisable();
		}
	}

	[Fact]
	public void IntDisableEndsTheWorkerAfterOneLastEvent()
	{
		EDREApi api = Board(1);
		BlockingCollection<int> events = Listen(api);
		Assert.Equal(ERROR.EDRE_OK, api.IntEnable());
		Thread worker;
		try
		{
			// The worker thread is read from the private field m_Thread. IntDisable sits in
			// finally so it runs even if this lookup throws.
			worker = (Thread)typeof(EDREApi).GetField("m_Thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(api);
		}
		finally
		{
			Assert.Equal(ERROR.EDRE_OK, api.IntDisable());
		}
		// The worker doesn't keep the process alive.
		Assert.True(worker.IsBackground);
		// After IntDisable the worker must end within 5 seconds.
		Assert.True(worker.Join(5000));
		// The last event is EDRE_EVENT_FAILED, and nothing may follow it.
		Assert.Equal(ERROR.EDRE_EVENT_FAILED, Next(events));
		Assert.Equal(0, events.Count);
	}

	[Fact]
	public void UnknownSerialNumberGetsTheErrorBack()
	{
		EDREApi api = new EDREApi();
		// 12345 matches neither board, so every call returns EDRE_BAD_SN, and Query gives it in
		// place of a value.
		api.SerialNumber = 12345;
		int val = 0;
		Assert.Equal(ERROR.EDRE_BAD_SN, api.DIOWrite(0, 1));
		Assert.Equal(ERROR.EDRE_BAD_SN, api.ADSingle(0, CONSTANT.GAIN1, CONSTANT.RANGE10_10, ref val));
		Assert.Equal(ERROR.EDRE_BAD_SN, api.Query(QUERY.ADNUMCHAN, 0));
		Assert.Equal(ERROR.EDRE_BAD_SN, api.IntEnable());
	}
}
