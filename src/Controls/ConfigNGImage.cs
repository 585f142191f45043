/*
 * Shows a configuration image loaded from the ConfigWSImage's temporary file. It applies the
 * image's two-letter align code and optional integer width and height.
 */
using System;
using System.Windows.Controls;
using melleVan.Core.ConfigWS;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;

namespace melleVan.Controls
{
	public class ConfigNGImage : Image
	{
		public string ImageName
		{ get; private set; }
		public string ImageFile
		{ get; private set; }

		public ConfigNGImage(ConfigWSImage image)
		{
			ImageName = image.ImageName;
			ImageFile = image.TempFile;
			if (image.hasAttribute("align"))
			{
				// Same align rules as ConfigNGHelper.create, but a wrong length only shows a
				// message.
				string align = image.getAttribute("align");
				if (align.Length != 2) App.MessageBox(string.Format("Invalid attribute {0}, requires length of 2", align));
				else
				{
					switch (align[0])
					{
						case ('c'):
							this.VerticalAlignment = VerticalAlignment.Center;
							break;
						case ('t'):
							this.VerticalAlignment = VerticalAlignment.Top;
							break;
						case ('b'):
							this.VerticalAlignment = VerticalAlignment.Bottom;
							break;
						case ('x'): //skip
							break;
					}
					switch (align[1])
					{
						case ('l'):
							this.HorizontalAlignment = HorizontalAlignment.Left;
							break;
						case ('r'):
							this.HorizontalAlignment = HorizontalAlignment.Right;
							break;
						case ('c'):
							this.HorizontalAlignment = HorizontalAlignment.Center;
							break;
						case ('x'): //skip	
							break;
					}
				}
			}
			// A malformed width or height is ignored and leaves that size unset.
			if(image.hasAttribute("width"))
			{
				try
				{
					this.Width = Convert.ToInt32(image.getAttribute("width"));
				}
				catch(Exception ex)
				{}
			}
			if (image.hasAttribute("height"))
			{
				try
				{
					this.Height = Convert.ToInt32(image.getAttribute("height"));
				}
				catch (Exception ex)
				{ }
			}
			// Pixel snapping and nearest-neighbour scaling keep scaled bitmaps sharp-edged rather
			// than blurred.
			SnapsToDevicePixels = true;
            try
            {
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(this, System.Windows.Media.BitmapScalingMode.NearestNeighbor);
            }
            catch (Exception ex)
            { }
			// The bitmap loads only if the file exists; otherwise, or on a load error, the control
			// stays empty.
			try
			{
				if (File.Exists(ImageFile))
					Source = new BitmapImage(new Uri(ImageFile));
			}
			catch (Exception ex)
			{ }
		}
	}
}
