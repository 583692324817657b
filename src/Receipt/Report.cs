/*
 * Result record of a printer operation. It holds the error number and text, a paper flag, the
 * creation time, the library version read through Elzabdr.DllVersion, and extra string pairs such
 * as a type tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Receipt.ElzabdrModule;

namespace Receipt
{
    class Report
    {
        public DateTime dateTime { get; private set; }    // DateTime.Now
        public String libraryVersion { get; private set; }  // Uzyskane przez wywołanie metody: DllVersion
        public Int32 errorNumber { get; private set; } // nr błędu
        public String errorDescription { get; private set; }
        public Boolean refillPaper { get; private set; }
        private Dictionary<string, string> otherData;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each extra key may be given only once per
        /// report.
        /// </summary>
        public void addOtherData(string key, string value)
        {
            otherData.Add(key, value);
        }

        public Report(int errorNumber, string errorDescription, bool refillPaper)
        {
            otherData = new Dictionary<string, string>();
            dateTime = DateTime.Now;
            // A 255-character buffer receives the library version text on every construction.
            StringBuilder library = new StringBuilder(255);
            Elzabdr.DllVersion(library);
            libraryVersion = library.ToString();
            this.errorNumber = errorNumber;
            this.errorDescription = errorDescription;
            this.refillPaper = refillPaper;
        }

        public Report(int errorNumber, string errorDescription, bool refillPaper, params Tuple<string, string>[] otherData) :
            this (errorNumber, errorDescription, refillPaper)
        {
            foreach (Tuple<String, string> kvp in otherData)
                addOtherData(kvp.Item1, kvp.Item2);
        }



        /// <summary>
        /// Returns null for a key that was never added instead of throwing.
        /// </summary>
        public string getValueFromOtherData(string key)
        {
            if (!otherData.ContainsKey(key)) return null;
            return otherData[key];
        }
    }
}
