namespace MSWData.AAA
{
    /// <summary>
    /// The signed-in user; the program sets credentials after its sign-in.
    /// </summary>
    public static class Authorization
    {
        public static Credentials credentials { get; set; }
    }

    public class Credentials
    {
        public string username { get; set; }
    }
}
