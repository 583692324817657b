using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ElzabRemotePrinter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Check to ensure this is the only instance running
            if (PriorProcess() != null)
            {
                MessageBox.Show("Another instance of the ElzabRemotePrinter is already running.");
                return;
            }
            // Run program
            Application.EnableVisualStyles();
            // This must run before the first window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);

            //Make the Elzabdr module match text length
            Receipt.ElzabdrModule.Elzabdr.matchTextLenght = true;

            // q carries (command, client endpoint) from the listener to the executor, and
            // qResponce carries (answer, client endpoint) back.
            ConcurrentQueue<Tuple<string, string>> q = new ConcurrentQueue<Tuple<string, string>>();
            ConcurrentQueue<Tuple<string, string>> qResponce = new ConcurrentQueue<Tuple<string, string>>();
            
            ConcurrentDictionary<string,ConnectionDefinition> Connections = new ConcurrentDictionary<string, ConnectionDefinition>();
            new ElzabRemotePrinter(Connections);
            
            // Background threads do not keep the process alive once Application.Run returns.
            Thread t = new Thread(AsynchronousSocketListener.StartListening) { IsBackground = true };
            // The tuple types must match what StartListening casts to; a mismatch gives null
            // there.
            var tuple = new Tuple<ConcurrentQueue<Tuple<string,string>>, ConcurrentQueue<Tuple<string, string>>>(q, qResponce);
            t.Start(tuple);
            
            Thread te = new Thread(Executor.StartExecuting) { IsBackground = true };
            var tupl = new Tuple<ConcurrentQueue<Tuple<string, string>>,ConcurrentDictionary<string,ConnectionDefinition>, ConcurrentQueue<Tuple<string, string>>>(q,Connections,qResponce);
            te.Start(tupl);
            
            // With no main form, the message loop runs until Application.Exit is called.
            Application.Run();
            te.Abort();
            t.Abort();
        }
        /// <summary>
        /// Finds another process of the same executable running this program (under Mono the
        /// executable is the runtime and the program one of its modules)
        /// </summary>
        public static Process PriorProcess()
        {
            Process curr = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(curr.MainModule.FileName));
            foreach (Process p in procs)
            {
                // The current process is excluded by Id, so only another copy counts.
                if ((p.Id != curr.Id) &&  
                    p.Modules.Cast<ProcessModule>().Any(m => m.ModuleName == curr.MainModule.ModuleName))
                    return p;
            }
            return null;
        }
    }
}
