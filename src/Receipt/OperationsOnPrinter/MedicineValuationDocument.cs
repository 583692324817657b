/*
 * Builds a single medicine valuation line for the fiscal printer and sends it either on its own or
 * as part of a prescription block shared with other valuations. The value is computed once at
 * construction as price times quantity, rounded to a whole unit. For prescription mode the caller
 * calls setIsPartOfPrescription on each document, setIsFirst on the one that opens the block and
 * setSummary on the one that closes it, then sends them in order. Otherwise one call sends and
 * prints everything, and a printer error stores a failure report and is rethrown.
 */
using System;
using Receipt.ReceiptElements;

namespace Receipt.OperationsOnPrinter
{
    class MedicineValuationDocument : IValuation
    {
        /// <summary>
        /// Stores the values as given and starts in standalone mode; only value is derived.
        /// </summary>
        public MedicineValuationDocument(string name, string formAndDose, string packageContent, int quantity, int decimalPoint, string unit, string accepted, string prepared, string released, 
            string prescription, int price, int taxRateNumber, int payment, string line1 = "", string line2 = "", string line3 = "")
        {
            this.name = name;
            this.quantity = quantity;
            this.decimalPoint = decimalPoint;
            this.unit = unit;
            this.price = price;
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
            double fPrice = price;
            // Quantity is an integer scaled by 10 to the power decimalPoint, so 1500 with
            // decimalPoint 3 is 1.5.
            double fQuantity = quantity / Math.Pow(10, decimalPoint);
            // Price 1250 times 1.5 gives 1875. Halves round away from zero, so price 5 at quantity
            // 5 with decimalPoint 1 gives 2.5 and then 3.
            this.value = (int)Math.Round(fPrice * fQuantity, 0, MidpointRounding.AwayFromZero);
            this.isFirst = false;
            this.isLast = false;
            this.isPartOfPrescription = false;
        }

        /// <summary>
        /// Takes the name, quantity, precision, unit, price, tax rate, prescription number and
        /// refunded value as payment from the item, and derives value the same way as the other
        /// constructor.
        /// </summary>
        public MedicineValuationDocument(PharmacyReceiptItem item, string formAndDose, string packageContent, string accepted, string prepared, 
            string released, string line1 = "", string line2 = "", string line3 = "")
        {
            this.name = item.name;
            this.quantity = item.quantity;
            this.decimalPoint = item.precision;
            this.unit = item.unit;
            this.price = item.price;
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
            double fPrice = price;
            double fQuantity = quantity / Math.Pow(10, decimalPoint);
            this.value = (int)Math.Round(fPrice * fQuantity, 0, MidpointRounding.AwayFromZero);
            this.isFirst = false;
            this.isLast = false;
            this.isPartOfPrescription = false;
        }

        public void SendToPrinter()
        {
            

            if(isPartOfPrescription)
            {
                try
                {
                    // Only the first document of the block opens it with the acceptance,
                    // preparation, release and prescription data.
                    if (isFirst)
                    {
                        ElzabdrModule.Elzabdr.PrescriptionValuationBegin(SalesDocument.ToCurrentCodePage(this.accepted), SalesDocument.ToCurrentCodePage(prepared),
                            SalesDocument.ToCurrentCodePage(released), SalesDocument.ToCurrentCodePage(prescription));
                    }
                    // Each document in the block adds one line with its own price, tax rate and
                    // payment; nothing is printed yet.
                    ElzabdrModule.Elzabdr.AddMedicineValuation(SalesDocument.ToCurrentCodePage(name), SalesDocument.ToCurrentCodePage(formAndDose), SalesDocument.ToCurrentCodePage(packageContent),
                        quantity, decimalPoint, SalesDocument.ToCurrentCodePage(unit), price, taxRateNumber, payment);
                    // Only the document marked by setSummary closes the block with the totals,
                    // prints and stores a success report. The others leave report unchanged.
                    if (this.isLast)
                    {
                        ElzabdrModule.Elzabdr.PrescriptionValuationEnd(this.summaryValue, this.summaryPayment, SalesDocument.ToCurrentCodePage(line1), SalesDocument.ToCurrentCodePage(line2), SalesDocument.ToCurrentCodePage(line3));
                        ElzabdrModule.Elzabdr.PrintControl(0);
                        this.report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
                    }
                }
                catch(ElzabdrException e)
                {
                    // Error 112 (0x70) is reported as a need to refill paper.
                    this.report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "other_operations"));
                    throw e;
                }
            }
            else
            {
                try
                {
                    // The standalone call carries the header, prescription data, price, payment
                    // and footer lines all at once.
                    ElzabdrModule.Elzabdr.MedicineValuation(SalesDocument.ToCurrentCodePage(name), SalesDocument.ToCurrentCodePage(formAndDose), SalesDocument.ToCurrentCodePage(packageContent), quantity, decimalPoint, SalesDocument.ToCurrentCodePage (unit),
                        SalesDocument.ToCurrentCodePage(accepted), SalesDocument.ToCurrentCodePage(prepared), SalesDocument.ToCurrentCodePage(released), SalesDocument.ToCurrentCodePage(prescription), price, taxRateNumber, payment, SalesDocument.ToCurrentCodePage (line1), SalesDocument.ToCurrentCodePage (line2), SalesDocument.ToCurrentCodePage (line3));
                    ElzabdrModule.Elzabdr.PrintControl(0);
                    this.report = new Report(0, "", false, Tuple.Create("type", "other_operations"));
                }
                catch (ElzabdrException e)
                {
                    this.report = new Report(e.errorNumber, e.Message, e.errorNumber == 112, Tuple.Create("type", "other_operations"));
                    throw e;
                }
            }

        }

        /// <summary>
        /// The totals are for the whole block and are only used in prescription mode.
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
        /// Returns the value fixed at construction, for example 1875 for price 1250 and quantity
        /// 1.5.
        /// </summary>
        public int getValue()
        {
            return this.value;
        }

        public int getPayment()
        {
            return this.payment;
        }

        public Report GetReport()
        {
            return this.report;
        }

        public System.Xml.Linq.XElement GetXmlAnswer()
        {
            return null;
        }

        public Report report { get; private set; }

        private string name;
        private int quantity;
        private int decimalPoint;
        private string unit;
        private int price;
        private int taxRateNumber;
        private int payment;
        private int value;
        private string prescription;
        private string formAndDose;
        private string packageContent;
        private string accepted;
        private string prepared;
        private string released;
        private string line1;
        private string line2;
        private string line3;
        /// <summary>
        /// These are public, so the flags can be set directly as well as through the setters.
        /// </summary>
        public bool isPartOfPrescription;
        public bool isFirst;
        private int summaryPayment;
        private int summaryValue;
        private bool isLast;
    }
}
