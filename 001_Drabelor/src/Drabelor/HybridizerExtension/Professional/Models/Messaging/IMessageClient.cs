/*
 * Contract for blocking until one message arrives and returning it deserialized as T.
 */
namespace Drabelor.HybridizerExtension.Professional.Models.Messaging
{
    public interface IMessageClient
    {
        T WaitMessage<T>();
    }
}
