// Uses KBeDespb as a client program does: dotnet run --project examples/Ejemplo -- <host> <port> <user> <password>
using System;
using KBeDespbBD;

namespace Ejemplo
{
    static class Program
    {
        static void Main(string[] args)
        {
            KBeDespb servidor = new KBeDespb();
            servidor.Set_Appserver(args[0], args[1]);
            object datosLogin;
            string error;
            int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " error: '" + error + "'");
            // ProgramLogin returns 1 when the login is refused, and the program then ends before
            // any of the other calls.
            if (resultado == 1)
            {
                return;
            }
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            object salida;
            int cantidad = servidor.Generic(new object[] { "hola", 42 }, out salida);
            // Generic returns a count and hands an array back through salida, which is cast to
            // object[] to print its items.
            Console.WriteLine("Generic: " + cantidad + " -> " + string.Join(", ", (object[])salida));
            Console.WriteLine("AS_GetProviderNames: " + string.Join(", ", (object[])servidor.AS_GetProviderNames()));
            servidor.Dispose();
        }
    }
}
