using System;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Examples
{
	class LCD4USB
	{
		private static int LCD_CTRL_0 = 0x08;
		private static int LCD_CTRL_1 = 0x10;

		private static int LCD_SET = (3 << 5);
		private int buffer_current_fill = 0;
		private int ctrlr = 0;
		private int xpos = 0;
		private int ypos = 0;

		private readonly UsbDevice MyUsbDevice;

		// Default LCD dimensions
		private int rows = 2;

		private int columns = 16;

		private int LCD_CMD = 0x20;
		private int LCD_DATA = 0x40;
		private readonly int LCD_BOTH;
		private readonly int LCD_SET_BRIGHTNESS;
		private readonly int LCD_SET_CONTRAST;
		private static int BUFFER_MAX_CMD = 4;
		private readonly int[] buffer = new int[BUFFER_MAX_CMD];
		private int buffer_current_type = -1;

		public LCD4USB(UsbDevice UsbDevice)
		{
			this.MyUsbDevice = UsbDevice;
			// 0x18 addresses both controllers at once.
			this.LCD_BOTH = LCD_CTRL_0 | LCD_CTRL_1;
			this.LCD_SET_BRIGHTNESS = (LCD_SET | (1 << 3));
			this.LCD_SET_CONTRAST = LCD_SET;
		}

		public void lcd_contrast(int value)
		{
			// Sent at once, bypassing the queue, so it goes out ahead of anything still buffered.
			lcd_send(this.LCD_SET_CONTRAST, value, 0);
		}

		public void lcd_brightness(int value)
		{
			lcd_send(this.LCD_SET_BRIGHTNESS, value, 0);
		}

		public void lcd_clear()
		{
			xpos = ypos = 0;
			ctrlr = LCD_CTRL_0;
			lcd_command(LCD_BOTH, 1);
			lcd_command(LCD_BOTH, 3);
		}

		public void lcd_write(int ctrl, String data)
		{

			foreach (char c in data)
			{
				// Characters past the last column are dropped.
				if (++xpos > columns)
					break;
				lcd_enqueue(LCD_DATA | ctrlr | ctrl, c);
			}
			// Sends the partial batch so nothing stays queued after the call.
			lcd_flush();
		}

		public void lcd_setpos(int x, int y)
		{
			int pos;

			xpos = x;
			ypos = y;

			// Rows 2 and 3 of a wide four-line display belong to the second controller, addressed
			// as its rows 0 and 1.
			if (rows > 2 && columns > 20 && y > 1)
			{
				y -= 2;
				ctrlr = LCD_CTRL_1;
			}
			else
				ctrlr = LCD_CTRL_0;
			/* two lines per controller */
			/* the adressing scheme is a little strange...
			 * for 4 lines we have:
			 * 1. line: 0x00 to 0x0F
			 * 2. line: 0x40 to 0x4F
			 * 3. line: 0x10 to 0X1F
			 * 4. line: 0x50 to 0x5F
			 * ...or in general:
			 * when (y % 2) add 0x40 to address
			 * when (y / 2) add 0x10 to address
			 * and always add x              
			 * !!!! this applies to a 4x16 display; 
			 * !!!! for a 20 column version, 
			 * !!!! we have to change where 0x10 and 0x40 are added
			 * ok i know twas a bit hard to explain, 
			 * but you'll get it if you write it down
			 */
			if ((rows == 4) && (columns == 16))
			{
				// Example: y=3, x=15 gives 0x40+0x10+15 = 0x5F.
				pos = (y % 2) * 0x40 + (y / 2) * 0x10 + x;
			}
			else
			{
				pos = (y % 2) * 0x40 + (y / 2) * 0x14 + x;
			}
			lcd_command(ctrlr, 0x80 | pos);
		}

		public void lcd_home()
		{
			xpos = ypos = 0;
			ctrlr = LCD_CTRL_0;
			lcd_command(LCD_BOTH, 3);
		}

		private void lcd_command(int ctrl, int cmd)
		{
			lcd_enqueue(LCD_CMD | ctrl, cmd);
		}

		private void lcd_enqueue(int command_type, int value)
		{
			/* flush when changing command type 
			 * flush when buffer is full */
			if ((buffer_current_type >= 0) &&
				 (buffer_current_type != command_type))
				lcd_flush();
			buffer_current_type = command_type;
			buffer[buffer_current_fill++] = value;
			if (buffer_current_fill == BUFFER_MAX_CMD)
				lcd_flush();
		}

		private void lcd_flush()
		{
			int request, value, index;

			if (buffer_current_type == -1)
				return;

			// Low bits carry the byte count minus one (0 to 3). Example: 'A','B' queued as
			// LCD_DATA|LCD_CTRL_0 give request 0x49 and value 0x4241. Bytes past the count are
			// left over from earlier batches.
			request = buffer_current_type | (buffer_current_fill - 1);
			value = buffer[0] | (buffer[1] << 8);
			index = buffer[2] | (buffer[3] << 8);

			lcd_send(request, value, index);
			buffer_current_type = -1;
			buffer_current_fill = 0;
		}

		private void lcd_send(int request, int value, int index)
		{
			int Length;
			// Vendor OUT control transfer with no data stage. Everything travels in the setup
			// fields, so request is cut to 8 bits and value and index to 16.
			UsbSetupPacket setupPacket = new UsbSetupPacket((byte)((byte)UsbRequestType.RequestTypeVendor | (byte)UsbEndpointDirection.EndpointOut), (byte)request, (short)value, (short)index, 0);
			MyUsbDevice.ControlTransfer(ref setupPacket, null, 0, out Length);
		}
	}
}
