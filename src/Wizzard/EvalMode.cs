/*
 * The "Evaluation Mode" step of a guided setup: it tells the user that the unit runs on its
 * evaluation licence until a licence is installed. It sends nothing to the unit.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Wizzard
{
    public class EvalMode : WizardPageBase
    {
        public EvalMode()
        {
            Content = new TextBlock
            {
                Margin = new Thickness(10),
                TextWrapping = TextWrapping.Wrap,
                Text = "The unit is set up for evaluation. It runs on its evaluation licence until a licence is installed; " +
                       "the licence state shows in the status bar of the session."
            };
        }

        public override void GetSummary(StringBuilder sb)
        {
            sb.Append("Evaluation mode\n");
        }
    }
}
