namespace MSWData
{
    /// <summary>
    /// A user of the program, with the login and password that an auto-login label carries.
    /// </summary>
    public class Korisnici
    {
        public int uID { get; set; }
        public string login { get; set; }
        public string pass { get; set; }
        public string ime { get; set; }
    }
}
