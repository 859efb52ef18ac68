// Stands in for LibUsbDotNet, with only the members that src/ calls.
// It hands the work on to libusb-1.0 (Debian's package libusb-1.0-0).
using System;
using System.Runtime.InteropServices;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
	/// <summary>
	/// Opens a USB device by vendor and product ID through libusb-1.0, creating one shared libusb
	/// context on first use and returning null if that or the open fails. The configuration,
	/// interface and control-transfer calls then act on the device handle. Close releases the
	/// handle, and Exit frees the shared context.
	/// </summary>
	public interface IUsbDevice
	{
		bool SetConfiguration(byte config);
		bool ClaimInterface(int interfaceID);
		bool ReleaseInterface(int interfaceID);
	}

	public class UsbDevice : IUsbDevice
	{
		private const string LIBUSB = "libusb-1.0.so.0";
		private static IntPtr context;
		private IntPtr handle;

		[DllImport(LIBUSB)] private static extern int libusb_init(out IntPtr ctx);
		[DllImport(LIBUSB)] private static extern IntPtr libusb_open_device_with_vid_pid(IntPtr ctx, ushort vid, ushort pid);
		[DllImport(LIBUSB)] private static extern int libusb_set_configuration(IntPtr handle, int config);
		[DllImport(LIBUSB)] private static extern int libusb_claim_interface(IntPtr handle, int interfaceID);
		[DllImport(LIBUSB)] private static extern int libusb_release_interface(IntPtr handle, int interfaceID);
		[DllImport(LIBUSB)] private static extern int libusb_control_transfer(IntPtr handle, byte requestType, byte request, short value, short index, byte[] data, short length, uint timeout);
		[DllImport(LIBUSB)] private static extern void libusb_close(IntPtr handle);
		[DllImport(LIBUSB)] private static extern void libusb_exit(IntPtr ctx);

		private UsbDevice(IntPtr handle)
		{
			this.handle = handle;
		}

		public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
		{
			if (context == IntPtr.Zero && libusb_init(out context) != 0)
				return null;
			IntPtr handle = libusb_open_device_with_vid_pid(context, (ushort)finder.Vid, (ushort)finder.Pid);
			return handle == IntPtr.Zero ? null : new UsbDevice(handle);
		}

		public bool IsOpen
		{
			get { return handle != IntPtr.Zero; }
		}

		public bool SetConfiguration(byte config)
		{
			return libusb_set_configuration(handle, config) == 0;
		}

		public bool ClaimInterface(int interfaceID)
		{
			return libusb_claim_interface(handle, interfaceID) == 0;
		}

		public bool ReleaseInterface(int interfaceID)
		{
			return libusb_release_interface(handle, interfaceID) == 0;
		}

		public bool ControlTransfer(ref UsbSetupPacket setupPacket, object buffer, int bufferLength, out int lengthTransferred)
		{
			lengthTransferred = libusb_control_transfer(handle, setupPacket.RequestType, setupPacket.Request, setupPacket.Value, setupPacket.Index, buffer as byte[], setupPacket.Length, 1000);
			return lengthTransferred >= 0;
		}

		public void Close()
		{
			libusb_close(handle);
			handle = IntPtr.Zero;
		}

		public static void Exit()
		{
			libusb_exit(context);
			context = IntPtr.Zero;
		}
	}
}

namespace LibUsbDotNet.Main
{
	public enum ErrorCode
	{
		None = 0
	}

	public enum UsbRequestType
	{
		RequestTypeVendor = 0x40
	}

	public enum UsbEndpointDirection
	{
		EndpointOut = 0x00
	}

	public class UsbDeviceFinder
	{
		public readonly int Vid;
		public readonly int Pid;

		public UsbDeviceFinder(int vid, int pid)
		{
			Vid = vid;
			Pid = pid;
		}
	}

	public struct UsbSetupPacket
	{
		public byte RequestType;
		public byte Request;
		public short Value;
		public short Index;
		public short Length;

		public UsbSetupPacket(byte requestType, byte request, short value, short index, short length)
		{
			RequestType = requestType;
			Request = request;
			Value = value;
			Index = index;
			Length = length;
		}
	}
}
