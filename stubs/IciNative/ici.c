/*
 * Stand-in for the native ICI library (ici.dll) that the ici assembly (101) P/Invokes.
 * Not the real library: it exports the 26 entry points with the signatures 101 declares and
 * answers as one IPS node with a small fixed device tree, whose values the calls change.
 * The node is reached at the address in the ICI_STUB_ADDRESS setting (environment), by
 * default 127.0.0.1, this machine; "call <file>" runs a parameter file from ICI_STUB_HOME. Built to libici.so, which Mono loads for "ici.dll".
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*log_cbd)(const char *server, double ftime, int severity, const char *source, const char *message);
typedef void (*elog_cbd)(const char *server, double ftime, int unit, int type, int code, int argc, void *argv);
typedef void (*event_cbd)(const char *server, int evt);
typedef void (*dev_create_cb)(const char *server, const char *devname, int isfixed, uint32_t status);
typedef void (*par_change_cb)(const char *server, const char *devname, uint32_t parno, double value, double ftime);
typedef void (*sig_change_cb)(const void *list, uint32_t count);
typedef void (*modinfo_cbd)(const char *name, int category, uint16_t major, uint16_t minor, uint16_t revision, uint16_t build, void *cookie);
typedef void (*modinfo_ex_cbd)(const char *name, int category, uint32_t parent_listpos, uint16_t major, uint16_t minor, uint16_t revision, uint16_t build,
                               const char *label, uint32_t buildtime, const char *vendor_name, uint32_t vendor_id, const char *article_no, uint32_t serial_no, void *cookie);
typedef void (*flist_cbd)(const char *name, uint16_t itemsize, uint16_t listsize, uint16_t usedsize, void *cookie);
typedef void (*client_list_cbd)(uint8_t connection_id, uint32_t connection_up_duration, const char *host_port, const char *server_address, int connected, void *cookie);
typedef void (*port_list_cbd)(const char *network_name, const char *host_port, const char *host_address, const char *server_address, void *cookie);
typedef void (*device_list_cbd)(const char *dev_name, int isfixed, uint32_t status, void *cookie);
typedef struct { int type; uint32_t signo; uint32_t unit; double value, dflt_val, min_val, max_val; } signal_info_t;
typedef void (*signal_list_cbd)(const char *signame, signal_info_t *info, void *cookie);
typedef void (*unit_list_cbd)(uint32_t code, const char *text, int type, void *cookie);
typedef void (*misc_mcast_cb)(const char *server, int data_sz, void *cookie);
typedef void (*lcm_list_cbd)(const char *dev_name, uint32_t signo, const char *mode, const char *variant, double limit, uint32_t unit, void *cookie);
typedef void (*conn_list_cbd)(const char *connection_name, const char *dev_name, uint32_t signo, void *cookie);
typedef struct { uint16_t files_loaded, files_failed, items_loaded, curfile_linenumber, curfile_itemcount, load_complete; const char *curfile_filename, *curfile_waiting4; } config_info_t;
typedef struct { uint8_t server; uint16_t handle; double value; int64_t ftime; } signal_data_t;
typedef struct { char tag; union { int l; double f; const char *s; } val; } va_entry_t;

/* ---- the fixed node ---- */

enum { SIG = 0x00, RO_PAR = 0x80, RW_PAR = 0x40 };
enum { U_NONE = 0, U_FLOW = 1, U_BOOL = 2, U_COUNT = 3 };
enum { MAX_SIGNALS = 8, NODE_ID = 1, CONNECTION_ID = 1, HANDLE_STEP = 256 };

typedef struct { const char *name; int type; uint32_t signo; uint32_t unit; double value, dflt, min, max; int subscribed; } sig_t_;
typedef struct { const char *name; const char *cfg_type; sig_t_ sig[MAX_SIGNALS]; } dev_t_;
typedef struct { const char *name; const char *dev; uint32_t signo; const char *from; } conn_t_;

static dev_t_ devices[] = {
    { "Pump1", "pump", {
        { "Enable", SIG, 0, U_BOOL, 1 }, { "Connect", SIG, 1, U_BOOL, 1 }, { "Value", SIG, 2, U_FLOW, 0 },
        { "SetPoint", SIG, 3, U_FLOW, 0 }, { "CurveNo", SIG, 4, U_COUNT, 1 },
        { "MaxVal", RW_PAR, 0x80, U_FLOW, 1000, 1000, 0, 2000 }, { "MinVal", RW_PAR, 0x81, U_FLOW, 0, 0, 0, 2000 },
        { "Serial", RO_PAR, 0x82, U_COUNT, 4711, 4711, 4711, 4711 } } },
    { "Applicator1", "applicator", {
        { "Enable", SIG, 0, U_BOOL, 1 }, { "Connect", SIG, 1, U_BOOL, 1 }, { "Value", SIG, 2, U_FLOW, 0 },
        { "HighVoltage", SIG, 3, U_BOOL, 0 }, { "Needle", SIG, 4, U_BOOL, 0 }, { "Error", SIG, 5, U_BOOL, 0 } } },
    { "Brush1", "brushdevice", {
        { "Enable", SIG, 0, U_BOOL, 1 }, { "Connect", SIG, 1, U_BOOL, 1 }, { "Value", SIG, 2, U_COUNT, 0 } } },
};
enum { DEVICE_COUNT = sizeof(devices) / sizeof(devices[0]) };

static const conn_t_ connections[] = {
    { "Paint", "Pump1", 3, "Brush1" },
    { "SetPoint", "Pump1", 3, "Pump1" },
};

/* Four XY curves of Pump1 (X curves 0-1, Y curves 2-3); a calibration rewrites them. */
static float curve_points[4][6] = { { 0, 20, 40, 60, 80, 100 }, { 0, 20, 40, 60, 80, 100 }, { 0, 10, 30, 50, 70, 90 }, { 0, 10, 30, 50, 70, 90 } };
static double lcm_value;
static const char *home_path_index = "/ips/index";
static const char *cal_report = "Calibration of Pump1 completed\n";

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static log_cbd log_cb;
static elog_cbd elog_cb;
static event_cbd event_cb;
static dev_create_cb dev_cb;
static par_change_cb par_cb;
static sig_change_cb sig_cb;
static int connected;
static int64_t connected_at;
static int allow_dataloss;
static uint32_t subscription_rate = 100;
static struct { misc_mcast_cb cb; void *buf; int size; void *cookie; } mcast[8];
static const char node_path[] = { NODE_ID, 0 };

/* Read at each call, so a test can place the node elsewhere for a while. */
static const char *address(void)
{
    const char *a = getenv("ICI_STUB_ADDRESS");
    return a && *a ? a : "127.0.0.1";
}

static int64_t filetime_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return ((int64_t)ts.tv_sec + 11644473600LL) * 10000000LL + ts.tv_nsec / 100;
}

/* The local node is the empty path; the IPS node is path {1}, reachable while connected. */
static int is_local(const char *server) { return server == NULL || server[0] == 0; }
static int is_node(const char *server) { return connected && server && (uint8_t)server[0] == NODE_ID && server[1] == 0; }

static dev_t_ *find_device(const char *name)
{
    for (int i = 0; i < DEVICE_COUNT; i++)
        if (name && strcmp(devices[i].name, name) == 0)
            return &devices[i];
    return NULL;
}

static sig_t_ *find_signal(dev_t_ *dev, uint32_t signo)
{
    for (int i = 0; dev && i < MAX_SIGNALS && dev->sig[i].name; i++)
        if (dev->sig[i].signo == signo)
            return &dev->sig[i];
    return NULL;
}

/* ---- configuration ---- */

int ici_initialize(log_cbd log, elog_cbd elog, event_cbd evt)
{
    pthread_mutex_lock(&lock);
    log_cb = log; elog_cb = elog; event_cb = evt;
    pthread_mutex_unlock(&lock);
    return 1;
}

void ici_allow_dataloss(int allow) { allow_dataloss = allow; }

uint8_t ici_create_connection(const char *server, const char *port_name, const char *addr)
{
    if (!is_local(server) || addr == NULL || strcmp(addr, address()) != 0)
        return 255;
    pthread_mutex_lock(&lock);
    connected = 1;
    connected_at = filetime_now();
    event_cbd evt = event_cb;
    pthread_mutex_unlock(&lock);
    if (evt)
        evt(node_path, 1 /* Online */);
    return CONNECTION_ID;
}

const char *ici_remove_connection(const char *server, uint8_t connection_id)
{
    if (!is_local(server) || connection_id != CONNECTION_ID || !connected)
        return "server not found";
    pthread_mutex_lock(&lock);
    connected = 0;
    for (int i = 0; i < DEVICE_COUNT; i++)
        for (int s = 0; s < MAX_SIGNALS; s++)
            devices[i].sig[s].subscribed = 0;
    pthread_mutex_unlock(&lock);
    return NULL;
}

int ici_client_access_path(const char *server, char *portname, const int *portname_sz, char *addr, const int *address_sz)
{
    if (!is_node(server) || *portname_sz < 1 || *address_sz < 1)
        return 0;
    strncpy(portname, "eth0", *portname_sz - 1); portname[*portname_sz - 1] = 0;
    strncpy(addr, address(), *address_sz - 1); addr[*address_sz - 1] = 0;
    return 1;
}

/* ---- ici_execute: requests and replies in the packed form cmd.cs encodes ---- */

typedef struct { uint8_t *buf; int cap, len, overflow; } out_t;

static void put(out_t *o, const void *p, int n)
{
    if (o->len + n > o->cap) { o->overflow = 1; return; }
    memcpy(o->buf + o->len, p, n);
    o->len += n;
}
static void put_b(out_t *o, uint8_t v) { put(o, &v, 1); }
static void put_u(out_t *o, uint32_t v) { put(o, &v, 4); }
static void put_i(out_t *o, int32_t v) { put(o, &v, 4); }
static void put_f(out_t *o, float v) { put(o, &v, 4); }
static void put_s(out_t *o, const char *s) { put(o, s, (int)strlen(s) + 1); }

/* Argument i as the format says: integers travel in the pointer slot, the rest by pointer. */
static long arg_int(const char *fmt, void **argv, int i) { return (fmt && (int)strlen(fmt) > i && strchr("bwui", fmt[i])) ? (long)(intptr_t)argv[i] : -1; }
static const char *arg_str(const char *fmt, void **argv, int i) { return (fmt && (int)strlen(fmt) > i && fmt[i] == 's') ? (const char *)argv[i] : NULL; }
static float arg_float(const char *fmt, void **argv, int i) { return (fmt && (int)strlen(fmt) > i && fmt[i] == 'f') ? *(float *)argv[i] : 0; }

static int fmt_is(const char *fmt, const char *want) { return fmt && strcmp(fmt, want) == 0; }

static void send_mcast(int code, out_t *payload)
{
    pthread_mutex_lock(&lock);
    misc_mcast_cb cb = code < 8 ? mcast[code].cb : NULL;
    int fits = cb && payload->len <= mcast[code].size && !payload->overflow;
    if (fits)
        memcpy(mcast[code].buf, payload->buf, payload->len);
    void *cookie = code < 8 ? mcast[code].cookie : NULL;
    pthread_mutex_unlock(&lock);
    if (fits)
        cb(node_path, payload->len, cookie);
}

int ici_write_signal(const char *server, const char *dev_name, uint32_t signo, double *value, const uint8_t *trig);

/*
 * "call <file>" runs a parameter file: each line "[node 1] ips <device> wp|ws|cff <name> <value>"
 * writes the value as ici_write_signal does; '#' lines are comments. The file is read below the
 * node's home folder, the ICI_STUB_HOME setting (environment), by default the current folder.
 * The reply names each value as the node then holds it; the first refused line ends the call.
 */
static int call_file(const char *file, char *reply, size_t size)
{
    const char *home = getenv("ICI_STUB_HOME");
    char path[1024], line[512];
    snprintf(path, sizeof(path), "%s/%s", home && *home ? home : ".", file);
    FILE *f = fopen(path, "r");
    if (!f) { snprintf(reply, size, "file not found: %s", file); return 5; }
    int result = 0, n = 0;
    reply[0] = 0;
    while (result == 0 && fgets(line, sizeof(line), f)) {
        char *t[8];
        int c = 0;
        n++;
        for (char *p = strtok(line, " \t\r\n"); p && c < 8; p = strtok(NULL, " \t\r\n")) t[c++] = p;
        if (c == 0 || t[0][0] == '#') continue;
        int i = (c > 2 && strcmp(t[0], "node") == 0) ? 2 : 0;
        char *end = NULL;
        double v = c == i + 5 ? strtod(t[i + 4], &end) : 0;
        dev_t_ *dev = c == i + 5 && strcmp(t[i], "ips") == 0 ? find_device(t[i + 1]) : NULL;
        sig_t_ *sig = NULL;
        for (int s = 0; dev && s < MAX_SIGNALS && dev->sig[s].name; s++)
            if (strcmp(dev->sig[s].name, t[i + 3]) == 0) sig = &dev->sig[s];
        if (i && atoi(t[1]) != NODE_ID) result = 3;
        else if (!sig || !end || *end || (strcmp(t[i + 2], "wp") && strcmp(t[i + 2], "ws") && strcmp(t[i + 2], "cff"))) result = 3;
        else if (!ici_write_signal(node_path, dev->name, sig->signo, &v, NULL)) result = 3;
        size_t len = strlen(reply);
        if (result) {
            snprintf(reply + len, size - len, "%s line %d refused", file, n);
        } else {
            pthread_mutex_lock(&lock);
            v = sig->value;
            pthread_mutex_unlock(&lock);
            snprintf(reply + len, size - len, "%s %s %g\n", dev->name, sig->name, v);
        }
    }
    fclose(f);
    return result;
}

static void usercmd(const char *command, out_t *o)
{
    char reply[2048];
    if (command && strcmp(command, "ver appinfo") == 0) {
        put_s(o, "IPS v4.60 (ICI stand-in)");
        put_i(o, 0);
    } else if (command && strncmp(command, "call", 4) == 0 && (command[4] == ' ' || command[4] == 0)) {
        const char *file = command + 4 + strspn(command + 4, " ");
        int result = *file ? call_file(file, reply, sizeof(reply)) : 2;
        put_s(o, *file ? reply : "file name missing");
        put_i(o, result);
    } else {
        put_s(o, "command not found");
        put_i(o, 1);
    }
}

/* Calibration of Pump1: progress multicasts (code 2) "Executing" then "Success", and new curves. */
static void calibrate(float volume)
{
    uint8_t data[256];
    out_t m = { data, sizeof(data), 0, 0 };
    put_u(&m, 1); put_s(&m, "Pump1"); put_b(&m, 0 /* Executing */); put_f(&m, 50.0f); put_s(&m, "started\n");
    send_mcast(2, &m);
    pthread_mutex_lock(&lock);
    for (int c = 2; c < 4; c++)
        for (int p = 0; p < 6; p++)
            curve_points[c][p] = curve_points[0][p] * volume / 100.0f;
    pthread_mutex_unlock(&lock);
    m.len = 0;
    put_u(&m, 1); put_s(&m, "Pump1"); put_b(&m, 1 /* Success */); put_f(&m, 100.0f); put_s(&m, cal_report);
    send_mcast(2, &m);
    for (int c = 2; c < 4; c++) {
        m.len = 0;
        put_s(&m, "Pump1"); put_b(&m, (uint8_t)c); put_f(&m, 0); put_f(&m, 100);
        for (int p = 0; p < 6; p++) put_f(&m, curve_points[c][p]);
        send_mcast(3 /* XYCURVE */, &m);
    }
}

const char *ici_execute(const char *server, int cmd_code, const char *cmd_fmt, void **argv, const char *rsp_fmt, void *rsp_buf, int *rsp_size)
{
    if (!is_node(server))
        return "server not found";
    out_t o = { (uint8_t *)rsp_buf, rsp_buf ? *rsp_size : 0, 0, 0 };
    long sub = arg_int(cmd_fmt, argv, 0);
    const char *err = NULL;
    switch (cmd_code) {
    case 0x100: /* ICI_CMD_THIS_NODE */
        if (sub == 0 && fmt_is(rsp_fmt, "u")) put_u(&o, 3600);
        else if (sub == 1 && fmt_is(rsp_fmt, "i")) put_i(&o, 3);
        else if (sub == 0x10 && fmt_is(cmd_fmt, "bs") && fmt_is(rsp_fmt, "si")) usercmd(arg_str(cmd_fmt, argv, 1), &o);
        else err = "cmd not found";
        break;
    case 0x101: /* ICI_CMD_DEVICE_INFO, devices with a configuration type */
        if (sub == 1 && fmt_is(cmd_fmt, "bs") && fmt_is(rsp_fmt, "+s")) {
            for (int i = 0; i < DEVICE_COUNT; i++)
                if (strcmp(devices[i].cfg_type, arg_str(cmd_fmt, argv, 1)) == 0)
                    put_s(&o, devices[i].name);
        } else err = "cmd not found";
        break;
    case 0x104: /* XY curves */
        if (sub == 0 && fmt_is(rsp_fmt, "+bbs")) {
            put_b(&o, 4); put_b(&o, 0x0f); put_s(&o, "Pump1");
        } else if (sub == 1 && fmt_is(cmd_fmt, "bsb") && fmt_is(rsp_fmt, "ff+f")) {
            long idx = arg_int(cmd_fmt, argv, 2);
            if (strcmp(arg_str(cmd_fmt, argv, 1), "Pump1") != 0 || idx < 0 || idx > 3) { err = "curve not found"; break; }
            put_f(&o, 0); put_f(&o, 100);
            pthread_mutex_lock(&lock);
            for (int p = 0; p < 6; p++) put_f(&o, curve_points[idx][p]);
            pthread_mutex_unlock(&lock);
        } else err = "cmd not found";
        break;
    case 262: /* calibration */
        if (sub == 0 && fmt_is(rsp_fmt, "+us")) { put_u(&o, 1); put_s(&o, "FlowCalibration"); }
        else if (sub == 1 && arg_int(cmd_fmt, argv, 1) == 1 && fmt_is(rsp_fmt, "+s")) put_s(&o, "Pump1");
        else if (sub == 2 && fmt_is(cmd_fmt, "bus") && fmt_is(rsp_fmt, "+fffbs")) { put_f(&o, 0); put_f(&o, 100); put_f(&o, 50); put_b(&o, U_FLOW); put_s(&o, "Volume"); }
        else if (sub == 3 && cmd_fmt && strncmp(cmd_fmt, "bus", 3) == 0 && fmt_is(rsp_fmt, "")) calibrate(strlen(cmd_fmt) > 3 ? arg_float(cmd_fmt, argv, 3) : 50.0f);
        else if (sub == 4 && fmt_is(cmd_fmt, "bs")) { /* nothing runs for long enough to cancel */ }
        else if (sub == 5 && fmt_is(rsp_fmt, "s")) put_s(&o, cal_report);
        else err = "cmd not found";
        break;
    case 263: /* file paths */
        if (sub == 1 && fmt_is(rsp_fmt, "+is")) { put_i(&o, 1 /* IndexPath */); put_s(&o, home_path_index); }
        else if (sub == 0 && fmt_is(rsp_fmt, "+ss")) { put_s(&o, "Pump1"); put_s(&o, "/ips/devices/Pump1"); }
        else err = "cmd not found";
        break;
    case 264: /* safety and purge options: neither is fitted */
        err = "false returned";
        break;
    default:
        err = "cmd not found";
    }
    if (o.overflow)
        err = "response buffer too small";
    if (rsp_size)
        *rsp_size = err ? 0 : o.len;
    return err;
}

/* ---- informational ---- */

const char *ici_module_info(const char *server, modinfo_cbd cb, void *cookie)
{
    if (is_local(server)) return NULL;
    if (!is_node(server)) return "server not found";
    cb("IPS", 0 /* Application */, 4, 60, 0, 12, cookie);
    cb("icilib", 1 /* Library */, 2, 1, 0xffff, 0xffff, cookie);
    return NULL;
}

const char *ici_module_info_ex(const char *server, modinfo_ex_cbd cb, void *cookie)
{
    if (is_local(server)) return NULL;
    if (!is_node(server)) return "server not found";
    cb("IPS", 0, 0, 4, 60, 0, 12, "stand-in", 0, "none", 0, "0", 1, cookie);
    cb("icilib", 1, 1, 2, 1, 0xffff, 0xffff, "", 0, "none", 0, "0", 1, cookie);
    return NULL;
}

const char *ici_flist_info(const char *server, flist_cbd cb, void *cookie)
{
    if (!is_local(server) && !is_node(server)) return "server not found";
    cb("messages", 64, 256, 3, cookie);
    return NULL;
}

const char *ici_client_list(const char *server, client_list_cbd cb, void *cookie)
{
    if (is_local(server)) {
        if (connected)
            cb(CONNECTION_ID, (uint32_t)((filetime_now() - connected_at) / 10000), "eth0", address(), 1, cookie);
        return NULL;
    }
    return is_node(server) ? NULL : "server not found";
}

/* The local node has one Ethernet port; asked to look (do_who) it also names the IPS found there. */
const char *ici_port_list(const char *server, int do_who, port_list_cbd cb, void *cookie)
{
    if (is_local(server)) {
        cb("Ethernet", "eth0", "127.0.0.1", do_who ? address() : NULL, cookie);
        return NULL;
    }
    return is_node(server) ? NULL : "server not found";
}

/* ---- subscriptions ---- */

int ici_ips_initialize(dev_create_cb dev, par_change_cb par, sig_change_cb sig)
{
    pthread_mutex_lock(&lock);
    dev_cb = dev; par_cb = par; sig_cb = sig;
    pthread_mutex_unlock(&lock);
    return 1;
}

uint32_t ici_subscription_rate(uint32_t rate)
{
    if (rate != 0xffffffffu)
        subscription_rate = rate;
    return subscription_rate;
}

void ici_misc_mcast_subscribe(int code, const char *fmt, misc_mcast_cb cb, void *data_buf, int buf_size, void *cookie)
{
    if (code < 0 || code >= 8) return;
    pthread_mutex_lock(&lock);
    mcast[code].cb = cb; mcast[code].buf = data_buf; mcast[code].size = buf_size; mcast[code].cookie = cookie;
    pthread_mutex_unlock(&lock);
}

/* ---- diagnostics ---- */

const char *ici_config_info(const char *server, config_info_t *result)
{
    if (!is_node(server)) return "server not found";
    memset(result, 0, sizeof(*result));
    result->files_loaded = 3;
    result->items_loaded = DEVICE_COUNT;
    result->load_complete = 1;
    result->curfile_filename = "IPSConfiguration.xml";
    result->curfile_waiting4 = "";
    return NULL;
}

/* ---- data access ---- */

const char *ici_device_list(const char *server, device_list_cbd cb, void *cookie)
{
    if (!is_node(server)) return "server not found";
    for (int i = 0; i < DEVICE_COUNT; i++)
        cb(devices[i].name, 0, 0 /* StatusCode.Ok */, cookie);
    return NULL;
}

const char *ici_signal_list(const char *server, const char *devname, signal_list_cbd cb, void *cookie)
{
    if (!is_node(server)) return "server not found";
    dev_t_ *dev = find_device(devname);
    if (!dev) return "device not found";
    for (int s = 0; s < MAX_SIGNALS && dev->sig[s].name; s++) {
        pthread_mutex_lock(&lock);
        sig_t_ *g = &dev->sig[s];
        signal_info_t info = { g->type, g->signo, g->unit, g->value, g->dflt, g->min, g->max };
        pthread_mutex_unlock(&lock);
        cb(g->name, &info, cookie);
    }
    return NULL;
}

void ici_unit_list(unit_list_cbd cb, void *cookie)
{
    cb(U_NONE, "", 0 /* vt_float */, cookie);
    cb(U_FLOW, "ccm/min", 0, cookie);
    cb(U_BOOL, "", 2 /* vt_bool */, cookie);
    cb(U_COUNT, "", 1 /* vt_long */, cookie);
}

/* ---- P/L connection ---- */

uint16_t ici_find_or_create_device(uint8_t server, const char *devpath)
{
    if (server != NODE_ID || !connected) return 0;
    for (int i = 0; i < DEVICE_COUNT; i++)
        if (devpath && strcmp(devices[i].name, devpath) == 0)
            return (uint16_t)((i + 1) * HANDLE_STEP);
    return 0;
}

const char *ici_signal_subscribe(uint8_t server, uint16_t device, uint32_t signo, int subscribe)
{
    int i = device / HANDLE_STEP - 1;
    if (server != NODE_ID || !connected || i < 0 || i >= DEVICE_COUNT || device % HANDLE_STEP) return "device not found";
    sig_t_ *sig = find_signal(&devices[i], signo);
    if (!sig || sig->type != SIG) return "signal not found";
    pthread_mutex_lock(&lock);
    sig->subscribed = subscribe != 0;
    pthread_mutex_unlock(&lock);
    return NULL;
}

int ici_read_signal(const char *server, const char *dev_name, uint32_t signo, double *value)
{
    if (!is_node(server)) return 0;
    sig_t_ *sig = find_signal(find_device(dev_name), signo);
    if (!sig) return 0;
    pthread_mutex_lock(&lock);
    *value = sig->value;
    pthread_mutex_unlock(&lock);
    return 1;
}

/*
 * A write changes the value: a subscribed signal streams it back, a parameter reports it as a
 * parameter change, and a set point above the pump's MaxVal raises a SetPointHi event-log entry.
 */
int ici_write_signal(const char *server, const char *dev_name, uint32_t signo, double *value, const uint8_t *trig)
{
    if (!is_node(server)) return 0;
    dev_t_ *dev = find_device(dev_name);
    sig_t_ *sig = find_signal(dev, signo);
    if (!sig || sig->type == RO_PAR) return 0;
    if (sig->type == RW_PAR && (*value < sig->min || *value > sig->max)) return 0;
    pthread_mutex_lock(&lock);
    sig->value = *value;
    int subscribed = sig->subscribed;
    int index = (int)(dev - devices);
    sig_t_ *max = find_signal(dev, 0x80);
    int too_high = dev == &devices[0] && signo == 3 && max && *value > max->value;
    sig_change_cb scb = sig_cb; par_change_cb pcb = par_cb; elog_cbd ecb = elog_cb;
    pthread_mutex_unlock(&lock);
    int64_t now = filetime_now();
    if (sig->type == SIG && subscribed && scb) {
        signal_data_t data = { NODE_ID, (uint16_t)((index + 1) * HANDLE_STEP + signo), *value, now };
        scb(&data, 1);
    }
    if (sig->type != SIG && pcb)
        pcb(node_path, dev->name, signo, *value, (double)now);
    if (too_high && ecb) {
        va_entry_t arg = { 's' };
        arg.val.s = "Pump1/SetPoint";
        ecb(node_path, (double)now, 1 /* ElogUnitType.Device */, 2 /* Warning */, 3214 /* SetPointHi */, 1, &arg);
    }
    return 1;
}

/* ---- parameters ---- */

const char *ici_lcm_list(const char *server, lcm_list_cbd cb, void *cookie)
{
    if (!is_node(server)) return "server not found";
    cb("Pump1", 2, "max", "flow", 500.0, U_FLOW, cookie);
    return NULL;
}

int ici_lcm_read(const char *server, uint32_t index, double *value)
{
    if (!is_node(server) || index != 0) return 0;
    pthread_mutex_lock(&lock);
    /* The monitored maximum of Pump1's flow. */
    if (devices[0].sig[2].value > lcm_value)
        lcm_value = devices[0].sig[2].value;
    *value = lcm_value;
    pthread_mutex_unlock(&lock);
    return 1;
}

const char *ici_lcm_reset(const char *server, uint32_t index)
{
    if (!is_node(server) || index != 0) return "item not found";
    pthread_mutex_lock(&lock);
    lcm_value = 0;
    pthread_mutex_unlock(&lock);
    return NULL;
}

const char *ici_conn_list(const char *server, const char *dev_name, conn_list_cbd cb, void *cookie)
{
    if (!is_node(server)) return "server not found";
    if (!find_device(dev_name)) return "device not found";
    for (unsigned i = 0; i < sizeof(connections) / sizeof(connections[0]); i++)
        if (strcmp(connections[i].from, dev_name) == 0)
            cb(connections[i].name, connections[i].dev, connections[i].signo, cookie);
    return NULL;
}
