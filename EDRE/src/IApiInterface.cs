using System;
using System.Collections.Generic;
using Microsoft.VisualC;

namespace EDRE
{
    /// <summary>
    /// Common contract for each board implementation. Most methods return an int status code, and
    /// StrError turns such a code into text.
    /// </summary>
    public interface IApiInterface
    {

        /// <summary>
        /// Serial number of the board this instance talks to. It has a setter as well as a getter,
        /// so callers can assign it.
        /// </summary>
        int SerialNumber
        {
            get; set;
        }

        // Events

        event EDRE.EDREInterruptHandler Interrupt;

        /// <summary>
        /// Note: method only applicable to WinEDRE version used for the 'legacy' test sequence architecture !!!!!!
        /// </summary>
        void SelectDialog();

        /// <summary>
        /// String representation of the board name
        /// </summary>
        /// <returns>String representation of the board name</returns>
        string StrBoardName();

        /// <summary>
        /// Returns a description for an error returned by the low level apitools
        /// </summary>
        /// <returns>A description for an error returned by the low level apitools</returns>
        string StrError(int error);

        /// <summary>
        /// Provides information about the board & dongle software.
        /// </summary>
        /// <param name="querycode"> must be one of the following
        ///     0 : Module description (diagnostice ID) Ex: "EPXIe 7F23330"
        ///     1 : Number of analog input channels
        ///     2 : Number of analog output channels
        ///     3 : Number of digital input and output channels (multiplexed)
        ///     4 : Number of counter-timer channels
        ///     5 : Maximum sample rate (Hz). May depend on number of channels
        ///     6 : Maximum D/A update rate (Hz)
        ///     7 : Maximum counter-timer frequency
        /// </param>
        /// <param name="param">1 based index of the channel, or zero of the item is not channel specific</param>
        /// <returns>A numeric representation of the query (Frequency, range, digital lines etc) or -1 and error condition</returns>
        int Query(int querycode, int param);

        /// <summary>
        /// Provides cold junction compensation using A/D peripheral temperature readings.
        /// </summary>
        /// <param name="cjcuv">API type GetData value (External DAC output voltage)</param>
        /// <returns>temperature in kelvin. Caller is responsible for conversion to C/F</returns>
        int CalcCJCmC(int cjcuv);

        /// <summary>
        /// Provides RTD compensation using A/D peripheral temperature readings and external DAC excitation voltages.
        /// </summary>
        /// <param name="rtduv">API type Electrical (unit UV) internal current excitation voltage minus voltage to RTD</param>
        int CalcRTDmC(int rtduv);

        /// <summary>
        /// Provides measured temperature using A/D peripheral temperature readings and TC type
        /// </summary>
        /// <param name="tctype">API TC type. B, E, J, K, N, R, S and T currently supported.</param>
        /// <param name="tcuv">API type Electrical</param>
        /// <param name="ambientmc">API type Fahrenheit-millidegrees (Result of CalcCJCmC)</param>
        /// <returns>temperature in milli kelvin; Caller is responsible for conversion to C/F. returns an absolute minimum (-1000000000000) if temperature out of range</returns>
        int CalcTCmC(int tctype, int tcuv, int ambientmc);

        /// <summary>
        /// Digital I/O port synchronous read.
        /// If multiplexed with the counter interface the port must have been configured as a DIO port.
        /// If the port uses hardware handshaking, data returned reflects the state of the input lines.
        /// </summary>
        /// <param name="port">zero based port index.</param>
        /// <param name="val">return value by ref as an integer (bit mapped input data)</param>
        int DIORead(int port, ref int val);

        /// <summary>
        /// Digital I/O port synchronous write.
        /// If multiplexed with the counter interface the port must have been configured as a DIO port.
        /// If the port uses hardware handshaking, data written will not be output until the external device has  asserted its DRDY line. 
        /// </summary>
        /// <param name="port">Zero based port index</param>
        /// <param name="val">an integer (bit mapped input data)</param>
        int DIOWrite(int port, int val);

        /// <summary>
        /// Used in multiplexed I/O applications to configure the direction of an I/O port.
        /// </summary>
        /// <param name="port">Zero based I/O port index</param>
        /// <param name="val">0 = program as counter port, 1 = program as digital output port, 2 = program as digital input port</param>
        int MIOConfig(int port, int val);

        /// <summary>
        /// Synchronous A/D read.
        /// </summary>
        /// <param name="channel">Zero based channel index</param>
        /// <param name="gain">Gain index</param>
        /// <param name="range">Range index</param>
        /// <param name="uvolt">Return value of sampled A/D input by ref in electrical units (microvolts)</param>
        int ADSingle(int channel, int gain, int range, ref int uvolt);

        /// <summary>
        /// Configures the A/D peripheral for streaming input.
        /// </summary>
        /// <param name="frequency">Sample rate (hz)</param>
        /// <param name="clocksrc">0 = external, 1 = internal</param>
        /// <param name="burst">0 = Stream mode: sample rate is lower of sample clock or interchannel count expires, 1 = Burst mode: channel count advances at sample clock rate</param>
        /// <param name="range">range index. If physical range is zero the engineering unit will be 32 bit binary A/D counts.</param>
        /// <param name="chanlist">The array of channel indexes in the scan list</param>
        /// <param name="gainlist">The array of gains asssociated with each channel in the scan list.</param>
        /// <param name="listsize">Number of elements in channel list and gain list arrays</param>
        int ADConfig(ref int frequency, int clocksrc, int burst, int range, int[] chanlist, int[] gainlist, int listsize);

        /// <summary>
        /// Starts the streaming acquisition set up by ADConfig, so ADConfig comes first.
        /// </summary>
        int ADStart();
        /// <summary>
        /// Ends the streaming acquisition begun by ADStart.
        /// </summary>
        int ADStop();
        /// <summary>
        /// Fetches streamed samples as int values. With a nonzero physical range these are
        /// electrical units; with range zero in ADConfig they are binary A/D counts. bufsize is
        /// passed by ref, so the implementation may change it. The caller should read it back
        /// rather than assume buf was filled to the size requested.
        /// </summary>
        int ADGetData(int[] buf, ref int bufsize);
        /// <summary>
        /// Same as ADGetData, but the samples come back as unsigned 16-bit values. bufsize is again
        /// by ref and may be changed on return.
        /// </summary>
        int ADGetDataRaw(ushort[] buf, ref int bufsize);
        /// <summary>
        /// Reads stored samples from the stream file rather than from the live acquisition. start
        /// gives where in the file to begin. bufsize is by ref, so check it on return for the count
        /// actually read.
        /// </summary>
        int GetDataFromFile(int start, int[] buf, ref int bufsize);
        /// <summary>
        /// Raw 16-bit counterpart of GetDataFromFile, with the same start and bufsize handling.
        /// </summary>
        int GetDataRawFromFile(int start, ushort[] buf, ref int bufsize);
        /// <summary>
        /// Opens the file that streamed data is written to. The name is passed as a char array, not
        /// a string.
        /// </summary>
        int ADOpenStreamFile(int mode, char[] filename);
        /// <summary>
        /// Closes the file opened by ADOpenStreamFile.
        /// </summary>
        int ADCloseStreamFile();

        /// <summary>
        /// Synchronous D/A write.
        /// </summary>
        /// <param name="channel">Zero based channel index</param>
        /// <param name="uvolt">Output in electrical units (Microvolts)</param>
        int DAWrite(int channel, int uvolt);

        /// <summary>
        /// Configures the D/A peripheral for synchronous or continuous output.
        /// </summary>
        /// <param name="channel">Zero based channel index</param>
        /// <param name="frequency">Upate rate in Hz</param>
        /// <param name="clocksrc">0 = External, 1 = Internal</param>
        /// <param name="gatesrc">1 = External, 1= Internal (MX & PXI-6259 only)</param>
        /// <param name="continuous">1 = Continuous output, 0 = single cycle</param>
        /// <param name="length">Length of list of outputs</param>
        /// <param name="uvolt">Array of outputs in electrical units (microvolts)</param>
        int DAConfig(int channel, int frequency, int clocksrc, int gatesrc, int continuous, int length, int[] uvolt);

        /// <summary>
        /// starts or stops continuous output.
        /// Not applicable to single cycle output type
        /// </summary>
        /// <param name="channel">Zero based channel index</param>
        /// <param name="command">0 = Stop, 1 = Start</param>
        int DAControl(int channel, int command);

        /// <summary>
        /// Updates continuous output
        /// </summary>
        /// <param name="channel">Zero based channel index</param>
        /// <param name="length">List length.  Must not be greater than length defined in earlier call to DAConfig </param>
        /// <param name="uvolt">List of output values in electrical units (microvolts)</param>
        int DAUpdateData(int channel, int length, int[] uvolt);
        
        /// <summary>
        /// Initializes the counter timer or controls its output state.
        /// </summary>
        /// <param name="ct">Zero based counter channel</param>
        /// <param name="val">-1 = disable the counter output (High-Z); 0=force the output low; 1=force the output high; 2=enable the counter output; 3=reset the counter</param>
        int CTWrite(int ct, int val);

        /// <summary>
        /// Retrieves the current value of the specified counter.
        /// </summary>
        /// <param name="ct">Zero based counter index</param>
        /// <param name="val">Current counter value held by ref</param>
        int CTRead(int ct, ref int val);

        /// <summary>
        /// Generates a zero count or zero period gate pulse for the specified counter.
        /// </summary>
        /// <param name="ct">Zero based counter channel</param>
        /// <param name="gate">1 = Generate a zero count software gate pulse, 2 = Generate a zero period software gate pulse</param>
        int CTSoftGate(int ct, int gate);

        /// <summary>
        /// Configures the counter's mode and binary coded decimal (BCD) setting. 
        /// </summary>
        /// <param name="ct">Zero based counter channel</param>
        /// <param name="mode">Zero based mode index</param>
        /// <param name="BCD">0 - Binary configuration, 1 = BCD configuration</param>
        int CTCfg(int ct, int mode, int BCD);

        /// <summary>
        /// Configures the counter functionallity
        /// </summary>
        /// <param name="ct">Zero based counter channel</param>
        /// <param name="mode">0 - Single mode, 1 - Retriggerable mode, 2 = Continous mode</param>
        /// <param name="type">Counter type index</param>
        /// <param name="clocksrc">Clock source selection option index</param>
        /// <param name="gatesrc">Gate source selection option index: Gate source must be 0 = internal software or 1 = PFI Source Select #1 for continuous mode</param>
        int CTConfig(int ct, int mode, int type, int clocksrc, int gatesrc);

        /// <summary>
        /// Configures the specified analog input interrupt.
        /// Note: Not available on the API code EPXI 7255 or IOtech 709 devices.
        /// </summary>
        /// <param name="src">Zero based input source</param>
        /// <param name="mode">0 = FIFO interrupt every 512 points (derived from crystal), 1 = Not valid 2 = Trigger interrupt once only 3 = counter threshold 4 = acquisition complete interrupt( all interrupt sources supported except ID = 3)</param>
        /// <param name="type">interrupt detection circuitry [0 = edge (275 ns), 1 = edge (1600 ns), 2 = Not used, 3 = Level detection]</param>
        int IntConfigure(int src, int mode, int type);

        /// <summary>
        /// Enables the A/D interface to generate interrupts.
        /// </summary>
        int IntEnable();

        /// <summary>
        /// Disables the A/D interface to generate interrupts.
        /// </summary>
        int IntDisable();

    }
}
