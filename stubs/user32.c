/* Stand-in for user32.dll's MessageBoxW: a message box on the terminal. Built into libuser32.dll.so,
   which .NET finds through LD_LIBRARY_PATH for DllImport("user32.dll"). It prints the caption and the
   text; for MB_OKCANCEL it asks OK or Cancel on standard input, an empty answer taking the default
   button and end of input closing the box. */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define MB_OKCANCEL   0x00000001U
#define MB_DEFBUTTON2 0x00000100U
#define IDOK     1
#define IDCANCEL 2

/* Writes a UTF-16 string from the marshaller out as UTF-8. */
static void put_utf16(const uint16_t *s)
{
    char out[8192];
    char *in = (char *)s;
    char *to = out;
    size_t inleft = 0;
    size_t outleft = sizeof out - 1;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    while (s[inleft / 2] != 0)
    {
        inleft += 2;
    }
    iconv(cd, &in, &inleft, &to, &outleft);
    iconv_close(cd);
    *to = '\0';
    printf("%s\n", out);
}

int MessageBoxW(void *hWnd, const uint16_t *text, const uint16_t *caption, unsigned type)
{
    char answer[64];
    int result = IDOK;
    (void)hWnd;
    put_utf16(caption);
    put_utf16(text);
    if (type & MB_OKCANCEL)
    {
        printf("OK or Cancel? [%s] ", (type & MB_DEFBUTTON2) ? "Cancel" : "OK");
        fflush(stdout);
        if (fgets(answer, sizeof answer, stdin) == NULL)
        {
            result = IDCANCEL;
        }
        else
        {
            answer[strcspn(answer, "\r\n")] = '\0';
            if (answer[0] == '\0')
            {
                result = (type & MB_DEFBUTTON2) ? IDCANCEL : IDOK;
            }
            else
            {
                result = strcasecmp(answer, "ok") == 0 ? IDOK : IDCANCEL;
            }
        }
        printf("\n");
    }
    fflush(stdout);
    return result;
}
