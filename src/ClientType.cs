/*
 * Lists client kinds with fixed numeric values; User is zero.
 */
namespace Siemens.WELTADOR.Framework
{
    public enum ClientType
    {
        User = 0,
        ESDIS = 1,
        MSR = 2,
        ARTIS = 3,
    }
}
