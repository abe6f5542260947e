/*
 * Tests KNmBelravik end to end against an AppServerService host opened in the same process, so
 * every client call crosses a real net.tcp channel. Each test instance gets its own host on a
 * fresh loopback port and its own provider name, and Dispose closes the client before aborting the
 * host. ServerLines captures what the host writes to the console, showing what a call put on the
 * wire. RestartHost drops the client's channel to exercise reconnection.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmBelravikBD;
using Xunit;

// Each test runs KNmBelravik as a COM client would against the stand-in's service, hosted here on
// a loopback port of its own.
public class KNmBelravikTests : IDisposable
{
    private const string Service = "KNmBelravikWCF";
    private static int lastPort = 18734;
    /// <summary>
    /// Interlocked.Increment hands each instance the next port (18735, then 18736 and so on), so no
    /// two hosts in this process bind the same address.
    /// </summary>
    private readonly string server = "127.0.0.1:" + System.Threading.Interlocked.Increment(ref lastPort);
    /// <summary>
    /// The host keeps packets in a static dictionary shared across hosts and sessions, so a unique
    /// provider keeps other tests' rows out of this test's counts.
    /// </summary>
    private readonly string provider = "Provider" + Guid.NewGuid().ToString("N");
    private readonly KNmBelravik client = new KNmBelravik();
    private ServiceHost host;
    private object dataOut;
    private string error;

    public KNmBelravikTests()
    {
        host = AppServer.AppServerService.Open(server, Service);
    }

    public void Dispose()
    {
        client.Dispose();
        host.Abort();
    }

    private void Connect(string user)
    {
        client.Set_Appserver(server, Service);
        // The login result is not checked: Connect with an empty user leaves a refused session,
        // and error keeps the refusal message for later comparison.
        client.ProgramLogin(new object[] { user }, out dataOut, out error);
    }

    // Stops the host and opens it again at the same address: the client's channel is lost.
    private void RestartHost()
    {
        host.Close();
        host = AppServer.AppServerService.Open(server, Service);
    }

    // What the stand-in writes while action runs: its line shows what went out on the wire.
    private static string ServerLines(Action action)
    {
        var saved = Console.Out;
        var lines = new StringWriter();
        Console.SetOut(lines);
        // Console.Out is restored in finally so an assertion failing inside action does not leave
        // the console redirected.
        try { action(); } finally { Console.SetOut(saved); }
        return lines.ToString();
    }

    [Fact]
    public void ProgramLoginAnswersForAUserAndRefusesAnEmptyOne()
    {
        client.Set_Appserver(server, Service);

        Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
        Assert.NotEmpty(error);

        Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
    }

    [Fact]
    public void ProviderCallsKeepRowsAndBringBackWhatTheySent()
    {
        Connect("ana");
        int errorCount, recsOut;
        object ownerData = "owner", parameters = new object[] { "p" };

        // The host answers null here, and the client is expected to hand that back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("1;Ana\n"), -1, out errorCount, ref ownerData));
        client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("2;Luis\n"), -1, out errorCount, ref ownerData);
        Assert.Equal(0, errorCount);
        var records = (byte[])client.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData);
        // Each delta is kept as one packet, and a Count of -1 is not above 0, so all packets are
        // concatenated in order, giving these bytes and recsOut 2.
        Assert.Equal("1;Ana\n2;Luis\n", Encoding.UTF8.GetString(records));
        Assert.Equal(2, recsOut);
        Assert.Contains(provider, (string)client.AS_GetProviderNames());

        // The host echoes OwnerData here and Row next, and joins Data with commas ("a" and 1 give
        // "a,1"). AS_Execute copies Params into OwnerData, so ownerData ends as "x".
        Assert.Equal("owner", client.AS_GetParams(provider, ref ownerData));
        Assert.Equal("row", client.AS_RowRequest(provider, "row", 0, ref ownerData));
        Assert.Equal("a,1", client.AS_DataRequest(provider, new object[] { "a", 1 }));
        object executeParams = "x";
        client.AS_Execute(provider, "update", ref executeParams, ref ownerData);
        Assert.Equal("x", ownerData);
    }

    [Fact]
    public void ServerCallsAnswerFromTheDataSent()
    {
        Connect("ana");
        var data = new object[] { "a", 2 };

        Assert.Equal(2, client.Generic(data, out dataOut));
        Assert.Equal(data, (object[])dataOut);
        Assert.Equal(0, client.Procesar(data, out dataOut, out error));
        Assert.Equal(data, (object[])dataOut);
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void SessionAndProgramCallsReachTheServer()
    {
        Connect("ana");
        var lines = ServerLines(() =>
        {
            client.AsignaEmpresa(new object[] { "EMP1" });
            client.ActualizarSalidas("PRG1");
        });
        // Each host line is the operation, the session's quoted user, then every sent value, with
        // strings quoted and arrays in brackets.
        Assert.Contains("AsignaEmpresa user=\"ana\" [\"EMP1\"]", lines);
        Assert.Contains("ActualizarSalidas user=\"ana\" \"PRG1\"", lines);

        client.BuscarPathProgramaArreglo(new object[] { "PRG1", "PRG2" }, "", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "PRG1", "PRG2" }, (object[])dataOut);
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void LostConnectionIsRebuiltWithTheLastLogin()
    {
        Connect("ana");
        int errorCount, recsOut;
        object ownerData = "", parameters = "";
        client.AS_ApplyUpdates(provider, new byte[] { 1 }, -1, out errorCount, ref ownerData);
        RestartHost();

        // This read succeeds only if the client opens a new channel and logs in again as ana,
        // since the new host refuses sessions without a login. recsOut 1 counts the packet that
        // was stored before the restart.
        client.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData);

        Assert.Equal(1, recsOut);
    }

    // The server may have run a call that timed out: updates and SQL are reported, not sent again.
    [Fact]
    public void TimedOutUpdateOrSqlIsReportedAndNotSentAgain()
    {
        Connect("ana");
        int errorCount;
        object ownerData = "";
        RestartHost();
        var lines = ServerLines(() =>
        {
            Assert.Throws<COMException>(() => client.AS_ApplyUpdates(provider, new byte[] { 1 }, -1, out errorCount, ref ownerData));
            RestartHost();
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "update" }, out dataOut, out error));
        });

        // Neither name appears in the captured lines, so the failed calls were not repeated on a
        // rebuilt channel.
        Assert.DoesNotContain("AS_ApplyUpdates", lines);
        Assert.DoesNotContain("EjecutarSQL", lines);
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
    }

    [Fact]
    public void ServerFaultComesBackAsComError()
    {
        client.Set_Appserver(server, Service);

        // Without a login the host throws a FaultException, which the test expects as a
        // COMException carrying the host's message.
        var ex = Assert.Throws<COMException>(() => client.AS_GetProviderNames());

        Assert.Contains("has not logged in", ex.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Connect("ana");
        client.Dispose();

        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }

    [Fact]
    public void GetRecordsSendsParamsAndCommandTextAsTheContractNeeds()
    {
        Connect("ana");
        int recsOut;
        object ownerData = "", parameters = 5;

        var lines = ServerLines(() => client.AS_GetRecords(provider, 0, out recsOut, 0, null, ref parameters, ref ownerData));
        // The host should see Count 0, Options 0, the null CommandText as an empty string, and
        // Params 5 wrapped in a one-element array. Afterwards the ref parameters should hold an
        // empty string.
        Assert.Contains("AS_GetRecords user=\"ana\" \"" + provider + "\" 0 0 \"\" [5]", lines);
        Assert.Equal("", parameters);

        parameters = DBNull.Value;
        lines = ServerLines(() => client.AS_GetRecords(provider, 0, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Contains("\"\" [\"\"]", lines);
    }

    [Fact]
    public void DataRequestAndGenericSendDBNullAsOneEmptyString()
    {
        Connect("ana");

        var lines = ServerLines(() => client.AS_DataRequest(provider, DBNull.Value));
        Assert.Contains("AS_DataRequest user=\"ana\" \"" + provider + "\" [\"\"]", lines);

        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void LostConnectionFailsGenericAndLoginAndAnswersProcesarWithTheError()
    {
        Connect("ana");
        RestartHost();
        var ex = Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out dataOut));
        // After a lost channel, Generic throws with a fixed inactivity message and ProgramLogin
        // returns 1 with an error. Procesar instead returns 0 with the error filled in.
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);

        Connect("ana");
        RestartHost();
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.NotEmpty(error);

        Connect("ana");
        RestartHost();
        Assert.Equal(0, client.Procesar(new object[] { "a" }, out dataOut, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ReconnectWhoseLoginIsRefusedRaisesTheLoginError()
    {
        Connect("");
        RestartHost();
        int recsOut;
        object ownerData = "", parameters = "";

        // The refused empty user is replayed on reconnect, so the read fails with a message equal
        // to the refusal text that the first login left in error.
        var ex = Assert.Throws<COMException>(() => client.AS_GetRecords(provider, 0, out recsOut, 0, "", ref parameters, ref ownerData));

        Assert.Equal(error, ex.Message);
    }
}
