/* Stand-in for the motor controller at the other end of the serial link. It answers the packets of
   src/TProtocol.cs on stdin/stdout, so it runs behind a pseudo-terminal:
       socat pty,raw,echo=0,link=/dev/ttyUSB9 exec:./controller   (run.sh does this)
   Usage: controller START_FILE   (or the file named by the environment variable CONTROLLER_START)

   Memory: 65536 RAM variables of 16 bits, and an 8 KB EEPROM image. Both start at 0, are loaded from
   the start file and keep what is written while the stand-in runs (nothing is saved back).
   Start file: plain text, '#' starts a comment, blank lines are ignored; section lines [variables],
   [eeprom], [eeprom-bytes] and [parameters]; under them address=value lines, decimal or 0x-hex.
     [variables]     16-bit RAM variable at that variable address
     [eeprom]        16-bit word at that EEPROM byte address: high byte at address, low byte at address+1
     [eeprom-bytes]  one byte at that EEPROM address
     [parameters]    first=last: the EEPROM byte addresses of the first and the last parameter word
   EEPROM addresses are byte addresses (TProtocol.WriteEEPROM writes a word as two bytes, address and
   address+1), so commands 1, 2, 7, 8 and 9 all see the same big-endian image. Addresses wrap at 8 KB.

   Packet: command, payload length, payload, CRC-16 (reflected polynomial 0xA001 from 0 over command,
   length and payload; high byte first). A reply's code is the request's | 0x10. A request with a
   wrong CRC or one that stalls more than 100 ms between bytes gets no answer.
     1 read EEPROM word    addr16            -> 17 [word]
     2 write EEPROM word   addr16 word       -> 18 [word]
     3 read variable       addr16            -> 19 [word]
     4 write variable      addr16 word       -> 20 [word]
     5 samples             addr1 addr2 multiplier trigger -> 21, 200, then 199 words without CRC,
                           alternating the current values of addr1 and addr2 (all of addr1 when
                           addr2 is 0, which the program treats as no second channel)
     7 read EEPROM byte    addr16            -> 23 [byte]
     8 write EEPROM byte   addr16 byte       -> 24 [byte]
     9 data log            0                 -> the EEPROM bytes from 530 on, in 512-byte chunks, then
                           their CRC (high byte first), no header. The size is the program's
                           totalLogSize: 7660 when version is 141 and revision below 212, else 7596.
   Command 6 (string) is defined in TProtocol but never sent, so it gets no answer.
   Version: variable 511 is the version (TProtocol.GetVersion), 510 the version class, 509 the
   software revision (VAR_SOFTWARE_REVISION).
   Lock: EEPROM writes (2 and 8) are refused with the reply 0xA2 (length 0), which TProtocol reads as
   "Parameter locked", while the lock ID is not 0 and differs from the ID that the last write
   identification carries (variable 493, VAR_ID_REQ, without its bit 0x8000; the PIN words 481 and
   482 are stored but not checked). The lock ID is the EEPROM word at 16 (PAR_SYS_USER_NO, written by
   SetLock); it is taken at start and whenever variable 497 (VAR_SET_PARAMETER_CRC) is written, as
   SetLock does after writing the word, so the two byte writes of a new lock word are judged by the
   lock that was in force. Reading variable 493 answers that lock ID, which the program shows as the
   lock's owner (LockingMessage, the Unlock dialog).
   Parameter CRC: a write of variable 497 also stores the CRC of the parameter words (first to last,
   each high byte first; CRC-16 with 0xA001 from 0, as TData.CalcCRC) in the word after the last
   one, when the start file names the parameter area. */
#include <errno.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EE_SIZE 8192
#define LOG_BASE 530

static unsigned short var[65536];
static unsigned char ee[EE_SIZE];
static unsigned lock_id, par_first, par_last;

static unsigned crc16(const unsigned char *b, int n)
{
	unsigned crc = 0;
	for (int i = 0; i < n; i++)
	{
		unsigned c = b[i];
		for (int k = 0; k < 8; k++, c >>= 1)
			crc = ((crc ^ c) & 1) ? (crc >> 1) ^ 0xA001 : crc >> 1;
	}
	return crc;
}

static unsigned ee_word(unsigned a)
{
	return (ee[a % EE_SIZE] << 8) | ee[(a + 1) % EE_SIZE];
}

static void put(const unsigned char *b, int n)
{
	while (n > 0)
	{
		ssize_t w = write(1, b, n);
		if (w < 0 && errno == EINTR) continue;
		if (w <= 0) exit(0);
		b += w;
		n -= w;
	}
}

static void reply(int code, const unsigned char *payload, int n)
{
	unsigned char b[260];
	b[0] = code;
	b[1] = n;
	memcpy(b + 2, payload, n);
	unsigned crc = crc16(b, n + 2);
	b[n + 2] = crc >> 8;
	b[n + 3] = crc & 0xFF;
	put(b, n + 4);
}

static void reply_word(int code, unsigned w)
{
	unsigned char p[2] = { w >> 8, w & 0xFF };
	reply(code, p, 2);
}

/* One byte; -1 on timeout (ms < 0 waits for ever); exits at end of input. */
static int get(int ms)
{
	struct pollfd p = { 0, POLLIN, 0 };
	unsigned char c;
	if (poll(&p, 1, ms) == 0) return -1;
	ssize_t r = read(0, &c, 1);
	if (r == 1) return c;
	if (r < 0 && errno == EINTR) return -1;
	exit(0);
}

static int locked(void)
{
	return lock_id != 0 && lock_id != (var[493] & 0x7FFFu);
}

static void load(const char *name)
{
	FILE *f = fopen(name, "r");
	char line[512];
	int section = 0, n = 0;  /* 1 variables, 2 eeprom, 3 eeprom-bytes, 4 parameters */
	if (!f) { perror(name); exit(2); }
	while (fgets(line, sizeof line, f))
	{
		char *s = line, *e, *v;
		n++;
		if ((e = strchr(s, '#'))) *e = 0;
		while (*s == ' ' || *s == '\t') s++;
		for (e = s + strlen(s); e > s && (e[-1] == '\n' || e[-1] == '\r' || e[-1] == ' ' || e[-1] == '\t'); ) *--e = 0;
		if (!*s) continue;
		if (!strcmp(s, "[variables]")) { section = 1; continue; }
		if (!strcmp(s, "[eeprom]")) { section = 2; continue; }
		if (!strcmp(s, "[eeprom-bytes]")) { section = 3; continue; }
		if (!strcmp(s, "[parameters]")) { section = 4; continue; }
		if (!section || !(v = strchr(s, '='))) goto bad;
		*v++ = 0;
		long a = strtol(s, &e, (s[0] == '0' && (s[1] == 'x' || s[1] == 'X')) ? 16 : 10);
		if (e == s || strspn(e, " \t") != strlen(e) || a < 0 || a > 0xFFFF) goto bad;
		while (*v == ' ' || *v == '\t') v++;
		long x = strtol(v, &e, (v[0] == '0' && (v[1] == 'x' || v[1] == 'X')) ? 16 : 10);
		if (e == v || *e) goto bad;
		if (section == 1) var[a] = x & 0xFFFF;
		else if (section == 2) { ee[a % EE_SIZE] = (x >> 8) & 0xFF; ee[(a + 1) % EE_SIZE] = x & 0xFF; }
		else if (section == 3) ee[a % EE_SIZE] = x & 0xFF;
		else if (x < a || x + 3 >= EE_SIZE) goto bad;
		else { par_first = a; par_last = x; }
		continue;
	bad:
		fprintf(stderr, "%s:%d: expected a section line or address=value\n", name, n);
		exit(2);
	}
	fclose(f);
}

static void samples(unsigned a1, unsigned a2)
{
	unsigned char b[400];
	b[0] = 5 | 0x10;
	b[1] = 200;
	for (int i = 0; i < 199; i++)
	{
		unsigned w = var[(i & 1) && a2 ? a2 : a1];
		b[2 + 2 * i] = w >> 8;
		b[3 + 2 * i] = w & 0xFF;
	}
	put(b, 400);
}

static void data_log(void)
{
	int size = (var[511] == 141 && var[509] < 212) ? 7660 : 7596;
	unsigned char crc[2];
	unsigned c = crc16(ee + LOG_BASE, size);
	for (int i = 0; i < size; i += 512)
		put(ee + LOG_BASE + i, size - i < 512 ? size - i : 512);
	crc[0] = c >> 8;
	crc[1] = c & 0xFF;
	put(crc, 2);
}

int main(int argc, char **argv)
{
	const char *name = argc > 1 ? argv[1] : getenv("CONTROLLER_START");
	unsigned char b[260];
	if (!name) { fprintf(stderr, "usage: controller START_FILE\n"); return 2; }
	load(name);
	lock_id = ee_word(16);
	for (;;)
	{
		int c, i, n;
		if ((c = get(-1)) < 0) continue;
		b[0] = c;
		if ((c = get(100)) < 0) continue;
		b[1] = c;
		n = b[1] + 4;
		for (i = 2; i < n && (c = get(100)) >= 0; i++) b[i] = c;
		if (i < n || crc16(b, n - 2) != (unsigned)((b[n - 2] << 8) | b[n - 1])) continue;
		unsigned a = (b[2] << 8) | b[3], w = (b[4] << 8) | b[5];
		switch (b[0])
		{
		case 1: if (b[1] == 2) reply_word(17, ee_word(a)); break;
		case 2:
			if (b[1] != 4) break;
			if (locked()) { reply(0xA2, b, 0); break; }
			ee[a % EE_SIZE] = w >> 8;
			ee[(a + 1) % EE_SIZE] = w & 0xFF;
			reply_word(18, ee_word(a));
			break;
		case 3: if (b[1] == 2) reply_word(19, a == 493 ? lock_id : var[a]); break;
		case 4:
			if (b[1] != 4) break;
			var[a] = w;
			if (a == 497) lock_id = ee_word(16);
			if (a == 497 && par_last)
			{
				unsigned c = crc16(ee + par_first, par_last + 2 - par_first);
				ee[par_last + 2] = c >> 8;
				ee[par_last + 3] = c & 0xFF;
			}
			reply_word(20, var[a]);
			break;
		case 5: if (b[1] == 6) samples(a, w); break;
		case 7: if (b[1] == 2) reply(23, &ee[a % EE_SIZE], 1); break;
		case 8:
			if (b[1] != 3) break;
			if (locked()) { reply(0xA2, b, 0); break; }
			ee[a % EE_SIZE] = b[4];
			reply(24, &ee[a % EE_SIZE], 1);
			break;
		case 9: if (b[1] == 1) data_log(); break;
		}
	}
}
