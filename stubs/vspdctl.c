/*
 * Stand-in for vspdctl.dll, the control library of a Windows virtual serial port driver, which
 * can't be had here. Built as stubs/vspdctl.dll.so, it keeps the port pairs in a fixed table in
 * process memory and answers the exports that src/vspd_ctrl.cs imports, in the record layout
 * that the wrapper reads. Nothing opens a port here, so Application, OwnerPid, TxCount, RxCount
 * and state bit 0x01 stay 0. A failing call returns 0 and sets errno to a Windows error code,
 * which the wrapper reads as Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <iconv.h>
#include <stddef.h>
#include <stdint.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND		2
#define ERROR_INVALID_PARAMETER		87
#define ERROR_INSUFFICIENT_BUFFER	122
#define ERROR_ALREADY_EXISTS		183

#define MAX_PORTS	64
#define NAME_SIZE	256
#define MAX_ACCESS	16
#define MASK_SIZE	512
#define ENTRY_SIZE	(MASK_SIZE + 4)

/* The fixed part of a port record, at the offsets of the wrapper's _PORT_INFORMATION_EX. */
struct record {
	uint32_t next_offset;
	uint32_t name_offset;
	uint32_t instance;
	uint32_t connected_instance;
	uint32_t application;
	uint64_t owner_pid;
	uint32_t tx_count;
	uint32_t rx_count;
	uint32_t baudrate;
	uint8_t stop_bits, parity, word_length;
	uint8_t wiring[4];
	uint32_t handflow[4];
	uint32_t state;
	uint32_t count;
};
#define RECORD_SIZE	(offsetof(struct record, count) + sizeof(uint32_t))

struct port {
	struct record rec;
	char name[NAME_SIZE];
	char mask[MAX_ACCESS][MASK_SIZE];
	int32_t access_state[MAX_ACCESS];
};

/* Kept in creation order: a delete moves the later ports down. */
static struct port ports[MAX_PORTS];
static int port_count;
static uint32_t next_instance = 1;

static int fail(int err)
{
	errno = err;
	return 0;
}

static struct port *find(const char *name)
{
	for (int i = 0; i < port_count; i++)
		if (strcmp(ports[i].name, name) == 0)
			return &ports[i];
	return NULL;
}

/* Converts the NUL-terminated UTF-16LE string within the first max bytes of in; 0 on success. */
static int utf16_to_utf8(const char *in, size_t max, char *out, size_t out_size)
{
	size_t len = 0;
	while (len + 1 < max && (in[len] || in[len + 1]))
		len += 2;
	if (len + 1 >= max)
		return -1;
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	if (cd == (iconv_t)-1)
		return -1;
	char *src = (char *)in, *dst = out;
	size_t left = len, room = out_size - 1;
	size_t done = iconv(cd, &src, &left, &dst, &room);
	iconv_close(cd);
	if (done == (size_t)-1)
		return -1;
	*dst = 0;
	return 0;
}

static void add(const char *name, uint32_t instance, uint32_t connected)
{
	struct port *p = &ports[port_count++];
	memset(p, 0, sizeof *p);
	strcpy(p->name, name);
	p->rec.instance = instance;
	p->rec.connected_instance = connected;
	p->rec.baudrate = 9600;
	p->rec.word_length = 8;
}

static void remove_port(struct port *p)
{
	memmove(p, p + 1, (char *)&ports[--port_count] - (char *)p);
}

int CreatePair(const char *port1, const char *port2)
{
	if (!*port1 || !*port2 || strlen(port1) >= NAME_SIZE || strlen(port2) >= NAME_SIZE
			|| port_count + 2 > MAX_PORTS)
		return fail(ERROR_INVALID_PARAMETER);
	if (find(port1) || find(port2) || strcmp(port1, port2) == 0)
		return fail(ERROR_ALREADY_EXISTS);
	add(port1, next_instance, next_instance + 1);
	add(port2, next_instance + 1, next_instance);
	next_instance += 2;
	return 1;
}

int DeletePair(const char *port)
{
	struct port *p = find(port);
	if (!p)
		return fail(ERROR_FILE_NOT_FOUND);
	uint32_t partner = p->rec.connected_instance;
	remove_port(p);
	for (int i = 0; i < port_count; i++)
		if (ports[i].rec.instance == partner) {
			remove_port(&ports[i]);
			break;
		}
	return 1;
}

int DeleteAll(void)
{
	port_count = 0;
	return 1;
}

static int set_state_bit(const char *port, uint32_t bit, int on)
{
	struct port *p = find(port);
	if (!p)
		return fail(ERROR_FILE_NOT_FOUND);
	if (on)
		p->rec.state |= bit;
	else
		p->rec.state &= ~bit;
	return 1;
}

int SetStrictBaudrate(const char *port, int on)
{
	return set_state_bit(port, 0x02, on);
}

int SetBreak(const char *port, int on)
{
	return set_state_bit(port, 0x04, on);
}

int SetWiring(const char *port, const uint8_t *buffer, int size)
{
	struct port *p = find(port);
	if (!p)
		return fail(ERROR_FILE_NOT_FOUND);
	if (size != sizeof p->rec.wiring)
		return fail(ERROR_INVALID_PARAMETER);
	memcpy(p->rec.wiring, buffer, sizeof p->rec.wiring);
	return 1;
}

/* Each entry is a UTF-16LE mask from byte 0 and an int32 AccessState at byte MASK_SIZE. */
int SetAccessList(const char *port, const char *buffer, int size)
{
	struct port *p = find(port);
	if (!p)
		return fail(ERROR_FILE_NOT_FOUND);
	if (size <= 0 || size % ENTRY_SIZE || size / ENTRY_SIZE > MAX_ACCESS)
		return fail(ERROR_INVALID_PARAMETER);
	int count = size / ENTRY_SIZE;
	char mask[MAX_ACCESS][MASK_SIZE] = {0};
	for (int i = 0; i < count; i++)
		if (utf16_to_utf8(buffer + i * ENTRY_SIZE, MASK_SIZE, mask[i], MASK_SIZE))
			return fail(ERROR_INVALID_PARAMETER);
	memcpy(p->mask, mask, count * MASK_SIZE);
	for (int i = 0; i < count; i++)
		memcpy(&p->access_state[i], buffer + i * ENTRY_SIZE + MASK_SIZE, sizeof(int32_t));
	p->rec.count = count;
	return 1;
}

/* A record is the fixed part, the access-list entries and the name, padded to 8 bytes. */
static uint32_t record_size(const struct port *p)
{
	return (RECORD_SIZE + p->rec.count * ENTRY_SIZE + strlen(p->name) + 1 + 7) & ~7u;
}

static void write_record(char *out, const struct port *p, uint32_t next_offset)
{
	struct record rec = p->rec;
	rec.next_offset = next_offset;
	rec.name_offset = RECORD_SIZE + rec.count * ENTRY_SIZE;
	memcpy(out, &rec, RECORD_SIZE);
	for (uint32_t i = 0; i < rec.count; i++) {
		char *entry = out + RECORD_SIZE + i * ENTRY_SIZE;
		memcpy(entry, p->mask[i], MASK_SIZE);
		memcpy(entry + MASK_SIZE, &p->access_state[i], sizeof(int32_t));
	}
	strcpy(out + rec.name_offset, p->name);
}

/*
 * The request starts with an int32 size and an int32 kind: kind 2 (size 264, UTF-16LE port name
 * from byte 8) asks for that port's record, kind 1 (size 8) for every port's, chained by
 * next_offset, the last with next_offset 0; with no ports it is one record of zeros.
 */
int QueryBus(const char *in, uint32_t in_size, char *out, uint32_t out_size)
{
	int32_t size, kind;
	if (in_size < 2 * sizeof(int32_t))
		return fail(ERROR_INVALID_PARAMETER);
	memcpy(&size, in, sizeof size);
	memcpy(&kind, in + sizeof size, sizeof kind);
	if ((uint32_t)size != in_size)
		return fail(ERROR_INVALID_PARAMETER);
	if (kind == 2 && size == 264) {
		char name[NAME_SIZE];
		struct port *p = utf16_to_utf8(in + 8, size - 8, name, sizeof name) ? NULL : find(name);
		if (!p)
			return fail(ERROR_FILE_NOT_FOUND);
		if (record_size(p) > out_size)
			return fail(ERROR_INSUFFICIENT_BUFFER);
		write_record(out, p, 0);
		return 1;
	}
	if (kind == 1 && size == 8) {
		uint32_t total = port_count ? 0 : RECORD_SIZE;
		for (int i = 0; i < port_count; i++)
			total += record_size(&ports[i]);
		if (total > out_size)
			return fail(ERROR_INSUFFICIENT_BUFFER);
		uint32_t offset = 0;
		for (int i = 0; i < port_count; i++) {
			uint32_t length = record_size(&ports[i]);
			write_record(out + offset, &ports[i], i + 1 < port_count ? length : 0);
			offset += length;
		}
		if (!port_count)
			memset(out, 0, RECORD_SIZE);
		return 1;
	}
	return fail(ERROR_INVALID_PARAMETER);
}
