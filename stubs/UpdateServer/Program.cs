// Stand-in for the update server of InstaladorFact: answers a POST to /app/vers.php?vers=<v> on
// http://127.0.0.1:<puerto>/app/ with the one file in <carpeta>/<v>/, else 404. Checks neither mode nor token.
using System;
using System.IO;
using System.Net;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        string prefijo = "http://127.0.0.1:" + args[1] + "/app/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefijo);
        listener.Start();
        Console.WriteLine("Escuchando en " + prefijo);

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string vers = context.Request.QueryString["vers"] ?? "";
            string carpeta = Path.Combine(args[0], vers);
            string[] archivos = vers != "" && Directory.Exists(carpeta) ? Directory.GetFiles(carpeta) : new string[0];
            byte[] body;

            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/app/vers.php" && archivos.Length == 1)
            {
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(archivos[0]) + "\"");
                body = File.ReadAllBytes(archivos[0]);
            }
            else
            {
                context.Response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("No existe la version " + vers);
            }

            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
