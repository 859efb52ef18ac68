using LibUsbDotNet;
using LibUsbDotNet.Main;
using System;


namespace Examples
{
	class ReadWrite
	{
		// The device we are trying to find, open and use.
		public static UsbDevice MyUsbDevice;

		public static void Main(string[] args)
		{
			ErrorCode ec = ErrorCode.None;
			UsbDeviceFinder myUsbFinder = new UsbDeviceFinder(0x0403, 0xc632);
			try
			{
				// Find and open the usb device.
				MyUsbDevice = UsbDevice.OpenUsbDevice(myUsbFinder);

				// If the device is open and ready
				if (MyUsbDevice == null) throw new Exception("Device Not Found.");

				// If this is a "whole" usb device (libusb-win32, linux libusb-1.0)
				// it exposes an IUsbDevice interface. If not (WinUsb) the 
				// 'wholeUsbDevice' variable will be null indicating this is 
				// an interface of a device; it does not require or support 
				// configuration and interface selection.
				IUsbDevice wholeUsbDevice = MyUsbDevice as IUsbDevice;
				// Control transfers are only issued after a whole device has its configuration set
				// and interface claimed.
				if (!ReferenceEquals(wholeUsbDevice, null))
				{
					// This is a "whole" USB device. Before it can be used, 
					// the desired configuration and interface must be selected.

					// Select config #1
					wholeUsbDevice.SetConfiguration(0x01);

					// Claim interface #0.
					wholeUsbDevice.ClaimInterface(0x00);
				}

				LCD4USB lcdusb = new LCD4USB(MyUsbDevice);

				lcdusb.lcd_contrast(70);
				lcdusb.lcd_brightness(10);
				lcdusb.lcd_clear();
				lcdusb.lcd_write(0, "1234567890123456");
				// Pauses let each step be seen on the display.
				System.Threading.Thread.Sleep(1000);
				lcdusb.lcd_setpos(0, 1);
				lcdusb.lcd_write(0, "0987654321098765");
				System.Threading.Thread.Sleep(1000);
				lcdusb.lcd_home();
				lcdusb.lcd_write(0, "overwrite");
				System.Threading.Thread.Sleep(1000);
				// Starts at column 3 of the second line, so 9 characters end at column 12, inside
				// 16.
				lcdusb.lcd_setpos(3, 1);
				lcdusb.lcd_write(0, "overwrite");
				System.Threading.Thread.Sleep(1000);
				lcdusb.lcd_clear();
				lcdusb.lcd_write(0, "All is OK!");


				Console.WriteLine("\r\nDone!\r\n");

			}
			catch (Exception ex)
			{
				Console.WriteLine();
				Console.WriteLine((ec != ErrorCode.None ? ec + ":" : String.Empty) + ex.Message);
			}
			finally
			{
				if (MyUsbDevice != null)
				{
					if (MyUsbDevice.IsOpen)
					{
						// If this is a "whole" usb device (libusb-win32, linux libusb-1.0)
						// it exposes an IUsbDevice interface. If not (WinUsb) the 
						// 'wholeUsbDevice' variable will be null indicating this is 
						// an interface of a device; it does not require or support 
						// configuration and interface selection.
						IUsbDevice wholeUsbDevice = MyUsbDevice as IUsbDevice;
						if (!ReferenceEquals(wholeUsbDevice, null))
						{
							// Release interface #0.
							wholeUsbDevice.ReleaseInterface(0);
						}

						MyUsbDevice.Close();// Close device
					}
					MyUsbDevice = null;

					// Free usb resources
					UsbDevice.Exit();
				}
				// Waits for a key on both success and failure.
				Console.ReadKey();// Wait for keypress before ending.
			}
		}
	}
}
