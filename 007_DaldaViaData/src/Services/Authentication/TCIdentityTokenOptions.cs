/*
 * Options holder for the identity server base address.
 */
namespace DaldaVia.Data.Services.Authentication
{
    public class TCIdentityTokenOptions
    {
        public string IdentityServerBase { get; set; }
    }
}
