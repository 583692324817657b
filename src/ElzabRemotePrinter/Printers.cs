/*
 * Wraps the shared printer dictionary, keyed by name, so Printers objects created in different
 * places all work on one set. The set is saved to, and loaded from, an XML list in a file named
 * "printers" in the current working directory. Each loaded definition gets its Connection object
 * rebuilt.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ElzabRemotePrinter
{
    class Printers
    {
        private ConcurrentDictionary<string, ConnectionDefinition> connections;

        public Printers(ConcurrentDictionary<string, ConnectionDefinition> connections)
        {
            this.connections = connections;
        }

        public ConcurrentDictionary<string, ConnectionDefinition> GetConnections()
        {
            return this.connections;
        }

        /// <summary>
        /// An unknown id returns null.
        /// </summary>
        public ConnectionDefinition GetConnection(string id)
        {
            if (this.connections.Keys.Contains(id))
            {
                ConnectionDefinition connectionDefinition;
                // A printer removed meanwhile gives null too.
                this.connections.TryGetValue(id, out connectionDefinition);
                return connectionDefinition;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Keyed by Name. If that name already exists, the existing entry is kept and the new one
        /// is dropped without notice.
        /// </summary>
        public void AddConnection(ConnectionDefinition connection)
        {
            this.connections.TryAdd(connection.Name, connection);
        }

        /// <summary>
        /// A name that is not present leaves the set unchanged.
        /// </summary>
        public void RemoveConnection(string name)
        {
            if (this.connections.Keys.Contains(name))
            {
                ConnectionDefinition tmp;
                while (!this.connections.TryRemove(name, out tmp));
            }
        }

        public void ClearConnections()
        {
            this.connections.Clear();
        }

        /// <summary>
        /// The values are copied into a List, the same type LoadFromFile reads back. An existing
        /// file is overwritten.
        /// </summary>
        public void SaveToFile()
        {
            List<ConnectionDefinition> tmp = new List<ConnectionDefinition>();
            foreach (var connection in this.connections.Values)
            {
                tmp.Add(connection);
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ConnectionDefinition>));
            using (TextWriter textWriter = new StreamWriter("printers"))
            {
                xmlSerializer.Serialize(textWriter, tmp);
                textWriter.Close();
            }
        }

        /// <summary>
        /// A missing file leaves the set as it is. Loaded entries are added to whatever is already
        /// there. CreateConnection is needed because deserialization leaves the connection unset.
        /// </summary>
        public void LoadFromFile()
        {
            const string path = "printers";
            if (File.Exists(path))
            {
                List<ConnectionDefinition> tmp;
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ConnectionDefinition>));
                using (TextReader textReader = new StreamReader(path))
                {
                    tmp = xmlSerializer.Deserialize(textReader) as List<ConnectionDefinition>;
                    textReader.Close();
                }

                foreach (var connectionDefinition in tmp)
                {
                    connectionDefinition.CreateConnection();
                    while(!this.connections.TryAdd(connectionDefinition.Name, connectionDefinition));
                }
            }
        }

        /// <summary>
        /// Counts the active definitions. Only when exactly one is active is that one set to
        /// StayConnected. Example: A active and B inactive gives a count of 1, so A stays
        /// connected. With zero active, or two or more, nothing changes.
        /// </summary>
        public void UpdateInfo()
        {
            int activeConnectionsCount = 0;
            string lastActive = "";
            foreach (var k in this.connections.Keys)
            {
                ConnectionDefinition connectionDefinition;
                while (!this.connections.TryGetValue(k, out connectionDefinition)) ;
                if (connectionDefinition.Active)
                {
                    activeConnectionsCount++;
                    lastActive = k;
                }
            }

            if (activeConnectionsCount == 1)
            {
                ConnectionDefinition connectionDefinition = GetConnection(lastActive);
                connectionDefinition.StayConnected = true;
                while (!this.connections.TryUpdate(lastActive, connectionDefinition, connectionDefinition));
            }
        }
    }
}
