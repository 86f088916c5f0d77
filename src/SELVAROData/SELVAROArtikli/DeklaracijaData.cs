namespace SELVAROData.SELVAROArtikli
{
    /// <summary>
    /// What one declaration label shows, and how many copies of it to print.
    /// </summary>
    public class DeklaracijaData
    {
        public string artikal { get; set; }
        public string artikalno { get; set; }
        public string primena { get; set; }
        public string proizvodjac { get; set; }
        public string zemlja { get; set; }
        public string brojPolice { get; set; }
        public string brojPolice2 { get; set; }
        public string barkodstr { get; set; }
        public byte[] barkod { get; set; }
        public int brojKopija { get; set; }
        public bool deljena { get; set; }
        public bool odstampana { get; set; }
        public short tipID { get; set; }
    }

    /// <summary>
    /// Kinds of declaration (tipID); a warehouse declaration prints in its own layout.
    /// </summary>
    public enum DeklaracijaType : short
    {
        Magacin = 1
    }
}
