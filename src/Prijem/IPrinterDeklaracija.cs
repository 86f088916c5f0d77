/*
 * Declares what a declaration-label printer must offer: callers queue declarations with
 * UcitajDeklaraciju and then call Print. The other members copy PrintDocument's settings and
 * events, so an implementation can pass them straight to that base class.
 */
using SELVAROData.SELVAROArtikli;
using System.Drawing.Printing;

namespace GalriDex.Prijem
{
    public interface IPrinterDeklaracija
    {
        void UcitajDeklaraciju(DeklaracijaData dekl); 
        void Print();
        PageSettings DefaultPageSettings { get; set; }
        string DocumentName { get; set; }
        bool OriginAtMargins { get; set; }
        PrintController PrintController { get; set; }
        PrinterSettings PrinterSettings { get; set; }
        event PrintEventHandler BeginPrint;
        event PrintEventHandler EndPrint;
        event PrintPageEventHandler PrintPage;
        event QueryPageSettingsEventHandler QueryPageSettings;
        void Dispose();
    }
}
