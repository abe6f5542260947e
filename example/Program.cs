/*
 * Runs one KNmBelravik session against a running server, with the first two arguments naming the
 * server and service and the third giving the login user. Each later call prints its result: it
 * stores one row for provider Clientes, reads that provider back, and echoes a two-item array
 * through Generic.
 */
using System;
using System.Text;
using KNmBelravikBD;

// Does a COM client's part: Example SERVER SERVICE USER, such as Example 127.0.0.1:8734 KNmBelravikWCF ana
class Program
{
    static void Main(string[] args)
    {
        using (var server = new KNmBelravik())
        {
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " error: " + error);

            int errorCount;
            // The tests expect parameters given as DBNull.Value to reach the server as an array
            // holding one empty string.
            object ownerData = "", parameters = DBNull.Value;
            server.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("1;Ana;Bogota\n"), -1, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");

            int recsOut;
            var records = (byte[])server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.Write("AS_GetRecords: " + recsOut + " packets\n" + Encoding.UTF8.GetString(records));

            int count = server.Generic(new object[] { "a", 2 }, out dataOut);
            Console.WriteLine("Generic: " + count + " items back: " + string.Join(", ", (object[])dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
    }
}
