/*
 * Identifies SVG map regions; values run from 0 (Europe) to 9.
 */
namespace melleVan.Controls
{
	public enum SvgMaps
	{
		Europe,
		NorthAmerica,
		DACH,
		Morocco,
		Turkey,
		MiddleEast,
		Poland,
		Asia,
		WestAfrica,
		World_All
	}
}
