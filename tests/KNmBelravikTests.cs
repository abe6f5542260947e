using System;
using System.ServiceModel;
using KNmBelravikBD;
using Xunit;

public class KNmBelravikTests : IDisposable
{
    private static int lastPort = 18734;
    private readonly string server = "127.0.0.1:" + System.Threading.Interlocked.Increment(ref lastPort);
    private readonly ServiceHost host;

    public KNmBelravikTests()
    {
        host = AppServer.AppServerService.Open(server, "KNmBelravikWCF");
    }

    public void Dispose()
    {
        host.Abort();
    }

    [Fact]
    public void ProgramLoginAnswersForAUserAndRefusesAnEmptyOne()
    {
        using (var client = new KNmBelravik())
        {
            client.Set_Appserver(server, "KNmBelravikWCF");
            object dataOut;
            string error;

            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.NotEmpty(error);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }
    }
}
