/*
 * An operation that prints a sequence of non-fiscal elements between begin and end calls on the
 * Elzabdr module. Elements are sent in the order they were added. AddPauseToCollection marks the
 * position of the next element to be added, and SendToPrinter raises PauseReceipt just before
 * sending that element. GetXmlAnswer returns null and GetReport returns a fixed empty report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElzabRemotePrinter.NonFiscalPrintoutElements;
using Receipt;

namespace ElzabRemotePrinter
{
    class NonFiscalPrintout : IOperationOnPrinter
    {
        protected List<INonFiscalPrintoutElement> listOfElements;

        /// <summary>
        /// Positions at which to pause. Example: after two AddElement calls, AddPauseToCollection
        /// stores 2, so the pause fires before the third element. A pause added after the last
        /// element never fires, and repeated pauses at one position collapse into one.
        /// </summary>
        protected HashSet<int> pauseCollection;

        public Receipt.Report report { get; protected set; }

        public event Action PauseReceipt;

        public NonFiscalPrintout()
        {
            this.listOfElements = new List<INonFiscalPrintoutElement>();
            this.pauseCollection = new HashSet<int>();
        }

        public void AddElement(INonFiscalPrintoutElement element)
        {
            this.listOfElements.Add(element);
        }

        public void SendToPrinter()
        {
            try
            {
                Receipt.ElzabdrModule.Elzabdr.UniversalNonFiscalPrintoutBegin();
                int index = 0;
                foreach (var element in this.listOfElements)
                {
                    // The post-increment compares against the current element's position and then
                    // moves on.
                    if (this.pauseCollection.Contains(index++))
                        this.Pause();
                    element.SendToPrinter();
                }
                Receipt.ElzabdrModule.Elzabdr.UniversalNonFiscalPrintoutEnd();
            }
            catch(ElzabdrException e)
            {
                throw e;
            }
        }

        public void AddPauseToCollection()
        {
            this.pauseCollection.Add(this.listOfElements.Count);
        }

        public void Pause()
        {
            // With no subscriber there is nothing to wait for.
            this.PauseReceipt?.Invoke();
        }

        public Report GetReport()
        {
            return new Report(0, "", false);
        }

        public XElement GetXmlAnswer()
        {
            return null;
        }
    }
}
