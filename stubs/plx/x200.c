/*
 * Board stand-in, x200 family (AL212, AL8200/AL8250, AL8200_AG): the FPGA register model behind
 * BAR 3 for the PlxApi631 stand-in (plxstub.c). Plain memory except what the code waits on or
 * checks: FPGA configuration status (FCC), the TIMER countdown, the clock PLL's status pin, the
 * DAC busy bit, the test A/D (a healthy board's supply voltages), the bit-banged I2C user EEPROM
 * (24xx64), and the data FIFO read by DMA, which holds a frame for each software trigger when the
 * trigger source is software.
 */
#include <stdlib.h>
#include <string.h>
#include "plxstub.h"

enum { MCR = 0, NGPR = 3, WDGOFF = 4, WDGLEN = 8, WDGNA = 12, PDMODE = 14, PDTRANS = 15, TRIGCNT = 104,
	TIMER = 108, ACQLEN = 140, ATC = 148, SMCCON = 150, SAMPLERATE = 151, ADC = 156, ADCSEL = 158,
	UPROM = 159, MTCNT = 164, CCR = 196, MAXPLL = 244, FCC = 252 };

/* Test A/D inputs in mV (supplies, PLL tune, trigger levels, gain DAC, calibration) and their dividers
 * x1000; the converter reads 2048 - (mV - 2048) / divider */
static const int adc_mv[16] = { 12000, -12000, 5000, 3300, 2500, 1800, 4500, -5000, 2500, 7200, 3300, 2500,
	0, 0, 0, 2048 };
static const int adc_div[16] = { 11200, 11200, 1665, 1000, 1000, 1000, 1665, 4650, 1665, 3000, 1665, 2000,
	1665, 1665, 1100, 1665 };

struct x200 {
	fpga_config fpga;
	int32_t t0v;               /* TIMER: value loaded at t0, counts down every 4 ns */
	double t0;
	uint32_t sh[2];            /* the PLL's two serial ports (CCR, MAXPLL): shift register */
	uint8_t port[2];           /* and their last written byte */
	int mux;                   /* what the PLL drives on its status pin */
	int gates, pdoff;          /* enabled gates, peak detectors already closed */
	int trig;                  /* software triggers whose frames are not yet read */
	/* the 24xx64 on the I2C lines of UPROM */
	uint8_t rom[8192];
	int scl, master_low, out, st, bit, in, ptr, nack;
};

static int hit(int off, int len, int reg, int n) { return off < reg + n && reg < off + len; }

static int sda(struct x200 *x) { return !(x->master_low || x->out); }

/* 24xx64 at 0xA0: dummy write of the address, then sequential reads; page writes */
static void i2c(struct x200 *x, int scl, int master_low)
{
	int was = sda(x), rose = !x->scl && scl, fell = x->scl && !scl;
	uint8_t c;
	x->master_low = master_low;
	x->scl = scl;
	if (scl && !rose) {                        /* SDA moving while SCL is high: START or STOP */
		if (was != sda(x))
			x->st = was ? 1 : 0, x->bit = 0, x->out = 0;
		return;
	}
	if (!x->st)
		return;
	if (rose) {
		if (x->bit < 8 && x->st != 5)
			x->in = x->in << 1 | sda(x);
		if (x->bit == 8 && x->st == 5)
			x->nack = sda(x);
		x->bit++;
	} else if (fell && x->bit == 8 && x->st != 5) { /* a byte came in: acknowledge it */
		c = x->in;
		x->out = 1;
		switch (x->st) {
		case 1: x->out = (c & 0xFE) == 0xA0; x->st = !x->out ? 0 : c & 1 ? 6 : 2; break;
		case 2: x->ptr = c << 8 & 0x1F00; x->st = 3; break;
		case 3: x->ptr |= c; x->st = 4; break;
		case 4: x->rom[x->ptr] = c; x->ptr = (x->ptr & ~31) | ((x->ptr + 1) & 31); break;
		}
	} else if (fell && x->bit == 9) {          /* acknowledge clock over */
		x->bit = 0;
		x->out = 0;
		if (x->st == 6)
			x->st = 5;
		else if (x->st == 5 && x->nack)
			x->st = 0;
		else if (x->st == 5)
			x->ptr = (x->ptr + 1) & 0x1FFF;
		if (x->st == 5)
			x->out = !(x->rom[x->ptr] & 0x80);
	} else if (fell && x->st == 5) {           /* next bit out, released for the master's ACK */
		x->out = x->bit < 8 && !(x->rom[x->ptr] >> (7 - x->bit) & 1);
	}
}

/* 24-bit words shifted in MSB first, latched on LE; a function or initialisation latch word
 * (bits 1:0 = 2 or 3) picks the status output in bits 6:4: 1 = lock detect, 3 = high, 7 = low. */
static void pll(struct x200 *x, int k, uint8_t v, int clk, int dat, int le)
{
	uint8_t up = v & ~x->port[k];
	x->port[k] = v;
	if (up & clk)
		x->sh[k] = x->sh[k] << 1 | !!(v & dat);
	if (up & le && x->sh[k] & 2)
		x->mux = x->sh[k] >> 4 & 7;
}

static void x200_init(board *b)
{
	struct x200 *x = b->fs;
	int i;
	memcpy(x->rom + 5, &b->serial, 4);         /* the user EEPROM holds the serial too */
	memcpy(x->rom + 8184, b->features, 8);     /* and its feature map at the end */
	for (i = 0; i < 128; i++)                  /* input range calibration, channel A then B: the */
		x->rom[0x119 + 2 * i] = i & 63;        /* gain DAC code of each of 64 ranges, 256 x its index */
	x->mux = 1;                                /* the PLL powers up showing its lock, locked */
}

static void x200_reset(board *b)
{
	struct x200 *x = b->fs;
	memset(b->reg[1], 0, sizeof b->reg[1]);
	x->fpga.conf = 0;
	x->t0v = 0;
}

static void x200_read(board *b, int off, int len)
{
	struct x200 *x = b->fs;
	uint8_t *r = b->reg[1];
	if (hit(off, len, FCC, 1) && fpga_fcc_read(&x->fpga, r))
		x->t0v = 0;
	if (len == 1 && (off == NGPR || off == PDTRANS))
		r[off] = 8;                            /* NGPR, PDGATENUM: 8 peak detectors of 8 gates */
	if (hit(off, len, TIMER, 4)) {
		int64_t v = x->t0v - (int64_t)((plx_now() - x->t0) * 250e6);
		int32_t t = v < -1 ? -1 : (int32_t)v;
		memcpy(r + TIMER, &t, 4);
	}
	if (hit(off, len, CCR, 1))
		r[CCR] = (r[CCR] & 0x7F) | (x->mux == 1 || x->mux == 3) << 7;
	if (hit(off, len, SMCCON, 1))
		r[SMCCON] &= 0x7F;                     /* DACBUSY: the DAC takes its word at once */
	if (hit(off, len, UPROM, 1))
		r[UPROM] = (r[UPROM] & ~0x0C) | sda(x) << 3 | x->scl << 2;
	if (hit(off, len, ADC, 2)) {               /* converted at once: ADCBUSY clear */
		int k = r[ADCSEL] & 15, v = 2048 - (adc_mv[k] - 2048) * 1000 / adc_div[k];
		r[ADC] = v;
		r[ADC + 1] = v >> 8 & 0x0F;
	}
}

static void x200_write(board *b, int off, int len)
{
	struct x200 *x = b->fs;
	uint8_t *r = b->reg[1];
	if (hit(off, len, MCR, 1)) {
		if (x->fpga.conf == 1)
			x->fpga.tconf = plx_now();         /* FCCDATA: a byte of the image */
		else if (r[MCR] & 1)
			r[MCR] &= ~1, x->gates = 0, x->pdoff = 0; /* PDADDCLR */
		if (x->fpga.conf != 1 && r[MCR] & 0x10)
			x->trig = 0;                       /* FIFOCLR */
	}
	if (hit(off, len, ATC, 1) && r[ATC] & 0x80)
		r[ATC] &= ~0x80, x->trig++;            /* SWTRIG */
	if (off == PDTRANS && len == 1 && !(x->pdoff >> (r[PDTRANS] & 7) & 1)) {
		if (r[PDMODE] & 2)
			x->gates++;                        /* a gate enabled on this peak detector */
		else
			x->pdoff |= 1 << (r[PDTRANS] & 7); /* its gate list ends */
	}
	if (hit(off, len, TIMER, 4)) {
		memcpy(&x->t0v, r + TIMER, 4);
		x->t0 = plx_now();
	}
	if (hit(off, len, CCR, 1))
		pll(x, 0, r[CCR], 0x10, 0x20, 0x40);   /* PLLSC, PLLSD, PLLCILE */
	if (hit(off, len, MAXPLL, 1))
		pll(x, 1, r[MAXPLL], 0x01, 0x02, 0x04); /* MAXPLLCLK, MAXPLLDAT, MAXPLLLE */
	if (hit(off, len, UPROM, 1))
		i2c(x, !(r[UPROM] & 1), r[UPROM] >> 1 & 1); /* UPCLKW low = SCL high; UPDATAW pulls SDA low */
	if (hit(off, len, FCC, 1))
		fpga_fcc_write(&x->fpga, r[FCC]);
}

/* The data FIFO, a frame a trigger: the waveform window (WDGLEN samples from the sample file's
 * start, 16 bit, 8 bit on the AL8200) padded to whole dwords, the marker dword 00 09 44 00, 12
 * bytes of encoder data with EXTFORMAT, 4 follower dwords and 5 dwords a gate, results all zero.
 * Every WDGNA-th trigger (counted in TRIGCNT) brings the whole acquisition instead of the window:
 * ACQLEN + 2 samples taken, divided down by SAMPLERATE + 1, interpolated by 2^INTPMODE; in it the
 * window starts at WDGOFF. Samples beyond the A/D's range clip. With the software trigger source
 * (TRIGSRC 0, no multi-trigger) only as many frames come as SWTRIG was written: for more, the DMA
 * does not end. */
static void x200_dma(board *b, uint8_t *buf, uint32_t n)
{
	static const int lag8200[4] = { 0, -26, -60, -122 }; /* interpolation filter, AL8200 */
	struct x200 *x = b->fs;
	uint8_t *r = b->reg[1], *frame;
	int bps = (b->dev & 0x0FFF) == 0x028 ? 1 : 2, spd = 4 / bps, ip = r[MCR] >> 6, full;
	int sw = !(r[ATC] & 7) && !r[MTCNT];  /* software trigger source */
	uint32_t wl, woff, every, acqlen, trig, trig0, tail, size, i, k;
	int64_t len[2], s;
	memcpy(&woff, r + WDGOFF, 4);
	memcpy(&wl, r + WDGLEN, 4);
	memcpy(&every, r + WDGNA, 4);
	memcpy(&acqlen, r + ACQLEN, 4);
	memcpy(&trig0, r + TRIGCNT, 4);
	tail = 4 + (r[MCR] & 8 ? 12 : 0) + 16 + 20 * (x->gates < 200 ? x->gates : 200);
	len[0] = wl;
	len[1] = ((((int64_t)acqlen + 1) / (r[SAMPLERATE] + 1) + 1) << ip) + (bps == 1 ? lag8200[ip] : 0);
	for (k = 0; k < 2; k++)
		len[k] = len[k] < 0 ? 0 : len[k] > n ? n : len[k];
	if (!(frame = malloc((len[0] > len[1] ? len[0] : len[1]) * bps + 4 + tail)))
		return;
	for (i = 0, trig = trig0; i < n; i += size, trig++) {
		full = every && (trig + 1) % every == 0;
		size = (len[full] + spd - 1) / spd * 4 + tail;
		memset(frame, 0, size);
		for (k = 0; k < len[full]; k++) {
			int v = (s = full ? (int64_t)k - woff : k) >= 0 && s < b->nsamples ? b->samples[s] : 0;
			int lim = bps == 1 ? 128 : 32768;
			v = v < -lim ? -lim : v >= lim ? lim - 1 : v;
			memcpy(frame + k * bps, &v, bps);
		}
		memcpy(frame + size - tail, "\x00\x09\x44\x00", 4);
		memcpy(buf + i, frame, n - i < size ? n - i : size);
	}
	free(frame);
	if (sw && trig - trig0 > (uint32_t)x->trig) {
		b->dma_status = 538;                   /* ApiDmaInProgress: the triggers never came */
		return;
	}
	x->trig -= sw ? trig - trig0 : 0;
	memcpy(r + TRIGCNT, &trig, 4);
}

static const uint16_t x200_ids[] = { 0x102C, 0x902C, 0x1028, 0x9028, 0 };

const family x200_family = { x200_ids, sizeof(struct x200), x200_init, x200_reset, x200_read, x200_write, x200_dma };
