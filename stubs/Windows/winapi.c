/*
 * Stand-in for the Windows functions that SellaTix.TifViewer.OnLoad calls
 * through NativeMethods, so that Mono finds them on Linux.
 * build.sh compiles this whole file into each of libadvapi32.so,
 * libkernel32.so, libieframe.so and libshell32.so.  Mono 6.8's /etc/mono/config
 * maps kernel32.dll to __Internal, so CloseHandle is found in libadvapi32.so,
 * which OpenProcessToken has already loaded.  Mono's SetLastError reads errno.
 */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define TOKEN_INTEGRITY_LEVEL 25
#define SE_GROUP_INTEGRITY 0x20
#define SECURITY_MANDATORY_MEDIUM_RID 0x2000
#define E_FAIL ((int32_t)0x80004005)

/* SID with one sub-authority. */
struct sid
{
    uint8_t revision;
    uint8_t count;
    uint8_t authority[6];
    uint32_t sub_authority[1];
};

/* TOKEN_MANDATORY_LABEL followed by the SID it points to. */
struct mandatory_label
{
    void *sid;
    uint32_t attributes;
    struct sid label_sid;
};

int OpenProcessToken(void *process, uint32_t access, void **token)
{
    *token = (void *)1;
    return 1;
}

int GetTokenInformation(void *token, int info_class, void *info, uint32_t length, uint32_t *return_length)
{
    struct mandatory_label *label = info;

    if (info_class != TOKEN_INTEGRITY_LEVEL)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }

    *return_length = sizeof(struct mandatory_label);
    if (info == NULL || length < sizeof(struct mandatory_label))
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }

    memset(label, 0, sizeof(*label));
    label->sid = &label->label_sid;
    label->attributes = SE_GROUP_INTEGRITY;
    label->label_sid.revision = 1;
    label->label_sid.count = 1;
    label->label_sid.authority[5] = 16;
    label->label_sid.sub_authority[0] = SECURITY_MANDATORY_MEDIUM_RID;
    return 1;
}

uint32_t *GetSidSubAuthority(void *sid, uint32_t index)
{
    return &((struct sid *)sid)->sub_authority[index];
}

int CloseHandle(void *handle)
{
    return 1;
}

int32_t IEIsProtectedModeProcess(int *result)
{
    *result = 0;
    return 0;
}

/* Returns $HOME/.local/share (UTF-8, malloc'd) for every folder id. */
int32_t SHGetKnownFolderPath(const void *folder_id, uint32_t flags, void *token, char **path)
{
    const char *home = getenv("HOME");
    const char *suffix = "/.local/share";

    *path = NULL;
    if (home == NULL || *home == '\0')
    {
        return E_FAIL;
    }

    *path = malloc(strlen(home) + strlen(suffix) + 1);
    if (*path == NULL)
    {
        return E_FAIL;
    }

    strcpy(*path, home);
    strcat(*path, suffix);
    return 0;
}
