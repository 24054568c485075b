/*
 * Wraps a Windows service looked up by name, starting it on construction if it is stopped, and
 * forwards custom command codes to it.
 */
using hybridizer.developer.service;
using System.ServiceProcess;

namespace Drabelor.HybridizerExtension.Professional.Models.Service
{
    public class ServiceControl : IServiceControl
    {
        System.ServiceProcess.ServiceController serviceController;

        public ServiceControl()
        {
            serviceController = new System.ServiceProcess.ServiceController("Drabelor Hybridizer Status");
            if (serviceController.Status == ServiceControllerStatus.Stopped)
            {
                serviceController.Start();
            }
        }

        public void ExecuteCommand(Commands command)
        {
            // Windows accepts custom command codes only from 128 to 255, which the Commands values
            // meet.
            serviceController.ExecuteCommand((int)command);
        }
    }
}
