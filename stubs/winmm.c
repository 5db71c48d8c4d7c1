/*
 * Stand-in for Windows' winmm.dll, built into libwinmm.so (see README).
 *
 * There is no sound device here. PlaySound takes the file name as the UTF-16 Windows path it is
 * given ('\' as separator), reports on stderr the file that it would play, and returns whether
 * that file can be opened.
 */
#include <stdint.h>
#include <stdio.h>

#define SND_FILENAME 0x00020000

int PlaySound(const uint16_t *sound, void *module, int flags)
{
    char path[4096];
    size_t n = 0;
    FILE *file;

    (void)module;
    if (sound == NULL || (flags & SND_FILENAME) == 0)
        return 0;
    for (; *sound != 0 && n + 4 < sizeof(path); sound++) {
        uint32_t c = *sound;
        if (c >= 0xD800 && c < 0xDC00 && sound[1] >= 0xDC00 && sound[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (sound[1] - 0xDC00);
            sound++;
        }
        if (c == '\\')
            c = '/';
        if (c < 0x80) {
            path[n++] = (char)c;
        } else if (c < 0x800) {
            path[n++] = (char)(0xC0 | (c >> 6));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            path[n++] = (char)(0xE0 | (c >> 12));
            path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            path[n++] = (char)(0xF0 | (c >> 18));
            path[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    path[n] = 0;

    fprintf(stderr, "PlaySound: would play %s\n", path);
    file = fopen(path, "rb");
    if (file == NULL)
        return 0;
    fclose(file);
    return 1;
}
