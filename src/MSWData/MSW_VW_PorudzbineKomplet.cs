namespace MSWData
{
    /// <summary>
    /// One order line of the complete orders view.
    /// </summary>
    public class MSW_VW_PorudzbineKomplet
    {
        public string brojPorudzbine { get; set; }
        public string artikalno { get; set; }
        public string artikal { get; set; }
        public decimal kolicina { get; set; }
        public decimal masa { get; set; }
        public string kodJezika { get; set; }
    }
}
