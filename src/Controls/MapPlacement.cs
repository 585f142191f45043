/*
 * Screen slots for a map; every value except None is a distinct bit.
 */
namespace melleVan.Controls
{
	using System.Windows;

	public enum MapPlacement
	{
		None = 0x00,
		Fill = 0x01,

		Left = 0x02,
		Right = 0x04,
		Top = 0x08,
		Bottom = 0x10,

		TopLeft = 0x20,
		BottomLeft = 0x40,

		TopRight = 0x80,
		BottomRight = 0x100,
	}
}
