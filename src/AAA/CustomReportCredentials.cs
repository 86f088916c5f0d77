/*
 * Supplies a fixed user name and password to the report viewer as network credentials through the
 * IReportServerCredentials members. ImpersonationUser returns null, so no Windows impersonation is
 * used. GetFormsCredentials fills its out parameters but returns false, so forms authentication is
 * not offered.
 */
using System.Net;
using System.Security.Principal;
using Microsoft.Reporting.WinForms;

namespace GalriDex.AAA
{
    public class CustomReportCredentials : IReportServerCredentials
    {
        private readonly string username;
        private readonly string password;

        public WindowsIdentity ImpersonationUser
        {
            get
            {
                return null;
            }
        }

        public ICredentials NetworkCredentials
        {
            get
            {
                // Builds a new NetworkCredential on every read from the two values stored by the
                // constructor.
                return new NetworkCredential { UserName = username, Password = password };
            }
        }

        public CustomReportCredentials(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        public bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority)
        {
            authCookie = null;
            userName = this.username;
            password = this.password;
            authority = null;
            return false;
        }
    }
}
