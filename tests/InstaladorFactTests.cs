/*
 * Runs InstaladorFact as a separate process. The constructor picks a free port, builds HOME with
 * an empty Downloads folder and srv/1.0/setup-1.0.exe, clears Setup.Log, and starts UpdateServer.
 * Iniciar launches each dll through dotnet with the shared environment, and Dispose kills the
 * server. The tests expect the installer to fetch the version from INSTALADOR_URL, save it under
 * Downloads, log to Setup.Log and pass the file to xdg-open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Runs the built InstaladorFact against the stand-in update server on a free loopback port, with HOME in a
// temporary folder and stubs/ first on PATH.
public class InstaladorFactTests : IDisposable
{
    private readonly string home = Directory.CreateTempSubdirectory().FullName;
    private readonly string log = Path.Combine(AppContext.BaseDirectory, "Setup.Log");
    private readonly int puerto;
    private readonly Process servidor;

    public InstaladorFactTests()
    {
        // Port 0 lets the system choose a free port. The listener is stopped at once so that the
        // server can bind that port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();

        Directory.CreateDirectory(Path.Combine(home, "Downloads"));
        Directory.CreateDirectory(Path.Combine(home, "srv", "1.0"));
        // These are arbitrary bytes, compared byte for byte with the download.
        File.WriteAllBytes(Path.Combine(home, "srv", "1.0", "setup-1.0.exe"), new byte[] { 77, 90, 0, 1, 255 });
        // Setup.Log sits in the shared test output folder rather than HOME, so it is cleared for
        // each test. File.Delete does nothing if the file is absent.
        File.Delete(log);

        servidor = Iniciar("UpdateServer.dll", Path.Combine(home, "srv"), puerto.ToString());
        // Waits for the Escuchando line, which the server prints after listener.Start. Requests
        // therefore never arrive before the server listens.
        servidor.StandardOutput.ReadLine();
    }

    private Process Iniciar(string dll, params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true };
        // The dll goes in front of the arguments, giving dotnet <dll> <args>.
        info.ArgumentList.Insert(0, Path.Combine(AppContext.BaseDirectory, dll));
        info.Environment["HOME"] = home;
        // The path four levels above the output folder reaches stubs/. Putting it first lets its
        // commands take precedence.
        info.Environment["PATH"] = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs")) + ":" + Environment.GetEnvironmentVariable("PATH");
        info.Environment["INSTALADOR_URL"] = "http://127.0.0.1:" + puerto + "/app/vers.php";
        return (Process.Start(info));
    }

    private string Instalar(string vers)
    {
        Process instalador = Iniciar("InstaladorFact.dll", vers);
        // Reading all output before WaitForExit keeps a full pipe from blocking the child.
        string salida = instalador.StandardOutput.ReadToEnd();
        instalador.WaitForExit();
        return (salida);
    }

    public void Dispose()
    {
        // Only the server needs killing, because Instalar waits for each installer to exit.
        servidor.Kill();
    }

    [Fact]
    public void DescargaYArrancaElInstalador()
    {
        string ruta = Path.Combine(home, "Downloads", "setup-1.0.exe");

        string salida = Instalar("1.0");

        Assert.Equal(new byte[] { 77, 90, 0, 1, 255 }, File.ReadAllBytes(ruta));
        Assert.Contains("xdg-open: " + ruta, salida);
        Assert.Contains("Descarga completada: " + ruta, File.ReadAllText(log));
        Assert.DoesNotContain("Error", File.ReadAllText(log));
    }

    [Fact]
    public void VersionQueFaltaNoGuardaNada()
    {
        Instalar("9.9");

        // The message is the 404 body from the server.
        Assert.Contains("Error HTTP NotFound: No existe la version 9.9", File.ReadAllText(log));
        // Downloads was created empty, so any file here would come from the failed download.
        Assert.Empty(Directory.GetFiles(Path.Combine(home, "Downloads")));
    }
}
