/* Stand-in for Windows' Simple MAPI (mapi32.dll): MAPISendMail plays the mail program and writes the message it is
   handed (subject, text, attachments) as a .eml file into the folder named by the MAPI_OUTBOX environment variable. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>

typedef struct { uint32_t reserved, flags, position; char *pathName, *fileName; void *fileType; } MapiFileDesc;
typedef struct {
    uint32_t reserved; char *subject, *noteText, *messageType, *dateReceived, *conversationId; uint32_t flags;
    void *originator; uint32_t recipCount; void *recips; uint32_t fileCount; MapiFileDesc *files;
} MapiMessage;

static void base64(FILE *out, FILE *in)
{
    static const char digits[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    unsigned char b[57];
    size_t n;
    while ((n = fread(b, 1, sizeof b, in)) > 0) {
        for (size_t i = 0; i < n; i += 3) {
            unsigned v = b[i] << 16 | (i + 1 < n ? b[i + 1] << 8 : 0) | (i + 2 < n ? b[i + 2] : 0);
            fprintf(out, "%c%c%c%c", digits[v >> 18], digits[v >> 12 & 63],
                    i + 1 < n ? digits[v >> 6 & 63] : '=', i + 2 < n ? digits[v & 63] : '=');
        }
        fputs("\r\n", out);
    }
}

uint32_t MAPISendMail(uintptr_t session, uintptr_t uiParam, MapiMessage *message, uint32_t flags, uint32_t reserved)
{
    static int sent;
    char name[4096];
    const char *folder = getenv("MAPI_OUTBOX");
    snprintf(name, sizeof name, "%s/%ld-%d-%d.eml", folder ? folder : ".", (long)time(NULL), (int)getpid(), ++sent);
    FILE *out = fopen(name, "w");
    if (!out)
        return 2; /* MAPI_E_FAILURE */
    fprintf(out, "Subject: %s\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"part\"\r\n\r\n"
            "--part\r\nContent-Type: text/plain\r\n\r\n%s\r\n", message->subject ? message->subject : "",
            message->noteText ? message->noteText : "");
    for (uint32_t i = 0; i < message->fileCount; i++) {
        MapiFileDesc *file = &message->files[i];
        FILE *in = fopen(file->pathName, "rb");
        if (!in) {
            fclose(out);
            remove(name);
            return 11; /* MAPI_E_ATTACHMENT_NOT_FOUND */
        }
        fprintf(out, "--part\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"%s\"\r\n"
                "Content-Transfer-Encoding: base64\r\n\r\n", file->fileName ? file->fileName : file->pathName);
        base64(out, in);
        fclose(in);
    }
    fputs("--part--\r\n", out);
    fclose(out);
    return 0;
}
