/*
 * Adjusts display brightness through the GDI gamma ramp. A screen device context is opened on the
 * first call and kept, and each call fills 256 entries for each of three colour channels.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace WinOfflineReader.Utils
{
	public class Brightness
	{

		[DllImport("gdi32.dll")]
		private static extern unsafe bool SetDeviceGammaRamp(int hdc, void* ramp);

		private int hdc;
		private Graphics graphics;
		private bool initialized = false;

		private void InitializeClass()
		{
			if (initialized)
                return;
            graphics = Graphics.FromHwnd(System.IntPtr.Zero);
            hdc = graphics.GetHdc().ToInt32();
			initialized = true;

        }

		public unsafe bool SetBrightness(short brightness)
		{
			InitializeClass();
			if (brightness > byte.MaxValue)
                brightness = byte.MaxValue;
            if (brightness < 0)
                brightness = 0;
            short* ramp = stackalloc short[3 * 256];
			short* entry = ramp;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 256; j++)
				{
					// Each entry is j times (brightness + 128), capped at 65535; brightness 128
					// gives a step of 256, so entry 255 reaches 65280.
					int level = j * (brightness + 128);
					if (level > ushort.MaxValue)
                        level = ushort.MaxValue;
                    *entry = (short)level;
					entry++;
				}
			}
			return SetDeviceGammaRamp(hdc, ramp);
		}

	}
}
