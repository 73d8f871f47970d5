/*
 * Stand-in for the Windows kernel32.dll functions the wizard imports (Mono on Linux only;
 * mapped by the dllmaps in ConfigFile.dll.config and CSInstallWrapper.exe.config).
 * It answers as a Windows 10 x64 workstation; it is not Windows.
 */
#include <string.h>

typedef struct {
	int size, major, minor, build, platform;
	char csd[128];                 /* ByValTStr 128: marshalled as UTF-8 by Mono */
	short spMajor, spMinor, suiteMask;
	unsigned char productType, reserved;
} OSVERSIONINFOEX;

typedef struct {
	unsigned short arch, reserved;
	unsigned int pageSize;
	void *minAddr, *maxAddr, *activeMask;
	unsigned int processors, processorType, granularity;
	unsigned short level, revision;
} SYSTEM_INFO;

short GetVersionEx(OSVERSIONINFOEX *v)
{
	v->major = 10; v->minor = 0; v->build = 19045; v->platform = 2;   /* VER_PLATFORM_WIN32_NT */
	memset(v->csd, 0, sizeof v->csd);
	v->spMajor = v->spMinor = 0;
	v->suiteMask = 0x100;                                             /* VER_SUITE_SINGLEUSERTS */
	v->productType = 1;                                               /* VER_NT_WORKSTATION */
	return 1;
}

void GetNativeSystemInfo(SYSTEM_INFO *s)
{
	memset(s, 0, sizeof *s);
	s->arch = 9;                                                      /* PROCESSOR_ARCHITECTURE_AMD64 */
	s->pageSize = 4096;
	s->processors = 2;
}

short GetProductInfo(int major, int minor, int spMajor, int spMinor, int *type)
{
	*type = 4;                                                        /* PRODUCT_ENTERPRISE */
	return 1;
}

int GetShortPathName(const char *path, char *shortPath, int len)
{
	int n = (int)strlen(path);
	if (n >= len) return n + 1;
	memcpy(shortPath, path, n + 1);
	return n;
}
