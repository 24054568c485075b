/*
 * Receives one JSON message over a local inbound named pipe, reading until the server closes its
 * end, then deserializes it into the requested type.
 */
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using Newtonsoft.Json;

namespace Drabelor.HybridizerExtension.Professional.Models.Messaging
{
    public class MessageClient: IMessageClient
    {
        private const string pipeName = "PIPE_1D89EA72-3A5C-4EA8-AC72-23575C8ABEB0";

        public T WaitMessage<T>()
        {
            using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.In))
            {
                // Connect with no timeout blocks the calling thread until a server opens the pipe.
                pipeClient.Connect();
                using (var sr = new StreamReader(pipeClient))
                {
                    return JsonConvert.DeserializeObject<T>(sr.ReadToEnd());
                }
            }
        }
    }
}
