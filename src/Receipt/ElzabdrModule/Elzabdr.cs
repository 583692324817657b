/*
 * Wraps the printer driver's imports as static calls. Each one forwards its arguments to
 * ImportedMethods and hands the integer result to Check, which turns any nonzero value into an
 * ElzabdrException, so a caller sees success as a normal return and failure as an exception.
 * Values an import writes back go into a local or a StringBuilder made here; some are returned and
 * others are dropped once the call succeeds. The static matchTextLenght flag is shared by every
 * caller and decides whether receipt item names and non-fiscal lines are cut to the printer's
 * widths before they are sent. LoadLibrary sets the debug mode, and FreeLibrary closes the link
 * through CommunicationEnd.
 */
using System;
using System.Text;

namespace Receipt.ElzabdrModule
{
    /// <summary>
    /// The library's wrapper over the driver: each member calls its import, turns an error number
    /// into an ElzabdrException and returns what the import writes back.
    /// </summary>
    public static class Elzabdr
    {
        /// <summary>
        /// When true, texts longer than the printer's line are cut to it before they are sent,
        /// instead of being refused by the printer.
        /// </summary>
        public static bool matchTextLenght;

        /// <summary>
        /// An import returns 0 on success, else the error number whose text the exception fetches.
        /// </summary>
        private static void Check(Int32 result)
        {
            // Any nonzero value, negative or positive, counts as an error; no result is compared
            // against a list of known codes here.
            if (result != 0)
                throw new ElzabdrException(result);
        }

        /// <summary>
        /// Cuts only when the flag is on and the text is longer than max. With a max of 40, a
        /// 46-character text keeps its first 40 characters, and a text of 40 or fewer comes back
        /// unchanged. With the flag off, the text is passed whole and the driver judges its length.
        /// </summary>
        private static string MatchLength(string text, int max) => matchTextLenght && text.Length > max ? text.Substring(0, max) : text;

        /// <summary>
        /// Debug mode is set explicitly either way so a previous setting does not linger; this first
        /// call is what loads the driver.
        /// </summary>
        public static void LoadLibrary(bool debug)
        {
            if (debug)
            {
                Elzabdr.SetDebugMode();
            }
            else
            {
                Elzabdr.ClearDebugMode();
            }
        }

        public static void FreeLibrary()
        {
            // Ending the communication goes through Check, so a failure to end it reaches the
            // caller of FreeLibrary as an ElzabdrException.
            Elzabdr.CommunicationEnd();
        }

        public static void SetDebugMode() => Check(ImportedMethods.SetDebugMode());

        public static void ClearDebugMode() => Check(ImportedMethods.ClearDebugMode());

        /// <summary>
        /// Takes a port number, speed and timeout, while CommunicationInit2 below takes an address,
        /// port and timeout instead; both are checked like every other call.
        /// </summary>
        public static void CommunicationInit(Int32 com, Int32 baudRate, Int32 timeout) => Check(ImportedMethods.CommunicationInit(com, baudRate, timeout));

        public static void CommunicationInit2(String ip, Int32 tcpPort, Int32 timeout) => Check(ImportedMethods.CommunicationInit2(ip, tcpPort, timeout));

        public static void CommunicationEnd() => Check(ImportedMethods.CommunicationEnd());

        /// <summary>
        /// These two give a count, not an error number.
        /// </summary>
        public static Int32 GetMaxAmountOfCharactersInLine() => ImportedMethods.getMaxAmountOfCharactersInLine();

        public static Int32 GetMaxAmountOfCharactersInArticleDescription() => ImportedMethods.getMaxAmountOfCharactersInArticleDescription();

        public static void UniversalNonFiscalPrintoutBegin() => Check(ImportedMethods.universalNonFiscalPrintoutBegin());

        public static void UniversalNonFiscalPrintoutEnd() => Check(ImportedMethods.universalNonFiscalPrintoutEnd());

        /// <summary>
        /// The limit here is the non-fiscal line width, which is read from the driver on every
        /// call, and not the general line width used for receipt item names. Only the text is cut;
        /// the alignment and size flags pass unchanged.
        /// </summary>
        public static void AddUniversalNonFiscalPrintoutLine(String text, Int32 alignment, Int32 isWide, Int32 isLarge) =>
            Check(ImportedMethods.addUniversalNonFiscalPrintoutLine(MatchLength(text, ImportedMethods.getMaxAmountOfCharactersInUniversalNonFiscalPrintoutLine()), alignment, isWide, isLarge));

        public static void AddUniversalNonFiscalPrintoutQRCode(String text) => Check(ImportedMethods.addUniversalNonFiscalPrintoutQRCode(text));

        public static String ConvertCStringFromCP1250ToCodePage(String notEncoded)
        {
            // Room for every character as up to three bytes.
            StringBuilder encoded = new StringBuilder(notEncoded.Length * 3 + 1);
            // The import fills the builder, so its capacity is set beforehand: three per character
            // plus one, which gives 31 for a 10-character input.
            Check(ImportedMethods.convertCStringFromCP1250ToCurrentCodePage(notEncoded, encoded));
            return encoded.ToString();
        }

        /// <summary>
        /// The number of the last receipt ended.
        /// </summary>
        public static Int32 ReceiptNumber()
        {
            // Starts at 0 and is overwritten by the import; when the call fails, Check throws and
            // no number is returned.
            Int32 number = 0;
            Check(ImportedMethods.ReceiptNumber(ref number));
            return number;
        }

        public static String ReadUniqueNumber()
        {
            // The import writes the number into this builder, which has room for 255 characters.
            StringBuilder number = new StringBuilder(255);
            Check(ImportedMethods.pReadUniqueNumber(number));
            return number.ToString();
        }

        public static bool IsPrinterPharmacy()
        {
            Int32 flag = 0;
            Check(ImportedMethods.isPrinterPharmacy(ref flag));
            // Any nonzero flag counts as a pharmacy printer, not only 1.
            return flag != 0;
        }

        public static void ReceiptBegin() => Check(ImportedMethods.ReceiptBegin());

        public static void ReceiptToEJBegin() => Check(ImportedMethods.ReceiptToEJBegin());

        public static void ReceiptCancel() => Check(ImportedMethods.ReceiptCancel());

        public static void ReceiptEnd(Int32 discount) => Check(ImportedMethods.ReceiptEnd(discount));

        public static void ReceiptEndEx(Int32 discount, Int32 type) => Check(ImportedMethods.ReceiptEndEx(discount, type));

        public static void InvoiceBegin(String number, String name1, String name2, String name3, String name4, String name5, String name6, String NIP) =>
            Check(ImportedMethods.pInvoiceBegin(number, name1, name2, name3, name4, name5, name6, NIP));

        public static void InvoiceBeginEx(String number, String type, Int32 copies, Int32 signature,
            String seller1, String seller2, String seller3, String seller4, String seller5, String seller6, String sellerSignature,
            String purchaser1, String purchaser2, String purchaser3, String purchaser4, String purchaser5, String purchaser6, String purchaserSignature,
            String paymentDeadline, String paymentForm) =>
            Check(ImportedMethods.pInvoiceBeginEx(number, type, copies, signature, seller1, seller2, seller3, seller4, seller5, seller6, sellerSignature,
                purchaser1, purchaser2, purchaser3, purchaser4, purchaser5, purchaser6, purchaserSignature, paymentDeadline, paymentForm));

        public static void PrintControl(Int32 beforePrinting) => Check(ImportedMethods.PrintControl(beforePrinting));

        /// <summary>
        /// The caller supplies the builder and its capacity; the version is written into it and
        /// nothing is returned.
        /// </summary>
        public static void DllVersion(StringBuilder version) => Check(ImportedMethods.pDllVersion(version));

        public static void SetVAT(Int32 a, Int32 b, Int32 c, Int32 d, Int32 e, Int32 f, Int32 g)
        {
            Int32 count = 7;
            // The count goes in by reference as 7, one for each of the seven rates passed after
            // it; what the import writes back into it is never read.
            Check(ImportedMethods.SetVAT(ref count, a, b, c, d, e, f, g));
        }

        public static void DailyReport(Int32 unconditionally) => Check(ImportedMethods.DailyReport(unconditionally));

        public static void ReceiptItemEx(Int32 sale, String name, Int32 taxRate, Int32 message, Int32 quantity, Int32 precision, String unit, Int32 price) =>
            Check(ImportedMethods.pReceiptItemEx(sale, MatchLength(name, GetMaxAmountOfCharactersInLine()), taxRate, message, quantity, precision, unit, price));

        public static void PackageItem(Int32 param, Int32 number, Int32 quantity, Int32 price) => Check(ImportedMethods.PackageItem(param, number, quantity, price));

        /// <summary>
        /// PackageItem names the package by number and this one by text; neither text is cut by
        /// matchTextLenght.
        /// </summary>
        public static void PackageItemWithName(Int32 param, String name, Int32 quantity, Int32 price) => Check(ImportedMethods.PackageItemWithName(param, name, quantity, price));

        public static void FillPayment(Int32 number, String name, Int32 total, Int32 rest) => Check(ImportedMethods.pFillPayment(number, name, total, rest));

        public static void FillLines(Int32 number, String text)
        {
            Int32 freeLines = 0;
            // The free line count the import writes back is discarded, so only the error result
            // matters to the caller.
            Check(ImportedMethods.pFillLines(number, text, ref freeLines));
        }

        public static void FillAdditionalReceiptLinesSTX(String text, String addText, Int32 textAlignment, Int32 generatorType, Int32 textStyle, Int32 addTextStyle)
        {
            Int32 remainingLines = 0;
            // The remaining line count is dropped in the same way; the texts and styles go through
            // uncut.
            Check(ImportedMethods.fillAdditionalReceiptLinesSTX(text, addText, textAlignment, generatorType, textStyle, addTextStyle, ref remainingLines));
        }

        public static void ReceiptPurchaserNIP(String NIP) => Check(ImportedMethods.pReceiptPurchaserNIP(NIP));

        public static void DiscountOrSurcharge(Int32 discount, Int32 value) => Check(ImportedMethods.DiscountOrSurcharge(discount, value));

        public static void PercentDiscountOrSurcharge(Int32 discount, Int32 percent) => Check(ImportedMethods.PercentDiscountOrSurcharge(discount, percent));

        public static void PrintSubtotal() => Check(ImportedMethods.PrintSubtotal());

        public static void OpenDrawer(Int32 number) => Check(ImportedMethods.OpenDrawer(number));

        public static void AdvancePayment(Int32 value, Int32 taxRate, String articleName) => Check(ImportedMethods.advancePayment(value, taxRate, articleName));

        public static void CurrencyPayment1(String currencyName, String exchangeRate, Int32 quantity, Int32 subtotal, Int32 sendNow) =>
            Check(ImportedMethods.pCurrencyPayment1(currencyName, exchangeRate, quantity, subtotal, sendNow));

        /// <summary>
        /// Unlike the other amounts in this class, both currency values are unsigned, so a negative
        /// value cannot be passed without a cast.
        /// </summary>
        public static void CurrencyPayment2(UInt32 valueInAdditionalCurrency, UInt32 equivalentInBaseCurrency, Int32 change, Int32 isChangeInAdditionalCurrency, Int32 sendNow) =>
            Check(ImportedMethods.pCurrencyPayment2(valueInAdditionalCurrency, equivalentInBaseCurrency, change, isChangeInAdditionalCurrency, sendNow));

        /// <summary>
        /// Pays in the first additional currency.
        /// </summary>
        public static void AdditionalCurrencyPayment(Int32 isChange, String name, UInt32 paidInForeignCurrency, Int32 exchangeRate, Int32 decimals, UInt32 paidInBaseCurrency) =>
            Check(ImportedMethods.pAdditionalCurrencyPayment(1, isChange, name, paidInForeignCurrency, exchangeRate, decimals, paidInBaseCurrency));

        /// <summary>
        /// Unlike ReceiptItemEx, this name is not cut by matchTextLenght, and the value the import
        /// writes back into the local below is discarded.
        /// </summary>
        public static void PharmacyReceiptItem(Int32 sellOrCancel, String name, Int32 taxRate, Int32 quantity, Int32 decimalPoint, String unit, Int32 price,
            String prescriptionKind, String prescriptionNumber, Int32 itemValueAfterRefound, String itemValueReduction)
        {
            Int32 value = 0;
            Check(ImportedMethods.pharmacyReceiptItem(sellOrCancel, name, taxRate, quantity, decimalPoint, unit, price, ref value, prescriptionKind, prescriptionNumber, itemValueAfterRefound, itemValueReduction));
        }

        /// <summary>
        /// The medicine and prescription valuation calls that follow pass every argument straight
        /// through, with no cutting and no values read back.
        /// </summary>
        public static void MedicineValuation(String name, String formAndDose, String packageContent, Int32 quantity, Int32 decimalPoint, String unit,
            String accepted, String prepared, String released, String prescription, Int32 price, Int32 taxRateNumber, Int32 payment, String line1, String line2, String line3) =>
            Check(ImportedMethods.medicineValuation(name, formAndDose, packageContent, quantity, decimalPoint, unit, accepted, prepared, released, prescription, price, taxRateNumber, payment, line1, line2, line3));

        public static void CompoundingMedicineValuationBegin(String name, String formAndDose, String packageContent, Int32 quantity, Int32 decimalPoint, String unit,
            String accepted, String prepared, String released, String prescription) =>
            Check(ImportedMethods.compoundingMedicineValuationBegin(name, formAndDose, packageContent, quantity, decimalPoint, unit, accepted, prepared, released, prescription));

        public static void CompoundingMedicineValuationEnd(Int32 value, Int32 taxRateNumber, Int32 payment, String line1, String line2, String line3) =>
            Check(ImportedMethods.compoundingMedicineValuationEnd(value, taxRateNumber, payment, line1, line2, line3));

        public static void AddMedicineComponent(String name, Int32 quantity, Int32 decimalPoint, String unit, Int32 value) =>
            Check(ImportedMethods.addMedicineComponent(name, quantity, decimalPoint, unit, value));

        public static void PrescriptionValuationBegin(String accepted, String prepared, String released, String prescription) =>
            Check(ImportedMethods.prescriptionValuationBegin(accepted, prepared, released, prescription));

        public static void PrescriptionValuationEnd(Int32 value, Int32 payment, String line1, String line2, String line3) =>
            Check(ImportedMethods.prescriptionValuationEnd(value, payment, line1, line2, line3));

        public static void AddMedicineValuation(String name, String formAndDose, String packageContent, Int32 quantity, Int32 decimalPoint, String unit, Int32 price, Int32 taxRateNumber, Int32 payment) =>
            Check(ImportedMethods.addMedicineValuation(name, formAndDose, packageContent, quantity, decimalPoint, unit, price, taxRateNumber, payment));

        public static void AddCompoundingMedicineValuationBegin(String name, String formAndDose, String packageContent, Int32 quantity, Int32 decimalPoint, String unit) =>
            Check(ImportedMethods.addCompoundingMedicineValuationBegin(name, formAndDose, packageContent, quantity, decimalPoint, unit));

        public static void AddCompoundingMedicineValuationEnd(Int32 value, Int32 taxRateNumber, Int32 payment) =>
            Check(ImportedMethods.addCompoundingMedicineValuationEnd(value, taxRateNumber, payment));
    }
}
