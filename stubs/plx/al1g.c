/*
 * Board stand-in, 81G family (AL1G, AL1G_D, AL81G_LG, AL500): the FPGA register model behind BAR 3
 * for the PlxApi631 stand-in (plxstub.c). Plain memory except what the code waits on or checks:
 * FPGA configuration status (FCC), the pre-trigger state, the self-clearing DAC strobes, the
 * Microwire user EEPROM (93CS56), the peak detector size, and the data FIFO read by DMA.
 */
#include <stdlib.h>
#include <string.h>
#include "plxstub.h"

enum { MCR = 0x00, NGPR = 0x03, WDGOFF = 0x04, WDGLEN = 0x08, WDGNA = 0x0C, PDMODE = 0x0E, PDTRANS = 0x0F,
	TRIGCNT = 0x68, ACR = 0x80, AMR = 0x81, ACQLEN = 0x8C, UPROM = 0x95, SAMPLERATE = 0xA1, FCC = 0xFC };

struct al1g {
	fpga_config fpga;
	int gates, pdoff;          /* enabled gates, peak detectors already closed */
	/* the 93CS56 on the Microwire lines of UPROM: 128 words, read as bytes high first */
	uint8_t rom[256];
	int cs, clk, n, st, k, dout, ewen;
	uint32_t in;
};

static int hit(int off, int len, int reg, int n) { return off < reg + n && reg < off + len; }

/* Start bit, 2 opcode bits and 8 address bits come in on rising clocks. READ then shifts the bytes
 * out from that word on (high byte first, after a dummy 0), through the whole array; WRITE takes 16
 * data bits; EWEN and EWDS allow and bar writes. A write is done at once: when CS is raised again,
 * DO shows ready. */
static void microwire(struct al1g *e, int cs, int clk, int di)
{
	int rose = cs && !e->clk && clk, op, a;
	if (cs && !e->cs)
		e->n = 0, e->st = 0, e->in = 0, e->dout = 1;
	e->cs = cs;
	e->clk = clk;
	if (!rose || e->st == 3)
		return;
	if (e->st == 1) {
		e->dout = e->rom[e->k / 8 % 256] >> (7 - e->k % 8) & 1;
		e->k++;
		return;
	}
	if (!e->n && !di)
		return;                                /* waiting for the start bit */
	e->in = e->in << 1 | di;
	op = e->in >> 8 & 3;
	a = (e->in & 0x7F) * 2;
	if (++e->n == 11 && op == 2)
		e->st = 1, e->k = a * 8, e->dout = 0;
	else if (e->n == 11) {
		if (!op && (e->in >> 6 & 3) == 3)
			e->ewen = 1;                       /* EWEN */
		if (!op && !(e->in >> 6 & 3))
			e->ewen = 0;                       /* EWDS */
		e->st = op == 1 ? 2 : 3;               /* WRITE: its data next */
	} else if (e->n == 27) {
		a = (e->in >> 16 & 0x7F) * 2;
		if (e->ewen)
			e->rom[a] = e->in >> 8, e->rom[a + 1] = e->in;
		e->st = 3;
	}
}

static void al1g_init(board *b)
{
	struct al1g *x = b->fs;
	int i;
	for (i = 0; i < 4; i++)
		x->rom[5 + i] = b->serial >> (24 - 8 * i); /* serial number, high byte first */
	x->rom[9] = b->rev;                        /* PCB revision */
	memcpy(x->rom + 248, b->features, 8);      /* feature map, stamped 0x01 in its last byte */
}

static void al1g_reset(board *b)
{
	struct al1g *x = b->fs;
	memset(b->reg[1], 0, sizeof b->reg[1]);
	x->fpga.conf = 0;
}

static void al1g_read(board *b, int off, int len)
{
	struct al1g *x = b->fs;
	uint8_t *r = b->reg[1];
	int i;
	if (hit(off, len, FCC, 1))
		fpga_fcc_read(&x->fpga, r);
	if (len == 1 && off == NGPR)
		r[off] = 7;                            /* NGPR: 7 peak detectors, the linear gate's is the 8th */
	if (len == 1 && off == PDTRANS)
		r[off] = 8;                            /* PDGATENUM: of 8 gates each */
	if (hit(off, len, AMR, 1))
		r[AMR] = (r[AMR] & ~0x3C) | (r[ACR] & 4 ? 0xB << 2 : 0); /* ACS: armed, pre-trigger filled */
	for (i = 0x97; i <= 0x9B; i += 2)
		if (hit(off, len, i, 1))
			r[i] &= 0x7F;                      /* ODW, GDW, TDW: the DAC takes its word at once */
	if (hit(off, len, UPROM, 1))
		r[UPROM] = (r[UPROM] & ~2) | x->dout << 1;
}

static void al1g_write(board *b, int off, int len)
{
	struct al1g *x = b->fs;
	uint8_t *r = b->reg[1];
	int t = r[PDTRANS] & 15;
	if (hit(off, len, MCR, 1)) {
		if (x->fpga.conf == 1)
			x->fpga.tconf = plx_now();         /* FCCDATA: a byte of the image */
		else if (r[MCR] & 1)
			r[MCR] &= ~1, x->gates = 0, x->pdoff = 0; /* PDADDCLR */
	}
	/* PDTRANS: a gate into peak detector t (14: the linear gate; 15 takes its increment) */
	if (off == PDTRANS && len == 1 && t < 15 && !(x->pdoff >> t & 1)) {
		if (r[PDMODE] & 2)
			x->gates++;
		else
			x->pdoff |= 1 << t;                /* its gate list ends */
	}
	if (hit(off, len, UPROM, 1))
		microwire(x, r[UPROM] >> 3 & 1, r[UPROM] >> 2 & 1, r[UPROM] & 1); /* UPCS, UPCLK, UPDRIVE */
	if (hit(off, len, FCC, 1))
		fpga_fcc_write(&x->fpga, r[FCC]);
}

/* The data FIFO, a frame a trigger: the waveform window (WDGLEN samples from the sample file's
 * start, signed 8 bit) padded to whole dwords, the marker dword 00 4D 44 00, 4 follower dwords and
 * 5 dwords a gate, results all zero. Every WDGNA-th trigger (counted in TRIGCNT) brings the whole
 * acquisition instead of the window: ACQLEN + 2 samples taken, divided down by SAMPLERATE + 1,
 * interpolated by 2^INTPMODE; in it the window starts at WDGOFF. */
static void al1g_dma(board *b, uint8_t *buf, uint32_t n)
{
	static const int lag[4] = { 0, -26, -60, -122 }; /* interpolation filter */
	struct al1g *x = b->fs;
	uint8_t *r = b->reg[1], *frame;
	int ip = r[MCR] >> 6, full;
	uint32_t wl, woff, acqlen, trig, tail, size, i, k;
	uint16_t every;
	int64_t len[2], s, v;
	memcpy(&woff, r + WDGOFF, 4);
	memcpy(&wl, r + WDGLEN, 4);
	memcpy(&every, r + WDGNA, 2);
	memcpy(&acqlen, r + ACQLEN, 4);
	memcpy(&trig, r + TRIGCNT, 4);
	tail = 4 + 16 + 20 * (x->gates < 200 ? x->gates : 200);
	len[0] = wl;
	len[1] = ((((int64_t)acqlen + 1) / (r[SAMPLERATE] + 1) + 1) << ip) + lag[ip];
	for (k = 0; k < 2; k++)
		len[k] = len[k] < 0 ? 0 : len[k] > n ? n : len[k];
	if (!(frame = malloc((len[0] > len[1] ? len[0] : len[1]) + 4 + tail)))
		return;
	for (i = 0; i < n; i += size, trig++) {
		full = every && (trig + 1) % every == 0;
		size = (len[full] + 3) / 4 * 4 + tail;
		memset(frame, 0, size);
		for (k = 0; k < len[full]; k++) {
			v = (s = full ? (int64_t)k - woff : k) >= 0 && s < b->nsamples ? b->samples[s] : 0;
			frame[k] = v < -128 ? -128 : v > 127 ? 127 : v; /* the A/D clips */
		}
		memcpy(frame + size - tail, "\x00\x4D\x44\x00", 4);
		memcpy(buf + i, frame, n - i < size ? n - i : size);
	}
	memcpy(r + TRIGCNT, &trig, 4);
	free(frame);
}

static const uint16_t al1g_ids[] = { 0x10A8, 0x90A8, 0x1058, 0x9058, 0 };

const family al1g_family = { al1g_ids, sizeof(struct al1g), al1g_init, al1g_reset, al1g_read, al1g_write, al1g_dma };
