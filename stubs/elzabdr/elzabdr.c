/*
 * Stand-in for elzabdr.dll, the driver of the Elzab fiscal printer. The printer and its driver are
 * a device and are not rebuilt here: this small library lets the program run. Mono loads it as
 * libelzabdr.so for DllImport("elzabdr.dll"). It acts as one printer for the life of the process
 * and "prints" by appending lines to a text file: $ELZABDR_PAPER, else elzabdr-paper.txt in the
 * working directory. It makes no network connection. Each function returns 0 on success, else an
 * error number that pErrMessage explains.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WIDTH 40
#define EXTRA_LINES 20
#define RULE "========================================"

enum { E_NO_LINK = 1, E_ORDER, E_TOO_LONG, E_NOTHING_SOLD, E_PARAMETER, E_RATE, E_PAPER };
static const char *messages[] = { "", "No communication with the printer", "Command out of order",
    "Text too long", "Nothing sold since the last daily report", "Wrong parameter", "Wrong tax rate", "Cannot write to the paper file" };

enum { NONE, RECEIPT, INVOICE, NONFISCAL, COMPOUNDING, PRESCRIPTION, PRESCRIPTION_COMPOUNDING };
static const char *UNIQUE_NUMBER = "ELZ12345678";

static int link_open, doc, last_receipt, daily_reports, sold, extra_lines;
static long long total, paid, doc_totals[7], day_totals[7];
static int vat[7] = { 2300, 800, 500, 0, 0, 0, 0 };
static char payments[4096], footer[4096];

static int paper(const char *format, ...)
{
    const char *path = getenv("ELZABDR_PAPER");
    FILE *f = fopen(path && *path ? path : "elzabdr-paper.txt", "a");
    if (!f)
        return E_PAPER;
    va_list args;
    va_start(args, format);
    vfprintf(f, format, args);
    va_end(args);
    fputc('\n', f);
    fclose(f);
    return 0;
}

/* Lines printed after the total: payments, then extra lines and the NIP. */
static void gather(char *buffer, size_t size, const char *format, ...)
{
    size_t used = strlen(buffer);
    va_list args;
    va_start(args, format);
    vsnprintf(buffer + used, size - used, format, args);
    va_end(args);
    if (strlen(buffer) + 1 < size)
        strcat(buffer, "\n");
}

#define TO_PAYMENTS(...) gather(payments, sizeof payments, __VA_ARGS__)
#define TO_FOOTER(...) gather(footer, sizeof footer, __VA_ARGS__)

/* v with d implied decimals, e.g. 1250 with 2 gives "12.50"; a few results may be used at once. */
static const char *fixed(long long v, int d)
{
    static char results[8][64];
    static int next;
    char *r = results[next++ % 8], fraction[24];
    long long p = 1, a = llabs(v);
    for (int i = 0; i < d; i++)
        p *= 10;
    snprintf(fraction, sizeof fraction, "%lld", a % p + p);
    snprintf(r, 64, "%s%lld%s%s", v < 0 ? "-" : "", a / p, d > 0 ? "." : "", fraction + 1);
    return r;
}

static const char *money(long long grosze) { return fixed(grosze, 2); }

/* quantity with mp decimals times the price in grosze, rounded half away from zero */
static long long value_of(long long quantity, int mp, long long price)
{
    long long p = 1, v = quantity * price;
    for (int i = 0; i < mp; i++)
        p *= 10;
    return (v < 0 ? -1 : 1) * ((llabs(v) + p / 2) / p);
}

static size_t characters(const char *text)
{
    size_t n = 0;
    for (; *text; text++)
        n += ((unsigned char)*text & 0xC0) != 0x80;
    return n;
}

/* the left text, then right to end at the line width */
static const char *row(const char *right, const char *format, ...)
{
    static char results[4][256];
    static int next;
    char *r = results[next++ % 4], left[200];
    va_list args;
    va_start(args, format);
    vsnprintf(left, sizeof left, format, args);
    va_end(args);
    int pad = WIDTH - (int)characters(left) - (int)characters(right);
    snprintf(r, 256, "%s%*s%s", left, pad > 1 ? pad : 1, "", right);
    return r;
}

static int bad_rate(int rate) { return rate < 1 || rate > 7; }
static int bad_decimals(int decimals) { return decimals < 0 || decimals > 6; }
static char letter(int rate) { return 'A' + rate - 1; }
static int in_sale(void) { return link_open && (doc == RECEIPT || doc == INVOICE); }

#define NEED_LINK() do { if (!link_open) return E_NO_LINK; } while (0)
#define NEED_DOC(d) do { NEED_LINK(); if (doc != (d)) return E_ORDER; } while (0)
#define NEED_SALE() do { NEED_LINK(); if (!in_sale()) return E_ORDER; } while (0)

/* Debug mode changes nothing in what is printed. */
int SetDebugMode(void) { return 0; }
int ClearDebugMode(void) { return 0; }

/* The port or address is not used: no connection is made. */
int CommunicationInit(int port, int speed, int timeout) { link_open = 1; return 0; }
int CommunicationInit2(const char *ip, int port, int timeout) { link_open = 1; return 0; }

/* A document still open when the link closes is lost. */
int CommunicationEnd(void)
{
    if (doc != NONE)
        paper("*** INTERRUPTED ***");
    doc = NONE;
    link_open = 0;
    return 0;
}

int getMaxAmountOfCharactersInLine(void) { return WIDTH; }
int getMaxAmountOfCharactersInArticleDescription(void) { return 20; }
int getMaxAmountOfCharactersInUniversalNonFiscalPrintoutLine(void) { return WIDTH; }

int pDllVersion(char *version) { strcpy(version, "elzabdr stand-in 1.0"); return 0; }

int pErrMessage(int number, char *message)
{
    if (number > 0 && number <= E_PAPER)
        strcpy(message, messages[number]);
    else
        sprintf(message, "Unknown error %d", number);
    return 0;
}

int convertCStringFromCP1250ToCurrentCodePage(const char *notEncoded, char *encoded)
{
    strcpy(encoded, notEncoded);
    return 0;
}

int ReceiptNumber(int *number) { NEED_LINK(); *number = last_receipt; return 0; }
int pReadUniqueNumber(char *number) { NEED_LINK(); strcpy(number, UNIQUE_NUMBER); return 0; }
int isPrinterPharmacy(int *flag) { NEED_LINK(); *flag = 0; return 0; }
int PrintControl(int beforePrinting) { NEED_LINK(); return 0; }

static int begin(int kind, const char *title)
{
    NEED_DOC(NONE);
    doc = kind;
    total = paid = 0;
    extra_lines = 0;
    memset(doc_totals, 0, sizeof doc_totals);
    payments[0] = footer[0] = 0;
    paper(RULE);
    return paper("%s", title);
}

int ReceiptBegin(void) { return begin(RECEIPT, "FISCAL RECEIPT"); }
int ReceiptToEJBegin(void) { return begin(RECEIPT, "FISCAL RECEIPT (electronic journal only)"); }

static void print_lines(const char *title, const char *lines[6])
{
    paper("%s", title);
    for (int i = 0; i < 6; i++)
        if (lines[i] && *lines[i])
            paper("  %s", lines[i]);
}

int pInvoiceBegin(const char *number, const char *n1, const char *n2, const char *n3, const char *n4,
    const char *n5, const char *n6, const char *nip)
{
    char title[300];
    snprintf(title, sizeof title, "INVOICE No %s", number);
    int r = begin(INVOICE, title);
    if (r)
        return r;
    const char *buyer[6] = { n1, n2, n3, n4, n5, n6 };
    print_lines("Buyer:", buyer);
    return paper("  NIP %s", nip);
}

int pInvoiceBeginEx(const char *number, const char *type, int copies, int signature,
    const char *w1, const char *w2, const char *w3, const char *w4, const char *w5, const char *w6, const char *wSignature,
    const char *o1, const char *o2, const char *o3, const char *o4, const char *o5, const char *o6, const char *oSignature,
    const char *deadline, const char *form)
{
    char title[300];
    snprintf(title, sizeof title, "INVOICE %s No %s", type, number);
    int r = begin(INVOICE, title);
    if (r)
        return r;
    const char *seller[6] = { w1, w2, w3, w4, w5, w6 }, *buyer[6] = { o1, o2, o3, o4, o5, o6 };
    print_lines("Seller:", seller);
    print_lines("Buyer:", buyer);
    if (*form || *deadline)
        TO_FOOTER("Payment: %s, due %s", form, deadline);
    TO_FOOTER("Copies: %d", copies);
    if (signature)
        TO_FOOTER("Issued by: %s ........  Received by: %s ........", wSignature, oSignature);
    return 0;
}

static int item(int sale, const char *name, int rate, int quantity, int mp, const char *unit, int price, int *value)
{
    NEED_SALE();
    if (characters(name) > WIDTH)
        return E_TOO_LONG;
    if (bad_rate(rate))
        return E_RATE;
    if (bad_decimals(mp))
        return E_PARAMETER;
    long long v = value_of(quantity, mp, price) * (sale ? 1 : -1);
    total += v;
    doc_totals[rate - 1] += v;
    if (value)
        *value = (int)v;
    paper("%s%s", sale ? "" : "CORRECTION ", name);
    return paper("%s", row(money(v), "  %s %s x %s  %c", fixed(quantity, mp), unit, money(price), letter(rate)));
}

int pReceiptItemEx(int sale, const char *name, int rate, int message, int quantity, int mp, const char *unit, int price)
{
    return item(sale, name, rate, quantity, mp, unit, price, NULL);
}

int pharmacyReceiptItem(int sale, const char *name, int rate, int quantity, int mp, const char *unit, int price, int *value,
    const char *kind, const char *prescription, int afterRefund, const char *reduction)
{
    int r = item(sale, name, rate, quantity, mp, unit, price, value);
    return r ? r : paper("  Rx %s %s, to pay %s, reduction %s", kind, prescription, money(afterRefund), reduction);
}

static int package(int returned, const char *name, int quantity, int price)
{
    NEED_SALE();
    long long v = (long long)quantity * price * (returned ? -1 : 1);
    total += v;
    return paper("%s", row(money(v), "Package %s %s  %d x %s", returned ? "returned" : "issued", name, quantity, money(price)));
}

int PackageItem(int param, int number, int quantity, int price)
{
    char name[16];
    snprintf(name, sizeof name, "No %d", number);
    return package(param, name, quantity, price);
}

int PackageItemWithName(int param, const char *name, int quantity, int price) { return package(param, name, quantity, price); }

int DiscountOrSurcharge(int discount, int amount)
{
    NEED_SALE();
    long long v = discount ? -(long long)amount : amount;
    total += v;
    return paper("%s", row(money(v), "  %s", discount ? "Discount" : "Surcharge"));
}

/* percent in hundredths, on the total so far */
int PercentDiscountOrSurcharge(int discount, int percent)
{
    NEED_SALE();
    long long v = value_of(total, 4, percent) * (discount ? -1 : 1);
    total += v;
    return paper("%s", row(money(v), "  %s %s%%", discount ? "Discount" : "Surcharge", fixed(percent, 2)));
}

int PrintSubtotal(void) { NEED_SALE(); return paper("%s", row(money(total), "SUBTOTAL")); }
int OpenDrawer(int number) { NEED_LINK(); return paper("[drawer %d opened]", number); }

int advancePayment(int value, int rate, const char *name)
{
    NEED_SALE();
    if (bad_rate(rate))
        return E_RATE;
    total -= value;
    return paper("%s", row(money(-(long long)value), "Advance %s  %c", name, letter(rate)));
}

int pFillPayment(int number, const char *name, int amount, int change)
{
    NEED_SALE();
    paid += amount;
    TO_PAYMENTS("%s", row(money(amount), "%s", name));
    if (change)
        TO_PAYMENTS("%s", row(money(change), "Change given"));
    return 0;
}

int pCurrencyPayment1(const char *currency, const char *rate, int quantity, int subtotal, int sendNow)
{
    NEED_SALE();
    TO_PAYMENTS("Currency %s at %s: %d, subtotal %s", currency, rate, quantity, money(subtotal));
    return 0;
}

int pCurrencyPayment2(unsigned inCurrency, unsigned inBase, int change, int changeInCurrency, int sendNow)
{
    NEED_SALE();
    paid += inBase;
    TO_PAYMENTS("Currency %s = %s, change %s%s", money(inCurrency), money(inBase), money(change), changeInCurrency ? " in currency" : "");
    return 0;
}

int pAdditionalCurrencyPayment(int number, int isChange, const char *name, unsigned inCurrency, int rate, int decimals, unsigned inBase)
{
    NEED_SALE();
    if (bad_decimals(decimals))
        return E_PARAMETER;
    if (!isChange)
        paid += inBase;
    TO_PAYMENTS("%s %s %s at %s = %s", isChange ? "Change in" : "Paid in", name, money(inCurrency), fixed(rate, decimals), money(inBase));
    return 0;
}

static int extra_line(const char *text, const char *add, int *left)
{
    NEED_SALE();
    if (extra_lines >= EXTRA_LINES)
        return E_PARAMETER;
    *left = EXTRA_LINES - ++extra_lines;
    TO_FOOTER("%s%s%s", text, *add ? " " : "", add);
    return 0;
}

int pFillLines(int number, const char *text, int *freeLines) { return extra_line(text, "", freeLines); }

int fillAdditionalReceiptLinesSTX(const char *text, const char *add, int alignment, int generator, int style, int addStyle, int *remaining)
{
    return extra_line(text, add, remaining);
}

int pReceiptPurchaserNIP(const char *nip) { NEED_SALE(); TO_FOOTER("Purchaser's NIP: %s", nip); return 0; }

/* lines gathered during the document, without the last new line */
static void fputs_paper(char *lines)
{
    if (*lines) {
        lines[strlen(lines) - 1] = 0;
        paper("%s", lines);
    }
}

static int end(long long adjustment)
{
    total += adjustment;
    if (adjustment)
        paper("%s", row(money(adjustment), "  %s", adjustment < 0 ? "Discount" : "Surcharge"));
    paper("----------------------------------------");
    paper("%s", row(money(total), "TOTAL PLN"));
    for (int i = 0; i < 7; i++)
        day_totals[i] += doc_totals[i];
    fputs_paper(payments);
    if (paid > total)
        paper("%s", row(money(paid - total), "CHANGE"));
    fputs_paper(footer);
    if (doc == RECEIPT)
        paper("Receipt No %d", ++last_receipt);
    paper("Unique number %s", UNIQUE_NUMBER);
    sold = 1;
    doc = NONE;
    return 0;
}

int ReceiptEnd(int discount) { NEED_SALE(); return end(-value_of(total, 4, discount)); }

/* type: 1 more for an amount instead of a percent (hundredths), 2 more for a surcharge instead of a discount */
int ReceiptEndEx(int discount, int type)
{
    NEED_SALE();
    if (type < 0 || type > 3)
        return E_PARAMETER;
    long long v = type & 1 ? discount : value_of(total, 4, discount);
    return end(type & 2 ? v : -v);
}

int ReceiptCancel(void) { NEED_SALE(); doc = NONE; return paper("*** CANCELLED ***"); }

int SetVAT(int *count, int a, int b, int c, int d, int e, int f, int g)
{
    NEED_DOC(NONE);
    if (*count != 7)
        return E_PARAMETER;
    int rates[7] = { a, b, c, d, e, f, g };
    memcpy(vat, rates, sizeof vat);
    paper("VAT RATES");
    for (int i = 0; i < 7; i++)
        paper("  %c %s%%", letter(i + 1), fixed(vat[i], 2));
    return 0;
}

/* The totals by tax rate since the last daily report; then new ones start. */
int DailyReport(int unconditionally)
{
    NEED_DOC(NONE);
    if (!sold && !unconditionally)
        return E_NOTHING_SOLD;
    long long sum = 0;
    paper(RULE);
    paper("DAILY REPORT No %d", ++daily_reports);
    for (int i = 0; i < 7; i++) {
        paper("%s", row(money(day_totals[i]), "  %c %6s%%", letter(i + 1), fixed(vat[i], 2)));
        sum += day_totals[i];
    }
    paper("%s", row(money(sum), "TOTAL PLN"));
    memset(day_totals, 0, sizeof day_totals);
    sold = 0;
    return 0;
}

int universalNonFiscalPrintoutBegin(void)
{
    NEED_DOC(NONE);
    doc = NONFISCAL;
    paper(RULE);
    return paper("NON-FISCAL PRINTOUT");
}

/* alignment 1 left, 2 centre, 3 right */
int addUniversalNonFiscalPrintoutLine(const char *text, int alignment, int isWide, int isLarge)
{
    NEED_DOC(NONFISCAL);
    int n = (int)characters(text);
    if (n > WIDTH)
        return E_TOO_LONG;
    if (alignment < 1 || alignment > 3)
        return E_PARAMETER;
    int pad = alignment == 1 ? 0 : alignment == 2 ? (WIDTH - n) / 2 : WIDTH - n;
    if (!isWide && !isLarge)
        return paper("%*s%s", pad, "", text);
    return paper("%*s%s%*s  <%s%s%s>", pad, "", text, WIDTH - pad - n, "", isWide ? "wide" : "", isWide && isLarge ? " " : "", isLarge ? "large" : "");
}

int addUniversalNonFiscalPrintoutQRCode(const char *text) { NEED_DOC(NONFISCAL); return paper("[QR] %s", text); }

int universalNonFiscalPrintoutEnd(void)
{
    NEED_DOC(NONFISCAL);
    doc = NONE;
    return paper("NON-FISCAL PRINTOUT END");
}

static int medicine(const char *name, const char *form, const char *content, int quantity, int decimals, const char *unit)
{
    if (bad_decimals(decimals))
        return E_PARAMETER;
    paper("%s, %s, %s", name, form, content);
    return paper("  %s %s", fixed(quantity, decimals), unit);
}

static void people(const char *accepted, const char *prepared, const char *released, const char *prescription)
{
    paper("Prescription %s", prescription);
    paper("Accepted by %s, prepared by %s, released by %s", accepted, prepared, released);
}

static int closing(const char *title, int value, int rate, int payment, const char *l1, const char *l2, const char *l3)
{
    if (rate && bad_rate(rate))
        return E_RATE;
    if (rate)
        paper("%s %s  %c, to pay %s", title, money(value), letter(rate), money(payment));
    else
        paper("%s %s, to pay %s", title, money(value), money(payment));
    const char *lines[3] = { l1, l2, l3 };
    for (int i = 0; i < 3; i++)
        if (lines[i] && *lines[i])
            paper("%s", lines[i]);
    return 0;
}

int medicineValuation(const char *name, const char *form, const char *content, int quantity, int decimals, const char *unit,
    const char *accepted, const char *prepared, const char *released, const char *prescription, int price, int rate, int payment,
    const char *l1, const char *l2, const char *l3)
{
    NEED_DOC(NONE);
    if (bad_rate(rate))
        return E_RATE;
    if (bad_decimals(decimals))
        return E_PARAMETER;
    paper(RULE);
    paper("MEDICINE VALUATION");
    people(accepted, prepared, released, prescription);
    medicine(name, form, content, quantity, decimals, unit);
    paper("  x %s", money(price));
    return closing("Value", (int)value_of(quantity, decimals, price), rate, payment, l1, l2, l3);
}

int compoundingMedicineValuationBegin(const char *name, const char *form, const char *content, int quantity, int decimals, const char *unit,
    const char *accepted, const char *prepared, const char *released, const char *prescription)
{
    NEED_DOC(NONE);
    paper(RULE);
    paper("COMPOUNDED MEDICINE VALUATION");
    people(accepted, prepared, released, prescription);
    int r = medicine(name, form, content, quantity, decimals, unit);
    doc = r ? NONE : COMPOUNDING;
    return r;
}

int addMedicineComponent(const char *name, int quantity, int decimals, const char *unit, int value)
{
    NEED_LINK();
    if (doc != COMPOUNDING && doc != PRESCRIPTION_COMPOUNDING)
        return E_ORDER;
    if (bad_decimals(decimals))
        return E_PARAMETER;
    return paper("%s", row(money(value), "  + %s %s %s", name, fixed(quantity, decimals), unit));
}

int compoundingMedicineValuationEnd(int value, int rate, int payment, const char *l1, const char *l2, const char *l3)
{
    NEED_DOC(COMPOUNDING);
    int r = closing("Value", value, rate, payment, l1, l2, l3);
    if (!r)
        doc = NONE;
    return r;
}

int prescriptionValuationBegin(const char *accepted, const char *prepared, const char *released, const char *prescription)
{
    NEED_DOC(NONE);
    doc = PRESCRIPTION;
    paper(RULE);
    paper("PRESCRIPTION VALUATION");
    people(accepted, prepared, released, prescription);
    return 0;
}

int addMedicineValuation(const char *name, const char *form, const char *content, int quantity, int decimals, const char *unit,
    int price, int rate, int payment)
{
    NEED_DOC(PRESCRIPTION);
    if (bad_rate(rate))
        return E_RATE;
    int r = medicine(name, form, content, quantity, decimals, unit);
    return r ? r : closing("  Value", (int)value_of(quantity, decimals, price), rate, payment, NULL, NULL, NULL);
}

int addCompoundingMedicineValuationBegin(const char *name, const char *form, const char *content, int quantity, int decimals, const char *unit)
{
    NEED_DOC(PRESCRIPTION);
    int r = medicine(name, form, content, quantity, decimals, unit);
    if (!r)
        doc = PRESCRIPTION_COMPOUNDING;
    return r;
}

int addCompoundingMedicineValuationEnd(int value, int rate, int payment)
{
    NEED_DOC(PRESCRIPTION_COMPOUNDING);
    int r = closing("  Value", value, rate, payment, NULL, NULL, NULL);
    if (!r)
        doc = PRESCRIPTION;
    return r;
}

int prescriptionValuationEnd(int value, int payment, const char *l1, const char *l2, const char *l3)
{
    NEED_DOC(PRESCRIPTION);
    doc = NONE;
    return closing("Total", value, 0, payment, l1, l2, l3);
}
