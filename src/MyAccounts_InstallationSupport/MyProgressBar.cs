using System.Windows.Forms;

namespace MyAccounts_InstallationSupport
{
    /// <summary>
    /// The progress-bar control that the calling forms pass to GlobalFunctions.ResetProgressbar.
    /// </summary>
    public class MyProgressBar : ProgressBar
    {
    }
}
