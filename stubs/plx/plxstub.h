/*
 * Stand-in for the PLX PCI SDK library PlxApi631 and the digitizer boards behind it: what the API
 * part (plxstub.c) shares with the register model of each board family (x200.c, ...).
 */
#include <stdint.h>

typedef struct board board;

/* One family's register model, chosen by the board's device id. BAR 3 (the FPGA) goes through it;
 * BAR 0 (the PLX chip) is plain memory. */
typedef struct family {
	const uint16_t *ids;                      /* device ids it serves, 0 at the end */
	int size;                                 /* bytes of state it keeps per board (b->fs) */
	void (*init)(board *b);                   /* power-up, once the settings are read */
	void (*reset)(board *b);                  /* PlxPci_DeviceReset */
	void (*read)(board *b, int off, int len); /* before a load from BAR 3: bring status bytes up to date */
	void (*write)(board *b, int off, int len);/* after a store into BAR 3: act on it */
	void (*dma)(board *b, uint8_t *buf, uint32_t n); /* fill a DMA buffer from the FPGA's data FIFO;
	                                          * a transfer that cannot end sets b->dma_status */
} family;

struct board {
	uint16_t dev, sub;          /* PCI device id and subsystem id */
	int serial, rev;
	uint8_t features[8];        /* feature map of its user EEPROM (ALFeatureMap), all 0: none */
	int *samples, nsamples;     /* the waveform its input sees, from its sample file */
	const family *fam;          /* NULL: a kind the stand-in has no model for (BAR 3 is plain memory) */
	void *fs;                   /* the family's own state */
	uint8_t ee[256];            /* PCI serial EEPROM */
	uint32_t cfg[64];           /* PCI configuration space */
	uint8_t *bar[2];            /* BAR 0 and BAR 3 as mapped for the caller: PROT_NONE pages */
	uint8_t reg[2][4096];       /* what they hold */
	int dma_status;
};

double plx_now(void);           /* seconds on the monotonic clock */

/* The FPGA's configuration port, FCC at BAR 3 0xFC, alike on the families that use it: FCCCONF
 * (bit 0) low holds the FPGA in reset; raised, the FPGA takes its image a byte at a time and runs
 * 50 ms after the last byte, with its registers clear. FCC reads bit 2 from then on, bit 3 once it
 * runs. */
typedef struct {
	int conf;                   /* 0 in reset, 1 taking its image, 2 running */
	double tconf;               /* when the last byte of its image came, 0: none yet */
} fpga_config;
int fpga_fcc_read(fpga_config *c, uint8_t *reg); /* a load from FCC; 1: the FPGA has just started */
void fpga_fcc_write(fpga_config *c, uint8_t fcc);/* a store into FCC */
