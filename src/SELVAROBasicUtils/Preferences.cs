namespace SELVAROBasicUtils
{
    /// <summary>
    /// Label printing settings; the program sets them, and both are off until it does.
    /// </summary>
    public static class Preferences
    {
        /// <summary>
        /// Wait until the printer's queue is empty before a label is sent.
        /// </summary>
        public static bool LblSpoolRegulation { get; set; }

        /// <summary>
        /// Declaration labels go to an SBPL printer as raw commands instead of GDI pages.
        /// </summary>
        public static bool lblSBPLPrinting { get; set; }
    }
}
