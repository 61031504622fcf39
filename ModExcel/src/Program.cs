/*
 * Command-line entry point that passes a source, a destination and an optional parameter string to
 * a BranoNex converter, runs it and prints its error text.
 */
using BranoNex;
using System;

namespace ModExcel
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Write("Uso: AppExcel Origen Destino [params]");
                return;
            }
            string vOrigen = args[0];
            string vDestino = args[1];
            // The third argument is optional; when absent, Params is set to null.
            string vParams = args.Length > 2 ? args[2] : null;

            BranoNex.BranoNex vAppEje = new BranoNex.BranoNex();
            vAppEje.Origen = vOrigen;
            vAppEje.Destino = vDestino;
            vAppEje.Params = vParams;

            bool vExito = vAppEje.Convert();
            Console.WriteLine(vAppEje.GetErrorText());
            // Pauses for a key only when conversion failed and no FileResult was produced.
            if (!vExito && vAppEje.FileResult == null)
            {
                Console.ReadKey();
            }


        }
    }
}
