/*
 * Stand-in for the board driver EDRApi, which belongs to a device that these machines lack.
 * It is not the driver: it simulates two boards well enough for EDRE.API's calls to run.
 * The D/A outputs are wired to the A/D inputs (A/D channel n reads D/A channel n modulo the
 * D/A count), streamed input is acquired at the configured rate since ADStart, and each ADStop
 * raises the board's interrupt while interrupts are enabled. Built by EDRApi.targets.
 */
#include <limits.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* Codes of EDRE.ERROR and EDRE.QUERY used here. */
enum { OK = 0, BAD_SN = -3, EVENT_FAILED = -6, DA_BAD_RANGE = -9, AD_BAD_CHANLIST = -10,
       BAD_PORT = -13, BAD_PARAMETER = -14, BAD_QUERY = -18, BAD_CHAN = -19, BAD_CT = -21,
       BAD_CONFIG = -23, BAD_MODE = -24, FILE_ERROR = -32, FILE_OPEN = -33 };
enum { APINUMDEV = 5, BRDTYPE = 10, BRDSERIALNO = 15, ADNUMCHAN = 100, ADMAXFREQ = 102,
       DANUMCHAN = 200, CTNUM = 300, DIONUMPORT = 400 };

#define MAXAD 16
#define MAXDA 4
#define MAXPORT 4
#define MAXCT 4
#define DA_LIMIT 10000000
#define DA_COMMAND_START 1

/* The limits in microvolts of each range index of EDRE.CONSTANT, RANGE5_5 to RANGEDIFF25_25. */
static const int range_lo[] = { -5000000, 0, -10000000, -5000000, 0, -10000000, 0, 0, -25000000, -25000000 };
static const int range_hi[] = { 5000000, 10000000, 10000000, 5000000, 10000000, 10000000, 5000000, 5000000, 25000000, 25000000 };
#define NUMRANGES ((int)(sizeof(range_lo) / sizeof(range_lo[0])))

struct dalist { int *values; int length, continuous, running, pos; };
struct sample { int uvolt, raw; };

struct board {
	int sn, type, adchan, dachan, ports, cts, admaxfreq;
	const char *name;
	int dio[MAXPORT], diodir[MAXPORT];
	int da[MAXDA];
	struct dalist list[MAXDA];
	int ctmode[MAXCT], ctcount[MAXCT], ctout[MAXCT];
	/* streamed input */
	int freq, range, listsize, chanlist[MAXAD];
	int started, running;
	struct timespec start, stop;
	long long handed;
	FILE *stream;
	char streamname[1024];
	/* interrupts */
	int intsrc, intenabled, raised, released;
};

static struct board boards[] = {
	{ .sn = 1000000101, .type = 21, .name = "PCI30GA", .adchan = 16, .dachan = 2, .ports = 3, .cts = 3, .admaxfreq = 100000 },
	{ .sn = 1000000202, .type = 36, .name = "PCI26", .adchan = 8, .dachan = 4, .ports = 2, .cts = 2, .admaxfreq = 50000 },
};
#define NUMBOARDS ((int)(sizeof(boards) / sizeof(boards[0])))

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t signal_ = PTHREAD_COND_INITIALIZER;

static struct board *find(int sn)
{
	for (int i = 0; i < NUMBOARDS; i++)
		if (boards[i].sn == sn)
			return &boards[i];
	return NULL;
}

#define BOARD(sn) struct board *b = find(sn); if (!b) return BAD_SN

static void copy(char *dst, int size, const char *src)
{
	strncpy(dst, src, size - 1);
	dst[size - 1] = 0;
}

int EDRE_Query(int Sn, int QueryCode, int Param)
{
	if (QueryCode == APINUMDEV)
		return NUMBOARDS;
	if (QueryCode == BRDSERIALNO && Param >= 0 && Param < NUMBOARDS)
		return boards[Param].sn;
	BOARD(Sn);
	switch (QueryCode) {
	case BRDTYPE: return b->type;
	case ADNUMCHAN: return b->adchan;
	case ADMAXFREQ: return b->admaxfreq;
	case DANUMCHAN: return b->dachan;
	case DIONUMPORT: return b->ports;
	case CTNUM: return b->cts;
	}
	return BAD_QUERY;
}

int EDRE_StrBoardName(int Sn, char *StrBoardName)
{
	BOARD(Sn);
	copy(StrBoardName, 100, b->name);
	return OK;
}

static const char *errors[] = {
	"OK", "Failed", "Bad function", "Bad serial number", "Bad device", "Bad OS",
	"Event failed", "Event timeout", "Interrupt set", "D/A bad range", "A/D bad channel list",
	"Bad frequency", "Bad buffer size", "Bad port", "Bad parameter", "Busy", "I/O failed",
	"Bad A/D gain", "Bad query", "Bad channel", "Bad value", "Bad counter", "Bad channel list",
	"Bad configuration", "Bad mode", "Hardware error", "Hardware busy", "Bad buffer",
	"Registry error", "Out of resources", "I/O pending", "Network error", "File error",
	"File open", "Packet error", "FIFO error",
};

int EDRE_StrError(int Error, char *StrError)
{
	if (Error > 0 || -Error >= (int)(sizeof(errors) / sizeof(errors[0]))) {
		copy(StrError, 50, "Unknown error");
		return BAD_PARAMETER;
	}
	copy(StrError, 50, errors[-Error]);
	return OK;
}

/* Digital I/O */
int EDRE_DioWrite(int Sn, int Port, int Value)
{
	BOARD(Sn);
	if (Port < 0 || Port >= b->ports)
		return BAD_PORT;
	b->dio[Port] = Value & 0xFF;
	return OK;
}

int EDRE_DioRead(int Sn, int Port, int *Value)
{
	BOARD(Sn);
	if (Port < 0 || Port >= b->ports)
		return BAD_PORT;
	*Value = b->dio[Port];
	return OK;
}

int EDRE_MioConfig(int Sn, int Port, int Value)
{
	BOARD(Sn);
	if (Port < 0 || Port >= b->ports)
		return BAD_PORT;
	b->diodir[Port] = Value;
	return OK;
}

/* Analog output */
int EDRE_DAWrite(int Sn, int Channel, int uVoltage)
{
	BOARD(Sn);
	if (Channel < 0 || Channel >= b->dachan)
		return BAD_CHAN;
	if (uVoltage < -DA_LIMIT || uVoltage > DA_LIMIT)
		return DA_BAD_RANGE;
	b->da[Channel] = uVoltage;
	return OK;
}

int EDRE_DAConfig(int Sn, int Channel, int Frequency, int ClkSrc, int GateSrc, int Continuous, int Length, int *uVoltage)
{
	BOARD(Sn);
	if (Channel < 0 || Channel >= b->dachan)
		return BAD_CHAN;
	if (Length < 1)
		return BAD_PARAMETER;
	for (int i = 0; i < Length; i++)
		if (uVoltage[i] < -DA_LIMIT || uVoltage[i] > DA_LIMIT)
			return DA_BAD_RANGE;
	struct dalist *l = &b->list[Channel];
	free(l->values);
	l->values = malloc(Length * sizeof(int));
	memcpy(l->values, uVoltage, Length * sizeof(int));
	l->length = Length;
	l->continuous = Continuous;
	l->running = 0;
	return OK;
}

int EDRE_DAControl(int Sn, int Channel, int Command)
{
	BOARD(Sn);
	if (Channel < 0 || Channel >= b->dachan)
		return BAD_CHAN;
	struct dalist *l = &b->list[Channel];
	if (Command == DA_COMMAND_START && !l->length)
		return BAD_CONFIG;
	l->running = Command == DA_COMMAND_START;
	l->pos = 0;
	return OK;
}

int EDRE_DAUpdateData(int Sn, int Channel, int Length, int *uVoltage)
{
	BOARD(Sn);
	if (Channel < 0 || Channel >= b->dachan)
		return BAD_CHAN;
	if (Length < 0 || Length > b->list[Channel].length)
		return BAD_PARAMETER;
	memcpy(b->list[Channel].values, uVoltage, Length * sizeof(int));
	return OK;
}

/* One A/D sample of a channel: the voltage of its D/A channel, where a running list gives its
 * next value, clipped to the range. */
static int sample(struct board *b, int channel, int range)
{
	int da = channel % b->dachan;
	struct dalist *l = &b->list[da];
	if (l->running) {
		b->da[da] = l->values[l->pos];
		if (l->pos + 1 < l->length)
			l->pos++;
		else if (l->continuous)
			l->pos = 0;
	}
	int v = b->da[da];
	if (v < range_lo[range])
		v = range_lo[range];
	if (v > range_hi[range])
		v = range_hi[range];
	return v;
}

static int raw(int uvolt, int range)
{
	return (int)((long long)(uvolt - range_lo[range]) * 65535 / (range_hi[range] - range_lo[range]));
}

int EDRE_ADSingle(int Sn, int Channel, int Gain, int Range, int *uVoltage)
{
	BOARD(Sn);
	if (Channel < 0 || Channel >= b->adchan)
		return BAD_CHAN;
	if (Range < 0 || Range >= NUMRANGES)
		return BAD_PARAMETER;
	*uVoltage = sample(b, Channel, Range);
	return OK;
}

/* Streamed analog input */
int EDRE_ADConfig(int Sn, int *Freq, int ClkSrc, int Burst, int Range, int *ChanList, int *GainList, int ListSize)
{
	BOARD(Sn);
	if (ListSize < 1 || ListSize > MAXAD)
		return AD_BAD_CHANLIST;
	for (int i = 0; i < ListSize; i++)
		if (ChanList[i] < 0 || ChanList[i] >= b->adchan)
			return AD_BAD_CHANLIST;
	if (Range < 0 || Range >= NUMRANGES)
		return BAD_PARAMETER;
	if (*Freq < 1)
		*Freq = 1;
	if (*Freq > b->admaxfreq)
		*Freq = b->admaxfreq;
	b->freq = *Freq;
	b->range = Range;
	b->listsize = ListSize;
	memcpy(b->chanlist, ChanList, ListSize * sizeof(int));
	return OK;
}

int EDRE_ADStart(int Sn)
{
	BOARD(Sn);
	if (!b->listsize)
		return BAD_CONFIG;
	clock_gettime(CLOCK_MONOTONIC, &b->start);
	b->handed = 0;
	b->started = b->running = 1;
	return OK;
}

int EDRE_ADStop(int Sn)
{
	BOARD(Sn);
	if (b->running)
		clock_gettime(CLOCK_MONOTONIC, &b->stop);
	b->running = 0;
	pthread_mutex_lock(&lock);
	if (b->intenabled) {
		b->raised++;
		pthread_cond_broadcast(&signal_);
	}
	pthread_mutex_unlock(&lock);
	return OK;
}

/* Hands out at most *BufSize of the samples acquired since ADStart and not yet handed out, as
 * microvolts (ints) or as 16-bit counts (shorts), appending each to the open stream file. */
static int getdata(struct board *b, int *ints, unsigned short *shorts, int *BufSize)
{
	long long n = 0;
	if (b->started) {
		struct timespec now;
		if (b->running)
			clock_gettime(CLOCK_MONOTONIC, &now);
		else
			now = b->stop;
		double elapsed = (now.tv_sec - b->start.tv_sec) + (now.tv_nsec - b->start.tv_nsec) / 1e9;
		n = (long long)(elapsed * b->freq) - b->handed;
	}
	if (n > *BufSize)
		n = *BufSize;
	if (n < 0)
		n = 0;
	for (int i = 0; i < n; i++) {
		struct sample s;
		s.uvolt = sample(b, b->chanlist[b->handed++ % b->listsize], b->range);
		s.raw = raw(s.uvolt, b->range);
		if (ints)
			ints[i] = s.uvolt;
		else
			shorts[i] = (unsigned short)s.raw;
		if (b->stream)
			fwrite(&s, sizeof(s), 1, b->stream);
	}
	*BufSize = (int)n;
	return OK;
}

int EDRE_ADGetData(int Sn, int *Buf, int *BufSize)
{
	BOARD(Sn);
	return getdata(b, Buf, NULL, BufSize);
}

int EDRE_ADGetDataRaw(int Sn, unsigned short *Buf, int *BufSize)
{
	BOARD(Sn);
	return getdata(b, NULL, Buf, BufSize);
}

int EDRE_ADOpenStreamFile(int Sn, int Mode, const char *FileName)
{
	BOARD(Sn);
	if (b->stream)
		return FILE_OPEN;
	if (Mode != 0 && Mode != 1)
		return BAD_MODE;
	copy(b->streamname, sizeof(b->streamname), FileName);
	b->stream = fopen(b->streamname, Mode ? "ab" : "wb");
	return b->stream ? OK : FILE_ERROR;
}

int EDRE_ADCloseStreamFile(int Sn)
{
	BOARD(Sn);
	if (b->stream)
		fclose(b->stream);
	b->stream = NULL;
	return OK;
}

/* Reads the stream file's samples from index Start, as microvolts or as 16-bit counts. */
static int getfile(struct board *b, int Start, int *ints, unsigned short *shorts, int *BufSize)
{
	if (b->stream)
		fflush(b->stream);
	FILE *f = fopen(b->streamname, "rb");
	if (!f)
		return FILE_ERROR;
	int n = 0;
	struct sample s;
	if (Start >= 0 && fseek(f, (long)Start * sizeof(s), SEEK_SET) == 0) {
		for (; n < *BufSize && fread(&s, sizeof(s), 1, f) == 1; n++) {
			if (ints)
				ints[n] = s.uvolt;
			else
				shorts[n] = (unsigned short)s.raw;
		}
	}
	fclose(f);
	*BufSize = n;
	return OK;
}

int EDRE_ADGetDataFromFile(int Sn, int Start, int *Buf, int *BufSize)
{
	BOARD(Sn);
	return getfile(b, Start, Buf, NULL, BufSize);
}

int EDRE_ADGetDataRawFromFile(int Sn, int Start, unsigned short *Buf, int *BufSize)
{
	BOARD(Sn);
	return getfile(b, Start, NULL, Buf, BufSize);
}

/* Counter/timers */
#define COUNTER(Ct) if (Ct < 0 || Ct >= b->cts) return BAD_CT

int EDRE_CTCfg(int Sn, int Ct, int Mode, int BCD)
{
	BOARD(Sn);
	COUNTER(Ct);
	b->ctmode[Ct] = Mode;
	return OK;
}

int EDRE_CTConfig(int Sn, int Ct, int Mode, int Type, int ClkSrc, int GateSrc)
{
	BOARD(Sn);
	COUNTER(Ct);
	b->ctmode[Ct] = Mode;
	return OK;
}

int EDRE_CTWrite(int Sn, int Ct, int Value)
{
	BOARD(Sn);
	COUNTER(Ct);
	if (Value == 3)
		b->ctcount[Ct] = 0;
	else if (Value >= -1 && Value <= 2)
		b->ctout[Ct] = Value;
	else
		return BAD_PARAMETER;
	return OK;
}

int EDRE_CTSoftGate(int Sn, int Ct, int Gate)
{
	BOARD(Sn);
	COUNTER(Ct);
	b->ctcount[Ct]++;
	return OK;
}

int EDRE_CTRead(int Sn, int Ct, int *Value)
{
	BOARD(Sn);
	COUNTER(Ct);
	*Value = b->ctcount[Ct];
	return OK;
}

/* Interrupts */
int EDRE_IntConfigure(int Sn, int Src, int Mode, int Type)
{
	BOARD(Sn);
	b->intsrc = Src;
	return OK;
}

int EDRE_IntEnable(int Sn)
{
	BOARD(Sn);
	pthread_mutex_lock(&lock);
	b->intenabled = 1;
	b->released = 0;
	pthread_mutex_unlock(&lock);
	return OK;
}

int EDRE_IntDisable(int Sn)
{
	BOARD(Sn);
	pthread_mutex_lock(&lock);
	b->intenabled = 0;
	pthread_mutex_unlock(&lock);
	return OK;
}

int EDRE_WaitOnInterrupt(int Sn)
{
	BOARD(Sn);
	int ret;
	pthread_mutex_lock(&lock);
	while (!b->raised && !b->released)
		pthread_cond_wait(&signal_, &lock);
	if (b->raised) {
		b->raised--;
		ret = b->intsrc;
	} else {
		b->released = 0;
		ret = EVENT_FAILED;
	}
	pthread_mutex_unlock(&lock);
	return ret;
}

int EDRE_ReleaseInterrupt(int Sn)
{
	BOARD(Sn);
	pthread_mutex_lock(&lock);
	b->released = 1;
	pthread_cond_broadcast(&signal_);
	pthread_mutex_unlock(&lock);
	return OK;
}

/* Temperature conversions, plain linear ones, to milli-degrees. */
int EDRE_CalcCJCmC(int cjcuv)
{
	/* 10 mV per degree */
	return cjcuv / 10;
}

int EDRE_CalcRTDmC(int rtduv)
{
	/* PT100 at 1 mA: R = rtduv / 1000 ohms = 100 * (1 + 0.00385 * T) */
	return (int)((long long)(rtduv - 100000) * 1000 / 385);
}

int EDRE_CalcTCmC(int tctype, int tcuv, int ambientmc)
{
	/* Seebeck coefficients in microvolts per degree */
	static const char types[] = "BEJKNRST";
	static const int seebeck[] = { 6, 68, 52, 41, 27, 10, 10, 43 };
	const char *t = tctype > 0 && tctype < 128 ? strchr(types, tctype) : NULL;
	if (!t)
		return INT_MIN;
	return ambientmc + (int)((long long)tcuv * 1000 / seebeck[t - types]);
}
