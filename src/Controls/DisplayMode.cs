/*
 * Two display levels for controls: Simple (0) and Detail (1).
 */
namespace melleVan.Controls
{
	public enum DisplayMode
	{
		Simple,
		Detail
	}
}
