/*
 * Converts a delimited text file at Origen into an Excel workbook with one sheet, saved at
 * Destino. Convert resolves both paths, applies parameters and checks that the source exists.
 * ReadCsv then fills Items with one string array per row, and GenExcel writes those arrays into
 * cells. Items is shared state, so GenExcel depends on a prior successful ReadCsv. Errors go
 * through ProcError, and its return value becomes the failing method's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using General;
using OfficeOpenXml;

namespace BranoNex
{
    public class BranoNex : AppBase
    {
        public string Origen;
        public string Destino;

        /// <summary>
        /// One entry per source row, in file order; rows may differ in length.
        /// </summary>
        private List<string[]> Items;

        public bool Convert()
        {
            Origen = GetFullPath(Origen);
            Destino = GetFullPath(Destino);

            bool success = true;

            ApplyParams();

            if (!File.Exists(Origen))
            {
                success = ProcError("No existe el fichero " + Origen, null);
            }
            else if (success = ReadCsv())
            {
                success = GenExcel();

                // A result note naming the destination is written only when FileResult is set.
                if (FileResult != null)
                {
                    CreateResult("Archivo: " + Destino);
                }
            }

            return (success);
        }

        public bool ReadCsv()
        {
            bool success = true;

            try
            {
                Items = new List<string[]>();

                // Detection is tried first; the fixed code page is used only when it returns null.
                Encoding encoding = TextEncoding.DetectEncoding(Origen);
                if (encoding == null)
                {
                    encoding = Encoding.GetEncoding(1250);
                }

                CsvFileReader csv = new CsvFileReader(Origen, encoding);
                CsvRow r;
                using (csv)
                {
                    r = new CsvRow();

                    // The same CsvRow instance is filled on each call, and ToArray copies its
                    // current values into Items.
                    while (csv.ReadRow(r))
                    {
                        try
                        {
                            Items.Add(r.ToArray());
                        }
                        catch (Exception ex)
                        {
                            success = ProcError("No se puede cargar el fichero csv " + Origen, ex);
                            // Reading stops at the first row that fails; rows already added stay
                            // in Items.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                success = ProcError("No se ha podido generar el fichero: " + Destino, ex);
            }


            return (success);
        }

        public bool GenExcel()
        {
            // The result stays false unless every cell is written and the column fit completes.
            var success = false;

            using (ExcelPackage excel = new ExcelPackage())
            {
                //Resumen
                try
                {
                    excel.Workbook.Properties.Author = "Contoso Software";
                    excel.Workbook.Properties.Title = "PowerGest Gestión Integrada";
                    excel.Workbook.Properties.Subject = "Exportacion de datos";
                    excel.Workbook.Properties.Created = DateTime.Now;

                    var ws = excel.Workbook.Worksheets.Add("Sheet 1");

                    int worksheetrow = 0;
                    string target = "A1";
                    string target2 = "A1";
                    int columnas = 0;
                    foreach (string[] items in Items)
                    {
                        // Rows are 1-based, so the counter is incremented before use and the first
                        // item lands in row 1.
                        worksheetrow++;
                        for (int i = 0; i < items.Length; i++)
                        {
                            // GetAddress turns row and column into A1 form; row 2, column 3 gives
                            // C2.
                            string pos = ExcelCellBase.GetAddress(worksheetrow, i + 1);
                            // columnas tracks the widest row seen so far, so target2 ends at the
                            // bottom-right corner.
                            columnas = Math.Max(columnas, i + 1);
                            target2 = ExcelCellBase.GetAddress(worksheetrow, columnas);
                            ws.Cells[pos].Value = items[i];

                        }
                    }

                    // Fits the columns from A1 to the last row and the widest row written; two rows
                    // of three values and a last row of one give A1:C3.
                    ws.Cells[target + ":" + target2].AutoFitColumns();

                    success = true;
                }
                catch (Exception ex)
                {
                    success = ProcError("No se pueden generar datos excel", ex);
                }

                //Save your file

                try
                {
                    // The save runs whether or not the cells were filled, and a save error
                    // replaces the result with ProcError's.
                    FileInfo fi = new FileInfo(Destino);
                    excel.SaveAs(fi);
                }
                catch (Exception ex)
                {
                    success = ProcError("No se pueden salvar el fichero excel: " + Destino, ex);
                }


            }

            return (success);
        }
    }
}
