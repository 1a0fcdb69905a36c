/* Stand-in for the native RPC client library "csharpclientcpp" that src/mbclient/mbclient.cs imports.
 * A TCP client in plain C: it connects to the address it is given and carries calls (out) and events (in)
 * between mbclient and the game-server stand-in (stubs/GameServer/Rpc.cs). Reads are non-blocking, done in cpoll.
 *
 * Wire protocol: one text line per message, '\n' terminated.
 *   client -> server:  connect_server <uuid hex>
 *                      reconnect_server <uuid hex> <entityid> <authmsg>
 *                      call <entityid> <methodname> <parameters: base64 BSON>
 *   server -> client:  the event as the flat JSON object that cpoll hands to mbclient, e.g.
 *                      {"event":"entity_message","id":"...","methodname":"login_ret","parameters":"..."}
 * No encryption or compression: setOwnerID, setCompressor, setLoginKeyEncrypter, session_seed_request do nothing.
 */
#include <errno.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/types.h>
#include <unistd.h>

typedef struct {
    int fd;
    char *in;        /* bytes received, not yet handed out */
    size_t inlen, incap;
    int lost;        /* the connection dropped: a disconnect event is due */
} client;

static void drop(client *c)
{
    if (c->fd >= 0) {
        close(c->fd);
        c->fd = -1;
        c->lost = 1;
    }
}

static void send_line(client *c, const char *line)
{
    size_t len = strlen(line), off = 0;
    if (c->fd < 0)
        return;
    while (off < len) {
        ssize_t n = send(c->fd, line + off, len - off, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0) {
            drop(c);
            return;
        }
        off += (size_t)n;
    }
}

static void hex12(const unsigned char *uuid, char out[25])
{
    for (int i = 0; i < 12; i++)
        sprintf(out + 2 * i, "%02x", uuid[i]);
}

void *CreateClient(void)
{
    client *c = calloc(1, sizeof(client));
    c->fd = -1;
    return c;
}

void ReleaseClient(void *h)
{
    client *c = h;
    if (!c)
        return;
    if (c->fd >= 0)
        close(c->fd);
    free(c->in);
    free(c);
}

/* ip: a NUL-padded 64-byte buffer. Returns 0 when connected, -1 otherwise. */
int connects(void *h, const char *ip, short port)
{
    client *c = h;
    char host[65], service[8];
    struct addrinfo hints, *res, *ai;
    memcpy(host, ip, 64);
    host[64] = 0;
    snprintf(service, sizeof service, "%u", (unsigned)(unsigned short)port);
    if (c->fd >= 0)
        close(c->fd);
    c->fd = -1;
    c->lost = 0;
    c->inlen = 0;
    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, service, &hints, &res) != 0)
        return -1;
    for (ai = res; ai; ai = ai->ai_next) {
        int fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd < 0)
            continue;
        if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0) {
            c->fd = fd;
            break;
        }
        close(fd);
    }
    freeaddrinfo(res);
    return c->fd >= 0 ? 0 : -1;
}

/* Hands out one event (a NUL-terminated JSON line) and returns 0; returns -1 when none is waiting. */
int cpoll(void *h, char *buf, int *len)
{
    client *c = h;
    int cap = *len;
    char *nl;
    if (c->fd >= 0) {
        for (;;) {
            if (c->incap - c->inlen < 4096) {
                c->incap = c->incap ? c->incap * 2 : 65536;
                c->in = realloc(c->in, c->incap);
            }
            ssize_t n = recv(c->fd, c->in + c->inlen, c->incap - c->inlen, MSG_DONTWAIT);
            if (n > 0) {
                c->inlen += (size_t)n;
                continue;
            }
            if (n < 0 && errno == EINTR)
                continue;
            if (n == 0 || (errno != EAGAIN && errno != EWOULDBLOCK))
                drop(c);
            break;
        }
    }
    nl = c->inlen ? memchr(c->in, '\n', c->inlen) : NULL;
    if (nl) {
        size_t linelen = (size_t)(nl - c->in);
        size_t n = linelen < (size_t)cap - 1 ? linelen : (size_t)cap - 1;
        memcpy(buf, c->in, n);
        buf[n] = 0;
        *len = (int)n;
        memmove(c->in, nl + 1, c->inlen - linelen - 1);
        c->inlen -= linelen + 1;
        return 0;
    }
    if (c->lost) {
        c->lost = 0;
        *len = snprintf(buf, cap, "{\"event\":\"disconnect\"}");
        return 0;
    }
    return -1;
}

void setOwnerID(void *h, const char *ownerid) { (void)h; (void)ownerid; }

void setCompressor(void *h) { (void)h; }

void setLoginKeyEncrypter(void *h, const char *path) { (void)h; (void)path; }

void session_seed_request(void *h) { (void)h; }

void connect_server(void *h, const unsigned char *uuid)
{
    char line[64], hex[25];
    hex12(uuid, hex);
    snprintf(line, sizeof line, "connect_server %s\n", hex);
    send_line(h, line);
}

void reconnect_server(void *h, const unsigned char *uuid, const char *entityid, const char *authmsg)
{
    char hex[25];
    size_t size = strlen(entityid) + strlen(authmsg) + 64;
    char *line = malloc(size);
    hex12(uuid, hex);
    snprintf(line, size, "reconnect_server %s %s %s\n", hex, entityid, authmsg);
    send_line(h, line);
    free(line);
}

void callServerMethod(void *h, const char *method, const char *param, const char *entityid)
{
    size_t size = strlen(method) + strlen(param) + strlen(entityid) + 16;
    char *line = malloc(size);
    snprintf(line, size, "call %s %s %s\n", entityid, method, param);
    send_line(h, line);
    free(line);
}
