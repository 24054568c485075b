// Stand-in for the status service's side of its named pipe: each line read is sent as one
// message, on a connection of its own.
using System.IO;
using System.IO.Pipes;

namespace Services
{
    static class StatusPipe
    {
        /// <summary>
        /// The name that the extension's MessageClient connects to.
        /// </summary>
        private const string pipeName = "PIPE_1D89EA72-3A5C-4EA8-AC72-23575C8ABEB0";

        public static void SendLines(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.Out))
                {
                    server.WaitForConnection();
                    using (var writer = new StreamWriter(server))
                    {
                        writer.Write(line);
                    }
                }
            }
        }
    }
}
