/*
 * Empty wizard page whose constructor only loads its blank markup.
 */
using System.Windows;

namespace melleVan.Wizzard
{
	/// <summary>
	/// Interaction logic for BridgeMode.xaml
	/// </summary>
	public partial class BridgeMode : WizardPageBase
	{
		public BridgeMode()
		{
			this.InitializeComponent();
		}
	}
}
