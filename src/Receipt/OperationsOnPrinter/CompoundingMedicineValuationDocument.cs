/*
 * Builds a compounded medicine valuation and sends it to the fiscal printer as a header line, one
 * line per component and a closing line. The closing line's value is the sum of the component
 * values. In standalone mode SendToPrinter sends one complete begin, components, end sequence and
 * prints it. In prescription mode several valuations share one prescription block: the caller
 * calls setIsPartOfPrescription on each, setIsFirst on the one that opens the block and setSummary
 * on the one that closes it, then sends them in that order. Components must be added with
 * addComponent before sending, and a printer error stores a failure report and is rethrown.
 */
using System;
using System.Collections.Generic;
using Receipt.ReceiptElements;

namespace Receipt.OperationsOnPrinter
{
    class CompoundingMedicineValuationDocument : IValuation
    {
        /// <summary>
        /// Values are stored as given. The document starts in standalone mode with no components,
        /// so components and any prescription flags must be set afterwards.
        /// </summary>
        public CompoundingMedicineValuationDocument(string name, string formAndDose, string packageContent, int quantity, int decimalPoint, string unit, string accepted, string prepared, string released, string prescription, int taxRateNumber, int payment, string line1 = "", string line2 = "", string line3 = "")
        {
            this.name = name;
            this.quantity = quantity;
            this.decimalPoint = decimalPoint;
            this.unit = unit;
            this.taxRateNumber = taxRateNumber;
            this.payment = payment;
            this.prescription = prescription;
            this.formAndDose = formAndDose;
            this.packageContent = packageContent;
            this.accepted = accepted;
            this.prepared = prepared;
            this.released = released;
            this.line1 = line1;
            this.line2 = line2;
            this.line3 = line3;
            this.components = new List<MedicineComponent>();
            this.isPartOfPrescription = false;
            this.isFirst = false;
            this.isLast = false;
        }

        /// <summary>
        /// Copies the item's name, quantity, precision, unit, tax rate, prescription number and its
        /// refunded value as payment. The item's price is not used, because the value comes from
        /// the components.
        /// </summary>
        public CompoundingMedicineValuationDocument(PharmacyReceiptItem item, string formAndDose, string packageContent, string accepted, string prepared, 
            string released, string line1 = "", string line2 = "", string line3 = "")
        {
            this.name = item.name;
            this.quantity = item.quantity;
            this.decimalPoint = item.precision;
            this.unit = item.unit;
            this.taxRateNumber = item.taxRate;
            this.payment = item.itemValueAfterRefound;
            this.prescription = item.prescriptionNumber;
            this.formAndDose = formAndDose;
            this.packageContent = packageContent;
            this.accepted = accepted;
            this.prepared = prepared;
            this.released = released;
            this.line1 = line1;
            this.line2 = line2;
            this.line3 = line3;
            this.components = new List<MedicineComponent>();
            this.isPartOfPrescription = false;
            this.isFirst = false;
            this.isLast = false;
        }

        /// <summary>
        /// Sums the values of all components in insertion order. An empty list gives 0, and
        /// components worth 150 and 275 give 425.
        /// </summary>
        private int getValueFromComponents()
        {
            int value = 0;
            foreach(MedicineComponent c in components)
            {
                value += c.value;
            }
            return value;
        }

        /// <summary>
        /// Components are sent to the printer in the order they are added here.
        /// </summary>
        public void addComponent(MedicineComponent component) => components.Add(component);

        public void SendToPrinter()
        {
            if(isPartOfPrescription)
            {
                try
                {
                    // Only the first valuation of a prescription opens the block and carries the
                    // acceptance, preparation, release and prescription data. Later ones go
                    // straight to their own header.
                    if (isFirst)
                    {
                        ElzabdrModule.Elzabdr.PrescriptionValuationBegin(SalesDocument.ToCurrentCodePage(this.accepted), SalesDocument.ToCurrentCodePage(prepared),
                            SalesDocument.ToCurrentCodePage(released), SalesDocument.ToCurrentCodePage(prescription));
                    }
                    // Unlike the standalone header, this one carries no prescription data, because
                    // that was sent once when the block was opened.
                    ElzabdrModule.Elzabdr.AddCompoundingMedicineValuationBegin(SalesDocument.ToCurrentCodePage(name), SalesDocument.ToCurrentCodePage(formAndDose), SalesDocument.ToCurrentCodePage(packageContent), quantity, decimalPoint, SalesDocument.ToCurrentCodePage(unit));
                    foreach(MedicineComponent c in components)
                    {
                        ElzabdrModule.Elzabdr.AddMedicineComponent(SalesDocument.ToCurrentCodePage(c.name), c.quantity, c.decimalPoint, SalesDocument.ToCurrentCodePage(c.unit), c.value);
                    }
                    // Closes this valuation with the summed component value. Footer lines are not
                    // sent here; they go with the block end.
                    ElzabdrModule.Elzabdr.AddCompoundingMedicineValuationEnd(getValueFromComponents(), taxRateNumber, payment);
                    // Only the document marked by setSummary ends the block, prints and stores a
                    // success report. Other documents in the block leave report as it was.
                    if(isLast)
                    {
                        ElzabdrModule.Elzabdr.PrescriptionValuationEnd(summaryValue, summaryPayment, SalesDocument.ToCurrentCodePage(line1), SalesDocument.ToCurrentCodePage(line2), SalesDocument.ToCurrentCodePage(line3));
                        ElzabdrModule.Elzabdr.PrintControl(0);
                        report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
                    }
                }
                catch (ElzabdrException e)
                {
                    // Error 112 (0x70) is reported as a need to refill paper.
                    report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "other_operations"));
                    throw e;
                }
            }
            else {
                try
                {
                    // The standalone header carries the prescription data itself, since no block
                    // is opened first.
                    ElzabdrModule.Elzabdr.CompoundingMedicineValuationBegin(SalesDocument.ToCurrentCodePage(name), SalesDocument.ToCurrentCodePage(formAndDose), SalesDocument.ToCurrentCodePage(packageContent), quantity, decimalPoint, SalesDocument.ToCurrentCodePage(unit), SalesDocument.ToCurrentCodePage(accepted), SalesDocument.ToCurrentCodePage(prepared), SalesDocument.ToCurrentCodePage(released), SalesDocument.ToCurrentCodePage(prescription));
                    foreach (MedicineComponent c in components)
                    {
                        ElzabdrModule.Elzabdr.AddMedicineComponent(SalesDocument.ToCurrentCodePage(c.name), c.quantity, c.decimalPoint, SalesDocument.ToCurrentCodePage(c.unit), c.value);
                    }
                    // Footer lines go with this valuation's own end, followed by the print.
                    ElzabdrModule.Elzabdr.CompoundingMedicineValuationEnd(getValueFromComponents(), taxRateNumber, payment, SalesDocument.ToCurrentCodePage(line1), SalesDocument.ToCurrentCodePage(line2), SalesDocument.ToCurrentCodePage(line3));
                    ElzabdrModule.Elzabdr.PrintControl(0);
                    report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
                }
                catch (ElzabdrException e)
                {
                    report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "other_operations"));
                    throw e;
                }
            }
        }

        /// <summary>
        /// Stores the totals for the whole prescription block and marks this document as the one
        /// that closes it. The totals are only sent in prescription mode.
        /// </summary>
        public void setSummary(int payment, int value)
        {
            this.summaryPayment = payment;
            this.summaryValue = value;
            this.isLast = true;
        }

        public void setIsFirst()
        {
            this.isFirst = true;
        }

        public void setIsPartOfPrescription()
        {
            this.isPartOfPrescription = true;
        }

        /// <summary>
        /// Recomputes the sum from the current components on each call, so components added later
        /// change the result.
        /// </summary>
        public int getValue()
        {
            this.value = getValueFromComponents();
            return this.value;
        }

        public int getPayment()
        {
            return this.payment;
        }

        public Report GetReport()
        {
            return report;
        }

        /// <summary>
        /// No XML answer is produced; this always returns null.
        /// </summary>
        public System.Xml.Linq.XElement GetXmlAnswer()
        {
            return null;
        }

        private string name;
        private int quantity;
        private int decimalPoint;
        private string unit;
        private int taxRateNumber;
        private int payment;
        private int value;
        private string prescription;
        private string accepted;
        private string prepared;
        private string released;
        private string formAndDose;
        private string packageContent;
        private string line1;
        private string line2;
        private string line3;
        /// <summary>
        /// These are public, so the mode and first-document flags can also be set directly,
        /// bypassing setIsPartOfPrescription and setIsFirst.
        /// </summary>
        public bool isPartOfPrescription;
        public bool isFirst;
        private int summaryPayment;
        private int summaryValue;
        private bool isLast;
        private List<MedicineComponent> components;

        public Report report { get; private set; }
    }
}
