/*
 * Converts a System.Drawing icon into a WPF ImageSource by way of a GDI bitmap handle, then
 * deletes that handle through gdi32 once the WPF image has been built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace dalraRa.Analysis
{
	internal static class IconUtilities
	{
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
		private static extern bool DeleteObject(IntPtr hObject);

		public static ImageSource ToImageSource(this Icon icon)
		{
			Bitmap bitmap = icon.ToBitmap();
			IntPtr hBitmap = bitmap.GetHbitmap();

			ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

			// GetHbitmap returns an unmanaged GDI handle that must be released after conversion; a
			// failed release is reported as a Win32Exception carrying the last error.
			if (!DeleteObject(hBitmap))
			{
				throw new Win32Exception();
			}

			return imageSource;
		} //ToImageSource

	} //IconUtilities

} //dalraRa.Analysis
