/*
 * Runs the extension's models one after another from the console, one output line per step. It
 * lists CUDA toolkits found through the package model and prints the extension version. It runs
 * the About view model's update check and asks for a trial for the address in args[0]. It then
 * sends a command to the status service and blocks until one status message is read.
 */
using Drabelor.HybridizerExtension.Professional.Models;
using Drabelor.HybridizerExtension.Professional.Models.CUDA;
using Drabelor.HybridizerExtension.Professional.Models.Licenses;
using Drabelor.HybridizerExtension.Professional.Models.Messaging;
using Drabelor.HybridizerExtension.Professional.Models.Service;
using Drabelor.HybridizerExtension.Professional.Models.Updates;
using Drabelor.HybridizerExtension.Professional.ViewModels;
using hybridizer.developer.service;
using System;

namespace Extension
{
    /// <summary>
    /// The extension's models at work: toolkits, version, update check, trial request, a command
    /// to the status service and one status message. The argument is the email address that the
    /// trial is asked for.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var vsPackageModel = new VsPackageModel();
            foreach (CUDAVersion version in new CUDAVersionsModel(vsPackageModel).GetCUDAVersions())
            {
                Console.WriteLine("{0} at {1}, templates found: {2}", version.VersionString, version.Path, version.TemplatePathExists);
            }
            Console.WriteLine("Extension version: {0}", vsPackageModel.Version);

            var about = new AboutViewModel(new VsPackageModel(), new UpdatesModel(new WebRequestExecutor()));
            // Wait blocks Main until the asynchronous check finishes; a failed request surfaces
            // here wrapped in an AggregateException.
            about.CheckForUpdates().Wait();
            Console.WriteLine("Update: {0} (download: {1})", about.UpdateMessage, about.DownloadUrl);

            // A missing argument throws here, after the earlier steps have already run and
            // printed.
            var trial = new LicenseModel(new WebRequestExecutor()).CreateSubscription(args[0], false).Result;
            // data can be null, for example when the service refuses the trial, hence the
            // null-conditional access.
            Console.WriteLine("Trial for {0}: {1}, subscription: {2}", args[0], trial.Status, trial.data?.SubscriptionId);

            new ServiceControl().ExecuteCommand(Commands.UpdateCurrentSubscrition);
            // Printed first because the next call blocks until a message arrives.
            Console.WriteLine("Waiting for a status message...");
            var message = new MessageClient().WaitMessage<QueryLicenseResponse>();
            Console.WriteLine("Status message: {0}, HTTP {1}, licence {2} of {3} valid to {4}", message.Status, message.HttpStatusCode, message.data?.License, message.data?.Name, message.data?.ValidTo);
        }
    }
}
