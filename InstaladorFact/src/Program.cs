/*
 * Entry point that echoes its arguments and installs the version named by the first one.
 */
using System;
using System.Threading.Tasks;

class Program
{
    static async Task Main(string[] args)
    {
        if (args.Length == 0)
        {
            Logger.Log("Se requiere versión como parámetro");
            return;
        }

        foreach (var arg in args)
        {
            Console.WriteLine(arg);
        }

        // Only the first argument is used; the others are just printed.
        await InstaladorFact.Installer.InstallModule(args[0]);
    }
}
