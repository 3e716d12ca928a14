/*
 * Stand-in for the PLX PCI SDK library PlxApi631 (built as libPlxApi631.so, see build.sh) and for
 * the digitizer boards behind it, so that nsNorriRix runs without the hardware.
 *
 * The boards are listed in the settings file named by the environment variable PLX_BOARDS, one
 * board a line ('#' starts a comment), for example
 *     device=0x102C subsystem=0x0000 serial=1234 revision=2 samples=wave.txt
 * A sample file holds whitespace-separated integers, one a sample; a relative path is taken from
 * the settings file's folder. features=0000000000000101 (8 bytes in hex, the last the stamp 01)
 * gives a board the feature map its user EEPROM holds. PlxPci_DeviceFind offers exactly these
 * boards, for vendor 0x1832.
 *
 * BAR 0 (PLX registers) and BAR 3 (FPGA registers) are mapped as PROT_NONE pages. A SIGSEGV
 * handler decodes each load or store the caller makes into them (x86-64 and arm64), answers it
 * from the board's register model (the family's, keyed on the device id) and steps past it.
 * Every other fault goes on to the handler that was installed before (Mono's).
 */
#define _GNU_SOURCE
#include <libgen.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>
#include <ucontext.h>
#include <unistd.h>
#include "plxstub.h"

enum { ApiSuccess = 512, ApiFailed = 513, ApiInvalidDeviceInfo = 518, ApiInvalidOffset = 520,
	ApiInvalidAddress = 523, ApiInvalidIndex = 525, ApiInvalidHandle = 528,
	ApiInsufficientResources = 531, ApiDmaChannelInvalid = 535, ApiDmaDone = 536, ApiDmaInProgress = 538 };

enum { VENDOR = 0x1832, MAXBOARDS = 32 };

typedef struct {
	uint32_t IsValidTag;
	int8_t bus, slot, function;
	uint16_t VendorId, DeviceId, SubVendorId, SubDeviceId;
	int8_t Revision;
	uint16_t PlxChip;
	int8_t PlxRevision, ApiIndex, DeviceNumber, ApiMode, PlxPort, NTPortType, NTPortNum;
	uint32_t ApiInternal0, ApiInternal1;
} KEY;

typedef struct {
	uint32_t IsValidTag;
	KEY Key;
	void *hDevice;              /* board index + 1 */
	struct { uint32_t BarValue; uint64_t Physical, Size; int8_t BITS; } PciBar[6];
	uint64_t PciBarVa[6];
	int8_t BarMapRef[6];
	struct { uint64_t UserAddr, PhysicalAddr, CpuPhysical; uint32_t Size; } CommonBuffer;
	uint32_t Reserved[8];
} DEV;

typedef struct {
	uint64_t UserVa, AddrSource, AddrDest, PciAddr;
	uint32_t LocalAddr, ByteCount;
	int32_t Direction;
	uint32_t Flags;
} DMA_PARAMS;

extern const family x200_family, al1g_family, al4108_family, al8xgt_family;
static const family *families[] = { &x200_family, &al1g_family, &al4108_family, &al8xgt_family, NULL };

static board boards[MAXBOARDS];
static int nboards;
static struct sigaction prev;
static void plx_segv(int sig, siginfo_t *si, void *uc);

double plx_now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec * 1e-9;
}

int fpga_fcc_read(fpga_config *c, uint8_t *r)
{
	uint8_t f = r[0xFC];
	int start = c->conf == 1 && c->tconf && plx_now() - c->tconf > 0.05;
	if (start) {
		memset(r, 0, 4096);
		c->conf = 2;
	}
	r[0xFC] = (f & ~0x0C) | (c->conf ? 4 : 0) | (c->conf == 2 ? 8 : 0);
	return start;
}

void fpga_fcc_write(fpga_config *c, uint8_t fcc)
{
	if (!(fcc & 1))
		c->conf = 0;
	else if (!c->conf)
		c->conf = 1, c->tconf = 0;
}

/* ---- the boards, from the settings file ---- */

static void load_samples(board *b, const char *dir, const char *name)
{
	char path[8192];
	long v;
	int cap = 0;
	FILE *f;
	snprintf(path, sizeof path, "%s%s%s", *name == '/' ? "" : dir, *name == '/' ? "" : "/", name);
	if (!(f = fopen(path, "r"))) {
		fprintf(stderr, "plxstub: cannot read the sample file %s\n", path);
		return;
	}
	while (fscanf(f, "%ld", &v) == 1) {
		if (b->nsamples == cap)
			b->samples = realloc(b->samples, (cap = cap * 2 + 1024) * sizeof(int));
		b->samples[b->nsamples++] = (int)v;
	}
	fclose(f);
}

static void add_board(board *b)
{
	const family **f;
	const uint16_t *id;
	for (f = families; *f; f++)
		for (id = (*f)->ids; *id; id++)
			if (*id == b->dev)
				b->fam = *f;
	/* PCI serial EEPROM, new layout ([255] != 0xFF) */
	b->ee[0] = b->dev; b->ee[1] = b->dev >> 8;
	b->ee[2] = VENDOR & 0xFF; b->ee[3] = VENDOR >> 8;
	b->ee[68] = b->sub; b->ee[69] = b->sub >> 8;
	b->ee[70] = VENDOR & 0xFF; b->ee[71] = VENDOR >> 8;
	b->ee[248] = b->rev;
	memcpy(b->ee + 249, &b->serial, 4);
	b->cfg[0] = (uint32_t)b->dev << 16 | VENDOR;
	b->cfg[0x2C / 4] = (uint32_t)b->sub << 16 | VENDOR;
	b->dma_status = ApiDmaDone;
	if (b->fam) {
		b->fs = calloc(1, b->fam->size);
		b->fam->init(b);
	}
	nboards++;
}

__attribute__((constructor)) static void init(void)
{
	const char *fn = getenv("PLX_BOARDS");
	char line[4096], dir[4096], *t, *v;
	FILE *f = fn ? fopen(fn, "r") : NULL;
	struct sigaction sa;

	if (fn && !f)
		fprintf(stderr, "plxstub: cannot read the board list %s\n", fn);
	snprintf(dir, sizeof dir, "%s", fn ? fn : ".");
	dirname(dir);
	while (f && nboards < MAXBOARDS && fgets(line, sizeof line, f)) {
		board *b = &boards[nboards];
		int any = 0;
		if ((t = strchr(line, '#')))
			*t = 0;
		for (t = strtok(line, " \t\r\n"); t; t = strtok(NULL, " \t\r\n")) {
			any = 1;
			if (!(v = strchr(t, '=')))
				v = "";
			else
				*v++ = 0;
			if (!strcmp(t, "device")) b->dev = strtol(v, NULL, 0);
			else if (!strcmp(t, "subsystem")) b->sub = strtol(v, NULL, 0);
			else if (!strcmp(t, "serial")) b->serial = strtol(v, NULL, 0);
			else if (!strcmp(t, "revision")) b->rev = strtol(v, NULL, 0);
			else if (!strcmp(t, "samples")) load_samples(b, dir, v);
			else if (!strcmp(t, "features"))   /* the user EEPROM's feature map: 8 bytes in hex */
				for (int i = 0; i < 8 && sscanf(v + 2 * i, "%2hhx", b->features + i) == 1; i++) ;
			else fprintf(stderr, "plxstub: unknown setting '%s' in %s\n", t, fn);
		}
		if (any)
			add_board(b);
	}
	if (f)
		fclose(f);

	/* Take SIGSEGV first, keeping what was installed before (Mono's handler) for the rest. */
	sigaction(SIGSEGV, NULL, &prev);
	sa = prev;
	sa.sa_flags = (prev.sa_flags & ~SA_RESETHAND) | SA_SIGINFO;
	sa.sa_sigaction = plx_segv;
	sigaction(SIGSEGV, &sa, NULL);
}

/* ---- BAR accesses: decode the faulting instruction, run it against the model ---- */

static uint64_t access_bar(board *b, int i, int off, int size, int store, uint64_t v)
{
	uint8_t *r = b->reg[i] + off;
	if (store) {
		memcpy(r, &v, size);
		if (i && b->fam)
			b->fam->write(b, off, size);
		return 0;
	}
	if (i && b->fam)
		b->fam->read(b, off, size);
	v = 0;
	memcpy(&v, r, size);
	return v;
}

static uint64_t sign(uint64_t v, int size)
{
	return size == 1 ? (uint64_t)(int8_t)v : size == 2 ? (uint64_t)(int16_t)v : size == 4 ? (uint64_t)(int32_t)v : v;
}

#if defined(__x86_64__)
/* mov loads and stores (88 89 8A 8B C6 C7), movzx/movsx (0F B6 B7 BE BF) and movsxd (63) */
static int emulate(ucontext_t *uc, board *b, int i, int off)
{
	static const int gr[16] = { REG_RAX, REG_RCX, REG_RDX, REG_RBX, REG_RSP, REG_RBP, REG_RSI, REG_RDI,
		REG_R8, REG_R9, REG_R10, REG_R11, REG_R12, REG_R13, REG_R14, REG_R15 };
	greg_t *g = uc->uc_mcontext.gregs;
	uint8_t *s = (uint8_t *)g[REG_RIP], *p = s;
	int rex = 0, o16 = 0, op, w, size, dw = 0, store = 0, sx = 0, m, reg, sh = 0;
	uint64_t v = 0, *r, mask;

	for (; *p == 0x66 || *p == 0xF2 || *p == 0xF3 || (*p & 0xE7) == 0x26 || *p == 0x64 || *p == 0x65; p++)
		o16 |= *p == 0x66;
	if ((*p & 0xF0) == 0x40)
		rex = *p++;
	op = *p++;
	if (op == 0x0F)
		op = 0x100 | *p++;
	w = rex & 8 ? 8 : o16 ? 2 : 4;
	switch (op) {
	case 0x88: store = 1; size = 1; break;
	case 0x89: store = 1; size = w; break;
	case 0xC6: store = 2; size = 1; break;
	case 0xC7: store = 2; size = w; break;
	case 0x8A: size = dw = 1; break;
	case 0x8B: size = dw = w; break;
	case 0x1B6: case 0x1BE: size = 1; dw = w; sx = op & 8; break;
	case 0x1B7: case 0x1BF: size = 2; dw = w; sx = op & 8; break;
	case 0x63: size = 4; dw = w; sx = 1; break;
	default: return 0;
	}
	m = *p++;
	reg = (m >> 3 & 7) | (rex & 4 ? 8 : 0);
	if (m >> 6 == 3 || off + size > 4096)
		return 0;
	if ((m & 7) == 4 && (*p++ & 7) == 5 && m >> 6 == 0)
		p += 4;                                    /* SIB without base: disp32 */
	p += m >> 6 == 1 ? 1 : m >> 6 == 2 ? 4 : (m & 0xC7) == 5 ? 4 : 0;
	r = (uint64_t *)&g[gr[reg]];
	if ((op == 0x88 || op == 0x8A) && !rex && reg >= 4)
		r = (uint64_t *)&g[gr[reg - 4]], sh = 8; /* AH CH DH BH */
	if (store == 2) {
		memcpy(&v, p, size > 4 ? 4 : size);
		p += size > 4 ? 4 : size;
		access_bar(b, i, off, size, 1, size == 8 ? sign(v, 4) : v);
	} else if (store) {
		access_bar(b, i, off, size, 1, *r >> sh);
	} else {
		v = access_bar(b, i, off, size, 0, 0);
		if (sx)
			v = sign(v, size);
		if (dw == 4)
			*r = (uint32_t)v;
		else if (dw == 8)
			*r = v;
		else {
			mask = (dw == 1 ? 0xFFull : 0xFFFFull) << sh;
			*r = (*r & ~mask) | (v << sh & mask);
		}
	}
	g[REG_RIP] += p - s;
	return 1;
}
#elif defined(__aarch64__)
/* LDR/STR (and the B, H, SB, SH, SW forms): unsigned-immediate, register-offset and unscaled */
static int emulate(ucontext_t *uc, board *b, int i, int off)
{
	uint32_t in = *(uint32_t *)uc->uc_mcontext.pc;
	int size = 1 << (in >> 30), opc = in >> 22 & 3, rt = in & 31;
	uint64_t *x = (uint64_t *)uc->uc_mcontext.regs, v;

	if ((in & 0x3F000000) != 0x39000000 && (in & 0x3F200C00) != 0x38200800 && (in & 0x3F200C00) != 0x38000000)
		return 0;
	if ((opc == 3 && size == 4) || (opc >= 2 && size == 8) || off + size > 4096)
		return 0;
	if (opc == 0) {
		access_bar(b, i, off, size, 1, rt == 31 ? 0 : x[rt]);
	} else {
		v = access_bar(b, i, off, size, 0, 0);
		if (opc >= 2)
			v = sign(v, size);
		if (opc == 3)
			v = (uint32_t)v;
		if (rt != 31)
			x[rt] = v;
	}
	uc->uc_mcontext.pc += 4;
	return 1;
}
#else
#error "plxstub: only x86-64 and arm64 accesses are decoded"
#endif

static void plx_segv(int sig, siginfo_t *si, void *uc)
{
	uint8_t *a = si->si_addr;
	char msg[96];
	int k, i;

	for (k = 0; k < nboards; k++)
		for (i = 0; i < 2; i++)
			if (boards[k].bar[i] && a >= boards[k].bar[i] && a < boards[k].bar[i] + 4096) {
				if (emulate(uc, &boards[k], i, a - boards[k].bar[i]))
					return;
				write(2, msg, snprintf(msg, sizeof msg, "plxstub: cannot decode the access to BAR %d offset 0x%X\n",
					i ? 3 : 0, (int)(a - boards[k].bar[i])));
			}
	if (prev.sa_flags & SA_SIGINFO)
		prev.sa_sigaction(sig, si, uc);
	else if (prev.sa_handler != SIG_DFL && prev.sa_handler != SIG_IGN)
		prev.sa_handler(sig);
	else
		signal(sig, SIG_DFL);              /* the access runs again and ends the process */
}

/* ---- PlxApi631 ---- */

static board *dev_board(DEV *d)
{
	uintptr_t n = (uintptr_t)d->hDevice;
	return n >= 1 && n <= (uintptr_t)nboards ? &boards[n - 1] : NULL;
}

int PlxPci_DeviceFind(KEY *k, int8_t n)
{
	int i, hit = 0;
	for (i = 0; i < nboards; i++) {
		board *b = &boards[i];
		if ((k->VendorId != 0xFFFF && k->VendorId != VENDOR) || (k->DeviceId != 0xFFFF && k->DeviceId != b->dev)
			|| (k->SubDeviceId != 0xFFFF && k->SubDeviceId != b->sub) || hit++ != n)
			continue;
		k->bus = 0; k->slot = i; k->function = 0;
		k->VendorId = VENDOR; k->DeviceId = b->dev;
		k->SubVendorId = VENDOR; k->SubDeviceId = b->sub;
		k->Revision = b->rev; k->ApiIndex = 0; k->DeviceNumber = n;
		return ApiSuccess;
	}
	return ApiInvalidDeviceInfo;
}

int PlxPci_DeviceOpen(KEY *k, DEV *d)
{
	memset(d, 0, sizeof *d);
	if (k->slot < 0 || k->slot >= nboards)
		return ApiInvalidDeviceInfo;
	d->IsValidTag = 0x5F504C58;
	d->Key = *k;
	d->hDevice = (void *)(uintptr_t)(k->slot + 1);
	return ApiSuccess;
}

int PlxPci_DeviceClose(DEV *d)
{
	if (!dev_board(d))
		return ApiInvalidHandle;
	d->hDevice = NULL;
	return ApiSuccess;
}

void PlxPci_DeviceReset(DEV *d)
{
	board *b = dev_board(d);
	if (b && b->fam)
		b->fam->reset(b);
}

/* The pages stay mapped for the life of the process, as the board's registers stay. */
int PlxPci_PciBarMap(DEV *d, int8_t bar, void **va)
{
	board *b = dev_board(d);
	int i = bar == 0 ? 0 : bar == 3 ? 1 : -1;
	if (!b)
		return ApiInvalidHandle;
	if (i < 0)
		return ApiInvalidIndex;
	if (!b->bar[i]) {
		void *p = mmap(NULL, sysconf(_SC_PAGESIZE), PROT_NONE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
		if (p == MAP_FAILED)
			return ApiInsufficientResources;
		b->bar[i] = p;
	}
	*va = b->bar[i];
	return ApiSuccess;
}

int PlxPci_PciBarUnmap(DEV *d, void **va)
{
	board *b = dev_board(d);
	if (!b || !*va || (*va != b->bar[0] && *va != b->bar[1]))
		return ApiInvalidAddress;
	*va = NULL;
	return ApiSuccess;
}

int PlxPci_DmaChannelOpen(DEV *d, int8_t ch, void *prop)
{
	return !dev_board(d) ? ApiInvalidHandle : ch ? ApiDmaChannelInvalid : ApiSuccess;
}

int PlxPci_DmaChannelClose(DEV *d, int8_t ch)
{
	return PlxPci_DmaChannelOpen(d, ch, NULL);
}

int PlxPci_DmaControl(DEV *d, int8_t ch, int cmd)
{
	return PlxPci_DmaChannelOpen(d, ch, NULL);
}

/* Local-to-PCI transfers from the FPGA's data FIFO; they are done when the call returns. */
int PlxPci_DmaTransferUserBuffer(DEV *d, int8_t ch, DMA_PARAMS *p, uint64_t timeout)
{
	board *b = dev_board(d);
	int rc = PlxPci_DmaChannelOpen(d, ch, NULL);
	if (rc != ApiSuccess)
		return rc;
	if (!b->fam || p->Direction != 1) {
		b->dma_status = ApiDmaInProgress;
		return ApiFailed;
	}
	b->dma_status = ApiDmaDone;
	b->fam->dma(b, (uint8_t *)(uintptr_t)p->UserVa, p->ByteCount);
	return ApiSuccess;
}

int PlxPci_DmaStatus(DEV *d, int8_t ch)
{
	int rc = PlxPci_DmaChannelOpen(d, ch, NULL);
	return rc == ApiSuccess ? dev_board(d)->dma_status : rc;
}

/* The EEPROM words are byte-swizzled: bytes b0..b3 at off travel as b1<<24 | b0<<16 | b3<<8 | b2. */
static uint8_t *eeprom_at(DEV *d, int16_t off, int *rc)
{
	board *b = dev_board(d);
	*rc = !b ? ApiInvalidHandle : off < 0 || off > 252 || off & 3 ? ApiInvalidOffset : ApiSuccess;
	return *rc == ApiSuccess ? b->ee + off : NULL;
}

int PlxPci_EepromReadByOffset(DEV *d, int16_t off, uint32_t *w)
{
	int rc;
	uint8_t *e = eeprom_at(d, off, &rc);
	if (e)
		*w = (uint32_t)e[1] << 24 | (uint32_t)e[0] << 16 | (uint32_t)e[3] << 8 | e[2];
	return rc;
}

int PlxPci_EepromWriteByOffset(DEV *d, int16_t off, uint32_t w)
{
	int rc;
	uint8_t *e = eeprom_at(d, off, &rc);
	if (e)
		e[0] = w >> 16, e[1] = w >> 24, e[2] = w, e[3] = w >> 8;
	return rc;
}

static int config_read(board *b, int16_t off, int *status)
{
	int rc = !b ? ApiInvalidDeviceInfo : off < 0 || off >= 256 || off & 3 ? ApiInvalidOffset : ApiSuccess;
	if (status)
		*status = rc;
	return rc == ApiSuccess ? (int)b->cfg[off / 4] : -1;
}

int PlxPci_PciRegisterRead(int8_t bus, int8_t slot, int8_t fn, int16_t off, int *status)
{
	return config_read(bus == 0 && fn == 0 && slot >= 0 && slot < nboards ? &boards[slot] : NULL, off, status);
}

int PlxPci_PciRegisterReadFast(DEV *d, int16_t off, int *status)
{
	return config_read(dev_board(d), off, status);
}

int PlxPci_PciRegisterWriteFast(DEV *d, int16_t off, int v)
{
	board *b = dev_board(d);
	int rc;
	config_read(b, off, &rc);
	if (rc == ApiSuccess)
		b->cfg[off / 4] = v;
	return rc;
}
