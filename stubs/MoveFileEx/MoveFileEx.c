/* Stand-in for Windows' MoveFileEx (kernel32), which Mono lacks: loaded with LD_PRELOAD, it takes
   the place of the move that Windows keeps pending until the restart. It moves nothing and appends
   the scheduled move, "from<TAB>to", to PendingFileRenameOperations.txt in the current folder.
   The names come as UTF-16 and are written as UTF-8. */
#include <stdint.h>
#include <stdio.h>

static void write_utf8(FILE *file, const uint16_t *text)
{
    for (; *text; text++) {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        if (c < 0x80)
            fputc(c, file);
        else if (c < 0x800)
            fprintf(file, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            fprintf(file, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
        else
            fprintf(file, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    }
}

int MoveFileEx(const uint16_t *existing_file, const uint16_t *new_file, uint32_t flags)
{
    FILE *list = fopen("PendingFileRenameOperations.txt", "a");
    (void)flags;
    if (!list)
        return 0;
    write_utf8(list, existing_file);
    fputc('\t', list);
    write_utf8(list, new_file);
    fputc('\n', list);
    return fclose(list) == 0;
}
