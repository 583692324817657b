/*
 * Declares managed entry points to the native elzabdr.dll library, one static extern method per
 * export, each bound by exact export name with the stdcall convention. A call goes straight to the
 * native export with no managed logic in between, so each Int32 result reaches the caller
 * unchanged and its meaning is left to the caller. Inputs are 32-bit integers or strings. Results
 * come back as the return value, as ref Int32 arguments the native code writes into, or as
 * StringBuilder buffers the caller sizes first. No state is kept here, so any required order
 * between calls, such as Begin and End pairs, is the native library's rule and is not checked.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Receipt.ElzabdrModule
{
    /// <summary>
    /// Static and internal, so only this assembly reaches the exports. The DLL is found and loaded
    /// on the first call to any of these methods, so a missing file or export shows up then as
    /// DllNotFoundException or EntryPointNotFoundException, not at startup. No declaration sets
    /// SetLastError, so Marshal.GetLastWin32Error holds nothing from these calls. CallingConvention
    /// must match each export; on 32-bit x86 a mismatch leaves the stack unbalanced after the call.
    /// </summary>
    static class ImportedMethods
    {
        /**
         * DLL Elzabdr methods
         */
        [DllImport("elzabdr.dll", EntryPoint = "CommunicationInit", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 CommunicationInit(Int32 PortNo, Int32 Speed, Int32 Timeout);

        /// <summary>
        /// With no CharSet given, both strings are marshaled as null-terminated ANSI strings in the
        /// process's ANSI code page, and a null string reaches the native side as a null pointer.
        /// </summary>
        [DllImport("elzabdr.dll", EntryPoint = "setTextScreenSaver", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 setTextScreenSaver(String a, String b);

        /// <summary>
        /// Unlike CommunicationInit, this takes the address as a string, plus the port and timeout
        /// as integers; the two are separate exports and neither calls the other here.
        /// </summary>
        [DllImport("elzabdr.dll", EntryPoint = "CommunicationInit2", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 CommunicationInit2(String IPadd, Int32 port, Int32 Timeout);

        [DllImport("elzabdr.dll", EntryPoint = "CommunicationEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 CommunicationEnd();

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptConditions", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptConditions();

        [DllImport("elzabdr.dll", EntryPoint = "pWriteLogo", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pWriteLogo(String fileName);

        /// <summary>
        /// FreeLines is marshaled as a pointer to the caller's variable, so its current value goes
        /// in and whatever the native code writes is visible to the caller after the call.
        /// </summary>
        [DllImport("elzabdr.dll", EntryPoint = "pFillLines", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pFillLines(Int32 Nr, String Linia, ref Int32 FreeLines);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptBegin();

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptToEJBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptToEJBegin();

        [DllImport("elzabdr.dll", EntryPoint = "pWriteFooterLines", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pWriteFooterLines(String first, String second, String third);

        [DllImport("elzabdr.dll", EntryPoint = "pInvoiceBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pInvoiceBegin(String Numer, String Nazwa1, String Nazwa2, 
            String Nazwa3, String Nazwa4, String Nazwa5, String Nazwa6, String NIP);

        [DllImport("elzabdr.dll", EntryPoint = "pInvoiceBeginEx", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pInvoiceBeginEx(String Numer, String Typ, Int32 Kopie, Int32 Podpis,
            String w1, String w2, String w3, String w4, String w5, String w6, String wPodpis, String o1, String o2,
            String o3, String o4, String o5, String o6, String oPodpis, String TerminPlatnosci, String FormaPlatnosci);

        [DllImport("elzabdr.dll", EntryPoint = "pReceiptItemEx", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReceiptItemEx(Int32 Sprzed, String Nazwa, Int32 Stawka, Int32 Komunikat, Int32 Ilosc, Int32 MP, String Jedn, Int32 Cena);

        [DllImport("elzabdr.dll", EntryPoint = "pReceiptItem", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReceiptItem(Int32 Sprzed, String Nazwa, Int32 Stawka, Int32 Komunikat, Int32 Ilosc, Int32 MP, String Jedn, Int32 Cena, ref Int32 Wartosc);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptEnd(Int32 Disc);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptEndEx", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptEndEx(Int32 Disc, Int32 Type);

        [DllImport("elzabdr.dll", EntryPoint = "discountOrSurchargeToSubtotalSTX", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 discountOrSurchargeToSubtotalSTX(Int32 discountOrSurcharge, Int32 amount, 
            Int32 addOrCancel, Int32 valueOrPercent, Int32 taxRate);

        [DllImport("elzabdr.dll", EntryPoint = "DeviceType", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 DeviceType(ref Int32 device, ref Int32 software);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptEndEx2", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptEndEx2(Int32 Disc, Int32 Type, ref Int32 a, ref Int32 b, ref Int32 c, ref Int32 d, ref Int32 e, ref Int32 f, ref Int32 g);

        [DllImport("elzabdr.dll", EntryPoint = "addNonFiscalPrintoutLineSTX", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addNonFiscalPrintoutLineSTX(String a, String b, Int32 justify, Int32 generator, Int32 aStyle, Int32 bStyle);

        [DllImport("elzabdr.dll", EntryPoint = "DiscountOrSurcharge", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 DiscountOrSurcharge(Int32 Discount, Int32 Value);

        [DllImport("elzabdr.dll", EntryPoint = "PercentDiscountOrSurcharge", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PercentDiscountOrSurcharge(Int32 Discount, Int32 Percent);

        [DllImport("elzabdr.dll", EntryPoint = "PrintSubtotal", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PrintSubtotal();

        [DllImport("elzabdr.dll", EntryPoint = "OpenDrawer", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 OpenDrawer(Int32 Number);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptCancel", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptCancel();

        [DllImport("elzabdr.dll", EntryPoint = "PrintControl", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PrintControl(Int32 BeforePrinting);

        [DllImport("elzabdr.dll", EntryPoint = "PrintResume", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PrintResume();

        [DllImport("elzabdr.dll", EntryPoint = "DailyReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 DailyReport(Int32 Unconditionally);

        [DllImport("elzabdr.dll", EntryPoint = "PeriodReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PeriodReport(Int32 Fiscal, Int32 yy1, Int32 mm1, Int32 dd1, Int32 yy2, Int32 mm2, Int32 dd2);

        [DllImport("elzabdr.dll", EntryPoint = "LockedArticlesReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 LockedArticlesReport();

        [DllImport("elzabdr.dll", EntryPoint = "MonthlyReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 MonthlyReport(Int32 Fiscal, Int32 Year, Int32 Month);

        [DllImport("elzabdr.dll", EntryPoint = "NumberReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 NumberReport(Int32 Fiscal, Int32 FirstNumber, Int32 LastNumber);

        [DllImport("elzabdr.dll", EntryPoint = "ReceiptNumber", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReceiptNumber(ref Int32 Number);

        [DllImport("elzabdr.dll", EntryPoint = "DailyReportNumber", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 DailyReportNumber(ref Int32 Number);

        [DllImport("elzabdr.dll", EntryPoint = "WriteLineFeed", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 WriteLineFeed(Int32 Number);

        [DllImport("elzabdr.dll", EntryPoint = "PrinterStatusReport", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PrinterStatusReport();

        [DllImport("elzabdr.dll", EntryPoint = "SetVAT", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 SetVAT(ref Int32 Ile, Int32 A, Int32 B, Int32 C, Int32 D, Int32 E, Int32 F, Int32 G);

        [DllImport("elzabdr.dll", EntryPoint = "ReadVAT", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReadVAT(ref Int32 Ile, ref Int32 A, ref Int32 B, ref Int32 C, ref Int32 D, ref Int32 E, ref Int32 F, ref Int32 G);

        [DllImport("elzabdr.dll", EntryPoint = "ErasePayments", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ErasePayments();

        [DllImport("elzabdr.dll", EntryPoint = "EraseLines", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 EraseLines();

        [DllImport("elzabdr.dll", EntryPoint = "sDeviceName", CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Ansi)]
        internal static extern Int32 sDeviceName(StringBuilder Name);

        [DllImport("elzabdr.dll", EntryPoint = "pFillPayment", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pFillPayment(Int32 Number, String Name, Int32 Total, Int32 Rest);

        [DllImport("elzabdr.dll", EntryPoint = "pSendPayment", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pSendPayment(Int32 Number, String Name, Int32 Total, Int32 Rest);

        [DllImport("elzabdr.dll", EntryPoint = "pDllVersion", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pDllVersion(StringBuilder Ver);

        [DllImport("elzabdr.dll", EntryPoint = "pDllAuthor", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pDllAuthor(StringBuilder Auth);

        [DllImport("elzabdr.dll", EntryPoint = "pErrMessage", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pErrMessage(Int32 Number, StringBuilder Message);

        [DllImport("elzabdr.dll", EntryPoint = "pCharsInArticleName", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pCharsInArticleName(String Name);

        [DllImport("elzabdr.dll", EntryPoint = "pReadClock", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReadClock(StringBuilder Time);

        [DllImport("elzabdr.dll", EntryPoint = "pReadUniqueNumber", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReadUniqueNumber(StringBuilder Number);

        [DllImport("elzabdr.dll", EntryPoint = "pReadTotal", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReadTotal(StringBuilder Total);

        [DllImport("elzabdr.dll", EntryPoint = "pReadSelTotal", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReadSelTotal(String Rate, StringBuilder Total);

        [DllImport("elzabdr.dll", EntryPoint = "pDisplayFP600", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pDisplayFP600(Int32 Number, String Caption);

        [DllImport("elzabdr.dll", EntryPoint = "ChangeTime", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ChangeTime(Int32 Hour, Int32 Minute);

        [DllImport("elzabdr.dll", EntryPoint = "PackageItem", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PackageItem(Int32 Param, Int32 Number, Int32 Quantity, Int32 Price);

        [DllImport("elzabdr.dll", EntryPoint = "PackageItemWithName", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 PackageItemWithName(Int32 Param, String Name, Int32 Quantity, Int32 Price);

        [DllImport("elzabdr.dll", EntryPoint = "pControlPrintout", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pControlPrintout(Int32 Oper, String Name, Int32 TaxRate);

        [DllImport("elzabdr.dll", EntryPoint = "SetDebugMode", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 SetDebugMode();

        [DllImport("elzabdr.dll", EntryPoint = "ClearDebugMode", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ClearDebugMode();

        [DllImport("elzabdr.dll", EntryPoint = "NonFiscalPrintoutBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 NonFiscalPrintoutBegin(Int32 Number);

        [DllImport("elzabdr.dll", EntryPoint = "NonFiscalPrintoutEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 NonFiscalPrintoutEnd();

        [DllImport("elzabdr.dll", EntryPoint = "CancellationReason", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 CancellationReason(ref Int32 no, StringBuilder message);

        [DllImport("elzabdr.dll", EntryPoint = "pAddNonFiscalPrintoutLine", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pAddNonFiscalPrintoutLine(String Text);

        [DllImport("elzabdr.dll", EntryPoint = "pNonFiscalPrintoutLine", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pNonFiscalPrintoutLine(Int32 Nr, String Text, Int32 IfA0);

        [DllImport("elzabdr.dll", EntryPoint = "OptimizeTransmission", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 OptimizeTransmission();

        [DllImport("elzabdr.dll", EntryPoint = "pReceiptPurchaserNIP", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pReceiptPurchaserNIP(String NIP);

        [DllImport("elzabdr.dll", EntryPoint = "pAdditionalCurrencyPayment", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pAdditionalCurrencyPayment(Int32 Number, Int32 IsChange, 
            String Name, UInt32 PaidInForeignCurrency, Int32 ExchangeRate, Int32 QAC, UInt32 PaidInBaseCurrency);

        [DllImport("elzabdr.dll", EntryPoint = "pCurrencyPayment1", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pCurrencyPayment1(String currencyName, String exchangeRate, Int32 quantity, Int32 subtotal, Int32 sendNow);

        [DllImport("elzabdr.dll", EntryPoint = "pCurrencyPayment2", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pCurrencyPayment2(UInt32 valueInAdditionalCurrency, UInt32 equivalentInBaseCurrency, Int32 change, Int32 isChangeInAdditionalCurrency, Int32 sendNow);

        [DllImport("elzabdr.dll", EntryPoint = "ReadStatus", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReadStatus(ref Int32 S0, ref Int32 S1, ref Int32 S2, ref Int32 S3);

        [DllImport("elzabdr.dll", EntryPoint = "medicineValuation", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 medicineValuation(String name, String formAndDose, String packageContent, Int32 quantity, 
            Int32 decimalPoint, String unit, String accepted, String prepared, String released, String prescription, Int32 price, 
            Int32 taxRateNumber, Int32 payment, String line1, String line2, String line3);

        [DllImport("elzabdr.dll", EntryPoint = "compoundingMedicineValuationBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 compoundingMedicineValuationBegin(String name, String formAndDose, String packageContent, 
            Int32 quantity, Int32 decimalPoint, String unit, String accepted, String prepared, String released, String prescription);

        [DllImport("elzabdr.dll", EntryPoint = "addMedicineComponent", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addMedicineComponent(String name, Int32 quantity, Int32 decimalPoint, String unit, 
            Int32 value);

        [DllImport("elzabdr.dll", EntryPoint = "compoundingMedicineValuationEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 compoundingMedicineValuationEnd(Int32 value, Int32 taxRateNumber, Int32 payment, 
            String line1, String line2, String line3);

        [DllImport("elzabdr.dll", EntryPoint = "pharmacyReceiptItem", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 pharmacyReceiptItem(Int32 sellOrCancel, String name, Int32 taxRate, Int32 quantity, 
            Int32 decimalPoint, String unit, Int32 price, ref Int32 value, String prescriptionKind, String prescriptionNumber, 
            Int32 itemValueAfterRefound, String itemValueReduction);

        [DllImport("elzabdr.dll", EntryPoint = "prescriptionValuationBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 prescriptionValuationBegin(String accepted, String prepared, String released, String prescription);

        [DllImport("elzabdr.dll", EntryPoint = "addMedicineValuation", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addMedicineValuation(String name, String formAndDose, String packageContent, 
            Int32 quantity, Int32 decimalPoint, String unit, Int32 price, Int32 taxRateNumber, Int32 payment);

        [DllImport("elzabdr.dll", EntryPoint = "addCompoundingMedicineValuationBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addCompoundingMedicineValuationBegin(String name, String formAndDose, String packageContent, 
            Int32 quantity, Int32 decimalPoint, String unit);

        [DllImport("elzabdr.dll", EntryPoint = "addCompoundingMedicineValuationEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addCompoundingMedicineValuationEnd(Int32 value, Int32 taxRateNumber, Int32 payment);

        [DllImport("elzabdr.dll", EntryPoint = "prescriptionValuationEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 prescriptionValuationEnd(Int32 value, Int32 payment, String line1, String line2, String line3);

        [DllImport("elzabdr.dll", EntryPoint = "isPrinterPharmacy", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 isPrinterPharmacy(ref Int32 flag);

        [DllImport("elzabdr.dll", EntryPoint = "advancePayment", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 advancePayment(Int32 value, Int32 taxRateNumber, String articleName);

        [DllImport("elzabdr.dll", EntryPoint = "fillAdditionalReceiptLinesSTX", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 fillAdditionalReceiptLinesSTX(String text, String addText, Int32 textAlignment, 
            Int32 generatorType, Int32 textStyle, Int32 addTextStyle, ref Int32 remainingLines);

        [DllImport("elzabdr.dll", EntryPoint = "universalNonFiscalPrintoutBegin", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 universalNonFiscalPrintoutBegin();

        [DllImport("elzabdr.dll", EntryPoint = "addUniversalNonFiscalPrintoutLine", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addUniversalNonFiscalPrintoutLine(String text, Int32 alignment, Int32 isWide, Int32 isLarge);

        [DllImport("elzabdr.dll", EntryPoint = "universalNonFiscalPrintoutEnd", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 universalNonFiscalPrintoutEnd();

        [DllImport("elzabdr.dll", EntryPoint = "addUniversalNonFiscalPrintoutQRCode", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 addUniversalNonFiscalPrintoutQRCode(String text);

        [DllImport("elzabdr.dll", EntryPoint = "ReadCodePage", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 ReadCodePage(ref Int32 CodePage);

        [DllImport("elzabdr.dll", EntryPoint = "convertCStringFromCP1250ToCurrentCodePage", CallingConvention = CallingConvention.StdCall,
         CharSet = CharSet.Ansi)]
        internal static extern Int32 convertCStringFromCP1250ToCurrentCodePage(String notEncoded, StringBuilder encoded);

        [DllImport("elzabdr.dll", EntryPoint = "getMaxAmountOfCharactersInLine", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 getMaxAmountOfCharactersInLine();

        [DllImport("elzabdr.dll", EntryPoint = "getMaxAmountOfCharactersInArticleDescription", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 getMaxAmountOfCharactersInArticleDescription();

        [DllImport("elzabdr.dll", EntryPoint = "getMaxAmountOfCharactersInUniversalNonFiscalPrintoutLine", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 getMaxAmountOfCharactersInUniversalNonFiscalPrintoutLine();

        [DllImport("elzabdr.dll", EntryPoint = "LastError", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 LastError();

        [DllImport("elzabdr.dll", EntryPoint = "onlinePrinter", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 onlinePrinter();

        [DllImport("elzabdr.dll", EntryPoint = "calculateValue", CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 calculateValue(Int32 quantity, Int32 precision, Int32 price);
    }
}
