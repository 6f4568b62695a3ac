/* Plain stand-in of the Windows libraries kernel32 and user32: the resource calls of the ActiveX chooser find nothing. */
#include <stddef.h>

void *LoadLibraryEx(const char *fileName, void *file, int flags) { return NULL; }

int FreeLibrary(void *module) { return 0; }

void *LoadBitmap(void *instance, void *resourceId) { return NULL; }
