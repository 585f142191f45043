/*
 * Contract for a map surface: its host, WPF canvas, chosen SVG map, pan and zoom transforms, and
 * placed FavouriteAppliance elements with collision, bounds, lookup and detach operations.
 */
namespace melleVan.Controls
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;


	public interface IMap
	{
		IMapHost MapHost { get; }
		Point Center { get; }

		Canvas Canvas { get; }
		SvgMaps Map { get; }

		TransformGroup Transform { get; }
		TranslateTransform Translation { get; }
		ScaleTransform Scale { get; }

		/// <summary>
		/// Elements is exposed as a mutable List, so callers can change it directly.
		/// </summary>
		List<FavouriteAppliance> Elements { get; }
		List<FavouriteAppliance> Collide(FavouriteAppliance a);
		List<FavouriteAppliance> CollideAbs(FavouriteAppliance a);

		bool CheckBounds(FavouriteAppliance app, Rect a);

		void NotifyUpdate();
		void translate2(double x, double y);
		void translateTo(double x, double y);

		void DetachElement(string id);
		FavouriteAppliance findElement(string name);
	}
}
