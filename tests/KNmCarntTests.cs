using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmCarntBD.Tests
{
    /// <summary>
    /// Calls KNmCarnt as a COM client does, against the stand-in application server hosted in this
    /// process on a free loopback port (a new host for each test).
    /// </summary>
    public class KNmCarntTests : IDisposable
    {
        /// <summary>
        /// The "host:port" address is fixed for the whole test, so Reiniciar reopens the host where
        /// the KNmCarnt instance already points.
        /// </summary>
        readonly string servidor;
        ServiceHost host;
        /// <summary>
        /// These are shared targets for out and ref arguments; Conectar overwrites datos and error
        /// with the login's result.
        /// </summary>
        object datos, owner = null;
        string error;
        int cuenta;

        public KNmCarntTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the host
            // can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            servidor = "127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.Program.Abrir(servidor, "AppServer");
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for open sessions.
            host.Abort();
        }

        KNmCarnt Conectar()
        {
            KNmCarnt carnt = new KNmCarnt();
            carnt.Set_Appserver(servidor, "AppServer");
            Assert.Equal(0, carnt.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return carnt;
        }

        void Reiniciar()
        {
            // Per-session server instances, and the login each holds, are lost; the static
            // providers and processes stay.
            host.Close();
            host = AppServer.Program.Abrir(servidor, "AppServer");
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            KNmCarnt carnt = Conectar();
            Assert.Equal("ana", ((object[])datos)[0]);
            // An empty user is refused with code 1 and the server's message, not with an
            // exception.
            Assert.Equal(1, carnt.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("ProgramLogin: falta el usuario", error);
        }

        [Fact]
        public void AS_ApplyUpdates_Y_AS_GetRecords()
        {
            KNmCarnt carnt = Conectar();
            string marca = Guid.NewGuid().ToString();
            object parametros = new object[] { "p" };
            Assert.Equal(DBNull.Value, carnt.AS_ApplyUpdates("Clientes", marca + "1\n" + marca + "2", 0, out cuenta, ref owner));
            Assert.Equal(0, cuenta);
            Assert.Equal(1, carnt.AS_ApplyUpdates("Clientes", marca + "3\n ", 0, out cuenta, ref owner));
            Assert.Equal(1, cuenta);
            // Three stored records contain marca, and Count 2 keeps the first two in insertion
            // order.
            Assert.Equal(marca + "1\n" + marca + "2", carnt.AS_GetRecords("Clientes", 2, out cuenta, 0, marca, ref parametros, ref owner));
            Assert.Equal(2, cuenta);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_GetRecords_ConParamsDBNullOEscalarYCommandTextNulo()
        {
            KNmCarnt carnt = Conectar();
            carnt.AS_ApplyUpdates("Empleados", "registro", 0, out cuenta, ref owner);
            foreach (object valor in new object[] { DBNull.Value, 5 })
            {
                object parametros = valor;
                carnt.AS_GetRecords("Empleados", -1, out cuenta, 0, null, ref parametros, ref owner);
                Assert.Equal(carnt.AS_GetParams("Empleados", ref owner), cuenta);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_GetProviderNames_GetParams_RowRequest_DataRequest_Execute()
        {
            KNmCarnt carnt = Conectar();
            string marca = Guid.NewGuid().ToString();
            Assert.Equal("Clientes,Empleados", carnt.AS_GetProviderNames());
            carnt.AS_ApplyUpdates("Empleados", marca, 0, out cuenta, ref owner);
            int total = (int)carnt.AS_GetParams("Empleados", ref owner);
            // AS_GetParams gives the record count, so index total - 1 is the record just appended.
            Assert.Equal(marca, carnt.AS_RowRequest("Empleados", total - 1, 0, ref owner));
            Assert.Equal("a,1", carnt.AS_DataRequest("Empleados", new object[] { "a", 1 }));
            Assert.Equal("", carnt.AS_DataRequest("Empleados", DBNull.Value));
            object parametros = null;
            carnt.AS_Execute("Empleados", marca, ref parametros, ref owner);
            // Params receives the number of records equal to CommandText; marca is unique, so
            // exactly one is removed.
            Assert.Equal(1, parametros);
            Assert.Equal(total - 1, carnt.AS_GetParams("Empleados", ref owner));
        }

        [Fact]
        public void Generic_Fecha_Salidas_Empresa_Path_RMT_Y_SQL()
        {
            KNmCarnt carnt = Conectar();
            Assert.Equal(1, carnt.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.Equal(2, carnt.Generic(new object[] { "a", 3 }, out datos));
            Assert.Equal(new object[] { "a", 3 }, datos);
            Assert.InRange(carnt.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            carnt.ActualizarSalidas("NOM001");
            carnt.AsignaEmpresa(new object[] { "E01" });
            carnt.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "A", "ana", out datos);
            // Each program becomes empresa/program.exe, using the empresa set by AsignaEmpresa in
            // this session.
            Assert.Equal(new object[] { "E01/NOM001.exe", "E01/NOM002.exe" }, datos);
            Assert.Equal(3, carnt.GenerarRMT(new object[] { "a", "b", "c" }));
            Assert.Equal(0, carnt.EjecutarSQL(new object[] { "UPDATE T SET A = ? WHERE B = ?", 1, "x" }, out datos, out error));
            Assert.Equal(new object[] { "UPDATE T SET A = ? WHERE B = ?", 2 }, datos);
        }

        [Fact]
        public void Procesar_Y_ProgresoHasta100()
        {
            KNmCarnt carnt = Conectar();
            Assert.Equal(0, carnt.Procesar(new object[] { "RMT" }, out datos, out error));
            object id = ((object[])datos)[0];
            // Each Progreso call adds 25 and is capped at 100, so four calls reach it.
            foreach (int avance in new[] { 25, 50, 75, 100 })
            {
                Assert.Equal(0, carnt.Progreso(new object[] { id }, out datos, out error));
                Assert.Equal(new object[] { id, avance }, datos);
            }
        }

        [Fact]
        public void LosErroresLleganComoCOMException()
        {
            KNmCarnt carnt = new KNmCarnt();
            // Before Set_Appserver there is no server to call, and the call must still fail as a
            // COMException.
            Assert.Throws<COMException>(() => carnt.GenerarRMT(new object[0]));
            carnt.Set_Appserver(servidor, "AppServer");
            // A server fault's text must come through unchanged as the COMException message.
            Assert.Equal("BuscarFechaServidor: la sesión no tiene login", Assert.Throws<COMException>(() => carnt.BuscarFechaServidor()).Message);
            carnt = Conectar();
            Assert.Equal("AS_GetParams: no existe el provider Nada", Assert.Throws<COMException>(() => carnt.AS_GetParams("Nada", ref owner)).Message);
            // The test expects a scalar string as Data to fail with an InvalidCastException named
            // in the message.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => carnt.AS_DataRequest("Clientes", "x")).Message);
        }

        [Fact]
        public void TrasReiniciarElServidor_Reconectan_SinReenviarAS_ApplyUpdatesNiEjecutarSQL()
        {
            KNmCarnt carnt = Conectar();
            string marca = Guid.NewGuid().ToString();
            carnt.Procesar(new object[] { "RMT" }, out datos, out error);
            object id = ((object[])datos)[0], parametros = DBNull.Value;
            Reiniciar();
            Assert.Throws<COMException>(() => carnt.AS_ApplyUpdates("Clientes", marca, 0, out cuenta, ref owner));
            Assert.Equal("", carnt.AS_GetRecords("Clientes", -1, out cuenta, 0, marca, ref parametros, ref owner));
            Reiniciar();
            Assert.Throws<COMException>(() => carnt.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // The failed EjecutarSQL is not repeated, but the next call on the same instance
            // succeeds.
            Assert.Equal(0, carnt.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Reiniciar();
            Assert.Equal(0, carnt.Progreso(new object[] { id }, out datos, out error));
            Assert.Equal(new object[] { id, 25 }, datos);
            Reiniciar();
            Assert.Equal("", carnt.AS_GetRecords("Clientes", 0, out cuenta, 0, "", ref parametros, ref owner));
        }

        [Fact]
        public void TrasCerrarElServidor_AS_ExecuteFallaYProgramLoginDevuelve0()
        {
            KNmCarnt carnt = Conectar();
            object parametros = null;
            Reiniciar();
            Assert.Throws<COMException>(() => carnt.AS_Execute("Clientes", "x", ref parametros, ref owner));
            carnt = Conectar();
            host.Close();
            // With the host closed, ProgramLogin is expected to return 0 with datos 0 and a
            // non-empty error, not to throw.
            Assert.Equal(0, carnt.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEqual("", error);
        }

        [Fact]
        public void Dispose_CierraElCanalVivoYNoFallaConUnoRoto()
        {
            KNmCarnt carnt = Conectar();
            carnt.Dispose();
            // A call after Dispose must fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => carnt.GenerarRMT(new object[0])).Message);
            carnt = Conectar();
            Reiniciar();
            Assert.Throws<COMException>(() => carnt.GenerarRMT(new object[0]));
            // Disposing an instance whose channel broke in the restart must not throw.
            carnt.Dispose();
        }
    }//KNmCarntTests
}//KNmCarntBD.Tests
