/*
 * Each test gets a fresh instance, which finds a free loopback port, hosts the AppServer service
 * on it and clears the server's shared call log. A test points a fresh KGnGusua at that port, logs
 * in, then calls it as a COM client would. It then checks either what KGnGusua hands back or the
 * lines the server wrote to Calls for what actually went over the wire. RestartServer aborts the
 * host and reopens it on the same port, so the client's address stays valid while its session is
 * lost.
 */
namespace KGnGusuaBD.Tests
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Xunit;
    using Server = AppServer.AppServer;

    /// <summary>
    /// Each test drives KGnGusua as a COM client does, against the app server stand-in hosted here
    /// on a free loopback port.
    /// </summary>
    public class KGnGusuaTests : IDisposable
    {
        /// <summary>
        /// Fixed once per instance so that RestartServer can reopen the host where the client
        /// already points.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly KGnGusua gusua = new KGnGusua();

        public KGnGusuaTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped right away so the
            // host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Server.Start(port);
            // Calls is static and outlives each test, so it is emptied here. The lock is the same
            // one the server takes when adding lines.
            lock (Server.Calls) Server.Calls.Clear();
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of waiting for open sessions to close.
            host.Abort();
        }

        private string[] Calls()
        {
            // The copy is taken under the lock, so assertions never read the list while the server
            // is adding to it.
            lock (Server.Calls) return Server.Calls.ToArray();
        }

        private void RestartServer()
        {
            host.Abort();
            // The new host keeps none of the old per-session state, such as the logged-in user.
            host = Server.Start(port);
        }

        private int Login(string user, out object dataOut, out string error)
        {
            // The client is pointed at the test host before every login. The password is always
            // "secreto".
            gusua.Set_Appserver("127.0.0.1", port.ToString());
            return gusua.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            // The server echoes the login name back in the output array.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // An empty user name makes the server refuse the login with result 1 and that message.
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
        }

        [Fact]
        public void AppliesUpdatesAndGetsThemBack()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = "", parametros = new object[] { "p" };
            gusua.AS_ApplyUpdates("Clientes", "<DATAPACKET/>", -1, out errorCount, ref ownerData);
            // The server stores the delta under the provider name and returns it here, so RecsOut
            // becomes 1.
            Assert.Equal("<DATAPACKET/>", gusua.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void GetsProviderNamesAndParams()
        {
            Login();
            int errorCount;
            object ownerData = "";
            gusua.AS_ApplyUpdates("Proveedores", "<DATAPACKET/>", -1, out errorCount, ref ownerData);
            // Contains is used rather than Equal because the server's provider table is static and
            // may still hold names stored by other tests.
            Assert.Contains("Proveedores", ((string)gusua.AS_GetProviderNames()).Split(','));
            Assert.Equal("Params:Proveedores", gusua.AS_GetParams("Proveedores", ref ownerData));
        }

        [Fact]
        public void SendsDataAndRowRequests()
        {
            Login();
            object ownerData = "";
            // The server joins the array's items with commas, so { "a", "b" } gives "a,b".
            Assert.Equal("a,b", gusua.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            Assert.Equal("fila", gusua.AS_RowRequest("Clientes", "fila", 1, ref ownerData));
        }

        [Fact]
        public void Executes()
        {
            Login();
            object parametros = "", ownerData = "";
            gusua.AS_Execute("Clientes", "BORRAR", ref parametros, ref ownerData);
            // The server writes the command text into OwnerData. This checks that KGnGusua copies
            // the ref value back to the caller.
            Assert.Equal("BORRAR", ownerData);
        }

        [Fact]
        public void RunsGeneric()
        {
            Login();
            object dataOut;
            // The server returns the array's length and echoes the array itself.
            Assert.Equal(2, gusua.Generic(new object[] { "x", 7 }, out dataOut));
            Assert.Equal(new object[] { "x", 7 }, (object[])dataOut);
        }

        [Fact]
        public void GetsTheServerDate()
        {
            Login();
            // The server runs on this machine, so its clock should lie within a minute of the
            // local one.
            Assert.InRange(gusua.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void UpdatesOutputs()
        {
            Login();
            gusua.ActualizarSalidas("NM001");
            // The log line is the call's only visible effect. Strings appear there in quotes.
            Assert.Contains("ActualizarSalidas \"NM001\"", Calls());
        }

        [Fact]
        public void FindsProgramPaths()
        {
            Login();
            object dataOut;
            gusua.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "x=1", "A", "ana", out dataOut);
            // The server builds type/user/program?params for each program, for example "A" + "/" +
            // "ana" + "/" + "NM001" + "?" + "x=1".
            Assert.Equal(new object[] { "A/ana/NM001?x=1", "A/ana/NM002?x=1" }, (object[])dataOut);
        }

        [Fact]
        public void GeneratesRmt()
        {
            Login();
            Assert.Equal(3, gusua.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AssignsTheCompanyAndRunsSql()
        {
            Login();
            gusua.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, gusua.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // The server answers with the statement, the session's user and the company set just
            // before, which shows that both calls share one session.
            Assert.Equal(new object[] { "SELECT 1", "ana", "EMP01" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void DisposeClosesTheSession()
        {
            Login();
            gusua.Dispose();
            // After Dispose, a call is expected to fail as a COMException whose message begins
            // with the inner exception's type name.
            COMException ex = Assert.Throws<COMException>(() => gusua.BuscarFechaServidor());
            Assert.StartsWith("System.ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void TurnsComInputsIntoWhatTheContractTakes()
        {
            Login();
            int recsOut;
            object ownerData = "", parametros = DBNull.Value, dataOut;
            // DBNull.Value is expected to reach the server as {""}, and the null CommandText as
            // "". Afterwards the ref parameter reads "".
            gusua.AS_GetRecords("Vacio", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Assert.Equal("", parametros);
            parametros = 5;
            // A single non-array value such as 5 is expected to be wrapped as {5}.
            gusua.AS_GetRecords("Vacio", -1, out recsOut, 0, "SQL", ref parametros, ref ownerData);
            Assert.Equal("", parametros);
            int errorCount;
            // The server returns null here, and KGnGusua is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, gusua.AS_ApplyUpdates("Vacio2", "d", -1, out errorCount, ref ownerData));
            gusua.AS_DataRequest("Vacio", DBNull.Value);
            gusua.Generic(DBNull.Value, out dataOut);
            // Skip(1) drops the login line, leaving only the calls made by this test.
            Assert.Equal(new[]
            {
                "AS_GetRecords \"Vacio\" -1 0 \"\" {\"\"} \"\"",
                "AS_GetRecords \"Vacio\" -1 0 \"SQL\" {5} \"\"",
                "AS_ApplyUpdates \"Vacio2\" \"d\" -1 \"\"",
                "AS_DataRequest \"Vacio\" {\"\"}",
                "Generic {\"\"}",
            }, Calls().Skip(1));
        }

        [Fact]
        public void ReportsNonArraysWhereArraysAreDue()
        {
            Login();
            object dataOut;
            // AS_DataRequest and Generic are expected to throw the cast error directly, while
            // BuscarPathProgramaArreglo wraps it in a COMException.
            Assert.Throws<InvalidCastException>(() => gusua.AS_DataRequest("Clientes", "a"));
            Assert.Throws<InvalidCastException>(() => gusua.Generic("a", out dataOut));
            COMException ex = Assert.Throws<COMException>(() => gusua.BuscarPathProgramaArreglo("NM001", "", "A", "ana", out dataOut));
            Assert.StartsWith("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void ReportsErrorsAsComExceptions()
        {
            // With no Set_Appserver call yet, the call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => gusua.BuscarFechaServidor());

            gusua.Set_Appserver("127.0.0.1", port.ToString());
            COMException ex = Assert.Throws<COMException>(() => gusua.GenerarRMT(new object[] { 1 }));
            // The server refuses calls from a session that has not logged in. Its fault text is
            // expected to come through unchanged as the COMException message.
            Assert.Equal("GenerarRMT: la sesión no ha ingresado con ProgramLogin", ex.Message);
        }

        [Fact]
        public void ReconnectsAndLogsInAgainWhenTheServerRestarts()
        {
            Login();
            RestartServer();
            int recsOut;
            object parametros = "", ownerData = "", dataOut;
            gusua.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            // After the restart, KGnGusua is expected to log in again with the stored credentials
            // and then repeat the read. The first Skip(1) line is the original login.
            Assert.Equal(new[] { "ProgramLogin {\"ana\", \"secreto\"}", "AS_GetRecords \"Clientes\" -1 0 \"\" {\"\"} \"\"" }, Calls().Skip(1));

            // An update that timed out may have run on the server already, so it is reported and
            // not sent again.
            RestartServer();
            int errorCount;
            // Unlike the read above, the update is expected to surface as a timeout and not be
            // retried.
            COMException ex = Assert.Throws<COMException>(() => gusua.AS_ApplyUpdates("Clientes", "<DATAPACKET/>", -1, out errorCount, ref ownerData));
            Assert.StartsWith("System.TimeoutException", ex.Message);
            // A fresh login gives a live session, so that the next restart again breaks a working
            // connection.
            Login();
            RestartServer();
            string error;
            Assert.Throws<COMException>(() => gusua.EjecutarSQL(new object[] { "UPDATE CLIENTES SET NOMBRE = 'Ana'" }, out dataOut, out error));
            // Neither the update nor the SQL statement may have reached the restarted server.
            Assert.DoesNotContain(Calls(), call => call.StartsWith("AS_ApplyUpdates") || call.StartsWith("EjecutarSQL"));

            Login();
            RestartServer();
            // AS_Execute is expected to fail in the same way instead of being sent again.
            Assert.Throws<COMException>(() => gusua.AS_Execute("Clientes", "BORRAR", ref parametros, ref ownerData));
        }

        [Fact]
        public void LoginReturnsTheErrorWhenTheServerIsGone()
        {
            // Under Mono, a server stopped before any call has gone through the channel leaves the
            // accepted socket open, and the login then hangs; so one login goes through first.
            Login();
            host.Abort();
            object dataOut;
            string error;
            // With the host gone, ProgramLogin is expected to report the problem through its
            // outputs instead of throwing: it returns 0, dataOut is the number 0 and the error
            // text is filled in.
            Assert.Equal(0, gusua.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
