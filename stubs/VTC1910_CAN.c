/* Stand-in for the driver DLL and its CAN adapter: no serial port; frames sent come back in loopback. */
#include <string.h>
#include <unistd.h>

typedef struct { unsigned short num; unsigned id, mid; unsigned short rtr, ide, act; } can_filter_t;
typedef struct { unsigned short ide; unsigned id; unsigned short dlc; unsigned char data[8]; unsigned short rtr; } can_msg_t;

enum { FILTERS = 8, FIFO_SIZE = 16, ERROR_OVERRUN = 1 };

static struct { int on, speed, count, error; can_filter_t filter[FILTERS]; can_msg_t fifo[FIFO_SIZE]; } s;

void CAN_Get_DLL_Version(int *major, int *minor) { *major = 1, *minor = 0; }

int CAN_Connect(int port) { memset(&s, 0, sizeof s); return s.on = port > 0; }

void CAN_Disconnect(void) { s.on = 0; }

int CAN_ReadFWVersion(unsigned char *version) { return s.on && (*version = 1); }

int CAN_SetCANSpeed(int speed) { return s.on && speed >= 0 && speed <= 16 && (s.speed = speed + 1); }

int CAN_SetCANFilter(can_filter_t *filter) { return s.on && filter->num < FILTERS && (s.filter[filter->num] = *filter, 1); }

int CAN_SetCANSendMessage(can_msg_t *msg)
{
    int active = 0, match = 0;
    if (!s.on || !s.speed || msg->dlc > 8) return 0;
    for (can_filter_t *f = s.filter; f < s.filter + FILTERS; f++)
        if (f->act) active = 1, match |= !((msg->id ^ f->id) & f->mid) && msg->ide == f->ide && msg->rtr == f->rtr;
    if (active && !match) return 1;
    if (s.count == FIFO_SIZE) s.error = ERROR_OVERRUN;
    else s.fifo[s.count++] = *msg;
    return 1;
}

int CAN_SetCANStopTransmit(void) { return s.on; }

int CAN_Receive(can_msg_t *msg)
{
    if (!s.on || !s.count) return 0;
    *msg = s.fifo[0];
    memmove(s.fifo, s.fifo + 1, --s.count * sizeof *msg);
    return 1;
}

int CAN_Receive_Wait(can_msg_t *msg, unsigned long long milliseconds)
{
    while (s.on && !s.count && milliseconds--) usleep(1000);
    return CAN_Receive(msg);
}

int CAN_Receive_Block(can_msg_t *msg) { return CAN_Receive_Wait(msg, -1); }

int CAN_SetCANClearReceiveFIFO(void) { return s.on && !(s.count = s.error = 0); }

int CAN_GetCANErrorCode(unsigned char *code) { return s.on && (*code = s.error, 1); }
