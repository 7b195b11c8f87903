/*
 * Tests KBeDespb end to end against the stub application server that ServidorPrueba runs, logged
 * in as ana / secreto. Most tests share the class fixture's single server process, whose static
 * provider store keeps data from one test visible to the others. Tests that stop, restart or pause
 * a server start their own ServidorPrueba, so the shared one keeps running. The assertions fix how
 * replies come back: server faults and broken connections arrive as COMException, and null and
 * DBNull values change form on the way.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace KBeDespbBD.Tests
{
    public class KBeDespbTests : IClassFixture<ServidorPrueba>
    {
        private readonly ServidorPrueba servidor;

        public KBeDespbTests(ServidorPrueba servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Opens a client on the given port and fails the test at once unless the login returns 0.
        /// </summary>
        static KBeDespb Conectar(int puerto)
        {
            KBeDespb kbe = new KBeDespb();
            kbe.Set_Appserver("127.0.0.1", puerto.ToString());
            object salida;
            string error;
            Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            return kbe;
        }

        [Fact]
        public void Login()
        {
            KBeDespb kbe = new KBeDespb();
            kbe.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            object salida;
            string error;
            Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);
            Assert.Equal(1, kbe.ProgramLogin(new object[] { "ana", "mala" }, out salida, out error));
            Assert.Contains("rechazado", error);

            // Nothing was started on this new port, yet the test expects ProgramLogin to return 0
            // and put 0 in salida, so the failure shows only in a non-empty error.
            kbe.Set_Appserver("127.0.0.1", ServidorPrueba.PuertoLibre().ToString());
            Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana", "secreto" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DatosDeProveedor()
        {
            KBeDespb kbe = Conectar(servidor.Puerto);
            int errores;
            object owner = null;
            // The server stores the Delta under clientes and returns null, which the test expects
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, kbe.AS_ApplyUpdates("clientes", new object[] { "a", 1 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);

            int registros;
            object parametros = DBNull.Value;
            // Reads back the Delta stored above with RecsOut 1, and the server sets OwnerData to
            // the provider name; parametros goes out as DBNull.Value, which the server leaves
            // alone, and is expected back as an empty string.
            Assert.Equal(new object[] { "a", 1 }, kbe.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("clientes", owner);
            Assert.Equal("", parametros);
            // The name stays in the server's process-wide store, so any later session lists it
            // too.
            Assert.Contains("clientes", (object[])kbe.AS_GetProviderNames());

            object enviados = new object[] { "x", 2 };
            kbe.AS_Execute("clientes", "select 1", ref enviados, ref owner);
            Assert.Equal(new object[] { "x", 2 }, kbe.AS_GetParams("clientes", ref owner));
            // The server echoes Data, so DBNull.Value is expected to reach it as a one-element
            // array holding an empty string.
            Assert.Equal(new object[] { "" }, kbe.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal("fila", kbe.AS_RowRequest("clientes", "fila", 0, ref owner));
        }

        [Fact]
        public void LlamadasDeServicio()
        {
            KBeDespb kbe = Conectar(servidor.Puerto);
            object salida;
            string error;
            // The same conversion applies here: the server gets {""} and echoes it, so the
            // returned length is 1.
            Assert.Equal(1, kbe.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            // Each of these calls echoes its input array and returns its length, for example 2 for
            // { "select", 1 }.
            Assert.Equal(2, kbe.EjecutarSQL(new object[] { "select", 1 }, out salida, out error));
            Assert.Equal(new object[] { "select", 1 }, salida);
            Assert.Equal(1, kbe.Generar(new object[] { "g" }, out salida, out error));
            Assert.Equal(new object[] { "g" }, salida);
            Assert.Equal(1, kbe.Progreso(new object[] { "p" }, out salida, out error));
            Assert.Equal(new object[] { "p" }, salida);
            Assert.Equal("", error);
            Assert.Equal(3, kbe.GenerarRMT(new object[] { 1, 2, 3 }));
            kbe.BuscarPathProgramaArreglo(new object[] { "prog" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "prog" }, salida);
            kbe.AsignaEmpresa(new object[] { "empresa" });
            kbe.ActualizarSalidas("P01");
            // The server answers with its own clock, so the test allows a minute either way.
            Assert.InRange(kbe.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Reconexion()
        {
            using (ServidorPrueba propio = new ServidorPrueba())
            {
                KBeDespb kbe = Conectar(propio.Puerto);
                propio.Detener();
                propio.Iniciar();
                object salida;
                string error;
                // The restarted process gives every session a new instance that refuses calls
                // before login, so this call succeeds only if the client opens a new session and
                // logs in again.
                Assert.Equal(1, kbe.EjecutarSQL(new object[] { "select" }, out salida, out error));
                Assert.Equal(new object[] { "select" }, salida);

                propio.Detener();
                propio.Iniciar();
                // After a second restart, the test expects a failure with the timeout message
                // instead of another reconnect.
                COMException ex = Assert.Throws<COMException>(() => kbe.Generic(new object[] { "g" }, out salida));
                Assert.Contains("El tiempo de inactividad", ex.Message);
            }
        }

        [Fact]
        public void TiempoAgotadoSinRepetirEscrituras()
        {
            using (ServidorPrueba propio = new ServidorPrueba())
            {
                KBeDespb actualizar = Conectar(propio.Puerto);
                KBeDespb sql = Conectar(propio.Puerto);
                propio.Pausar();
                // Both calls wait out the binding's one-minute send timeout, side by side.
                Task<COMException> actualizacion = Task.Run(() =>
                {
                    int errores;
                    object owner = null;
                    return Assert.Throws<COMException>(() => actualizar.AS_ApplyUpdates("clientes", new object[] { "a" }, 0, out errores, ref owner));
                });
                object salida;
                string error;
                Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "insert" }, out salida, out error)).Message);
                // Result blocks until the task ends, so both timeouts are checked before the using
                // block kills the paused server.
                Assert.Contains("El tiempo de inactividad", actualizacion.Result.Message);
            }
        }

        [Fact]
        public void Errores()
        {
            KBeDespb kbe = new KBeDespb();
            kbe.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            object salida;
            string error;
            // Without a login, the server's FaultException text is expected inside the
            // COMException message.
            Assert.Contains("Sesion sin login", Assert.Throws<COMException>(() => kbe.GenerarRMT(new object[] { 1 })).Message);
            // A string passed where an array goes is expected to fail with an
            // InvalidCastException, reported the same way.
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => kbe.Generar("texto", out salida, out error)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            KBeDespb kbe = Conectar(servidor.Puerto);
            kbe.Dispose();
            Assert.Throws<COMException>(() => kbe.BuscarFechaServidor());
        }
    }
}
