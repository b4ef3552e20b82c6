/*
 * What the registry work is run for: Regfun writes the add-on's menu entry on Install and Repair,
 * and the product's own one on UnInstall.
 */
namespace WeltaVex
{
    public enum InstallMode
    {
        Install,
        Repair,
        UnInstall
    }
}
