// Does a COM client program's part: creates KGnGusuaBD.KGnGusua, logs in and runs a few calls.
// Arguments: host port user password.
namespace Example
{
    using System;
    using KGnGusuaBD;

    public static class Example
    {
        public static int Main(string[] args)
        {
            using (KGnGusua gusua = new KGnGusua())
            {
                gusua.Set_Appserver(args[0], args[1]);
                object loginOut;
                string loginError;
                int login = gusua.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out loginError);
                Console.WriteLine("ProgramLogin: " + login);
                if (login != 0)
                {
                    Console.WriteLine(loginError);
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + gusua.BuscarFechaServidor());

                int errorCount, recsOut;
                // The empty string goes in as OwnerData. Both calls below pass it by ref, so
                // either one may replace it.
                object ownerData = "";
                // DBNull.Value is passed as the parameters. The tests expect a value like this to
                // reach the server as an array holding one empty string.
                object parametros = DBNull.Value;
                // MaxErrors of -1 is passed as is. Only ErrorCount is printed; the call's return
                // value is discarded.
                gusua.AS_ApplyUpdates("Clientes", "<DATAPACKET><ROW ID=\"1\" NOMBRE=\"Ana\"/></DATAPACKET>", -1, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errorCount);
                // Count -1, Options 0 and a null CommandText are passed. The tests expect the null
                // to reach the server as an empty string.
                object datos = gusua.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + datos);

                object sqlOut;
                string sqlError;
                int sql = gusua.EjecutarSQL(new object[] { "SELECT NOMBRE FROM CLIENTES" }, out sqlOut, out sqlError);
                // Casting to object[] relies on EjecutarSQL filling sqlOut with an array.
                Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(" | ", (object[])sqlOut) + " " + sqlError);
            }
            // Returning 0 marks a run that got past the login. Only a failed login returns 1.
            return 0;
        }
    }
}
