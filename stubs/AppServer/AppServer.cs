// Stand-in for the application server: implements the service contract of KNmCarnt with two
// providers held in memory. Each answer is computed from what the call sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmCarntBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // Shared by all sessions. Every access to them is made under a lock on Providers.
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>
            { { "Clientes", new List<string>() }, { "Empleados", new List<string>() } };
        static readonly Dictionary<int, int> Procesos = new Dictionary<int, int>();

        private string usuario = null;
        private string empresa = "";

        /// <summary>
        /// Logs the call; without a login in this session it is refused with a fault.
        /// </summary>
        private void Sesion(string operacion, object entrada)
        {
            Console.WriteLine(operacion + " " + entrada);
            if (usuario == null)
                throw new FaultException(operacion + ": la sesión no tiene login");
        }

        private List<string> Provider(string operacion, string nombre, object entrada)
        {
            Sesion(operacion, nombre + " " + entrada);
            List<string> registros;
            if (nombre == null || !Providers.TryGetValue(nombre, out registros))
                throw new FaultException(operacion + ": no existe el provider " + nombre);
            return registros;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = (pDataIN != null && pDataIN.Length > 0) ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin " + user);
            if (user == "")
            {
                pDataOUT = new object[0];
                pStError = "ProgramLogin: falta el usuario";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string[] registros = Convert.ToString(Delta).Split('\n');
            lock (Providers)
                Provider("AS_ApplyUpdates", ProviderName, String.Join("|", registros)).AddRange(registros.Where(r => r.Trim() != ""));
            ErrorCount = registros.Count(r => r.Trim() == "");
            return (ErrorCount == 0) ? null : (object)ErrorCount;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> registros;
            lock (Providers)
                registros = Provider("AS_GetRecords", ProviderName, CommandText).Where(r => r.Contains(CommandText)).ToList();
            if (Count >= 0)
                registros = registros.Take(Count).ToList();
            RecsOut = registros.Count;
            return String.Join("\n", registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Providers)
                Provider("AS_DataRequest", ProviderName, Data.Length);
            return String.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion("AS_GetProviderNames", "");
            lock (Providers)
                return String.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers)
                return Provider("AS_GetParams", ProviderName, "").Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Providers)
                return Provider("AS_RowRequest", ProviderName, Row)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
                Params = Provider("AS_Execute", ProviderName, CommandText).RemoveAll(r => r == CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion("ActualizarSalidas", pStCodProg);
            if (String.IsNullOrEmpty(pStCodProg))
                throw new FaultException("ActualizarSalidas: falta el código del programa");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion("BuscarPathProgramaArreglo", String.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion("AsignaEmpresa", pDataIN[0]);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = Convert.ToString(pDataIN[0]);
            Sesion("EjecutarSQL", sql);
            pDataOUT = new object[0];
            pStError = "";
            if (sql == "")
            {
                pStError = "EjecutarSQL: falta el SQL";
                return 1;
            }
            pDataOUT = new object[] { sql, pDataIN.Length - 1 };
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Sesion("Procesar", String.Join(",", pDataIn));
            lock (Providers)
            {
                int id = Procesos.Count + 1;
                Procesos[id] = 0;
                pDataOut = new object[] { id };
            }
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            int id = Convert.ToInt32(pDataIn[0]);
            Sesion("Progreso", id);
            pDataOut = new object[0];
            pStError = "";
            lock (Providers)
            {
                if (!Procesos.ContainsKey(id))
                {
                    pStError = "Progreso: no existe el proceso " + id;
                    return 1;
                }
                Procesos[id] = Math.Min(100, Procesos[id] + 25);
                pDataOut = new object[] { id, Procesos[id] };
            }
            return 0;
        }
    }//AppServerService
}//AppServer
