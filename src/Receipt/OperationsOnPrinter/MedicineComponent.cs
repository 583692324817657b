/*
 * Holds one ingredient of a compounded medicine valuation: name, quantity with its decimal count,
 * unit and value. CompoundingMedicineValuationDocument reads the public fields to send the
 * component and to sum the values, while SendToPrinter here sends the line alone.
 */
using System;

namespace Receipt.OperationsOnPrinter
{
    class MedicineComponent : IOperationOnPrinter
    {
        public MedicineComponent(string name, int quantity, int decimalPoint, string unit, int value)
        {
            this.name = name;
            this.quantity = quantity;
            this.decimalPoint = decimalPoint;
            this.unit = unit;
            this.value = value;
        }

        public void SendToPrinter()
        {
            // No printer error is caught here, and the success report is set only after the call
            // returns.
            ElzabdrModule.Elzabdr.AddMedicineComponent(SalesDocument.ToCurrentCodePage(name), quantity, decimalPoint, SalesDocument.ToCurrentCodePage(unit), value);
            this.report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
        }

        public Report GetReport()
        {
            return report;
        }

        public System.Xml.Linq.XElement GetXmlAnswer()
        {
            return null;
        }

        public Report report { get; private set; }


        public string name;
        public int quantity;
        public int decimalPoint;
        public string unit;
        public int value;
    }
}
