// Stand-in for the Windows service manager, the host of the status service: only what the
// extension's ServiceControl calls. Each service's state lasts as long as the process.
using System.Collections.Generic;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }

    public class ServiceController
    {
        private static readonly Dictionary<string, ServiceControllerStatus> Services = new Dictionary<string, ServiceControllerStatus>();

        private readonly string _name;

        public ServiceController(string name)
        {
            _name = name;
        }

        /// <summary>
        /// A service is stopped until Start runs.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                lock (Services)
                {
                    ServiceControllerStatus status;
                    return Services.TryGetValue(_name, out status) ? status : ServiceControllerStatus.Stopped;
                }
            }
        }

        public void Start()
        {
            lock (Services)
            {
                Services[_name] = ServiceControllerStatus.Running;
            }
            Console.WriteLine("Service manager: {0} started", _name);
        }

        /// <summary>
        /// The service manager refuses a command to a service that is not running.
        /// </summary>
        public void ExecuteCommand(int command)
        {
            if (Status != ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException("Cannot send command " + command + " to " + _name + ": the service is not running.");
            }
            Console.WriteLine("Service manager: command {0} sent to {1}", command, _name);
        }
    }
}
