/*
 * States of an SD-WAN tunnel as native code reports them (1-based there: Ok is 1).
 */
namespace melleVan.VPN
{
    public enum Tunnelstate
    {
        Ok = 0,
        Warning = 1,
        Fail = 2,
        Disabled = 3
    }
}
