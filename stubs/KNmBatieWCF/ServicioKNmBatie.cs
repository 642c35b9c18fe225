// Stand-in for the Kactus application server: hosts IKNmBatieWCF with net.tcp, one instance per
// session, with no database; each answer is computed from the request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmBatieBD.ServiceReference;

namespace KNmBatieWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServicioKNmBatie : IKNmBatieWCF
    {
        // Paquetes MIDAS por proveedor, comunes a todas las sesiones
        private static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();

        private string usuario;
        private object empresa;

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("KNmBatieWCF escuchando en net.tcp://localhost:{0}/KNmBatieWCF; Enter para terminar", puerto);
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKNmBatie));
            host.AddServiceEndpoint(typeof(IKNmBatieWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/KNmBatieWCF");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        private void VerificaIngreso()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesion no ha ingresado: llame primero ProgramLogin");
            }
        }

        #region Funciones MIDAS

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificaIngreso();
            lock (paquetes)
            {
                paquetes[ProviderName] = Delta;
            }
            ErrorCount = 0;
            OwnerData = string.Join(":", ProviderName, OwnerData);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificaIngreso();
            object paquete;
            lock (paquetes)
            {
                paquetes.TryGetValue(ProviderName, out paquete);
            }
            RecsOut = paquete == null ? 0 : 1;
            OwnerData = string.Join(":", ProviderName, CommandText.Trim(), string.Join(",", Params), OwnerData);
            Array.Reverse(Params);
            return paquete ?? new byte[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificaIngreso();
            return string.Join(":", ProviderName, string.Join(",", Data));
        }

        public object AS_GetProviderNames()
        {
            VerificaIngreso();
            lock (paquetes)
            {
                return string.Join(",", paquetes.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificaIngreso();
            OwnerData = string.Join(":", ProviderName, OwnerData);
            return "Params:" + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificaIngreso();
            OwnerData = string.Join(":", ProviderName, OwnerData);
            return string.Join(":", ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificaIngreso();
            Params = string.Join(":", ProviderName, CommandText, Params);
            OwnerData = string.Join(":", ProviderName, OwnerData);
        }

        #endregion

        #region Funciones del nuevo protocolo

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificaIngreso();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificaIngreso();
            Console.WriteLine("{0} ActualizarSalidas {1}", usuario, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificaIngreso();
            pDataOUT = pArrPrograma.Select(codigo => (object)(pStParams + "/" + codigo)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificaIngreso();
            Console.WriteLine("{0} GenerarRMT {1}", usuario, string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificaIngreso();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificaIngreso();
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }

        #endregion
    }
}
