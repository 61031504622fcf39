/*
 * Appends timestamped lines to Setup.Log in the application's base directory, opening and closing
 * the file on every call.
 */
using System;
using System.IO;

public static class Logger
{
    private static string logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.Log");

    public static void Log(string message)
    {
        try
        {
            using (StreamWriter writer = new StreamWriter(logFilePath, true))
            {
                writer.WriteLine($"[{DateTime.Now}] {message}");
            }
        }
        catch (Exception ex)
        {
            // A failed write is reported on the console, so logging never throws.
            Console.WriteLine("Error al escribir en el log: " + ex.Message);
        }
    }
}
