// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
// It stands in for the SQL Server that holds the collection service's repository: it speaks TDS
// (Tds/) as far as the service's System.Data.SqlClient needs, and runs the T-SQL it receives with
// the engine (Engine/) on SQLite, one database file per database in the data folder.
using System.Net;
using SqlServerStandIn.Engine;
using SqlServerStandIn.Tds;

string data = null, login = null, password = null, address = "127.0.0.1";
int port = 1433;
for (int i = 0; i < args.Length; i++)
{
    string key = args[i], value = i + 1 < args.Length ? args[++i] : null;
    bool ok = key switch
    {
        "--data" => (data = value) != null,
        "--login" => (login = value) != null,
        "--password" => (password = value) != null,
        "--port" => int.TryParse(value, out port) && port is >= 0 and <= 65535,
        "--address" => IPAddress.TryParse(value, out _) && (address = value) != null,
        _ => false,
    };
    if (!ok) return Usage();
}
if (data == null || login == null || password == null) return Usage();

var server = new Server(data, login, password);
var listener = new TdsListener(server, IPAddress.Parse(address), port);
var endPoint = listener.Start();
Console.WriteLine($"SQL Server stand-in listening on {endPoint.Address}:{endPoint.Port}, data in {server.DataFolder}");
listener.Run();
return 0;

static int Usage()
{
    Console.Error.WriteLine("usage: SqlServer --data <folder> --login <user> --password <password> [--port 1433] [--address 127.0.0.1]");
    return 2;
}
