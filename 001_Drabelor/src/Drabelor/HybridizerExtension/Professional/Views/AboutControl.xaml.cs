/*
 * An About window that builds its view model from package and update models and binds to it. It
 * loads an HTML page into an embedded browser once that control is ready, and centres itself over
 * the application's main window when it loads. Left-clicking anywhere drags the window. Update
 * checks go to the view model, and hyperlinks start a process for their address.
 */
using Drabelor.HybridizerExtension.Professional.Models;
using Drabelor.HybridizerExtension.Professional.Models.Updates;
using Drabelor.HybridizerExtension.Professional.ViewModels;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Drabelor.HybridizerExtension.Professional.Views
{
    /// <summary>
    /// Logique d'interaction pour AboutControl.xaml
    /// </summary>
    public partial class AboutControl : Window
    {
        public AboutViewModel viewModel;

        public AboutControl()
        {
            viewModel = new AboutViewModel(
                                new VsPackageModel(),
                                new UpdatesModel(new WebRequestExecutor()));

            // The view model already exists here, so the binding set just below has an object to
            // bind to.
            this.InitializeComponent();
            DataContext = viewModel;
            this.MouseLeftButtonDown += AboutControl_MouseLeftButtonDown;
            this.Loaded += AboutControl_Loaded;
            RotatingCube.Loaded += RotatingCube_Loaded;
        }

        void RotatingCube_Loaded(object sender, RoutedEventArgs e)
        {
            // The page is resolved against the assembly's directory, so the HTML file must sit
            // beside the assembly.
            RotatingCube.Navigate(new Uri(System.IO.Path.Combine(new VsPackageModel().AssemblyDirectory, "RotatingCube.html")));
        }

        private void AboutControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because ActualWidth and ActualHeight are only measured after layout.
            Window parentWindow = Application.Current.MainWindow;
            // Offsets by half of the free space, so the window sits centred over the main window.
            // Example: main window 1200 wide at Left 100, this window 400 wide gives
            // 100 + 800/2 = 500.
            Left = parentWindow.Left + (parentWindow.Width - ActualWidth) / 2;
            // The same centring is applied vertically.
            Top = parentWindow.Top + (parentWindow.Height - ActualHeight) / 2;
        }

        void AboutControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void CheckForUpdate(object sender, RoutedEventArgs e)
        {
            viewModel.CheckForUpdates();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Uri.AbsoluteUri))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            // The event is marked handled even when the address is empty, so it does not bubble
            // further.
            e.Handled = true;
        }
    }
}
