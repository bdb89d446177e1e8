// Stand-in for the application server, which can't be had here: a WCF ServiceHost of IKNmPcodoWCF
// on net.tcp that answers each call from what it was sent and writes one line per call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPcodoBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF hands a FaultException's message on only with the exception detail.
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KNmPcodoWCF : IKNmPcodoWCF
    {
        /// <summary>
        /// Where each call is written: the console, unless the host sets another writer.
        /// </summary>
        public static TextWriter Log = Console.Out;
        /// <summary>
        /// Deltas stored by AS_ApplyUpdates, by provider, shared by all sessions. Mono's WCF ignores
        /// the known types of synchronous operations, so arrays can't pass where the contract says
        /// object: every such value here is a plain one.
        /// </summary>
        static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();

        static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "localhost";
            int port = args.Length > 1 ? int.Parse(args[1]) : 8095;
            Log.WriteLine("Listening on " + Open(host, port).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string host, int port)
        {
            var server = new ServiceHost(typeof(KNmPcodoWCF));
            server.AddServiceEndpoint(typeof(IKNmPcodoWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + port + "/" + nameof(IKNmPcodoWCF));
            server.Open();
            return server;
        }

        static void Say(string operation, params object[] values)
        {
            Log.WriteLine(operation + " " + string.Join(" ", values.Select(Text)));
        }

        static string Text(object value)
        {
            return value is object[] array ? "{" + string.Join(",", array.Select(Text)) + "}" : Convert.ToString(value);
        }

        static string At(object[] array, int index)
        {
            return array != null && array.Length > index ? Convert.ToString(array[index]) : "";
        }

        static string Required(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
                throw new FaultException(name + " vacío");
            return value;
        }

        static object[] Records(string provider)
        {
            lock (Providers)
                return Providers.TryGetValue(provider, out List<object> records) ? records.ToArray() : new object[0];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = At(pDataIN, 0);
            Say("ProgramLogin", user);
            pDataOUT = new object[] { user };
            pStError = user == "" || At(pDataIN, 1) == "" ? "Usuario o clave vacíos" : "";
            return pStError == "" ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Say("AS_ApplyUpdates", Required(ProviderName, "Proveedor"), Delta);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    Providers[ProviderName] = new List<object>();
                Providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Say("AS_GetRecords", ProviderName, CommandText, Params);
            object[] records = Records(ProviderName);
            RecsOut = records.Length;
            return string.Join(";", records);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Say("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Say("AS_GetProviderNames");
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Say("AS_GetParams", ProviderName);
            return Records(ProviderName).Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Say("AS_RowRequest", ProviderName, Row);
            return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Say("AS_Execute", ProviderName, Required(CommandText, "Texto SQL"), Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Say("Generic", (object)pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Say("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Say("ActualizarSalidas", Required(pStCodProg, "Código de programa"));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Say("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + program + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Say("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Say("AsignaEmpresa", Required(At(pDataIN, 0), "Empresa"));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Say("EjecutarSQL", (object)pDataIN);
            Required(At(pDataIN, 0), "Texto SQL");
            pDataOUT = pDataIN.Skip(1).ToArray();
            pStError = "";
            return pDataOUT.Length;
        }
    }
}
