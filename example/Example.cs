// Drives SapAppServerBridge as a COM client would:
//   mono example/bin/Debug/net48/Example.exe 127.0.0.1:8523 KNmSAPCGWCF <user> <password>
using System;
using System.Linq;
using SapGateway.ComBridge;

public static class Example {

    public static void Main(string[] args) {
        var bridge = new SapAppServerBridge();
        // Must come before any other call; a bridge without an application server raises a
        // COMException.
        bridge.Set_Appserver(args[0], args[1]);
        object login;
        string error;
        int code = bridge.ProgramLogin(new object[] { args[2], args[3], "01" }, out login, out error);
        // 0 is the bridge's code for a lost login call and 1 a refused login; an accepted login
        // returns the number of login items, here 3.
        if (code == 0 || code == 1) {
            Console.WriteLine("Login failed: " + error);
            return;
        }
        Console.WriteLine("ProgramLogin: " + Show(login));

        object ownerData = "owner";
        object param = new object[] { "A", "B", "C" };
        int count;
        // The bridge leaves an empty string in param after the call, so this prints Params ''.
        Console.WriteLine("AS_GetRecords: " + Show(bridge.AS_GetRecords("Customers", -1, out count, 0, "SELECT * FROM KUNNR", ref param, ref ownerData)) + ", RecsOut " + count + ", Params '" + param + "'");
        object result = bridge.AS_ApplyUpdates("Customers", new byte[] { 1, 2, 3 }, 0, out count, ref ownerData);
        // A null result comes back as DBNull, which Convert.ToString would print as an empty
        // string.
        Console.WriteLine("AS_ApplyUpdates: " + (result is DBNull ? "DBNull" : Show(result)) + ", ErrorCount " + count + ", OwnerData " + Show(ownerData));
        Console.WriteLine("AS_DataRequest: " + Show(bridge.AS_DataRequest("Orders", new object[] { "x", 2, "z" })));
        Console.WriteLine("AS_RowRequest: " + Show(bridge.AS_RowRequest("Orders", new byte[] { 9, 8 }, 3, ref ownerData)) + ", OwnerData " + Show(ownerData));
        ownerData = "params-owner";
        Console.WriteLine("AS_GetParams: " + Show(bridge.AS_GetParams("Orders", ref ownerData)));
        param = "P";
        bridge.AS_Execute("Orders", "UPDATE VBAK", ref param, ref ownerData);
        Console.WriteLine("AS_Execute: OwnerData " + Show(ownerData));
        Console.WriteLine("AS_GetProviderNames: " + Show(bridge.AS_GetProviderNames()));

        object output;
        Console.WriteLine("Generic: " + bridge.Generic(new object[] { "g1", "g2" }, out output) + ", " + Show(output));
        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
        bridge.ActualizarSalidas("PRG01");
        Console.WriteLine("ActualizarSalidas: done");
        bridge.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "p=1", "ADM", "jdoe", out output);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Show(output));
        Console.WriteLine("GenerarRMT: " + bridge.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        bridge.AsignaEmpresa(new object[] { "0100", "Company" });
        Console.WriteLine("AsignaEmpresa: done");
        Console.WriteLine("EjecutarSQL: " + bridge.EjecutarSQL(new object[] { "SELECT 1", "p1" }, out output, out error) + ", " + Show(output) + ", error '" + error + "'");
        bridge.Dispose();
    }

    /// <summary>
    /// Nested arrays print item by item and byte arrays as hex, so {9, 8} prints as 09-08; null
    /// prints as an empty string.
    /// </summary>
    private static string Show(object value) {
        var items = value as object[];
        var bytes = value as byte[];
        return items != null ? "[" + string.Join(",", items.Select(Show)) + "]"
            : bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value);
    }
}
