/*
 * Stand-in for the client of the licence server, which cannot be had here. It asks no server
 * and accepts no key: every activation is refused.
 */
namespace QLM
{
    public class LicenseValidator
    {
        public bool ActivateLicense(string licenseKey)
        {
            return false;
        }
    }
}
