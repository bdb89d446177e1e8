using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmPcodoBD.Tests
{
    /// <summary>
    /// One stand-in application server for all the tests, on a loopback port of their own.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const int Port = 18095;
        public readonly StringWriter Log = new StringWriter();
        public ServiceHost Host;

        public ServerFixture()
        {
            // KNmPcodoWCF.Log is static, so every later call in the process writes here;
            // Synchronized guards against service calls writing from several threads at once.
            KNmPcodoWCF.Log = TextWriter.Synchronized(Log);
            Host = KNmPcodoWCF.Open("localhost", Port);
        }

        public int Count(string line)
        {
            // TrimEnd strips the "\r" that WriteLine leaves on Windows before the exact
            // comparison. The log keeps growing across all tests, so asserted lines must be unique
            // to one test, e.g. "ProgramLogin rosa" rather than ana's.
            return Log.ToString().Split('\n').Count(l => l.TrimEnd() == line);
        }

        public void Restart()
        {
            // Abort drops open connections without waiting, so any client channel to the old host
            // is left unusable; the new host reuses the same port.
            Host.Abort();
            Host = KNmPcodoWCF.Open("localhost", Port);
        }

        public void Dispose()
        {
            Host.Abort();
        }
    }

    public class KNmPcodoTests : IClassFixture<ServerFixture>, IDisposable
    {
        readonly ServerFixture server;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own client and
        /// session.
        /// </summary>
        readonly KNmPcodo client = new KNmPcodo();
        object data, owner;
        string error;
        int count;

        public KNmPcodoTests(ServerFixture server)
        {
            this.server = server;
            client.Set_Appserver("localhost", ServerFixture.Port.ToString());
            // Every test starts logged in as "ana"; a nonzero result fails the test before its
            // body runs.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
        }

        public void Dispose()
        {
            client.Dispose();
        }

        [Fact]
        public void SetAppserverOpensTheChannelToHostAndPort()
        {
            using (var other = new KNmPcodo())
            {
                // The lambda covers both calls, so the assertion passes whether Set_Appserver or
                // the first call fails against the closed port 1.
                Assert.ThrowsAny<Exception>(() => { other.Set_Appserver("localhost", "1"); other.BuscarFechaServidor(); });
                other.Set_Appserver("localhost", ServerFixture.Port.ToString());
                Assert.Equal(1, other.GenerarRMT(new object[] { "R1" }));
            }
            // Reads the private field "com" by reflection; renaming that field breaks this test.
            // It checks that calling Set_Appserver again closes the previous channel.
            var previous = (ICommunicationObject)typeof(KNmPcodo).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            client.Set_Appserver("localhost", ServerFixture.Port.ToString());
            Assert.Equal(CommunicationState.Closed, previous.State);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersResult()
        {
            Assert.Equal(0, client.ProgramLogin(new object[] { "luis", "clave" }, out data, out error));
            Assert.Equal(new object[] { "luis" }, data);
            Assert.Equal(1, client.ProgramLogin(new object[] { "luis", "" }, out data, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }

        [Fact]
        public void ReadsProviderData()
        {
            client.AS_ApplyUpdates("Leer", "Ana", 0, out count, ref owner);
            client.AS_ApplyUpdates("Leer", "Luis", 0, out count, ref owner);
            object parameters = new object[] { "a", "b" };
            // Records come back joined by ";" in the order they were added: Ana, then Luis.
            Assert.Equal("Ana;Luis", client.AS_GetRecords("Leer", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(2, count);
            // The test expects the by-ref Params to come back as "", whatever was sent.
            Assert.Equal("", parameters);
            // The null CommandText prints as nothing, leaving two spaces between "Leer" and
            // "{a,b}".
            Assert.Equal(1, server.Count("AS_GetRecords Leer  {a,b}"));
            Assert.Equal(2, client.AS_GetParams("Leer", ref owner));
            Assert.Contains("Leer", ((string)client.AS_GetProviderNames()).Split(','));
            // Row 1 is zero-based, so it selects the second record, "Luis".
            Assert.Equal("Luis", client.AS_RowRequest("Leer", 1, 0, ref owner));
            Assert.Equal("x,y", client.AS_DataRequest("Leer", new object[] { "x", "y" }));
        }

        [Fact]
        public void WritesProviderData()
        {
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Escribir", "Ana", 0, out count, ref owner));
            Assert.Equal(0, count);
            object parameters = 7;
            client.AS_Execute("Escribir", "DELETE FROM t", ref parameters, ref owner);
            Assert.Equal(1, server.Count("AS_Execute Escribir DELETE FROM t 7"));
        }

        [Fact]
        public void GenericReturnsTheServicesResult()
        {
            Assert.Equal(2, client.Generic(new object[] { 1, 2 }, out data));
            Assert.Equal(new object[] { 2, 1 }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersClock()
        {
            // Client and server share a clock here, so one minute either side is enough slack.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            client.ActualizarSalidas("P07");
            Assert.Equal(1, server.Count("ActualizarSalidas P07"));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsThePaths()
        {
            client.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-v", "A", "ana", out data);
            Assert.Equal(new object[] { "A/ana/P01 -v", "A/ana/P02 -v" }, data);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersResult()
        {
            Assert.Equal(2, client.GenerarRMT(new object[] { "R1", "R2" }));
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            client.AsignaEmpresa(new object[] { "E07", "Empresa siete" });
            Assert.Equal(1, server.Count("AsignaEmpresa E07"));
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersResult()
        {
            Assert.Equal(2, client.EjecutarSQL(new object[] { "SELECT ?, ?", 1, 2 }, out data, out error));
            Assert.Equal(new object[] { 1, 2 }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ReconnectsAndReplaysTheLoginAfterTheConnectionIsLost()
        {
            // Logging in as "rosa" makes replays countable apart from ana's constructor login; the
            // count is 1 after this call.
            client.ProgramLogin(new object[] { "rosa", "clave" }, out data, out error);
            server.Restart();
            object parameters = "";
            // After the restart this call is expected to reconnect and replay rosa's login,
            // raising the count to 2.
            client.AS_GetRecords("Volver", -1, out count, 0, "", ref parameters, ref owner);
            Assert.Equal(2, server.Count("ProgramLogin rosa"));
            server.Restart();
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT ?", 1 }, out data, out error));
            Assert.Equal(3, server.Count("ProgramLogin rosa"));
            server.Restart();
            // After the third restart AS_Execute is expected to throw with no replay, so the count
            // stays 3.
            Assert.Throws<COMException>(() => client.AS_Execute("Volver", "DELETE FROM t", ref parameters, ref owner));
            Assert.Equal(3, server.Count("ProgramLogin rosa"));
        }

        [Fact]
        public void NullAndScalarInputs()
        {
            object parameters = 5;
            // A scalar 5 reaches the server as {5}, and DBNull.Value below reaches it as an empty
            // array {}. Either way the test expects Params to come back as "".
            client.AS_GetRecords("Escalar", -1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            client.AS_GetRecords("Escalar", -1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(1, server.Count("AS_GetRecords Escalar  {5}"));
            Assert.Equal(1, server.Count("AS_GetRecords Escalar  {}"));
            // Unlike AS_GetRecords, Generic, AS_DataRequest and ProgramLogin are expected to
            // reject a scalar with a COMException. DBNull.Value passed to Generic arrives as one
            // element, giving 1 and {""}.
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
            Assert.Equal("", client.AS_DataRequest("Escalar", DBNull.Value));
            Assert.Throws<COMException>(() => client.Generic(5, out data));
            Assert.Throws<COMException>(() => client.AS_DataRequest("Escalar", 5));
            Assert.Throws<COMException>(() => client.ProgramLogin(5, out data, out error));
        }

        [Fact]
        public void FailuresBecomeCOMExceptions()
        {
            // The FaultException text from the server's empty-SQL check becomes the COMException
            // message.
            Assert.Equal("Texto SQL vacío", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "" }, out data, out error)).Message);
            server.Restart();
            // Here the call after a restart is expected to fail with the inactivity message rather
            // than reconnect.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out data)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            client.Dispose();
            // The constructor's Dispose runs again after this test, so a second Dispose on the
            // client must not throw.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { 1 })).Message);
        }
    }
}
