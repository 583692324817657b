using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ElzabRemotePrinter.Tests
{
    /// <summary>
    /// The program joined as Program.Main joins it: the main window loads the printers file of the
    /// working directory, the listener on port 9999 and the executor share the queues. The driver
    /// stand-in prints to a paper file of its own.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "ElzabRemotePrinter.Tests." + Guid.NewGuid().ToString("N"));
        public static readonly string PaperFile = Path.Combine(Folder, "paper.txt");

        public readonly ConcurrentDictionary<string, ConnectionDefinition> Connections = new ConcurrentDictionary<string, ConnectionDefinition>();
        private readonly ElzabRemotePrinter mainWindow;

        public RunningProgram()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("ELZABDR_PAPER", PaperFile);
            Directory.SetCurrentDirectory(Folder);
            File.WriteAllText("printers", PrintersFile(("1", true)));
            Receipt.ElzabdrModule.Elzabdr.matchTextLenght = true;

            var q = new ConcurrentQueue<Tuple<string, string>>();
            var qResponce = new ConcurrentQueue<Tuple<string, string>>();
            mainWindow = new ElzabRemotePrinter(Connections);
            new Thread(AsynchronousSocketListener.StartListening) { IsBackground = true }
                .Start(new Tuple<ConcurrentQueue<Tuple<string, string>>, ConcurrentQueue<Tuple<string, string>>>(q, qResponce));
            new Thread(Executor.StartExecuting) { IsBackground = true }
                .Start(new Tuple<ConcurrentQueue<Tuple<string, string>>, ConcurrentDictionary<string, ConnectionDefinition>, ConcurrentQueue<Tuple<string, string>>>(q, Connections, qResponce));
        }

        /// <summary>
        /// A printers file as the Printers dialog saves it, with TCP printers on this machine.
        /// </summary>
        public static string PrintersFile(params (string id, bool active)[] printers)
        {
            var text = new StringBuilder("<ArrayOfConnectionDefinition>");
            foreach (var (id, active) in printers)
                text.Append("<ConnectionDefinition><ConnectionType>TCP_IP</ConnectionType><Ip>127.0.0.1</Ip><TcpPort>1001</TcpPort>"
                    + "<Name>" + id + "</Name><Active>" + active.ToString().ToLower() + "</Active></ConnectionDefinition>");
            return text.Append("</ArrayOfConnectionDefinition>").ToString();
        }

        /// <summary>
        /// Sends commands as a client does and reads as many answers on the same connection.
        /// </summary>
        public static string Send(string command, int answers = 1)
        {
            using (var client = new TcpClient())
            {
                for (int i = 0; !client.Connected; i++)
                {
                    try { client.Connect("127.0.0.1", 9999); }
                    catch (SocketException) when (i < 50) { Thread.Sleep(100); }
                }
                var stream = client.GetStream();
                stream.ReadTimeout = 10000;
                var bytes = Encoding.UTF8.GetBytes(command);
                stream.Write(bytes, 0, bytes.Length);
                var answer = new StringBuilder();
                var buffer = new byte[1024];
                while (answer.ToString().Split(new[] { "</command>" }, StringSplitOptions.None).Length <= answers)
                    answer.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                return answer.ToString();
            }
        }

        /// <summary>
        /// The answer to the command and what the printer printed for it.
        /// </summary>
        public static (string answer, string printed) SendAndRead(string command)
        {
            string answer = null;
            string printed = PrintedBy(() => answer = Send(command));
            return (answer, printed);
        }

        /// <summary>
        /// What the printer printed while the action ran.
        /// </summary>
        public static string PrintedBy(Action action)
        {
            int before = File.Exists(PaperFile) ? File.ReadAllBytes(PaperFile).Length : 0;
            action();
            byte[] paper = File.Exists(PaperFile) ? File.ReadAllBytes(PaperFile) : new byte[0];
            return Encoding.UTF8.GetString(paper, before, paper.Length - before);
        }

        /// <summary>
        /// Sends a document of the Receipt library to the printer over a link of its own, as the
        /// executor does.
        /// </summary>
        internal static string PrintedOnALink(Receipt.IOperationOnPrinter document)
        {
            var link = new Receipt.TcpConnection("127.0.0.1", 1001, 8);
            return PrintedBy(() =>
            {
                link.Connect();
                try { document.SendToPrinter(); }
                finally { link.Disconnect(); }
            });
        }

        public void Dispose()
        {
            mainWindow.Dispose();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<RunningProgram> { }
}
