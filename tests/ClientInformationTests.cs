/*
 * Checks that ClientInformation equality and its hash code depend on machine, user and client
 * kind. Equal triples compare equal with equal hashes, while a different kind or a different user
 * breaks equality.
 */
using Siemens.WELTADOR.Framework;
using Xunit;

namespace GatewayLibrary.Tests
{
    public class ClientInformationTests
    {
        [Fact]
        public void EqualOnlyWhenMachineUserAndKindMatch()
        {
            ClientInformation a = new ClientInformation("host", "user", ClientType.MSR);
            ClientInformation b = new ClientInformation("host", "user", ClientType.MSR);
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new ClientInformation("host", "user", ClientType.ESDIS));
            Assert.NotEqual(a, new ClientInformation("host", "other", ClientType.MSR));
        }
    }
}
