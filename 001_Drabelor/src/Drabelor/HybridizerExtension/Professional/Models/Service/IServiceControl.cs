/*
 * Contract for sending a numeric custom command to a Windows service.
 */
using hybridizer.developer.service;

namespace Drabelor.HybridizerExtension.Professional.Models.Service
{
    public interface IServiceControl
    {
        void ExecuteCommand(hybridizer.developer.service.Commands command);

    }
}
