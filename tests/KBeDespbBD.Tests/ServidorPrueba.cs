/*
 * Runs the stub application server as a mono child process on a free loopback port and blocks
 * until it reports that it is listening. The same object can then kill that process, restart it on
 * the same port or freeze it, which lets the tests break and restore connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KBeDespbBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server of stubs/AppServer under mono on a loopback port,
    /// with the login ana / secreto, until it is stopped.
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        public readonly int Puerto;
        private Process proceso;

        public ServidorPrueba()
        {
            Puerto = PuertoLibre();
            Iniciar();
        }

        /// <summary>
        /// Binding port 0 makes the system choose an unused port, and the listener is stopped so
        /// the server can bind that port.
        /// </summary>
        public static int PuertoLibre()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return puerto;
        }

        public void Iniciar()
        {
            string carpeta = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(carpeta, "stubs")))
            {
                // TrimEnd is needed because GetDirectoryName on a path that ends in a slash
                // returns the same folder, and the loop would never climb.
                carpeta = Path.GetDirectoryName(carpeta.TrimEnd('/'));
            }
            string exe = Path.Combine(carpeta, "stubs/AppServer/bin/Debug/net48/AppServer.exe");
            ProcessStartInfo inicio = new ProcessStartInfo("mono", exe + " " + Puerto + " ana secreto");
            inicio.RedirectStandardOutput = true;
            ManualResetEventSlim escuchando = new ManualResetEventSlim();
            proceso = Process.Start(inicio);
            // The handler is attached before BeginOutputReadLine starts reading, so the line
            // printed once the host is open cannot be missed.
            proceso.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Escuchando")) escuchando.Set(); };
            proceso.BeginOutputReadLine();
            Assert.True(escuchando.Wait(TimeSpan.FromSeconds(30)), "the stand-in server did not start");
        }

        public void Detener()
        {
            proceso.Kill();
            // Waiting for the exit frees the port before Iniciar binds it again.
            proceso.WaitForExit();
        }

        /// <summary>
        /// Stops the process without ending it, so calls that reach it get no answer.
        /// </summary>
        public void Pausar()
        {
            // WaitForExit waits for the kill command, not for the frozen server.
            Process.Start("kill", "-STOP " + proceso.Id).WaitForExit();
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
