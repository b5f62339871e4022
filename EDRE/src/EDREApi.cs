/*
 * Exposes the native EDRApi library to managed code. The API class declares its entry points
 * through P/Invoke, and EDREApi wraps most of them as instance methods that add the stored serial
 * number as the first argument and return the native int unchanged; the Calc wrappers add no
 * serial number. QUERY, CONSTANT, BOARDTYPE and ERROR hold plain integer codes that callers pass
 * in or compare results against. A board is chosen by setting SerialNumber or through
 * SelectDialog, and this has to happen before any board call, because each call uses whatever
 * m_SerialNumber holds at that moment. Interrupts are delivered by a background thread that
 * IntEnable starts and IntDisable stops. That thread blocks in the native wait and raises the
 * Interrupt event with each returned value.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace EDRE
{
	/// <summary>
	/// Query codes handed to EDRE_Query through Query. They are grouped by hundreds (1–25, 100–157,
	/// 200–206, 300–302, 400–407, 450–451, 500–504, 600–610, 700–722), with gaps inside the groups.
	/// They are mutable static fields rather than const, so they cannot be used as switch case
	/// labels, and assigning to one changes it for every user in the process.
	/// </summary>
	public class QUERY
	{
		public static int APIMAJOR = 1;
		public static int APIMINOR = 2;
		public static int APIBUILD = 3;
		public static int APIOS = 4;
		public static int APINUMDEV = 5;
		/// <summary>
		/// The numbering jumps from 5 to 9 here, so no field in this class has the values 6 to 8.
		/// </summary>
		public static int APILOADDEV = 9;
		public static int BRDTYPE = 10;
		public static int BRDREV = 11;
		public static int BRDYEAR = 12;
		public static int BRDMONTH = 13;
		public static int BRDDAY = 14;
		public static int BRDSERIALNO = 15;
		public static int BRDBUSTYPE = 16;
		public static int BRDDRVTYPE = 17;
		public static int BRDBASEADDR = 18;
		public static int BRDINDEX = 19;
		public static int DRVMAJOR = 20;
		public static int DRVMINOR = 21;
		public static int DRVBUILD = 22;
		public static int FRMMAJOR = 23;
		public static int FRMMINOR = 24;
		public static int FRMBUILD = 25;
		public static int ADNUMCHAN = 100;
		public static int ADNUMSH = 101;
		public static int ADMAXFREQ = 102;
		public static int ADBUSY = 103;
		public static int ADFIFOSIZE = 104;
		public static int ADFIFOOVER = 105;
		public static int ADBUFFSIZE = 106;
		public static int ADBUFFOVER = 107;
		public static int ADBUFFALLOC = 108;
		public static int ADUNREAD = 109;
		public static int ADEXTCLK = 110;
		public static int ADEXTTRIG = 111;
		public static int ADBURST = 112;
		public static int ADRANGE = 113;
		public static int ADSETCLKSRC = 114;
		public static int ADCLRBUF = 115;
		public static int ADNUMMA = 130;
		public static int ADNUMTMP = 140;
		public static int ADAMBCHAN = 141;
		public static int ADIRQLEVEL = 142;
		public static int ADRELGETDATA = 143;
		public static int ADNUMRANGES = 144;
		public static int ADRANGES = 145;
		public static int ADNUMMODES = 146;
		public static int ADMODES = 147;
		public static int ADNUMGAINS = 148;
		public static int ADGAINS = 149;
		public static int ADNUMTRIG = 150;
		public static int ADTRIG = 151;
		public static int ADNUMTRIGMODE = 152;
		public static int ADTRIGMODE = 153;
		public static int ADNUMCLK = 154;
		public static int ADCLK = 155;
		public static int ADNUMGATES = 156;
		public static int ADGATE = 157;

		public static int DANUMCHAN = 200;
		public static int DAMAXFREQ = 201;
		public static int DABUSY = 202;
		public static int DAFIFOSZ = 203;
		public static int DABUFSZ = 204;
		public static int DABUFSPACE = 205;
		public static int DABUFUNDER = 206;

		public static int CTNUM = 300;
		public static int CTBUSY = 301;
		public static int CTLATCHALL = 302;

		public static int DIONUMPORT = 400;
		public static int DIOQRYPORT = 401;
		public static int DIOPORTWIDTH = 402;
		/// <summary>
		/// Declared ahead of 403–406 but numbered 407, after DIOFFRES. Match these codes by value,
		/// not by their order in the source.
		/// </summary>
		public static int DIOCFG = 407;
		public static int DIOOPTO = 403;
		public static int DIOOPTOFF = 404;
		public static int DIOOPTOFFP = 405;
		public static int DIOFFRES = 406;

		public static int DSRPSU = 450;
		public static int DSRPSUERR = 451;

		public static int INTNUMSRC = 500;
		public static int  INTSTATUS = 501;
		public static int INTBUSCONNECT = 502;
		public static int INTISAVAILABLE = 503;
		public static int INTNUMTRIG = 504;

		// Ethernet I/O Functions
		public static int NETIPADDRESS = 600;
		public static int NETDISCON = 601;
		public static int NETPROGOPEN = 602;
		public static int NETPROGCLOSE = 603;
		public static int NETSETIPADDRESS = 604;
		public static int NETSETMASK = 605;
		public static int NETSETGATEWAY = 606;
		public static int NETGETMACADDRESS = 607;
		public static int NETGETIPADDRESS = 608;
		public static int NETGETMASK = 609;
		public static int NETGETGATEWAY = 610;

		// Serial I/O Functions
		public static int SRLGETBAUD = 700;
		public static int SRLSETBAUD = 701;
		public static int SRLGETSEND = 710;
		public static int SRLGETRECV = 711;
		public static int SRLGETERRS = 712;
		public static int SRL22WRITE = 720;
		public static int SRL22MODE = 721;
		public static int SRL22SYNC = 722;
	}

	/// <summary>
	/// Argument codes for the wrapper methods. Many groups reuse the same small numbers, so a value
	/// means something only together with the parameter it is passed as. For example, 0 is
	/// RANGE5_5, NORMAL, GAIN1, UNI_SINGLE and AD_TRIG_INTERNAL all at once.
	/// </summary>
	public class CONSTANT
	{
		// General Analog Defines
		public static int RANGE5_5 = 0;
		public static int RANGE0_10 = 1;
		public static int RANGE10_10 = 2;
		public static int RANGEDIFF5_5 = 3;
		public static int RANGEDIFF0_10 = 4;
		public static int RANGEDIFF10_10 = 5;
		public static int RANGE0_5 = 6;
		public static int RANGEDIFF0_5 = 7;
		public static int RANGE25_25 = 8;
		public static int RANGEDIFF25_25 = 9;
		public static int RANGE0_20MA = 10;

		public static int NORMAL = 0;
		public static int BURST = 1;
		/// <summary>
		/// The gain codes skip 1 and are not ordered by the factor in their names: GAIN10 is 2
		/// while GAIN2 is 4. Comparing the codes numerically therefore does not rank gains.
		/// </summary>
		public static int GAIN1 = 0;
		public static int GAIN10 = 2;
		public static int GAIN1000 = 3;
		public static int GAIN2 = 4;
		public static int GAIN5 = 5;
		public static int GAIN20 = 6;
		public static int GAIN50 = 7;

		public static int UNI_SINGLE = 0;
		public static int BI_SINGLE = 1;
		public static int UNI_DIFF = 2;
		public static int BI_DIFF = 3;

		// AD Defines
		public static int AD_TRIG_INTERNAL = 0;
		public static int AD_TRIG_EXTERNAL = 1;
		public static int AD_TRIG_REF = 2;

		public static int AD_TRIG_POS = 0;
		public static int AD_TRIG_NEG = 1;
		public static int AD_TRIG_RIS = 2;
		public static int AD_TRIG_FAL = 3;

		public static int AD_CLK_INTERNAL = 0;
		public static int AD_CLK_EXTERNAL = 1;
		public static int AD_CLK_UNDEFINED = 2;

		public static int GATESRC_INTERNAL = 0;
		public static int GATESRC_EXTERNAL = 1;

		public static int CLKSRC_INTERNALGATE = 0;
		public static int CLKSRC_INTERNAL = 1;
		public static int CLKSRC_EXTERNAL = 2;
		public static int CLKSRC_EXTERNALGATE = 3;

		public static int ADCSRC_INTERNAL = 0;
		public static int ADCSRC_EXTERNAL = 1;

		public static int TRIGSRC_ENABLED = 0;
		public static int TRIGSRC_EXTERNAL = 1;
		public static int TRIGSRC_LEVEL = 2;

		// DA Defines
		public static int DA_CLK_NONE = 0;
		public static int DA_CLK_INTERNAL1 = 1;
		public static int DA_CLK_INTERNAL2 = 2;
		public static int DA_CLK_INTERNAL3 = 3;
		public static int DA_CLK_INTERNAL4 = 4;
		public static int DA_CLK_SOFT = 5;
		public static int DA_CLK_EXTERNAL = 6;

		public static int DA_GATE_SOFT = 0;
		public static int DA_GATE_EXT = 1;

		public static int DA_COMMAND_NULL = 0;
		public static int DA_COMMAND_START = 1;
		public static int DA_COMMAND_STOP = 2;
		public static int DA_COMMAND_PAUSE = 3;
		public static int DA_COMMAND_CONT = 4;
		public static int DA_COMMAND_CLOCK = 5;

		// CT Defines
		public static int CT_MODE_0 = 0;
		public static int CT_MODE_1 = 1;
		public static int CT_MODE_2 = 2;
		public static int CT_MODE_3 = 3;
		public static int CT_MODE_4 = 4;
		public static int CT_MODE_5 = 5;

		/// <summary>
		/// This pair and the CT_CLK_EXT… set below overlap in value: CT_CLK_INT and CT_CLK_EXT are
		/// both 0. The two sets cannot be told apart once reduced to an int.
		/// </summary>
		public static int CT_CLK_INT = 0;
		public static int CT_CLK_EX = 1;

		public static int CT_CLK_EXT = 0;
		public static int CT_CLK_2MHZ = 1;
		public static int CT_CLK_8MHZ = 2;
		public static int CT_CLK_100KHZ = 3;
		public static int CT_CLK_20MHZ = 4;
		public static int CT_CLK_40MHZ = 5;

		public static int CT_GATE_DISABLE = 0;
		public static int CT_GATE_ENABLED = 1;
		public static int CT_GATE_EXTERNAL = 2;

		// DIO Config
		public static int DIOOUT = 0;
		public static int DIOIN = 1;              
		public static int DIOINOROUT = 2; 
		public static int DIOINANDOUT = 3;

		/// <summary>
		/// ADC_STREAM_MODE_NUM is 2, one past the last mode value, which matches the count of the
		/// two modes before it.
		/// </summary>
		public static int ADC_STREAM_MODE_NEW = 0;
		public static int ADC_STREAM_MODE_APPEND = 1;
		public static int ADC_STREAM_MODE_NUM = 2;

		/// <summary>
		/// This set is separate from DIOOUT–DIOINANDOUT above. The two agree for out (0) and in
		/// (1), but in-and-out is 3 there and 2 here, and 3 here is CFGDIOAUTO.
		/// </summary>
		public static int CFGDIOOUT = 0;
		public static int CFGDIOIN = 1;              
		public static int CFGDIOINANDOUT = 2; 
		public static int CFGDIOAUTO = 3;
	}

	/// <summary>
	/// Board type codes. Several families are built as a base plus a small offset, so subtracting
	/// the base gives the index within the family. For example, PCI836A is 200 + 1 = 201 and USB24A
	/// is 8192 + 1 = 8193.
	/// </summary>
	public class BOARDTYPE
	{
		// Device Driver Support
		public static int NOBOARD = 0;
		public static int PCI36C = 1;         /* Fixed Gain             */
		public static int PCI36C_ADV = 2;         /* Selectable Gain        */
		public static int PCI63C16 = 3;
		public static int PCI63C32 = 4;
		public static int PCI62C16 = 5;
		public static int PCI62C32 = 6;
		public static int PCI62C48 = 7;
		public static int PCI773T16 = 10;
		public static int PCI773R16 = 11;
		public static int PCI30G = 20;
		public static int PCI30GA = 21;
		public static int PCI30G32 = 22;
		public static int PCI30GA32 = 23;
		public static int PCI30GS4 = 24;
		public static int PCI30GS16 = 25;
		public static int PCI30GAS4 = 26;
		public static int PCI30GAS16 = 27;
		public static int PCI30F = 28;
		public static int PCI30FA = 29;
		public static int PCI30F32 = 30;
		public static int PCI30FA32 = 31;
		public static int PCI30FS4 = 32;
		public static int PCI30FS16 = 33;
		public static int PCI30FAS4 = 34;
		public static int PCI30FAS16 = 35;
		public static int PCI26 = 36;

		public static int PCI725 = 50;
		public static int PCI726 = 51;
		public static int PCI730 = 52;
		public static int PCI14B = 60;
		public static int PCI14C = 61;
		public static int PCI762_16 = 62;    /* DIO board 16 inputs    */
		public static int PCI762_32 = 63;    /* DIO board 32 inputs    */
		public static int PCI762_48 = 64;    /* DIO board 48 inputs    */
		public static int PCI763_16 = 65;    /* PCI764 board 16 outputs */
		public static int PCI763_32 = 66;    /* PCI764 board 32 outputs */
		public static int PCI769 = 67;
		public static int PCI766A8 = 70;
		public static int PCI766A16 = 71;
		public static int PCI766A24 = 72;
		public static int PCI70316 = 80;
		public static int PCI70316A = 81;
		public static int PCI70364A = 82;
		public static int PCI70364 = 83;
		public static int PCI703S8 = 84;
		public static int PCI703S8A = 85;
		public static int PCI703S16 = 86;
		public static int PCI703S16A = 87;
		public static int PCI70332 = 88;
		public static int PCI70332A = 89;

		public static int PC104_30G = 90;
		public static int PC104_30GA = 91;
		public static int PC104_30F = 92;
		public static int PC104_30FA = 93;
		public static int PC104_72A = 94;
		public static int PC104_30H = 99;

		public static int PC36C = 100;
		public static int PC14B = 101;
		public static int PC62C = 102;
		public static int PC192A = 103;
		public static int PC166 = 104;
		public static int PC61 = 105;
		public static int PC60 = 106;
		public static int PC40 = 107;
		public static int PC58 = 108;
		public static int PC73C = 109;
		
		public static int PCDEMO = 150;
		
		/// <summary>
		/// PC104PLUS_OFFSET and PC104P69 both hold 160, so the first PC104P entry sits at offset
		/// zero from that base.
		/// </summary>
		public static int PC104PLUS_OFFSET = 160;
		public static int PC104P69 = 160;
		public static int PC104P25 = 170;
		public static int PC104P26 = 171;
		public static int PC104P30 = 172;

		// PROMETHUS Driver
		public static int PCI800_Offset = 200;
		public static int PCI836A = (PCI800_Offset + 1);
		public static int PCI836C = (PCI800_Offset + 2);
		public static int PCI848A = (PCI800_Offset + 10);
		public static int PCI848C = (PCI800_Offset + 11);
		public static int PCI896A = (PCI800_Offset + 20);
		public static int PCI896C = (PCI800_Offset + 21);
		public static int PCI8192A = (PCI800_Offset + 30);
		public static int PCI8192C = (PCI800_Offset + 31);

		/// <summary>
		/// The PCI800 codes above run from 201 to 231. PCBOARD_ERR is 200 + 32 = 232, and
		/// EDRE_NumOfBoards is 200 + 33 = 233, one past it.
		/// </summary>
		public static int PCBOARD_ERR = (PCI800_Offset + 32);
		public static int EDRE_NumOfBoards = (PCI800_Offset + 33);

		//SERIAL Driver
		public static int EDRE_SRL_DEVOFFSET = 4096;
		/// <summary>
		/// Serial and USB entries with the same suffix use the same offset. SRL66C is 4096 + 23 =
		/// 4119 and USB66C is 8192 + 23 = 8215. SRL22A, at offset 24, has no USB entry.
		/// </summary>
		public static int SRL24A = (EDRE_SRL_DEVOFFSET + 1);
		public static int SRL24C = (EDRE_SRL_DEVOFFSET + 2);
		public static int SRL48A = (EDRE_SRL_DEVOFFSET + 3);
		public static int SRL48C = (EDRE_SRL_DEVOFFSET + 4);
		public static int SRL72A = (EDRE_SRL_DEVOFFSET + 5);
		public static int SRL72C = (EDRE_SRL_DEVOFFSET + 6);
		public static int SRL96A = (EDRE_SRL_DEVOFFSET + 7);
		public static int SRL96C = (EDRE_SRL_DEVOFFSET + 8);
		public static int SRL120A = (EDRE_SRL_DEVOFFSET + 9);
		public static int SRL120C = (EDRE_SRL_DEVOFFSET + 10);
		public static int SRL62A = (EDRE_SRL_DEVOFFSET + 11);
		public static int SRL62C = (EDRE_SRL_DEVOFFSET + 12);
		public static int SRL63A = (EDRE_SRL_DEVOFFSET + 13);
		public static int SRL63C = (EDRE_SRL_DEVOFFSET + 14);
		public static int SRL26 = (EDRE_SRL_DEVOFFSET + 19);
		public static int SRL27 = (EDRE_SRL_DEVOFFSET + 20);
		public static int SRL30 = (EDRE_SRL_DEVOFFSET + 21);
		public static int SRL66A = (EDRE_SRL_DEVOFFSET + 22);
		public static int SRL66C = (EDRE_SRL_DEVOFFSET + 23);

		public static int SRL22A = (EDRE_SRL_DEVOFFSET + 24);
		public static int SRL73T8 = (EDRE_SRL_DEVOFFSET + 32);
		public static int SRL73T16 = (EDRE_SRL_DEVOFFSET + 33);
		public static int SRL73T32 = (EDRE_SRL_DEVOFFSET + 34);
		public static int SRL73R8 = (EDRE_SRL_DEVOFFSET + 35);
		public static int SRL73R16 = (EDRE_SRL_DEVOFFSET + 36);
		public static int SRL73R32 = (EDRE_SRL_DEVOFFSET + 37);

		public static int SRLRUGDAQ = (EDRE_SRL_DEVOFFSET + 48);

		/// <summary>
		/// A plain 49, not 4096 + 49. It equals one past the highest serial offset (SRLRUGDAQ at
		/// 48), so it counts offset slots 0 to 48 rather than being a type code itself.
		/// </summary>
		public static int EDRE_NumOfSerialDevices = 49;

		//USB Driver
		public static int EDRE_USB_DEVOFFSET = 8192;
		public static int USB24A = (EDRE_USB_DEVOFFSET + 1);
		public static int USB24C = (EDRE_USB_DEVOFFSET + 2);
		public static int USB48A = (EDRE_USB_DEVOFFSET + 3);
		public static int USB48C = (EDRE_USB_DEVOFFSET + 4);
		public static int USB72A = (EDRE_USB_DEVOFFSET + 5);
		public static int USB72C = (EDRE_USB_DEVOFFSET + 6);
		public static int USB96A = (EDRE_USB_DEVOFFSET + 7);
		public static int USB96C = (EDRE_USB_DEVOFFSET + 8);
		public static int USB120A = (EDRE_USB_DEVOFFSET + 9);
		public static int USB120C = (EDRE_USB_DEVOFFSET + 10);
		public static int USB62A = (EDRE_USB_DEVOFFSET + 11);
		public static int USB62C = (EDRE_USB_DEVOFFSET + 12);
		public static int USB63A = (EDRE_USB_DEVOFFSET + 13);
		public static int USB63C = (EDRE_USB_DEVOFFSET + 14);
		public static int USB26 = (EDRE_USB_DEVOFFSET + 19);
		public static int USB27 = (EDRE_USB_DEVOFFSET + 20);
		public static int USB30 = (EDRE_USB_DEVOFFSET + 21);
		public static int USB66A = (EDRE_USB_DEVOFFSET + 22);
		public static int USB66C = (EDRE_USB_DEVOFFSET + 23);

		public static int USB73T8 = (EDRE_USB_DEVOFFSET + 32);
		public static int USB73T16 = (EDRE_USB_DEVOFFSET + 33);
		public static int USB73T32 = (EDRE_USB_DEVOFFSET + 34);
		public static int USB73R8 = (EDRE_USB_DEVOFFSET + 35);
		public static int USB73R16 = (EDRE_USB_DEVOFFSET + 36);
		public static int USB73R32 = (EDRE_USB_DEVOFFSET + 37);

		public static int USBRUGDAQ = (EDRE_USB_DEVOFFSET + 48);

		/// <summary>
		/// Built the same way as the serial count: 49 slots for offsets 0 to 48, not 8192 + 49.
		/// </summary>
		public static int EDRE_NumOfUSBDevices = 49;

		// Serial Number Offsets
		public static int PCI_SN_OFFSET = 1000000000;
		public static int ISA_SN_OFFSET = 100000000;
		public static int PC104_SN_OFFSET = 10000000;

		public static int ISA_PCDEMO_OFFSET = 100; //* 100-199 PCDEMO
		public static int ISA_PC14B_OFFSET = 200; //* 200-299 PC14 and PCI742
		public static int ISA_PC36C_OFFSET = 300;	//* 300-399 PC36C and PCI736
		public static int ISA_PC192A_OFFSET = 400; //* 400-409 PC192
		public static int ISA_PC60_OFFSET = 420; //* 420-439
		public static int ISA_PC61_OFFSET = 440; //* 440-459
		public static int ISA_PC40_OFFSET = 460; //* 460-479
		public static int ISA_PC58_OFFSET = 480;
		public static int ISA_PC73C_OFFSET = 500; //* 500-599 PC73C
		public static int ISA_PC10430FG_OFFSET = 600;    //* 600-699 PC104 30FG
		public static int ISA_PC10472A_OFFSET = 700;

		public static int DIO_ISA_NumOfDev = 10;
		public static int DA_ISA_NumOfDev = 10;
		public static int AD_ISA_NumOfDev = 10;

		public static int DIO_PCI_NumOfDev = 4;
		public static int DA_PCI_NumOfDev = 4;
		public static int AD_PCI_NumOfDev = 4;

		public static int DIO_104_NumOfDev = 10;
		public static int DA_104_NumOfDev = 4;
		public static int AD_104_NumOfDev = 4;

		/// <summary>
		/// Bus codes in one run from 0 to 7, with PC_BUS_NONE at 0.
		/// </summary>
		public static int PC_BUS_NONE = 0;
		public static int PC_BUS_ISA = 1;
		public static int PC_BUS_PCI = 2;
		public static int PC_BUS_104 = 3;
		public static int PC_BUS_USB = 4;
		public static int PC_BUS_SER = 5;
		public static int PC_BUS_ETH = 6;
		public static int PC_BUS_WRL = 7;

	}

	/// <summary>
	/// Status codes coming back from the native calls, which the wrappers return unchanged. EDRE_OK
	/// is 0 and every failure code is negative, which is why IntEnable treats status &lt; 0 as
	/// failure. EDRE_NumErrorCodes is 36 because the codes run from 0 down to -35.
	/// </summary>
	public class ERROR
	{
		public static int EDRE_OK = 0;
		public static int EDRE_FAIL = -1;
		public static int EDRE_BAD_FN = -2;
		public static int EDRE_BAD_SN = -3;

		public static int EDRE_BAD_DEVICE = -4;
		public static int EDRE_BAD_OS = -5;
		public static int EDRE_EVENT_FAILED = -6;
		public static int EDRE_EVENT_TIMEOUT = -7;
		public static int EDRE_INT_SET = -8;

		public static int EDRE_DA_BAD_RANGE = -9;
		public static int EDRE_AD_BAD_CHANLIST = -10;
		public static int EDRE_BAD_FREQUENCY = -11;
		public static int EDRE_BAD_BUFFER_SIZE = -12;
		public static int EDRE_BAD_PORT = -13;
		public static int EDRE_BAD_PARAMETER = -14;
		public static int EDRE_BUSY = -15;
		public static int EDRE_IO_FAIL = -16;
		public static int EDRE_BAD_ADGAIN = -17;
		public static int EDRE_BAD_QUERY = -18;
		public static int EDRE_BAD_CHAN = -19;
		public static int EDRE_BAD_VALUE = -20;
		public static int EDRE_BAD_CT = -21;
		public static int EDRE_BAD_CHANLIST = -22;
		public static int EDRE_BAD_CONFIG = -23;
		public static int EDRE_BAD_MODE = -24;
		public static int EDRE_HW_ERROR = -25;
		public static int EDRE_HW_BUSY = -26;
		public static int EDRE_BAD_BUFFER = -27;
		public static int EDRE_REG_ERROR = -28;
		public static int EDRE_OUT_RES = -29;
		public static int EDRE_IO_PENDING = -30;
		public static int EDRE_NET_ERROR = -31;
		public static int EDRE_FILE_ERROR = -32;
		public static int EDRE_FILE_OPEN = -33;
		public static int EDRE_PACKET_ERR = -34;
		public static int EDRE_FIFO_ERR = -35;
		public static int EDRE_NumErrorCodes = 36;

		/// <summary>
		/// Each ERR_ value is the magnitude of an EDRE_ code with a matching name. ERR_FREQ 11
		/// pairs with EDRE_BAD_FREQUENCY -11, and ERR_FIFO 35 pairs with EDRE_FIFO_ERR -35. A
		/// negative status s compares to these as -s.
		/// </summary>
		public static int ERR_OK = 0;
		public static int ERR_FAIL = 1;
		public static int ERR_FN = 2;
		public static int ERR_SN = 3;
		public static int ERR_FREQ = 11;
		public static int ERR_BUSY = 15;
		public static int ERR_HW = 25;
		public static int ERR_FIFO = 35;
	}

	/// <summary>
	/// P/Invoke declarations for the native EDRApi library. The runtime loads the library when one
	/// of these functions is first called, so a missing library shows up as an exception at that
	/// call rather than at startup. Each function returns an int that the EDREApi wrappers pass
	/// back unchanged.
	/// </summary>
	public class API
	{
		//DIO Functions
		// Prometheus
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_DioWrite(int Sn, int Port, int Value);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_DioRead(int Sn, int Port, ref int Value);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_MioConfig(int Sn, int Port, int Value);

		// Interrupt Functions
		[DllImport("EDRApi", CharSet = CharSet.Ansi)]
		public static extern int EDRE_WaitOnInterrupt(int Sn);
		/// <summary>
		/// Has no wrapper of its own. IntDisable calls it just before EDRE_IntDisable.
		/// </summary>
		[DllImport("EDRApi", CharSet = CharSet.Ansi)]
		public static extern int EDRE_ReleaseInterrupt(int Sn);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_IntConfigure(int Sn, int Src, int Mode, int Type);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_IntEnable(int Sn);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_IntDisable(int Sn);

		// CT Functions
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_CTWrite(int Sn, int Ct, int Value);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_CTRead(int Sn, int Ct, ref int Value);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_CTSoftGate(int Sn, int Ct, int Gate);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_CTCfg(int Sn, int Ct, int Mode, int BCD);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_CTConfig(int Sn, int Ct, int Mode, int Type, int ClkSrc, int GateSrc);

		//Prometheus
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_StrBoardName(int Sn, sbyte[] StrBoardName);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_StrError(int Error, sbyte[] StrError);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_DAWrite(int Sn, int Channel, int uVoltage);
        /// <summary>
        /// SizeParamIndex = 6 counts from Sn at 0 and names Length as the element count of
        /// uVoltage. Callers therefore pass an array holding at least Length values.
        /// </summary>
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_DAConfig(int Sn, int Channel, int Frequency, int ClkSrc, int GateSrc, int Continuous, int Length, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6, ArraySubType = UnmanagedType.I4)] int[] uVoltage);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_DAControl(int Sn, int Channel, int Command);
        /// <summary>
        /// Here index 2 is Length, the third parameter, and it again gives the count of uVoltage.
        /// </summary>
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_DAUpdateData(int Sn, int Channel, int Length, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2, ArraySubType = UnmanagedType.I4)] int[] uVoltage);


		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADSingle(int Sn, int Channel, int Gain, int Range, ref int uVoltage);
        /// <summary>
        /// Both lists take their count from index 7, ListSize, so ChanList and GainList are each
        /// read with the same count and must each hold at least ListSize entries. Freq is by
        /// reference, so any value the native side writes into it reaches the caller.
        /// </summary>
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_ADConfig(int Sn, ref int Freq, int ClkSrc, int Burst, int Range, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7, ArraySubType = UnmanagedType.I4)] int[] ChanList, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7, ArraySubType=UnmanagedType.I4)] int[] GainList, int ListSize);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADStart(int Sn);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADStop(int Sn);
		/// <summary>
		/// [In, Out] copies the array back after the call, so values written by the native side
		/// appear in Buf. BufSize is by reference, so its value after the call can differ from the
		/// one passed in.
		/// </summary>
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADGetData(int  Sn, [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] Buf, ref int BufSize);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADGetDataFromFile(int Sn, int Start, [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] Buf, ref int BufSize);
		/// <summary>
		/// Same shape as EDRE_ADGetData, but the buffer holds one unsigned 16-bit value per entry
		/// instead of an int.
		/// </summary>
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADGetDataRaw(int Sn, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] Buf, ref int BufSize);
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_ADGetDataRawFromFile(int Sn, int Start, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] Buf, ref int BufSize);
        /// <summary>
        /// With CharSet.Ansi, the chars of FileName are passed as single-byte characters. The name
        /// is an array, not a string, so the caller builds it.
        /// </summary>
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_ADOpenStreamFile(int Sn, int Mode, [MarshalAs(UnmanagedType.LPArray, SizeConst = 100)] char[] FileName);
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_ADCloseStreamFile(int Sn);
		/// <summary>
		/// QueryCode is one of the QUERY values. Param is passed through as is, and the int result
		/// is returned untouched by Query.
		/// </summary>
		[DllImport("EDRApi", CharSet=CharSet.Ansi)]
		public static extern int EDRE_Query(int Sn, int QueryCode, int Param);
        /// <summary>
        /// This and the two Calc functions below take no serial number, unlike the board functions
        /// above.
        /// </summary>
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_CalcCJCmC(int cjcuv);
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_CalcRTDmC(int rtduv);
        [DllImport("EDRApi", CharSet = CharSet.Ansi)]
        public static extern int EDRE_CalcTCmC(int tctype, int tcuv, int ambientmc);
		
	}

// Define a Delegate for EDREInterrupt
public delegate void EDREInterruptHandler(object sender, int i);

/// <summary>
/// Holds one board selection: the serial number and the interrupt thread state are per-instance
/// fields. m_SerialNumber is 0 until SerialNumber is set or SelectDialog runs, so a board call made
/// before then passes 0.
/// </summary>
public class EDREApi : IApiInterface
{
	/// <summary>
	/// Setting this redirects every later call, including a running interrupt loop, because
	/// EDREProc reads m_SerialNumber again on each pass.
	/// </summary>
	public int SerialNumber
	{
		get
		{
			return m_SerialNumber;
		}
		set
		{
			m_SerialNumber = value;
		}
	}

	public void SelectDialog()
	{
		// The dialog is modal. The serial number is taken afterwards no matter how the dialog was
		// closed, and the dialog is then disposed.
		dialog.select selectDialog = new dialog.select();
		selectDialog.ShowDialog();
		m_SerialNumber = selectDialog.GetSerialNumber();
		selectDialog.Dispose();
	}

	public string StrBoardName()
	{
		// The driver writes into this 100-byte buffer. All 100 bytes are converted, and the
		// returned string ends before the first zero char.
		sbyte[] strboardname = new sbyte[100];
		char[] boardname = new char[100];
		EDRE.API.EDRE_StrBoardName(m_SerialNumber, strboardname);
		for (int i=0;i<100;i++)
			boardname[i] = (char)strboardname[i];    
		// Example: bytes 'A','B',0 followed by anything give "AB". If none of the 100 bytes is
		// zero, all 100 chars come back.
		return new string(boardname).Split('\0')[0];
	}

	public string StrError(int error)
	{
		// Same pattern with a 50-byte buffer.
		sbyte[] strerror = new sbyte[50];
		char[] errorname = new char[50];
		EDRE.API.EDRE_StrError(error, strerror);
		for (int i=0;i<50;i++)
			errorname[i] = (char)strerror[i];    
		// The same cut at the first zero char applies, so at most 50 chars are returned.
		return new string(errorname).Split('\0')[0];
	}

	public int Query(int querycode, int param)
	{
		// Like the board wrappers below, this adds m_SerialNumber and returns the native int
		// without inspecting it. Checking the result against ERROR codes is left to the caller.
		return EDRE.API.EDRE_Query(m_SerialNumber, querycode, param);
	}
	//DIO Functions
	public int DIORead(int port, ref int val)
	{
		// val is passed through by reference, so the caller's variable receives whatever the
		// native read writes.
		return EDRE.API.EDRE_DioRead(m_SerialNumber, port, ref val);
	}
	public int DIOWrite(int port, int val)
	{
		return EDRE.API.EDRE_DioWrite(m_SerialNumber, port, val);
	}
	public int MIOConfig(int port, int val)
	{
		return EDRE.API.EDRE_MioConfig(m_SerialNumber, port, val);
	}

	// AD Functions
	public int ADSingle(int channel, int gain, int range, ref int uvolt)
	{
		return EDRE.API.EDRE_ADSingle(m_SerialNumber, channel, gain, range, ref uvolt);
	}
	public int ADConfig(ref int frequency, int clocksrc, int burst, int range, int[] chanlist, int[] gainlist, int listsize)
	{
		// frequency stays by reference all the way down, so a value written into Freq by the
		// native side reaches the caller's variable.
		return EDRE.API.EDRE_ADConfig(m_SerialNumber, ref frequency, clocksrc, burst, range, chanlist, gainlist, listsize);
	}
	public int ADStart()
	{
		return EDRE.API.EDRE_ADStart(m_SerialNumber);
	}
	public int ADStop()
	{
		return EDRE.API.EDRE_ADStop(m_SerialNumber);
	}
	public int ADGetData(int[] buf, ref int bufsize)
	{
		// buf is allocated by the caller, and bufsize travels by reference. Read bufsize after the
		// call instead of assuming it still holds the value passed in.
		return EDRE.API.EDRE_ADGetData(m_SerialNumber, buf, ref bufsize);
	}
	public int ADGetDataRaw(ushort[] buf, ref int bufsize)
	{
		return EDRE.API.EDRE_ADGetDataRaw(m_SerialNumber, buf, ref bufsize);
	}
	public int GetDataFromFile(int start, int[] buf, ref int bufsize)
	{
		return EDRE.API.EDRE_ADGetDataFromFile(m_SerialNumber, start, buf, ref bufsize);
	}
	public int GetDataRawFromFile(int start, ushort[] buf, ref int bufsize)
	{
		return EDRE.API.EDRE_ADGetDataRawFromFile(m_SerialNumber, start, buf, ref bufsize);
	}
	public int ADOpenStreamFile(int mode, char[] filename)
	{
		// The char array is forwarded without conversion. The declaration on EDRE_ADOpenStreamFile
		// decides how it is marshalled.
		return EDRE.API.EDRE_ADOpenStreamFile(m_SerialNumber, mode, filename);
	}
	public int ADCloseStreamFile()
	{
		return EDRE.API.EDRE_ADCloseStreamFile(m_SerialNumber);
	}

	// DA Functions
	public int DAWrite(int channel, int uvolt)
	{
		return EDRE.API.EDRE_DAWrite(m_SerialNumber, channel, uvolt);
	}
	public int DAConfig(int channel, int frequency, int clocksrc, int gatesrc, int continuous, int length, int[] uvolt)
	{
		// length becomes the element count of uvolt through the SizeParamIndex on EDRE_DAConfig,
		// so it should not exceed uvolt.Length.
		return EDRE.API.EDRE_DAConfig(m_SerialNumber, channel, frequency, clocksrc, gatesrc, continuous, length, uvolt);
	}
	public int DAControl(int channel, int command)
	{
		return EDRE.API.EDRE_DAControl(m_SerialNumber, channel, command);
	}
	public int DAUpdateData(int channel, int length, int[] uvolt)
	{
		// The same length-to-array link applies, through index 2 of EDRE_DAUpdateData.
		return EDRE.API.EDRE_DAUpdateData(m_SerialNumber, channel, length, uvolt);
	}

	//CT Functions
	public int CTWrite(int ct, int val)
	{
		return EDRE.API.EDRE_CTWrite(m_SerialNumber, ct, val);
	}
	public int CTRead(int ct, ref int val)
	{
		// val is by reference and receives the counter value written by the native read.
		return EDRE.API.EDRE_CTRead(m_SerialNumber, ct, ref val);
	}
	public int CTSoftGate(int ct, int gate)
	{
		return EDRE.API.EDRE_CTSoftGate(m_SerialNumber, ct, gate);
	}
	public int CTCfg(int ct, int mode, int BCD)
	{
		// CTCfg and CTConfig reach two separate native entries with different parameter sets.
		// Neither wrapper calls the other.
		return EDRE.API.EDRE_CTCfg(m_SerialNumber, ct, mode, BCD);
	}
	public int CTConfig(int ct, int mode, int type, int clocksrc, int gatesrc)
	{
		return EDRE.API.EDRE_CTConfig(m_SerialNumber, ct, mode, type, clocksrc, gatesrc);
	}

	// Utility Functions
	public int CalcCJCmC(int cjcuv)
	{
		// None of the three Calc wrappers uses m_SerialNumber, so they can be called before a
		// board is chosen.
		return EDRE.API.EDRE_CalcCJCmC(cjcuv);
	}
	public int CalcRTDmC(int rtduv)
	{
		return EDRE.API.EDRE_CalcRTDmC(rtduv);
	}
	public int CalcTCmC(int tctype, int tcuv, int ambientmc)
	{
		return EDRE.API.EDRE_CalcTCmC(tctype, tcuv, ambientmc);
	}


	// Interrupt Functions
	// Define an Event based on a Delegate for notifYing any client
	// that an Interrupt has occured.
	public event EDREInterruptHandler Interrupt;
	/// <summary>
	/// Only forwards the configuration and starts no thread. Interrupt delivery begins with
	/// IntEnable.
	/// </summary>
	public int IntConfigure(int src, int mode, int type)
	{
		return EDRE.API.EDRE_IntConfigure(m_SerialNumber, src, mode, type);
	}
	// Interrupt Control Functions
	public int IntEnable()
	{
		int status = 0;
		// The native enable runs first. If it returns a negative status, that status goes back and
		// no thread is started.
		status = EDRE.API.EDRE_IntEnable(m_SerialNumber);
		if (status < 0)
			return status;
		// While this board's loop is running, a second call starts no other thread.
		if (m_ThreadEnable)
			return status;
		// The flag is set before the thread starts so the loop's first check already sees true.
		m_ThreadEnable = true;
		// The thread is marked as background, so it doesn't keep the process alive after the
		// forms close when IntDisable was never called.
		this.m_Thread = new Thread(new ThreadStart(EDREProc));
		this.m_Thread.IsBackground = true;
		// The Interrupt event is raised on this new thread, not on the UI thread. A handler that
		// touches Windows Forms controls has to marshal back with Control.Invoke or BeginInvoke.
		this.m_Thread.Start();
		return status;
	}
	public int IntDisable()
	{
		int status = 0;
		// The flag is cleared before the release. When the blocked wait in EDREProc returns, the
		// loop raises one last Interrupt with that return value and then exits at its while check.
		m_ThreadEnable = false;
		EDRE.API.EDRE_ReleaseInterrupt(m_SerialNumber);
		// The status returned is EDRE_IntDisable's. The result of EDRE_ReleaseInterrupt is not
		// kept.
		status = EDRE.API.EDRE_IntDisable(m_SerialNumber);
		return status;
	}

	// Internal helper functions
	bool m_ThreadEnable = false;

	/// <summary>
	/// Body of the interrupt thread. Because it is a do-while, WaitOnInterrupt runs at least once,
	/// and OnInterrupt follows every return, including the one after IntDisable.
	/// </summary>
	void EDREProc()
	{
		int evRet;
		do 
		{			
			// evRet will take the Interrupt Source if an Interrupt is Asserted
			evRet = EDRE.API.EDRE_WaitOnInterrupt(m_SerialNumber);
			// Pass the Interrupt Source to the Event Handler
			OnInterrupt(evRet);
			// Sleep(0) gives up the rest of the current time slice before the loop test and the
			// next wait.
			Thread.Sleep(0);
		} while (m_ThreadEnable);
	}

	/// <summary>
	/// Virtual so a subclass can intercept interrupts. An override that does not call
	/// base.OnInterrupt stops the event from being raised.
	/// </summary>
	protected virtual void OnInterrupt(int i)
	{
		// Copying the delegate into a local means that a handler removed on another thread between
		// the null check and the call cannot cause a NullReferenceException here.
		EDREInterruptHandler handler = Interrupt;
		if (handler != null)
			handler(this, i);
	}

	/// <summary>
	/// The board addressed by each board call. It is read fresh on every call and never cached
	/// elsewhere.
	/// </summary>
	private int m_SerialNumber;

	// Thread for Interrupt events.
	private Thread m_Thread;
}
}
