/*
 * Minimal contract for quad-tree items: a single Point location.
 */
namespace melleVan.Controls.SVG
{
	using System.Windows;

	public interface IQuadTreeElement
	{
		Point Location { get; }
	}
}
