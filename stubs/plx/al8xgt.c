/*
 * Board stand-in, 8xGT family (AL8xGT, AL8xGT_RTG; device id 0x20F7, the subsystem id gives the
 * speed and style): the FPGA register model behind BAR 3 for the PlxApi631 stand-in (plxstub.c).
 * Plain memory except what the code waits on or checks: FPGA configuration status (FCC), the TIMER
 * countdown, the PLL lock bits (an external reference is present too), the busy bits of the A/D
 * serial port, gains and I/O, the A/D's own calibration (CALCOMMAND), memory ready, A/D power and
 * temperature alarm (PCR), the armed state (ARM, ACS), the peak detector sizes and gates, the A/D's
 * offset and full-scale registers (written through ADSERIAL) acting on its samples, the TDC-GP2's
 * serial port (TDCDATA, TDCCMD: configuration kept, register 5 echoes configuration 1's high byte,
 * results zero; never busy), and the data FIFO (read through DATA with AOFEMPTY, or by DMA). Two I2C buses: the controller at
 * I2CCMD/I2CDATA (user EEPROM 24xx64, ADM1032, AD5315 DAC, three ADS7830 test A/Ds) and the
 * bit-banged lines of MI2C (ADM1032, two memory module SPD EEPROMs 24xx02).
 */
#include <stdlib.h>
#include <string.h>
#include "plxstub.h"

enum { MCR = 0, NGPR = 3, WDGOFF = 4, WDGLEN = 8, WDGNA = 12, PDMODE = 14, PDTRANS = 15, DATA = 64, TRIGCNT = 104,
	TIMER = 108, ACR = 128, AMR = 129, ACQLEN = 140, ATC = 148, SAMPLERATE = 151, MEMORY = 152, WDEC = 157,
	I2CCMD = 172, I2CDATA = 173, TDCDATA = 184, TDCCMD = 188, AGAIN = 192, BGAIN = 193, IOCR = 208, DEMUX = 209,
	IOANALOG = 216, ADCTL = 224, PLLRST = 225, ADSERIAL = 228, MI2C = 244, PCR = 248, FCC = 252 };

/* The supplies and the analog section's temperature as the three ADS7830 see them (codes of
 * TestADConverters' scale): nominal rails, 30 degrees C. */
static const uint8_t rails[24] = { 213, 82, 154, 203, 203, 117, 0, 154, 54, 203, 154, 184, 154, 92, 92, 205,
	130, 192, 102, 153, 209, 203, 98, 98 };

struct adm1032 { uint8_t reg[256], ptr; };

struct gt {
	fpga_config fpga;
	int32_t t0v;               /* TIMER: value loaded at t0, counts down every 4 ns */
	double t0;
	uint32_t gates, pdoff;     /* enabled gates, peak detector slots already closed */
	uint8_t *fifo;             /* the data FIFO: frames of triggers not read yet */
	uint32_t head, len, cap;
	uint32_t tdc[6];           /* the TDC-GP2's configuration registers */
	uint16_t adc[16];          /* the A/D's registers: I (channel A) offset 2, full scale 3; Q (B) 10, 11 */
	/* I2C slaves; bus 0 is the controller's, bus 1 the bit-banged one */
	uint8_t rom[8192], spd[2][256], ads;
	int ptr, sptr;
	struct adm1032 adm[2];
	struct { int dev, phase; } bus[2]; /* addressed device (address byte), bytes since */
	struct { int scl, mlow, out, st, bit, in, nack; uint8_t byte; } bb;
};

static int hit(int off, int len, int reg, int n) { return off < reg + n && reg < off + len; }

/* ---- I2C devices, byte by byte ---- */

static int i2c_address(struct gt *x, int n, uint8_t c)
{
	int a = c & 0xFE, ok = a == 0x9A || (n ? a == 0xA0 || a == 0xA2 : a == 0xA0 || a == 0x1A || (a >= 0x90 && a <= 0x94));
	x->bus[n].dev = ok ? c : 0;
	x->bus[n].phase = 0;
	return ok;
}

static int i2c_put(struct gt *x, int n, uint8_t c)
{
	int a = x->bus[n].dev, k = x->bus[n].phase++;
	struct adm1032 *m = &x->adm[n];
	if (!a || a & 1)
		return 0;
	if (a == 0x9A) {                           /* pointer, then a write register (9..E mirror 3..8) */
		if (!k)
			m->ptr = c;
		else if (m->ptr >= 0x09 && m->ptr <= 0x0E)
			m->reg[m->ptr - 6] = c;
		else if (m->ptr >= 0x10 && m->ptr < 0xFE)
			m->reg[m->ptr] = c;
	} else if (n == 1) {                       /* SPD: pointer, then bytes */
		if (!k)
			x->sptr = c;
		else
			x->spd[a == 0xA2][x->sptr++ & 0xFF] = c;
	} else if (a == 0xA0) {                    /* 24xx64: two address bytes, then a page */
		if (k == 0)
			x->ptr = c << 8 & 0x1F00;
		else if (k == 1)
			x->ptr |= c;
		else
			x->rom[x->ptr] = c, x->ptr = (x->ptr & ~31) | ((x->ptr + 1) & 31);
	} else if (a != 0x1A)                      /* ADS7830 command: channel select; the DAC takes its words */
		x->ads = (uint8_t)((a - 0x90) / 2 * 8 + (c >> 6 & 1) + (c >> 3 & 6));
	return 1;
}

static uint8_t i2c_get(struct gt *x, int n)
{
	int a = x->bus[n].dev & 0xFE;
	if (!(x->bus[n].dev & 1))
		return 0xFF;                           /* nobody drives the bus */
	if (a == 0x9A)
		return x->adm[n].reg[x->adm[n].ptr];
	if (n == 1)
		return x->spd[a == 0xA2][x->sptr++ & 0xFF];
	if (a == 0xA0) {
		uint8_t v = x->rom[x->ptr];
		x->ptr = (x->ptr + 1) & 0x1FFF;
		return v;
	}
	return a == 0x1A ? 0xFF : rails[x->ads % 24];
}

/* The controller: bit 3 START with the address in I2CDATA, bit 0 READ a byte into I2CDATA (bit 1
 * ACK it), else write I2CDATA; bit 2 STOP after it. Done at once: busy (bit 4) clear, bit 5 ACK. */
static void i2c_command(struct gt *x, uint8_t *r)
{
	int cmd = r[I2CCMD] & 15, ack = 0;
	if (cmd & 8)
		ack = i2c_address(x, 0, r[I2CDATA]);
	else if (cmd & 1)
		r[I2CDATA] = i2c_get(x, 0);
	else
		ack = i2c_put(x, 0, r[I2CDATA]);
	if (cmd & 4)
		x->bus[0].dev = 0;
	r[I2CCMD] = cmd | ack << 5;
}

/* The bit-banged bus: MI2C bit 0 pulls SCL low, bit 1 pulls SDA low; bit 3 reads SDA, bit 2 SCL. */
static int sda(struct gt *x) { return !(x->bb.mlow || x->bb.out); }

static void i2c_lines(struct gt *x, int scl, int mlow)
{
	int was = sda(x), rose = !x->bb.scl && scl, fell = x->bb.scl && !scl, ack;
	x->bb.mlow = mlow;
	x->bb.scl = scl;
	if (scl && !rose) {                        /* SDA moving while SCL is high: START or STOP */
		if (was != sda(x)) {
			x->bb.st = was, x->bb.bit = 0, x->bb.out = 0;
			x->bus[1].dev = 0;
		}
		return;
	}
	if (!x->bb.st)
		return;
	if (rose) {
		if (x->bb.bit < 8 && x->bb.st != 3)
			x->bb.in = x->bb.in << 1 | sda(x);
		if (x->bb.bit == 8 && x->bb.st == 3)
			x->bb.nack = sda(x);
		x->bb.bit++;
	} else if (fell && x->bb.bit == 8 && x->bb.st != 3) { /* a byte came in: acknowledge it */
		ack = x->bb.st == 1 ? i2c_address(x, 1, x->bb.in) : i2c_put(x, 1, x->bb.in);
		x->bb.out = ack;
		if (x->bb.st == 1)
			x->bb.st = !ack ? 0 : x->bb.in & 1 ? 4 : 2;
	} else if (fell && x->bb.bit == 9) {       /* acknowledge clock over */
		x->bb.bit = 0;
		x->bb.out = 0;
		if (x->bb.st == 4 || (x->bb.st == 3 && !x->bb.nack))
			x->bb.st = 3, x->bb.byte = i2c_get(x, 1);
		else if (x->bb.st == 3)
			x->bb.st = 0;
		if (x->bb.st == 3)
			x->bb.out = !(x->bb.byte & 0x80);
	} else if (fell && x->bb.st == 3) {        /* next bit out, released for the master's ACK */
		x->bb.out = x->bb.bit < 8 && !(x->bb.byte >> (7 - x->bb.bit) & 1);
	}
}

/* ---- data ---- */

/* One trigger: the waveform window (WDGLEN samples from the sample file's start, 8 bit, channels A
 * and B side by side unless SINGLE_CHAN or INTERLEAVEW) padded to whole dwords, the marker dword
 * 00 7B 44 00, and with PDENABLE 12 bytes of encoder data with EXTFORMAT, 4 follower dwords and 5
 * dwords a gate, results all zero. Every WDGNA-th trigger (counted in TRIGCNT) brings the whole
 * acquisition instead of the window: ACQLEN samples divided down by SAMPLERATE + 1, interpolated by
 * 2^INTPMODE less the interpolator's loss; in it the window starts at WDGOFF. */
static void trigger(board *b)
{
	static const int loss[4] = { 0, 27, 63, 0 };
	struct gt *x = b->fs;
	uint8_t *r = b->reg[1], *f;
	uint32_t wl, woff, acqlen, nch = (r[WDEC] & 8) || (r[IOANALOG] & 8) ? 1 : 2, size, k, i;
	int full;
	memcpy(&wl, r + WDGLEN, 4);
	memcpy(&woff, r + WDGOFF, 4);
	memcpy(&acqlen, r + ACQLEN, 4);
	memcpy(&k, r + TRIGCNT, 4);
	if ((full = r[WDGNA] && (k + 1) % r[WDGNA] == 0)) {
		int64_t n = (((acqlen ? acqlen - 1 : 0) / (r[SAMPLERATE] + 1) + 1) << (r[MCR] >> 6)) - loss[r[MCR] >> 6];
		wl = n < 0 ? 0 : (uint32_t)n;
	}
	wl = wl > 1 << 24 ? 1 << 24 : wl;
	size = (wl * nch + 3) / 4 * 4 + 4 + (r[MCR] & 2 ? (r[MCR] & 8 ? 12 : 0) + 16 + 20 * (x->gates < 200 ? x->gates : 200) : 0);
	if (x->head + x->len + size > x->cap) {
		memmove(x->fifo, x->fifo + x->head, x->len);
		x->head = 0;
		if (x->len + size > x->cap && !(x->fifo = realloc(x->fifo, x->cap = (x->len + size) * 2)))
			abort();
	}
	f = x->fifo + x->head + x->len;
	memset(f, 0, size);
	for (k = 0; k < wl; k++)
		for (i = 0; i < nch; i++) {
			/* the full-scale word (bits 7..15) gives 0.8 to 1.2 of the input, rising with it; the
			 * offset word: up to 16 codes (bits 8..15), bit 7 down */
			uint16_t o = x->adc[i ? 10 : 2], g = x->adc[i ? 11 : 3];
			int64_t n = full ? (int64_t)k - woff : k;
			double v = (n >= 0 && n < b->nsamples ? b->samples[n] : 0) * (560 + 280 * (g >> 7 & 511) / 511.0) / 700
				+ (o & 0x80 ? -1 : 1) * (o >> 8) / 16.0;
			int s = v < 0 ? -(int)(0.5 - v) : (int)(v + 0.5);
			f[k * nch + i] = (uint8_t)(s < -128 ? -128 : s > 127 ? 127 : s);
		}
	memcpy(f + (wl * nch + 3) / 4 * 4, "\x00\x7B\x44\x00", 4);
	x->len += size;
	memcpy(&k, r + TRIGCNT, 4);
	k++;
	memcpy(r + TRIGCNT, &k, 4);
}

static void fifo_read(board *b, uint8_t *buf, uint32_t n)
{
	struct gt *x = b->fs;
	uint32_t c;
	for (; n; n -= c, buf += c) {
		if (!x->len)
			trigger(b);                        /* the trigger input keeps firing */
		c = n < x->len ? n : x->len;
		memcpy(buf, x->fifo + x->head, c);
		x->head += c;
		x->len -= c;
	}
}

/* ---- the register model ---- */

static void gt_init(board *b)
{
	struct gt *x = b->fs;
	int k;
	memcpy(x->rom + 5, &b->serial, 4);         /* the user EEPROM holds the serial number */
	x->rom[9] = b->rev;                        /* and the PCB revision */
	memcpy(x->rom + 8184, b->features, 8);     /* and the feature map at its end */
	x->adc[3] = x->adc[11] = 0x807F;           /* A/D at power-up: no offset, mid full scale */
	for (k = 0; k < 2; k++) {
		x->spd[k][5] = 0;                      /* a 256 MB module of one rank, SPD version 1 */
		x->spd[k][31] = 64;
		x->spd[k][254] = 2;
		x->spd[k][255] = 1;
		x->adm[k].reg[0] = 35;                 /* local and remote temperature, degrees C */
		x->adm[k].reg[1] = 45;
		x->adm[k].reg[0xFE] = 0x41;            /* manufacturer */
	}
}

static void gt_reset(board *b)
{
	struct gt *x = b->fs;
	memset(b->reg[1], 0, sizeof b->reg[1]);
	x->fpga.conf = 0;
	x->t0v = 0;
	x->len = 0;
}

static void gt_read(board *b, int off, int len)
{
	struct gt *x = b->fs;
	uint8_t *r = b->reg[1];
	if (hit(off, len, FCC, 1) && fpga_fcc_read(&x->fpga, r))
		x->t0v = 0, x->len = 0;
	if (hit(off, len, TIMER, 4)) {
		int64_t v = x->t0v - (int64_t)((plx_now() - x->t0) * 250e6);
		int32_t t = v < -1 ? -1 : (int32_t)v;
		memcpy(r + TIMER, &t, 4);
	}
	if (len == 1 && (off == NGPR || off == PDTRANS))
		r[off] = 8;                            /* NGPR, PDGATENUM: 8 peak detectors of 8 gates */
	if (off == DATA && len == 4) {
		if (x->len)
			fifo_read(b, r + DATA, 4);
		else
			memset(r + DATA, 0, 4);
	}
	if (hit(off, len, AMR, 1)) {               /* enabled: armed, waiting for a trigger (ACS 0xB) */
		r[AMR] &= ~0x7E;
		r[AMR] |= (r[ACR] & 4 ? 0x02 | 0xB << 2 : 0) | (x->len ? 0 : 0x40);
	}
	if (hit(off, len, MEMORY, 1))
		r[MEMORY] = (r[MEMORY] & ~0x40) | (r[MEMORY] & 0x80) >> 1; /* MEMORYREADY follows MEMORYEN */
	if (hit(off, len, AGAIN, 2))
		r[AGAIN] &= 0x7F, r[BGAIN] &= 0x7F;
	if (hit(off, len, IOCR, 1))                /* IOBUSY clear, the PLL locked (on either reference) */
		r[IOCR] = (r[IOCR] & 0x7D) | 2;
	if (hit(off, len, DEMUX, 1))               /* memory and receive PLLs locked unless held in reset */
		r[DEMUX] = (r[DEMUX] & 0x75) | (r[PLLRST] & 1 ? 0 : 0x80) | (r[PLLRST] & 2 ? 0 : 0x0A);
	if (hit(off, len, ADCTL, 1))               /* PLL locks; ADBUSY clear; the A/D's calibration is done */
		r[ADCTL] = (r[ADCTL] & 0x2D) | 0xC0;
	if (hit(off, len, PCR, 1))
		r[PCR] = (r[PCR] & ~0x02) | 0x01;      /* A/D powered, no over-temperature */
	if (hit(off, len, MI2C, 1))
		r[MI2C] = (r[MI2C] & ~0x0C) | sda(x) << 3 | x->bb.scl << 2;
	if (hit(off, len, I2CCMD, 1))
		r[I2CCMD] &= ~0x10;
}

static void gt_write(board *b, int off, int len)
{
	struct gt *x = b->fs;
	uint8_t *r = b->reg[1];
	if (hit(off, len, MCR, 1)) {
		if (x->fpga.conf == 1)
			x->fpga.tconf = plx_now();         /* FCCDATA: a byte of the image */
		else {
			if (r[MCR] & 1)
				r[MCR] &= ~1, x->gates = 0, x->pdoff = 0; /* PDADDCLR */
			if (r[MCR] & 0x10)
				x->len = 0;                    /* FIFOCLR */
		}
	}
	/* slots 0..7: the peak detectors; from 8 on, each RTG detector's parameters, then its threshold table */
	if (off == PDTRANS && len == 1 && !(x->pdoff >> (r[PDTRANS] & 31) & 1) && (r[PDTRANS] < 8 || !(r[PDTRANS] & 1))) {
		if (r[PDMODE] & 2)
			x->gates++;                        /* a gate enabled on this peak detector */
		else
			x->pdoff |= 1u << (r[PDTRANS] & 31); /* its gate list ends */
	}
	if (hit(off, len, TIMER, 4)) {
		memcpy(&x->t0v, r + TIMER, 4);
		x->t0 = plx_now();
	}
	if (hit(off, len, ATC, 1) && r[ATC] & 0x80) {
		r[ATC] &= 0x7F;                        /* SWTRIG: a trigger when acquiring */
		if ((r[ACR] & 4) && (r[MCR] & 4))
			trigger(b);
	}
	if (hit(off, len, I2CCMD, 1) && r[I2CCMD] & 0x10)
		i2c_command(x, r);
	if (off == TDCCMD && len == 1 && (r[TDCCMD] & 0xF8) == 0x80) /* write a configuration register */
		x->tdc[(r[TDCCMD] & 7) % 6] = r[TDCDATA] | r[TDCDATA + 1] << 8 | (uint32_t)r[TDCDATA + 2] << 16;
	if (off == TDCCMD && len == 1 && (r[TDCCMD] & 0xF0) == 0xB0) { /* read a result or status register */
		uint32_t v = (r[TDCCMD] & 15) == 5 ? x->tdc[1] >> 16 & 0xFF : 0;
		memcpy(r + TDCDATA, &v, 4);
	}
	if (off == ADSERIAL && len == 4 && r[ADSERIAL + 2] & 0x10) /* a command word: 1, address, value */
		x->adc[r[ADSERIAL + 2] & 15] = (uint16_t)(r[ADSERIAL] | r[ADSERIAL + 1] << 8);
	if (hit(off, len, MI2C, 1))
		i2c_lines(x, !(r[MI2C] & 1), r[MI2C] >> 1 & 1);
	if (hit(off, len, FCC, 1))
		fpga_fcc_write(&x->fpga, r[FCC]);
}

static void gt_dma(board *b, uint8_t *buf, uint32_t n)
{
	fifo_read(b, buf, n);
}

static const uint16_t gt_ids[] = { 0x20F7, 0 };

const family al8xgt_family = { gt_ids, sizeof(struct gt), gt_init, gt_reset, gt_read, gt_write, gt_dma };
