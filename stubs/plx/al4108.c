/*
 * Board stand-in, 4108 family (AL4108 and its 1C, 2C and C variants, AL4108_LG): the FPGA register
 * model behind BAR 3 for the PlxApi631 stand-in (plxstub.c). Plain memory except what the code
 * waits on or checks: FPGA configuration status (FCC) and FPGAVERSION, the TIMER countdown, the
 * clock PLL's status pin, the DAC busy bit, the test A/D (a healthy board's supply voltages), the
 * pre-trigger state, the I2C controller with the user EEPROM (24xx64) and the two DACs behind it, the
 * peak detector sizes, and the data FIFO read by DMA.
 */
#include <string.h>
#include <stdlib.h>
#include "plxstub.h"

enum { MCR = 0x00, NGPR = 0x03, WDGOFF = 0x04, WDGLEN = 0x08, WDGNA = 0x0C, PDMODE = 0x0E, PDTRANS = 0x0F,
	TRIGCNT = 0x68, TIMER = 0x6C, MAXDMATFERCNT = 0x70, FPGAVERSION = 0x7C, ACR = 0x80, AMR = 0x81, ACQLEN = 0x8C,
	SMCCON = 0x96, SAMPLERATE = 0x97, ADC = 0x9C, ADCSEL = 0x9E, I2CCMD = 0xAC, I2CDATA = 0xAD, CCR = 0xC4,
	FCC = 0xFC, DMACSR0 = 0xA8 /* in BAR 0 */ };

enum { IMAGE = 4 };            /* bytes of configuration image the FPGA takes: the placeholders' size */

/* Test A/D inputs in mV (supplies, PLL tune voltage, A/D common mode) and their dividers x1000; the
 * converter reads 2048 - (mV - 2048) / divider */
static const int adc_mv[16] = { 12000, -12000, 5000, 3300, 3300, 1500, 4500, -5500, 2500, 2500, 3300, 1650,
	1250, 3300, 2048, 2048 };
static const int adc_div[16] = { 11200, 11200, 1665, 1000, 1000, 1000, 1665, 4650, 1000, 1665, 1665, 2458,
	1350, 1665, 1000, 1000 };

struct al4108 {
	int conf, nconf;           /* FPGA: 0 in reset, 1 taking its image (nconf bytes so far), 2 running */
	int32_t t0v;               /* TIMER: value loaded at t0, counts down every 4 ns */
	double t0;
	uint32_t sh;               /* the PLL's serial port: shift register, last written CCR, status output */
	uint8_t port;
	int mux;
	int gates, pdoff, lg;      /* enabled gates, peak detectors closed, enabled linear gates (bits) */
	uint8_t rom[8192];         /* the 24xx64 at 0xA0 on the I2C bus */
	int dev, phase, ptr;       /* addressed device, bytes written since its address, EEPROM pointer */
};

static int hit(int off, int len, int reg, int n) { return off < reg + n && reg < off + len; }

/* One command of the I2C controller: bit 3 START before the byte, bit 0 READ it (bit 1 ACK it),
 * else write I2CDATA; bit 2 STOP after it. Answers at once: busy (bit 4) clear, bit 5 the ACK of a
 * written byte. The bus holds the 24xx64 (address pointer, sequential reads, page writes done at
 * once) and the two MAX5841 DACs at 0xB8 and 0xBA, which take their words. */
static void i2c(struct al4108 *x, uint8_t *r)
{
	int cmd = r[I2CCMD] & 15, ack = 0, c = r[I2CDATA];
	if (cmd & 8)
		x->dev = -1, x->phase = 0;
	if (cmd & 1) {
		if (x->dev == 0xA1)
			r[I2CDATA] = x->rom[x->ptr], x->ptr = (x->ptr + 1) & 0x1FFF;
		else
			r[I2CDATA] = 0xFF;                 /* nobody drives the bus */
	} else if (x->dev < 0) {
		ack = (c & 0xFE) == 0xA0 || c == 0xB8 || c == 0xBA;
		x->dev = ack ? c : 0;
	} else if (x->dev == 0xA0) {
		ack = 1;
		if (x->phase == 0)
			x->ptr = c << 8 & 0x1F00;
		else if (x->phase == 1)
			x->ptr |= c;
		else
			x->rom[x->ptr] = c, x->ptr = (x->ptr & ~31) | ((x->ptr + 1) & 31);
		x->phase++;
	} else
		ack = x->dev != 0;
	if (cmd & 4)
		x->dev = 0;
	r[I2CCMD] = cmd | ack << 5;
}

static void al4108_init(board *b)
{
	struct al4108 *x = b->fs;
	memcpy(x->rom + 5, &b->serial, 4);         /* the user EEPROM holds the serial number */
	memcpy(x->rom + 8184, b->features, 8);     /* and the feature map at its end */
	x->mux = 1;                                /* the PLL powers up showing its lock, locked */
}

static void al4108_reset(board *b)
{
	struct al4108 *x = b->fs;
	memset(b->reg[1], 0, sizeof b->reg[1]);
	x->conf = 0;
	x->t0v = 0;
}

static void al4108_read(board *b, int off, int len)
{
	struct al4108 *x = b->fs;
	uint8_t *r = b->reg[1];
	if (hit(off, len, FCC, 1))
		r[FCC] = (r[FCC] & ~0x0C) | (x->conf ? 4 : 0) | (x->conf == 2 ? 8 : 0);
	if (hit(off, len, FPGAVERSION, 4) && x->conf != 2)
		memset(r + FPGAVERSION, 0xFF, 4);      /* an FPGA without its image does not answer */
	if (len == 1 && off == NGPR)
		r[off] = 6 << 4 | 8;                   /* NSPR, NGPR: 6 linear gate and 8 gate peak detectors */
	if (len == 1 && off == PDTRANS)
		r[off] = 8;                            /* PDGATENUM: of 8 gates each */
	if (hit(off, len, TIMER, 4)) {
		int64_t v = x->t0v - (int64_t)((plx_now() - x->t0) * 250e6);
		int32_t t = v < -1 ? -1 : (int32_t)v;
		memcpy(r + TIMER, &t, 4);
	}
	if (hit(off, len, AMR, 1) && r[ACR] & 4 && r[AMR] & 1)
		r[AMR] = (r[AMR] & ~0x3C) | 0xB << 2;  /* ACS: enabled with pre-trigger, its buffer filled */
	if (hit(off, len, CCR, 1))
		r[CCR] = (r[CCR] & 0x7F) | (x->mux == 1 || x->mux == 3) << 7;
	if (hit(off, len, SMCCON, 1))
		r[SMCCON] &= 0x7F;                     /* DACBUSY: the DAC takes its word at once */
	if (hit(off, len, ADC, 2)) {               /* converted at once: ADCBUSY clear */
		int k = r[ADCSEL] & 15, v = 2048 - (adc_mv[k] - 2048) * 1000 / adc_div[k];
		r[ADC] = v;
		r[ADC + 1] = (r[ADC + 1] & 0x40) | (v >> 8 & 0x0F); /* beside DACSEL2 */
	}
}

static void al4108_write(board *b, int off, int len)
{
	struct al4108 *x = b->fs;
	uint8_t *r = b->reg[1], up;
	int t = r[PDTRANS];
	if (hit(off, len, MCR, 1)) {
		if (x->conf == 1 && ++x->nconf == IMAGE) {
			memset(r, 0, sizeof b->reg[1]);    /* image complete: the FPGA starts with its registers clear */
			r[FCC] = 1;
			x->conf = 2;
			x->t0v = 0;
		} else if (x->conf == 2 && r[MCR] & 1)
			r[MCR] &= ~1, x->gates = 0, x->pdoff = 0, x->lg = 0; /* PDADDCLR */
	}
	/* PDTRANS: a gate into peak detector t; from 8 on, linear gate (t - 8) / 2 and its increment */
	if (off == PDTRANS && len == 1 && t >= 8 && !(t & 1))
		x->lg = (x->lg & ~(1 << (t - 8) / 2)) | (r[PDMODE] >> 1 & 1) << (t - 8) / 2;
	else if (off == PDTRANS && len == 1 && t < 8 && !(x->pdoff >> t & 1)) {
		if (r[PDMODE] & 2)
			x->gates++;
		else
			x->pdoff |= 1 << t;                /* its gate list ends */
	}
	if (hit(off, len, TIMER, 4)) {
		memcpy(&x->t0v, r + TIMER, 4);
		x->t0 = plx_now();
	}
	/* the PLL: 24-bit words shifted in MSB first on PLLSC, latched on PLLCILE; a function or
	 * initialisation latch word (bits 1:0 = 2 or 3) picks the status output in bits 6:4:
	 * 1 = lock detect, 3 = high, 7 = low */
	if (hit(off, len, CCR, 1)) {
		up = r[CCR] & ~x->port;
		x->port = r[CCR];
		if (up & 0x10)
			x->sh = x->sh << 1 | (r[CCR] >> 5 & 1);
		if (up & 0x40 && x->sh & 2)
			x->mux = x->sh >> 4 & 7;
	}
	if (hit(off, len, I2CCMD, 1) && r[I2CCMD] & 0x10)
		i2c(x, r);
	if (hit(off, len, FCC, 1)) {
		if (!(r[FCC] & 1))
			x->conf = 0;                       /* FCCCONF low: FPGA reset */
		else if (!x->conf)
			x->conf = 1, x->nconf = 0;
	}
}

/* The data FIFO, a frame a trigger: the waveform window (WDGLEN samples from the sample file's
 * start, signed 8 bit, one byte a channel: 4, 2 or 1 by ADIMODE, every channel seeing the sample
 * file) padded to whole dwords, the marker dword 00 4D 44 00 and, with PDENABLE, 4 follower dwords
 * and 5 dwords a gate and linear gate, results all zero. Every WDGNA-th trigger (counted in
 * TRIGCNT) brings the whole acquisition instead of the window: ACQLEN + 2 samples taken, divided
 * down by SAMPLERATE + 1, interpolated by 2^INTPMODE; in it the window starts at WDGOFF.
 * The PLX's DMA channel 0 shows itself busy (BAR 0 DMACSR0 bit 0) until the acquisition is
 * enabled: the data come only then; without it, the DMA does not end. */
static void al4108_dma(board *b, uint8_t *buf, uint32_t n)
{
	static const int lag[4] = { 0, -27, -63, 0 }; /* interpolation filter */
	struct al4108 *x = b->fs;
	volatile uint8_t *r = b->reg[1], *csr = b->reg[0] + DMACSR0;
	uint8_t *frame;
	int ip = r[MCR] >> 6, bps = (r[CCR] >> 2 & 3) == 0 ? 4 : (r[CCR] >> 2 & 3) == 1 ? 2 : 1, full, c;
	uint32_t wl, woff, acqlen, trig, tail, size, i, k, left;
	int64_t len[2], s, v;
	double t = plx_now();
	*csr = 1;
	while (!(r[ACR] & 4) && plx_now() - t < 1)
		;
	*csr = 0x10;
	memcpy(&woff, (uint8_t *)r + WDGOFF, 4);
	memcpy(&wl, (uint8_t *)r + WDGLEN, 4);
	memcpy(&acqlen, (uint8_t *)r + ACQLEN, 4);
	memcpy(&trig, (uint8_t *)r + TRIGCNT, 4);
	tail = 4 + (r[MCR] & 2 ? 16 + 20 * ((x->gates < 200 ? x->gates : 200) + __builtin_popcount(x->lg)) : 0);
	len[0] = wl;
	len[1] = ((((int64_t)acqlen + 2) / (r[SAMPLERATE] + 1)) << ip) + lag[ip];
	for (k = 0; k < 2; k++)
		len[k] = len[k] < 0 ? 0 : len[k] > n ? n : len[k];
	if (!(r[ACR] & 4)) {
		b->dma_status = 538;                   /* ApiDmaInProgress: the acquisition never started */
		return;
	}
	if (!(frame = malloc((len[0] > len[1] ? len[0] : len[1]) * bps + 4 + tail)))
		return;
	for (i = 0; i < n; i += size, trig++) {
		full = r[WDGNA] && (trig + 1) % r[WDGNA] == 0;
		size = (len[full] * bps + 3) / 4 * 4 + tail;
		memset(frame, 0, size);
		for (k = 0; k < len[full]; k++) {
			v = (s = full ? (int64_t)k - woff : k) >= 0 && s < b->nsamples ? b->samples[s] : 0;
			for (c = 0; c < bps; c++)
				frame[k * bps + c] = v < -128 ? -128 : v > 127 ? 127 : v; /* the A/D clips */
		}
		memcpy(frame + size - tail, "\x00\x4D\x44\x00", 4);
		memcpy(buf + i, frame, n - i < size ? n - i : size);
	}
	memcpy((uint8_t *)r + TRIGCNT, &trig, 4);
	memcpy(&left, (uint8_t *)r + MAXDMATFERCNT, 4);
	left = left > n / 4 ? left - n / 4 : 0;    /* dwords still to go */
	memcpy((uint8_t *)r + MAXDMATFERCNT, &left, 4);
	free(frame);
}

static const uint16_t al4108_ids[] = { 0x4018, 0 };

const family al4108_family = { al4108_ids, sizeof(struct al4108), al4108_init, al4108_reset, al4108_read, al4108_write, al4108_dma };
