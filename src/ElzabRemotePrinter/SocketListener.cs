using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ElzabRemotePrinter
{

    // State object for reading client data asynchronously
    public class StateObject
    {
        // Client  socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 1024;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
        // Keeps a character split between two reads until its last bytes arrive.
        public Decoder decoder = Encoding.UTF8.GetDecoder();
        // Client address, read once: a client that has reset its connection has none.
        public string endPoint;
    }

    /// <summary>
    /// Accepts TCP clients on port 9999 on all IPv4 interfaces and splits each stream into commands
    /// ending with "&lt;/command&gt;". It queues the commands with the client's endpoint and sends
    /// answers from QueueRe to the client with that endpoint.
    /// </summary>
    public class AsynchronousSocketListener
    {
        // Thread signal.
        public static ManualResetEvent allDone = new ManualResetEvent(false);
        /// <summary>
        /// Keyed by the remote endpoint text. A new connection from the same endpoint replaces the
        /// older entry.
        /// </summary>
        private static ConcurrentDictionary<string, Socket> clients = new ConcurrentDictionary<string, Socket>();
        // Number of commands each client socket still waits to have answered.
        private static ConcurrentDictionary<Socket, int> unanswered = new ConcurrentDictionary<Socket, int>();
        public static ConcurrentQueue<Tuple<string, string>> Queue {get;set;}
        public static ConcurrentQueue<Tuple<string, string>> QueueRe { get; set; }

        public AsynchronousSocketListener()
        {
        }

        public static void StartListening(object q)
        {
            var tuple = q as Tuple<ConcurrentQueue<Tuple<string,string>>, ConcurrentQueue<Tuple<string, string>>>;
            Queue = tuple.Item1;
            QueueRe = tuple.Item2;
            // Establish the local endpoint for the socket.
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress ipAddress = IPAddress.Any;
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, 9999);
            // QueueRe is assigned above before this thread starts, since the thread polls it at
            // once.
            Thread loop = new Thread(StartSendingAnswers) { IsBackground = true };
            loop.Start();   
            
            
            // Create a TCP/IP socket.
            Socket listener = new Socket(AddressFamily.InterNetwork,
                SocketType.Stream, ProtocolType.Tcp);

            // Bind the socket to the local endpoint and
            // listen for incoming connections.
            try
            {
                listener.Bind(localEndPoint);
                listener.Listen(100);

                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    Console.WriteLine("Waiting for a connection...");
                    // allDone is reset before each BeginAccept and set by AcceptCallback. This
                    // keeps one accept pending at a time, and the next one is posted once a
                    // connection arrives.
                    listener.BeginAccept(
                        new AsyncCallback(AcceptCallback),
                        listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as port 9999 already being in use, ends listening for good.
                Console.WriteLine(e.ToString());
            }

            Console.WriteLine("\nPress ENTER to continue...");
            Console.Read();

        }
        public static void StartSendingAnswers()
        {
            while (true)
            {
                Tuple<string, string> line;
                if (AsynchronousSocketListener.QueueRe.TryDequeue(out line))
                {
                    // An answer for an endpoint that is no longer registered is dropped.
                    if (clients.Keys.Contains(line.Item2))
                    {
                        Socket s = null;
                        
                        while (!clients.TryGetValue(line.Item2, out s)) ;
                        // Pairs with the increment in ReadCallback; a socket with no entry gets 0.
                        unanswered.AddOrUpdate(s, 0, (socket, count) => count - 1);
                        Send(s, line.Item1);
                    }
                }
                //if there is nothing to do wait 100 ms
                else
                {
                    Thread.Sleep(100);
                }
            }
        }
        public static void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.
            allDone.Set();

            // Get the socket that handles the client request.
            Socket listener = (Socket)ar.AsyncState;
            Socket handler = listener.EndAccept(ar);
            

            // Create the state object.
            StateObject state = new StateObject();
            state.workSocket = handler;
            // A client that has reset its connection right after connecting is let go.
            try
            {
                state.endPoint = handler.RemoteEndPoint.ToString();
            }
            catch (SocketException)
            {
                handler.Close();
                return;
            }
            if (clients.Keys.Contains(state.endPoint))
            {
                Socket tmp;
                while (!clients.TryRemove(state.endPoint, out tmp)) ;
            }
            while (!clients.TryAdd(state.endPoint, handler)) ;

            handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(ReadCallback), state);
        }

        public static void ReadCallback(IAsyncResult ar)
        {
            // Retrieve the state object and the handler socket
            // from the asynchronous state object.
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            // Read data from the client socket; a connection reset by the client reads as closed.
            int bytesRead = 0;
            try
            {
                // A failed receive counts as zero bytes, that is, as a closed connection.
                bytesRead = handler.EndReceive(ar);
            }
            catch (SocketException)
            {
            }

            if (bytesRead > 0)
            {
                // There  might be more data to be read, so
                // store the data received so far.
                char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                // If a read ends partway through a multibyte character, that character is left out
                // of chars and arrives with the next read.
                state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                state.sb.Append(chars);
                
                //Check if there is full command send (with <command> </command> tags) and separate each and enqueue to string executor. 
                string str = "";
                // "</command>" is 10 characters long, so the cut keeps the closing tag. For
                // example, "<command>a</command><command>b" queues "<command>a</command>" and
                // keeps "<command>b" for later reads. Everything before the closing tag becomes
                // part of the command.
                while (state.sb.ToString().IndexOf("</command>") > -1) {
                    
                     
                    str = state.sb.ToString().Substring(0, state.sb.ToString().IndexOf("</command>") + 10);
                    state.sb.Remove(0, str.Length);
                    Queue.Enqueue(new Tuple<string,string>(str, state.endPoint));
                    // One count is added per queued command, and each answer sent takes one off.
                    unanswered.AddOrUpdate(handler, 1, (socket, count) => count + 1);
                }
                // Start receiving the data.
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReadCallback), state);
                
            }
            else
            {
                // The client has closed the connection: its socket is released, unless the client
                // still waits for answers.
                int count;
                // A client may close only its sending side and still read, so its socket stays
                // open while answers are owed.
                if (!unanswered.TryGetValue(handler, out count) || count == 0)
                    LetGo(handler);
            }
        }

        // Releases the socket of a client that has gone.
        private static void LetGo(Socket handler)
        {
            Socket tmp;
            // ConcurrentDictionary allows removal while it is enumerated. Every entry pointing at
            // this socket goes.
            foreach (var client in clients.Where(c => c.Value == handler))
                clients.TryRemove(client.Key, out tmp);
            int count;
            unanswered.TryRemove(handler, out count);
            handler.Close();
        }

        private static void Send(Socket handler, String data)
        {
            // Convert the string data to byte data using UTF8 encoding.
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // Begin sending the data to the remote device; a client that has reset its connection is let go.
            try
            {
                handler.BeginSend(byteData, 0, byteData.Length, 0,
                    new AsyncCallback(SendCallback), handler);
            }
            catch (SocketException)
            {
                LetGo(handler);
            }
        }

        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket handler = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to client.", bytesSent);

            }
            catch (Exception e)
            {
                // Send errors are only logged; the socket stays registered.
                Console.WriteLine(e.ToString());
            }
        }
    }
}
