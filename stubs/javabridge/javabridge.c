// Stand-in for the game's own Android library javabridge (notifications, Appirater, BI ads): there is no device here, so each call prints one line with its name and arguments and does nothing else.
#include <stdio.h>

void* postNotification(int uid, const char* tickerText, const char* title, const char* text, int delayInSeconds)
{
	printf("javabridge: postNotification(%d, \"%s\", \"%s\", \"%s\", %d)\n", uid, tickerText, title, text, delayInSeconds);
	fflush(stdout);
	return NULL;
}

void* cancelNotification(int uid)
{
	printf("javabridge: cancelNotification(%d)\n", uid);
	fflush(stdout);
	return NULL;
}

void initAppirater(void)
{
	printf("javabridge: initAppirater()\n");
	fflush(stdout);
}

void biStartup(const char* APP_TOKEN, const char* APP_UID, const char* DEV_TOKEN, int useStaging, float lat, float lon)
{
	printf("javabridge: biStartup(\"%s\", \"%s\", \"%s\", %d, %g, %g)\n", APP_TOKEN, APP_UID, DEV_TOKEN, useStaging, lat, lon);
	fflush(stdout);
}

void biShutdown(void)
{
	printf("javabridge: biShutdown()\n");
	fflush(stdout);
}

void biDoLog(void)
{
	printf("javabridge: biDoLog()\n");
	fflush(stdout);
}
