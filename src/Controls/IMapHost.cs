/*
 * Contract for the window that holds maps: editing and tunnel-graphics flags, native parent
 * handle, map placement and import/export.
 */
namespace melleVan.Controls
{
	using System;

	public interface IMapHost
	{
		bool ShowTunnelGraphics { get; set; }
		bool IsEditing { get; set; }
		IntPtr ParentWindow { get; set; }

		void RemoveMap(WorldCanvas canvas);
		void SwitchMode();

		MapPlacement TakenPlaces { get; }
		int TakenPlacesCount { get; }

		void RepositionMap(WorldCanvas canvas);

		void Export();
		void Import();

		void FocusNext();
	}
}
