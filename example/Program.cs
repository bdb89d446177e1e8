// The desktop COM client's part: creates KNmPcodo, logs in, calls each member once and prints what came back.
// Arguments: host port user password.
using System;
using System.Linq;
using KNmPcodoBD;

/// <summary>
/// Sample client that runs each server call once against a server given on the command line.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        // The using block disposes the client on every exit path, including the early return after
        // a refused login.
        using (var server = new KNmPcodo())
        {
            // Host, port and user (args[0..2]) are required; the password in args[3] is optional.
            server.Set_Appserver(args[0], args[1]);
            // owner goes by ref through every AS_ call. parameters is reused later, so AS_Execute
            // gets whatever AS_GetRecords left in it.
            object data, owner = null, parameters = DBNull.Value;
            string error;
            int count;
            if (server.ProgramLogin(new object[] { args[2], args.Length > 3 ? args[3] : "" }, out data, out error) != 0)
            {
                Console.WriteLine("ProgramLogin refused: " + error);
                return;
            }
            Console.WriteLine("ProgramLogin: " + Text(data));
            server.AS_ApplyUpdates("Clientes", "Ana", 0, out count, ref owner);
            // The tests expect DBNull.Value here, so this prints "DBNull".
            Console.WriteLine("AS_ApplyUpdates: " + server.AS_ApplyUpdates("Clientes", "Luis", 0, out count, ref owner).GetType().Name + " ErrorCount " + count);
            Console.WriteLine("AS_GetRecords: " + Text(server.AS_GetRecords("Clientes", -1, out count, 0, null, ref parameters, ref owner)) + " RecsOut " + count);
            Console.WriteLine("AS_GetParams: " + Text(server.AS_GetParams("Clientes", ref owner)));
            Console.WriteLine("AS_GetProviderNames: " + Text(server.AS_GetProviderNames()));
            Console.WriteLine("AS_RowRequest: " + Text(server.AS_RowRequest("Clientes", 1, 0, ref owner)));
            Console.WriteLine("AS_DataRequest: " + Text(server.AS_DataRequest("Clientes", new object[] { "a", "b" })));
            server.AS_Execute("Clientes", "DELETE FROM clientes", ref parameters, ref owner);
            Console.WriteLine("AS_Execute: done");
            Console.WriteLine("Generic: " + server.Generic(new object[] { 1, 2 }, out data) + " " + Text(data));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.ActualizarSalidas("P01");
            Console.WriteLine("ActualizarSalidas: done");
            server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-v", "A", args[2], out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Text(data));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "R1", "R2" }));
            server.AsignaEmpresa(new object[] { "E01", "Empresa uno" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "SELECT * FROM t WHERE a = ? AND b = ?", 1, 2 }, out data, out error) + " " + Text(data));
        }
    }

    static string Text(object value)
    {
        // Formats nested object arrays recursively as {a, b}; any other value goes through
        // Convert.ToString, which turns null into "".
        return value is object[] array ? "{" + string.Join(", ", array.Select(Text)) + "}" : Convert.ToString(value);
    }
}
