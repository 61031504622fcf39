/*
 * Downloads a module installer for a given version, saves it to the user's Downloads folder and
 * launches it. InstallModule builds the request from baseUrl, mode, token and the version, then
 * posts the version as a form field. On success it takes the file name from the response headers,
 * writes the file and starts it. HTTP errors and exceptions are logged through Logger and are
 * neither returned nor thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace InstaladorFact
{
    internal static class Installer
    {
        /// <summary>
        /// When the INSTALADOR_URL environment variable is set, it replaces the default endpoint;
        /// it is read once, when the class is first used.
        /// </summary>
        private static readonly string baseUrl = Environment.GetEnvironmentVariable("INSTALADOR_URL") ?? "https://updates.example/app/vers.php";
        private const string mode = "2";
        private const string token = "YOUR_TOKEN_HERE";

        public static async Task InstallModule(string vers)
        {
            // The version is sent twice, in the query string here and in the form body below.
            string downloadUrl = $"{baseUrl}?mode={mode}&token={token}&vers={vers}";
            var rutaDestino = String.Empty;

            Logger.Log("Carga del modulo: " + vers);

            using (HttpClient client = new HttpClient())
            {

                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("vers", vers)
                });

                try
                {
                    // -----------------------------------------------
                    // Prueba de POST y recepción
                    // -----------------------------------------------
                    HttpResponseMessage response = await client.PostAsync(downloadUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        // Obtener nombre desde el header
                        string fileName = "instalador.exe";
                        // The name falls back to instalador.exe when the response has no
                        // Content-Disposition header or its file name is blank.
                        if (response.Content.Headers.ContentDisposition != null)
                        {
                            // Desde el header, solo el nombre
                            string headerName = response.Content.Headers.ContentDisposition.FileName?.Trim('"');
                            if (!string.IsNullOrWhiteSpace(headerName))
                            {
                                // Keeping only the last path segment stops a header name such as
                                // ..\x\setup.exe from leaving Downloads; it becomes setup.exe.
                                headerName = Path.GetFileName(headerName);
                                if (!string.IsNullOrWhiteSpace(headerName) && headerName != "." && headerName != "..")
                                {
                                    fileName = headerName;
                                }
                            }
                        }

                        // Carpeta de descargas
                        string downloadsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                        rutaDestino = Path.Combine(downloadsPath, fileName);

                        // Guardar archivo
                        byte[] fileContent = await response.Content.ReadAsByteArrayAsync();
                        // Any existing file with the same name is overwritten.
                        File.WriteAllBytes(rutaDestino, fileContent);

                        Logger.Log("Descarga completada: " + rutaDestino);

                        // With shell execution the system opens the file according to its type,
                        // and the method does not wait for it to finish.
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = rutaDestino,
                            UseShellExecute = true
                        });

                    }
                    else
                    {
                        // On a non-success status nothing is saved or started; the body is only
                        // logged.
                        string errorContent = await response.Content.ReadAsStringAsync();
                        Logger.Log($"Error HTTP {response.StatusCode}: {errorContent}");
                    }

                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the caller sees the task complete
                    // normally.
                    Logger.Log("Error al descargar modulo: " + ex.Message);
                }
            }
        }

    }
}
