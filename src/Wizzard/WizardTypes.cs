/*
 * Small types shared by the wizard pages and their hosts.
 */
namespace melleVan.Wizzard
{
    /// <summary>
    /// What every wizard page is to its host.
    /// </summary>
    public interface IWizardPage
    {
    }

    /// <summary>
    /// Outcome of sending a wizard's configuration; None until it has been sent.
    /// </summary>
    public enum ConfigSubmissionResult
    {
        None = 0,
        Success,
        Fail
    }

    /// <summary>
    /// Caption and look of the wizard's forward button.
    /// </summary>
    public enum ButtonState
    {
        Next = 0,
        Finish,
        Skip
    }

    public delegate void ConfigSubmittedHandler(ConfigSubmissionResult result, string message);
    public delegate void WizardStatusChangeHandler(string newStatus);
}
