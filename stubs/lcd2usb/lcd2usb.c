/* Stands in for the LCD2USB display, in place of libusb-1.0: one device
 * (vendor 0x0403, product 0xc632) with a 2-line, 16-column HD44780 on
 * controller 0. It prints contrast, brightness and what its screen shows.
 * Build: gcc -shared -fPIC -o stubs/lcd2usb/libusb-1.0.so.0 stubs/lcd2usb/lcd2usb.c */
#include <stdio.h>
#include <string.h>

static char ddram[128];
static int addr = 0;
static int written = 0;
static int device;

static void lcd_show(void)
{
	printf("|%.16s|\n|%.16s|\n", ddram, ddram + 0x40);
	written = 0;
}

int libusb_init(void **ctx)
{
	setvbuf(stdout, NULL, _IOLBF, 0);
	*ctx = &device;
	return 0;
}

void *libusb_open_device_with_vid_pid(void *ctx, unsigned short vid, unsigned short pid)
{
	if (vid != 0x0403 || pid != 0xc632)
		return NULL;
	memset(ddram, ' ', sizeof(ddram));
	return &device;
}

int libusb_set_configuration(void *handle, int config) { return 0; }
int libusb_claim_interface(void *handle, int iface) { return 0; }
int libusb_release_interface(void *handle, int iface) { return 0; }
void libusb_exit(void *ctx) { }

void libusb_close(void *handle)
{
	lcd_show();
}

int libusb_control_transfer(void *handle, unsigned char type, unsigned char request,
	unsigned short value, unsigned short index, unsigned char *data, unsigned short length, unsigned int timeout)
{
	unsigned char bytes[4] = { value & 0xff, value >> 8, index & 0xff, index >> 8 };
	int i;

	if (request == 0x60)
		printf("contrast %d\n", value);
	else if (request == 0x68)
		printf("brightness %d\n", value);
	/* only controller 0 has a display */
	if (!(request & 0x08) || (request & 0x60) == 0x60)
		return 0;
	for (i = 0; i <= (request & 7); i++)
	{
		if (request & 0x40)
		{
			ddram[addr] = bytes[i];
			addr = (addr + 1) & 0x7f;
			written = 1;
			continue;
		}
		if (written)
			lcd_show();
		if (bytes[i] & 0x80)
			addr = bytes[i] & 0x7f;
		else if (bytes[i] >= 1 && bytes[i] <= 3)
		{
			if (bytes[i] == 1)
				memset(ddram, ' ', sizeof(ddram));
			addr = 0;
		}
	}
	return 0;
}
