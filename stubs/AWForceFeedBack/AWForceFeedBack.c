/* Stand-in for the force-feedback wheel's native plugin: no device or driver behind it. It answers as a
   present wheel would and writes each call, with its arguments, to standard error. */
#include <stdio.h>
#include <uchar.h>

int AWFFB_Create(const void *name)
{
	fprintf(stderr, "AWFFB_Create(%s)\n", name ? "name" : "null");
	return 1;
}

int AWFFB_Delete(void)
{
	fprintf(stderr, "AWFFB_Delete()\n");
	return 1;
}

int AWFFB_SetVibration(float power, float freq)
{
	fprintf(stderr, "AWFFB_SetVibration(%.2f, %.2f)\n", power, freq);
	return 1;
}

int AWFFB_SetTorque(float power, float angle)
{
	fprintf(stderr, "AWFFB_SetTorque(%.2f, %.2f)\n", power, angle);
	return 1;
}

int AWFFB_SetViscosity(float power)
{
	fprintf(stderr, "AWFFB_SetViscosity(%.2f)\n", power);
	return 1;
}

int AWFFB_IsAutoCenterOff(void)
{
	fprintf(stderr, "AWFFB_IsAutoCenterOff()\n");
	return 1;
}

const char16_t *AWFFB_GetInstanceName(void)
{
	fprintf(stderr, "AWFFB_GetInstanceName()\n");
	return u"Stand-in wheel";
}
