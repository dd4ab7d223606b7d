// Part of the SQL Server stand-in (a host program that cannot run here, replaced for this project).
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn.Engine;

namespace SqlServerStandIn.Tds;

/// <summary>Accepts TDS clients on an address and port and serves each connection on a thread of its own.</summary>
public sealed class TdsListener(ISqlEngine engine, IPAddress address, int port)
{
    readonly TcpListener listener = new(address, port);
    int connections;

    /// <summary>Starts listening; returns the address and port listened on (the port chosen when 0 was given).</summary>
    public IPEndPoint Start()
    {
        listener.Start();
        return (IPEndPoint)listener.LocalEndpoint;
    }

    /// <summary>Accepts connections for as long as the program runs.</summary>
    public void Run()
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            var connection = new Connection(engine, client, Interlocked.Increment(ref connections));
            new Thread(connection.Serve) { IsBackground = true }.Start();
        }
    }
}
