using Microsoft.Phone.Controls;

namespace Nokia.StandbySettings.Pages
{
    /// <summary>
    /// Shown while the phone restarts after a service update.
    /// </summary>
    public partial class RebootPage : PhoneApplicationPage
    {
        public RebootPage()
        {
            InitializeComponent();
        }
    }
}
