/*
 * Builds WPF colours from packed integers via BitConverter byte order. On little-endian machines
 * red is the lowest byte, then green and blue, and ColorFromArgbInt takes alpha from the highest
 * byte.
 */
using System;
using System.Windows.Media;

namespace melleVan.Marshalling
{
	public class MFCColorManipulation
	{
		public static Color ColorFromArgbInt(int color)
		{
			var bytes = BitConverter.GetBytes(color);
			return Color.FromArgb(bytes[3],bytes[0], bytes[1], bytes[2]);
		}

		public static Color ColorFromRgbInt(int color)
		{
			var bytes = BitConverter.GetBytes(color);
			return Color.FromRgb(bytes[0], bytes[1], bytes[2]);
		}
	}
}
