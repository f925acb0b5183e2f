/* Stand-in for Windows' user32.dll, so that Monitor_Off runs on Linux under Mono (see README).
   It exports only the functions the program imports and answers them plainly; each call that would
   act on the machine prints one line to stderr instead.
   Build: gcc -shared -fPIC -o libuser32.so stubs/user32.c (the project file does it). */
#include <stdint.h>
#include <stdio.h>

#define WM_SYSCOMMAND 0x0112
#define SC_SCREENSAVE 0xF140
#define SC_MONITORPOWER 0xF170

static int say(const char *what)
{
    fprintf(stderr, "user32: %s\n", what);
    fflush(stderr);
    return 1;
}

int LockWorkStation(void)
{
    return say("workstation locked");
}

int SendMessage(int hwnd, int msg, int wparam, int lparam)
{
    if (msg == WM_SYSCOMMAND && wparam == SC_MONITORPOWER && lparam == 2)
        say("monitors off");
    else if (msg == WM_SYSCOMMAND && wparam == SC_SCREENSAVE)
        say("screen saver started");
    return 0;
}

int PostMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    return 1;
}

/* The same name gives the same number in every process, in the range Windows uses (0xC000-0xFFFF). */
unsigned RegisterWindowMessage(const char *name)
{
    unsigned hash = 5381;
    while (*name)
        hash = hash * 33 + (unsigned char)*name++;
    return 0xC000 + hash % 0x4000;
}

int RegisterHotKey(intptr_t hwnd, int id, unsigned modifiers, unsigned key)
{
    fprintf(stderr, "user32: hotkey %d registered (modifiers %u, key %c)\n", id, modifiers, (char)key);
    fflush(stderr);
    return 1;
}

int UnregisterHotKey(intptr_t hwnd, int id)
{
    fprintf(stderr, "user32: hotkey %d removed\n", id);
    fflush(stderr);
    return 1;
}
