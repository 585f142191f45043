/*
 * Builds a ribbon button from text and an image, used as a drop-down entry.
 */
using System.Drawing;

namespace System.Windows.Forms
{
	public class NorlalioRibbonFixedDropDownItem : PhionaRibbonButton
	{
		public NorlalioRibbonFixedDropDownItem(string text, Image image)
			: base(text, image)
		{
		}
	}
}
