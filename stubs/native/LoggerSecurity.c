/* Stands in for LoggerSecurity.dll (CmjHandShake), the usage-log handshake: a plain challenge-response over a shared key.
   Client and server each send a new random 38-character message; each side answers the other's with Respond(). */
#include <stdio.h>
#include <string.h>

#define MESSAGE_SIZE 39
#define ENCMESSAGE_SIZE 88

static const char Key[] = "UsageLogServer stand-in key";

static void RandomMessage(char *message)
{
    static const char chars[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    unsigned char r[MESSAGE_SIZE - 1];
    int i;
    FILE *f = fopen("/dev/urandom", "rb");
    if (!f || fread(r, 1, sizeof r, f) != sizeof r)
        memset(r, 0, sizeof r);
    if (f)
        fclose(f);
    for (i = 0; i < MESSAGE_SIZE - 1; i++)
        message[i] = chars[r[i] % (sizeof chars - 1)];
    message[MESSAGE_SIZE - 1] = 0;
}

/* The answer to a message: 39 bytes that only a holder of the key computes ('S' by the server, 'C' by the client). */
void Respond(char tag, const unsigned char *message, unsigned char *response)
{
    unsigned int h = 2166136261u;
    int i;
    for (i = 0; Key[i]; i++)
        h = (h ^ (unsigned char)Key[i]) * 16777619u;
    h = (h ^ (unsigned char)tag) * 16777619u;
    for (i = 0; i < MESSAGE_SIZE - 1; i++)
        h = (h ^ message[i]) * 16777619u;
    for (i = 0; i < MESSAGE_SIZE; i++) {
        h = (h ^ i) * 16777619u;
        response[i] = (unsigned char)(h >> 24);
    }
}

void GetClientChallengeMessage(char *originalMessage, unsigned char *challenge)
{
    RandomMessage(originalMessage);
    memset(challenge, 0, ENCMESSAGE_SIZE);
    memcpy(challenge, originalMessage, MESSAGE_SIZE);
}

int ClientProcessServerResponse(const char *originalMessage, const unsigned char *serverResponse,
    const unsigned char *serverChallenge, unsigned char *clientResponse)
{
    unsigned char expected[MESSAGE_SIZE];
    Respond('S', (const unsigned char *)originalMessage, expected);
    if (strlen(originalMessage) != MESSAGE_SIZE - 1 || memcmp(expected, serverResponse, MESSAGE_SIZE) != 0)
        return 0;
    Respond('C', serverChallenge, clientResponse);
    return 1;
}

void GetServerResponseNodeName(char *name) { strcpy(name, "ServerResponse"); }
void GetServerMessageNodeName(char *name) { strcpy(name, "ServerMessage"); }
void GetFileNameHdr(char *name) { strcpy(name, "X-UsageLog-FileName"); }
