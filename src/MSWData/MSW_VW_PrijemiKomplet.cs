namespace MSWData
{
    /// <summary>
    /// One receipt line of the complete receipts view: the ordered and the received quantity.
    /// </summary>
    public class MSW_VW_PrijemiKomplet
    {
        public string brojPrijema { get; set; }
        public string artikalno { get; set; }
        public string artikal { get; set; }
        public decimal kolicina { get; set; }
        public decimal primljeno { get; set; }
    }
}
