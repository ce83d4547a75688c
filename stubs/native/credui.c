/* Stands in for Windows' credui.dll: CredUIPromptForCredentialsW plays the person at the prompt. It answers with the
   user name and password in the CREDUI_USERNAME and CREDUI_PASSWORD settings (environment), or cancels without them. */
#include <stdint.h>
#include <stdlib.h>

#define ERROR_CANCELLED 1223

static void put(uint16_t *to, unsigned max, const char *text)
{
    unsigned i = 0;
    for (; text[i] && i + 1 < max; i++)
        to[i] = (unsigned char)text[i];
    to[i] = 0;
}

int CredUIPromptForCredentialsW(void *info, const uint16_t *target, void *reserved, unsigned authError, uint16_t *user,
                                unsigned maxUser, uint16_t *password, unsigned maxPassword, int *save, unsigned flags)
{
    const char *name = getenv("CREDUI_USERNAME"), *secret = getenv("CREDUI_PASSWORD");
    if (name == NULL)
        return ERROR_CANCELLED;
    put(user, maxUser, name);
    put(password, maxPassword, secret ? secret : "");
    if (save)
        *save = 0;
    return 0;
}
