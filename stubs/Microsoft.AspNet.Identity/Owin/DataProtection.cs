// Stand-in for OWIN's Microsoft.Owin.Security.DataProtection (Katana, not served): what a host gives to protect
// tokens.
namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}
