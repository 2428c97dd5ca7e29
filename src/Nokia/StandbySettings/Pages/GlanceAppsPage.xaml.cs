/*
 * Each time the page is navigated to, it asks the shared standby screen service for the apps that
 * can draw on the standby screen, shows one text line per app name, and shows the empty-list text
 * only when the service returns no apps.
 */
using LumiaStandbyScreen;
using Microsoft.Phone.Controls;
using Nokia.StandbySettings.Model;
using StandbySettings;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Nokia.StandbySettings.Pages
{
    /// <summary>
    /// Lists the installed apps that can draw on the standby screen.
    /// </summary>
    public partial class GlanceAppsPage : PhoneApplicationPage
    {
        public GlanceAppsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Logging.LogInfo("GlanceAppsPage.OnNavigatedTo().");

            IList<StandbyScreenApp> apps = App.StandbyScreenApi.GetStandbyScreenApps();
            // Clearing first keeps a repeat visit to the page from listing the apps twice.
            ApplicationsList.Children.Clear();
            foreach (StandbyScreenApp app in apps)
            {
                ApplicationsList.Children.Add(new TextBlock { Text = app.Name });
            }

            NoApplicationsText.Visibility = apps.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
