/*
 * Stand-in for Windows' zlib1.dll, built into libzlib1.so (see README).
 *
 * LORVITRA's Interop/zlibstructs.cs lays out z_stream as zlib1.dll has it, with 32-bit uLong
 * fields; Debian's zlib on 64-bit Linux has 64-bit ones. This library exports the functions that
 * ZlibCompressionManager calls with the caller's layout and hands each call on to the real zlib.
 * Each caller's stream gets one real z_stream of its own, kept in the caller's opaque "state"
 * field, since zlib checks that the stream it was initialised with is the one passed back.
 */
#include <dlfcn.h>
#include <stdlib.h>
#include <zlib.h>

/* z_stream as the caller lays it out */
typedef struct {
    Bytef *next_in;
    unsigned int avail_in;
    unsigned int total_in;
    Bytef *next_out;
    unsigned int avail_out;
    unsigned int total_out;
    char *msg;
    z_stream *state;            /* the real stream */
    void *zalloc;
    void *zfree;
    void *opaque;
    int data_type;
    unsigned int adler;
    unsigned int reserved;
} caller_stream;

/* The real functions, looked up in zlib itself: this library's own exports share their names. */
static int (*real_deflateInit2_)(z_streamp, int, int, int, int, int, const char *, int);
static int (*real_deflate)(z_streamp, int);
static int (*real_deflateEnd)(z_streamp);

static int load_zlib(void)
{
    if (real_deflate == NULL) {
        void *zlib = dlopen("libz.so.1", RTLD_NOW | RTLD_LOCAL);
        if (zlib == NULL)
            return 0;
        real_deflateInit2_ = (int (*)(z_streamp, int, int, int, int, int, const char *, int))dlsym(zlib, "deflateInit2_");
        real_deflateEnd = (int (*)(z_streamp))dlsym(zlib, "deflateEnd");
        real_deflate = (int (*)(z_streamp, int))dlsym(zlib, "deflate");
    }
    return real_deflate != NULL && real_deflateEnd != NULL && real_deflateInit2_ != NULL;
}

static void to_real(const caller_stream *from, z_stream *to)
{
    to->next_in = from->next_in;
    to->avail_in = from->avail_in;
    to->next_out = from->next_out;
    to->avail_out = from->avail_out;
}

static void from_real(const z_stream *from, caller_stream *to)
{
    to->next_in = from->next_in;
    to->avail_in = from->avail_in;
    to->total_in = (unsigned int)from->total_in;
    to->next_out = from->next_out;
    to->avail_out = from->avail_out;
    to->total_out = (unsigned int)from->total_out;
    to->msg = from->msg;
    to->data_type = from->data_type;
    to->adler = (unsigned int)from->adler;
}

int stub_deflateInit2_(caller_stream *strm, int level, int method, int windowBits, int memLevel,
                       int strategy, const char *version, int stream_size) __asm__("deflateInit2_");
int stub_deflate(caller_stream *strm, int flush) __asm__("deflate");
int stub_deflateEnd(caller_stream *strm) __asm__("deflateEnd");

int stub_deflateInit2_(caller_stream *strm, int level, int method, int windowBits, int memLevel,
                       int strategy, const char *version, int stream_size)
{
    z_stream *real;
    int rc;

    if (strm == NULL)
        return Z_STREAM_ERROR;
    if (version == NULL || version[0] != ZLIB_VERSION[0] || stream_size != (int)sizeof(caller_stream))
        return Z_VERSION_ERROR;
    if (!load_zlib())
        return Z_ERRNO;
    real = calloc(1, sizeof(z_stream));
    if (real == NULL)
        return Z_MEM_ERROR;
    to_real(strm, real);
    rc = real_deflateInit2_(real, level, method, windowBits, memLevel, strategy, ZLIB_VERSION, (int)sizeof(z_stream));
    from_real(real, strm);
    if (rc != Z_OK) {
        free(real);
        real = NULL;
    }
    strm->state = real;
    return rc;
}

int stub_deflate(caller_stream *strm, int flush)
{
    int rc;

    if (strm == NULL || strm->state == NULL)
        return Z_STREAM_ERROR;
    to_real(strm, strm->state);
    rc = real_deflate(strm->state, flush);
    from_real(strm->state, strm);
    return rc;
}

int stub_deflateEnd(caller_stream *strm)
{
    int rc;

    if (strm == NULL || strm->state == NULL)
        return Z_STREAM_ERROR;
    rc = real_deflateEnd(strm->state);
    strm->msg = NULL;
    free(strm->state);
    strm->state = NULL;
    return rc;
}
