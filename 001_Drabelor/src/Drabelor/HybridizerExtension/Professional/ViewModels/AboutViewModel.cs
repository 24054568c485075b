/*
 * Turns one update request into two bindable strings for the About window. CheckForUpdates asks
 * the updates model for the latest release and compares its version with the installed extension's
 * version. It then sets UpdateMessage and DownloadUrl through private setters that raise
 * PropertyChanged. Both stay null until a check completes, and nothing else in the class changes
 * them.
 */
using Drabelor.HybridizerExtension.Professional.Models;
using Drabelor.HybridizerExtension.Professional.Models.Updates;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Drabelor.HybridizerExtension.Professional.ViewModels
{
    /// <summary>
    /// What the About window shows of the update check.
    /// </summary>
    public class AboutViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both models are injected once and never reassigned; the version source and the update
        /// source can be swapped independently.
        /// </summary>
        private IVsPackageModel _vsPackageModel;
        private IUpdatesModel _updatesModel;
        private string _updateMessage;
        private string _downloadUrl;

        public AboutViewModel(IVsPackageModel vsPackageModel, IUpdatesModel updatesModel)
        {
            _vsPackageModel = vsPackageModel;
            _updatesModel = updatesModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string UpdateMessage
        {
            get { return _updateMessage; }
            private set
            {
                _updateMessage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UpdateMessage)));
            }
        }

        /// <summary>
        /// The newer release's download address, null when the installed version is up to date.
        /// </summary>
        public string DownloadUrl
        {
            get { return _downloadUrl; }
            private set
            {
                _downloadUrl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadUrl)));
            }
        }

        /// <summary>
        /// Failures of the request propagate to the caller.
        /// </summary>
        public async Task CheckForUpdates()
        {
            ResponseData latest = await _updatesModel.GetLatestVersion();
            // System.Version compares component by component, so "1.10.0" beats "1.9.0", where a
            // string comparison would not. A missing component counts as lower, so "1.0.0" is
            // newer than "1.0". A null or malformed version string throws here. An equal or older
            // release takes the else branch.
            if (new Version(latest.Version) > new Version(_vsPackageModel.Version))
            {
                UpdateMessage = $"Version {latest.Version} is available: {latest.Description}";
                DownloadUrl = latest.DownloadUrl;
            }
            else
            {
                UpdateMessage = $"Version {_vsPackageModel.Version} is up to date";
                // Cleared so that a link left by an earlier check that found a newer release does
                // not outlive a later up-to-date result.
                DownloadUrl = null;
            }
        }
    }
}
