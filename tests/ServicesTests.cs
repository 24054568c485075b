/*
 * Integration tests for the update check, trial subscription, HTTP error handling and status
 * messaging, run against a stub services process. The xUnit class fixture starts that process once
 * for the whole test class on a free loopback port. It then points the update and payment URL
 * environment variables at it. The update tests write release JSON to a temp file whose path is
 * passed to the stub. The messaging test queues replies on the stub's standard input, and each
 * test asserts on what the client side receives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Drabelor.HybridizerExtension.Professional.Models;
using Drabelor.HybridizerExtension.Professional.Models.Licenses;
using Drabelor.HybridizerExtension.Professional.Models.Messaging;
using Drabelor.HybridizerExtension.Professional.Models.Updates;
using Drabelor.HybridizerExtension.Professional.ViewModels;
using hybridizer.developer.service;
using Hybridizer.Functions.Library;
using Xunit;

namespace Tests
{
    /// <summary>
    /// stubs/Services started on a free loopback port, with the extension's addresses pointed at it.
    /// </summary>
    public class ServicesHost : IDisposable
    {
        public readonly string Releases = Path.GetTempFileName();
        public readonly string Address;
        public readonly Process Process;

        public ServicesHost()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped straight
            // away so the stub process can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs four levels from the test output folder, then reuses that folder's last two
            // directory names. This picks the stub build with the same layout as the running
            // tests.
            string exe = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", "Services", "bin", bin.Parent.Name, bin.Name, "Services.exe");
            // Standard input is redirected so tests can queue messages for the stub. Standard
            // output is redirected so the constructor can wait on it.
            Process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port} \"{Releases}\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Blocks until the stub prints its first line, so no test request is sent before the
            // stub has written anything.
            Process.StandardOutput.ReadLine();
            Address = "http://127.0.0.1:" + port + "/api/";
            // Environment variables are process-wide, so every test in this process sees these
            // addresses. They must be set before the tests create their models.
            Environment.SetEnvironmentVariable("HYBRIDIZER_UPDATES_URL", Address + "HybridizerEssentialsUpdates?code=test");
            Environment.SetEnvironmentVariable("HYBRIDIZER_PAYMENT_URL", Address + "CreateTrialSubscription?code=test");
        }

        public void Dispose()
        {
            Process.Kill();
        }
    }

    public class ServicesTests : IClassFixture<ServicesHost>
    {
        readonly ServicesHost host;

        public ServicesTests(ServicesHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Writes the release list the stub will serve, then runs the update check on a fresh view
        /// model. Every PropertyChanged name is recorded in the order it is raised, so tests can
        /// assert on notifications.
        /// </summary>
        async Task<AboutViewModel> CheckForUpdates(string releases, List<string> changed)
        {
            File.WriteAllText(host.Releases, releases);
            var viewModel = new AboutViewModel(new VsPackageModel(), new UpdatesModel(new WebRequestExecutor()));
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            await viewModel.CheckForUpdates();
            return viewModel;
        }

        [Fact]
        public async Task NewerReleaseIsOffered()
        {
            var changed = new List<string>();
            // 1.10.0 must win over 1.9.0 and 1.0.0, so versions are compared by number, not as
            // text. The list order also does not decide the result.
            var viewModel = await CheckForUpdates("[{\"Version\":\"1.0.0\"},{\"Version\":\"1.10.0\",\"Description\":\"Faster\",\"DownloadUrl\":\"https://downloads.example/1.10.0\"},{\"Version\":\"1.9.0\"}]", changed);

            Assert.Equal("Version 1.10.0 is available: Faster", viewModel.UpdateMessage);
            Assert.Equal("https://downloads.example/1.10.0", viewModel.DownloadUrl);
            // Exactly two notifications are expected, message first and then the download URL.
            Assert.Equal(new[] { "UpdateMessage", "DownloadUrl" }, changed);
        }

        [Fact]
        public async Task NoNewerReleaseReportsUpToDate()
        {
            // Neither release is reported as newer. The message names 1.0.0, and no download URL
            // is set.
            var viewModel = await CheckForUpdates("[{\"Version\":\"0.10.0\",\"DownloadUrl\":\"https://downloads.example/0.10.0\"},{\"Version\":\"1.0.0\",\"DownloadUrl\":\"https://downloads.example/1.0.0\"}]", new List<string>());

            Assert.Equal("Version 1.0.0 is up to date", viewModel.UpdateMessage);
            Assert.Null(viewModel.DownloadUrl);
        }

        [Fact]
        public async Task TrialRequestIsRefused()
        {
            var response = await new LicenseModel(new WebRequestExecutor()).CreateSubscription("dev@mail.example", true);

            // The stub refuses the trial with CustomerAlreadyExisting and returns no data.
            Assert.Equal(StatusCode.CustomerAlreadyExisting, response.Status);
            Assert.Null(response.data);
        }

        [Fact]
        public async Task NonSuccessStatusIsAWebException()
        {
            // The stub answers 404 for an unknown path. The executor surfaces this as a
            // WebException that carries the HTTP response.
            var error = await Assert.ThrowsAsync<WebException>(() => new WebRequestExecutor().GetAsync<Drabelor.HybridizerExtension.Professional.Models.Updates.ResponseData>(host.Address + "Missing"));

            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void StatusMessagesArriveOnePerConnection()
        {
            // Two replies are queued in order, and each WaitMessage call receives the next one.
            // Status 5 with HTTP 402 is expected to map to SubscriptionExpired and
            // PaymentRequired.
            host.Process.StandardInput.WriteLine("{\"Status\":5,\"HttpStatusCode\":402}");
            host.Process.StandardInput.WriteLine("{\"Status\":0,\"data\":{\"License\":\"L-1\",\"Name\":\"Dev\",\"ValidTo\":\"2027-06-30T00:00:00\"}}");
            host.Process.StandardInput.Flush();
            var client = new MessageClient();

            var expired = client.WaitMessage<QueryLicenseResponse>();
            var valid = client.WaitMessage<QueryLicenseResponse>();

            Assert.Equal(StatusCode.SubscriptionExpired, expired.Status);
            Assert.Equal(HttpStatusCode.PaymentRequired, expired.HttpStatusCode);
            Assert.Null(expired.data);
            Assert.Equal(StatusCode.OK, valid.Status);
            Assert.Equal(HttpStatusCode.OK, valid.HttpStatusCode);
            Assert.Equal(new DateTime(2027, 6, 30), valid.data.ValidTo);
            Assert.Equal("L-1 Dev", valid.data.License + " " + valid.data.Name);
        }
    }
}
