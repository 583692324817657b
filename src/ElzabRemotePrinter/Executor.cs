/*
 * Worker loop that runs commands against printers. Its single object argument must be a tuple of
 * an incoming queue, the shared printer dictionary and an outgoing queue. Each incoming pair holds
 * the XML command text and a second string that is copied unchanged onto the reply. For each
 * command it finds the printer by id, reconnects, runs the parsed operation and queues a <command>
 * element with result OK or ERROR. The loop never returns, and it sleeps 100 ms whenever the queue
 * is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ElzabRemotePrinter
{
    class Executor
    {
        /// <summary>
        /// If q is not exactly this tuple type, queue is null and the next line throws.
        /// </summary>
        public static void StartExecuting(Object q)
        {
            var queue = q as Tuple<ConcurrentQueue<Tuple<string, string>>,
                ConcurrentDictionary<string, ConnectionDefinition>, ConcurrentQueue<Tuple<string, string>>>;
            var queueFrom = queue.Item1;
            var queueTo = queue.Item3;
            var printers = new Printers(queue.Item2);
            while (true)
            {
                Tuple<string, string> entry;
                if (queueFrom.TryDequeue(out entry))
                {
                    XElement answer = new XElement("command");
                    string printerId;
                    ConnectionDefinition connection = null;
                    try
                    {
                        Console.WriteLine("from executor: \n" + entry.Item1);
                        printerId = XmlParser.GetPrinterId(entry.Item1);
                        connection = printers.GetConnection(printerId);
                    }
                    catch
                    {
                        answer.Add(new XElement("result", "ERROR"));
                        answer.Add(new XElement("message", "Error while parsing XML command"));
                    }
                    if (connection != null)
                    {
                        try
                        {
                            // Disconnecting first drops any link still open from StayConnected, so
                            // every command starts on a new connection.
                            connection.Disconnect();
                            connection.Connect();
                            var op = XmlParser.GetOperation(entry.Item1);
                            op.SendToPrinter();
                            XElement opAnswer = op.GetXmlAnswer();
                            // With StayConnected the link is left open after a success. The next
                            // command still closes and reopens it.
                            if (!connection.StayConnected)
                            {
                                connection.Disconnect();
                            }
                            answer.Add(new XElement("result", "OK"));
                            // Operations without an answer, such as NonFiscalPrintout whose
                            // GetXmlAnswer returns null, produce a reply with only the result
                            // element.
                            if (opAnswer != null)
                            {
                                answer.Add(opAnswer);
                            }
                        }
                        catch (Exception e)
                        {
                            answer.Add(new XElement("result", "ERROR"));
                            answer.Add(new XElement("message", e.Message));
                            // On failure the link is closed under the same StayConnected rule as
                            // on success.
                            if (!connection.StayConnected)
                            {
                                connection.Disconnect();
                            }
                        }
                    }
                    else
                    {
                        answer.Add(new XElement("result", "ERROR"));
                        answer.Add(new XElement("message", "No printer with passed id"));
                    }
                    // The reply keeps the request's second string, so the receiver can match
                    // answer to request.
                    queueTo.Enqueue(new Tuple<string, string>(answer.ToString(), entry.Item2));
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
