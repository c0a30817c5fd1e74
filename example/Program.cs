// Does what a COM client of KNmCarntBD.KNmCarnt does: connects, logs in and runs the calls,
// printing each result. Arguments: server (host:port), service, user, password.
using System;
using System.Runtime.InteropServices;
using KNmCarntBD;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Arrays print as "{a, b}", so a login answer { "ana", id } prints as "{ana, id}"; any
        /// other value goes through Convert.ToString, which gives "" for null.
        /// </summary>
        static string Texto(object valor)
        {
            return (valor is object[]) ? "{" + String.Join(", ", (object[])valor) + "}" : Convert.ToString(valor);
        }

        /// <summary>
        /// Returns 0 when every call went through and 1 when the login is refused or a call raises
        /// a COMException.
        /// </summary>
        static int Main(string[] args)
        {
            KNmCarnt carnt = new KNmCarnt();
            try
            {
                carnt.Set_Appserver(args.Length > 0 ? args[0] : "127.0.0.1:8523", args.Length > 1 ? args[1] : "AppServer");
                // owner is passed by ref to every AS_ call; parametros starts as DBNull.Value,
                // meaning no parameters.
                object dataOut, owner = null, parametros = DBNull.Value;
                string error;
                // The input array is user then password; a nonzero code means the login was
                // refused, and error says why.
                int codigo = carnt.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "" }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + Texto(dataOut));
                if (codigo != 0)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + carnt.BuscarFechaServidor());
                string provider = Convert.ToString(carnt.AS_GetProviderNames());
                Console.WriteLine("AS_GetProviderNames: " + provider);
                // Keeps only the first name of the comma-separated list, e.g. "Clientes" from
                // "Clientes,Empleados".
                provider = provider.Split(',')[0];
                int errores, registros;
                // The delta is newline-separated records; a DBNull result means no record failed.
                object resultado = carnt.AS_ApplyUpdates(provider, "registro 1\nregistro 2", 0, out errores, ref owner);
                Console.WriteLine("AS_ApplyUpdates: " + (resultado is DBNull ? "Null" : Texto(resultado)) + ", errores " + errores);
                // Count -1 asks for every record whose text contains "registro".
                resultado = carnt.AS_GetRecords(provider, -1, out registros, 0, "registro", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + registros + " registros\n" + resultado);
                codigo = carnt.EjecutarSQL(new object[] { "SELECT NOMBRE FROM CLIENTES WHERE CODIGO = ?", "1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + Texto(dataOut) + " " + error);
                codigo = carnt.Procesar(new object[] { "RMT" }, out dataOut, out error);
                Console.WriteLine("Procesar: " + codigo + " " + Texto(dataOut) + " " + error);
                // dataOut[0] holds the process id that Progreso needs.
                object[] proceso = (object[])dataOut;
                do
                {
                    codigo = carnt.Progreso(new object[] { proceso[0] }, out dataOut, out error);
                    Console.WriteLine("Progreso: " + codigo + " " + Texto(dataOut) + " " + error);
                } while (codigo == 0 && Convert.ToInt32(((object[])dataOut)[1]) < 100);
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Runs on every path, including the early return after a refused login.
                carnt.Dispose();
            }
        }
    }//Program
}//Example
