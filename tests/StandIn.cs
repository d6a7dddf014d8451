/*
 * Starts the stubs program as a child dotnet process on a loopback port with its own copy of the
 * example data file, and lets tests read objects back from that copy. The constructor copies the
 * file, picks a port, starts the process and waits for its first output line; Dispose stops the
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;

/// <summary>
/// Starts the web-services stand-in on a free port of 127.0.0.1 with a copy of its example data file.
/// </summary>
internal class StandIn : IDisposable
{
    public readonly string DataFile = Path.Combine(Path.GetTempPath(), "ws-" + Guid.NewGuid().ToString("N") + ".xml");
    public readonly int Port;
    private readonly Process process;

    public StandIn()
    {
        // Each instance gets a fresh copy, so changes one run makes do not reach the shared
        // example file or other runs.
        File.Copy(Path.GetFullPath(Path.Combine(Workbench.Built("stubs", ""), "../../../example/webservicesdata.xml")), DataFile);
        Port = new StandInPort().Port;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Workbench.Built("stubs", "Stubs.dll"));
        start.ArgumentList.Add(Port.ToString());
        start.ArgumentList.Add(DataFile);
        process = Process.Start(start);
        process.StandardOutput.ReadLine();
    }

    /// <summary>The settings that point the program at this stand-in.</summary>
    public string Settings => "qprwebserviceaddress=\"http://127.0.0.1:" + Port + "/\" username=\"admin\" password=\"secret\"";

    public XElement Object(string id) => XDocument.Load(DataFile).Root.Elements("object").FirstOrDefault(o => (string)o.Attribute("id") == id);

    /// <summary>
    /// Returns the attribute element's text, or null when the object or the attribute is missing.
    /// </summary>
    public string Attribute(string id, string name) => (string)Object(id)?.Elements("attribute").FirstOrDefault(a => (string)a.Attribute("name") == name);

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>A port of 127.0.0.1 that is free now.</summary>
internal class StandInPort
{
    public readonly int Port;

    public StandInPort()
    {
        // Port 0 lets the system assign a free port, which is read back and then released.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
    }
}
