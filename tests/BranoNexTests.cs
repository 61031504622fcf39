/*
 * Tests BranoNex end to end. Each test writes datos.csv into a temporary folder, runs Convertir,
 * and opens datos.xlsx with EPPlus to read cells of "Sheet 1". The tests cover quoted CSV fields
 * and encoding detection, including a fallback for a file that is not UTF-8. They also check the
 * Archivo line written to FileResult and the error path for a missing source.
 */
using System;
using System.IO;
using System.Text;
using General;
using OfficeOpenXml;
using Xunit;

public class BranoNexTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder.
    /// </summary>
    private readonly string carpeta = Directory.CreateTempSubdirectory().FullName;

    // As ModExcel sets it up: Origen, Destino and the optional Params, then Convert.
    private BranoNex.BranoNex Convertir(string vParams)
    {
        BranoNex.BranoNex vAppEje = new BranoNex.BranoNex();
        vAppEje.Origen = Path.Combine(carpeta, "datos.csv");
        vAppEje.Destino = Path.Combine(carpeta, "datos.xlsx");
        vAppEje.Params = vParams;
        vAppEje.Convert();
        return (vAppEje);
    }

    private string Celda(string pos)
    {
        using (ExcelPackage excel = new ExcelPackage(new FileInfo(Path.Combine(carpeta, "datos.xlsx"))))
        {
            // The cast expects text: the CSV values, such as 9 in C3, stay strings.
            return ((string)excel.Workbook.Worksheets["Sheet 1"].Cells[pos].Value);
        }
    }

    [Fact]
    public void ConvierteCsvEnLibroExcel()
    {
        // Row 2 holds a quoted comma, and the last row has only one field, Fin.
        File.WriteAllText(Path.Combine(carpeta, "datos.csv"), "Nombre,Ciudad,Nota media del curso\n\"Peña, Ana\",Madrid,7\nLuis,Lima,9\nFin\n");
        string resultado = Path.Combine(carpeta, "resultado.txt");

        BranoNex.BranoNex vAppEje = Convertir("FileResult=" + resultado);

        Assert.Equal("", vAppEje.GetErrorText());
        // On success, FileResult gets exactly one line: Archivo: followed by the destination path.
        Assert.Equal("Archivo: " + vAppEje.Destino + Environment.NewLine, File.ReadAllText(resultado));
        Assert.Equal("Nombre", Celda("A1"));
        Assert.Equal("Peña, Ana", Celda("A2"));
        // C3 is 9 from Luis,Lima,9. "Peña, Ana" stayed one field, so the columns of row 2 did not
        // shift.
        Assert.Equal("9", Celda("C3"));

        // The short last row still leaves column C in the fitted range.
        using (ExcelPackage excel = new ExcelPackage(new FileInfo(vAppEje.Destino)))
        {
            ExcelWorksheet ws = excel.Workbook.Worksheets["Sheet 1"];
            Assert.NotEqual(ws.DefaultColWidth, ws.Column(3).Width);
        }
    }

    [Fact]
    public void LeeCamposEntreComillas()
    {
        string ruta = Path.Combine(carpeta, "datos.csv");
        // Trace: a; then "b, c" keeps its comma; then "d ""e""" becomes d "e"; the trailing comma
        // adds an empty fourth field.
        File.WriteAllText(ruta, "a,\"b, c\",\"d \"\"e\"\"\",\nx\n");

        using (CsvFileReader csv = new CsvFileReader(ruta, Encoding.UTF8))
        {
            CsvRow fila = new CsvRow();
            Assert.True(csv.ReadRow(fila));
            Assert.Equal(new[] { "a", "b, c", "d \"e\"", "" }, fila);
            Assert.True(csv.ReadRow(fila));
            Assert.Equal(new[] { "x" }, fila);
            Assert.False(csv.ReadRow(fila));
        }
    }

    [Fact]
    public void DetectaCodificacionYRecurreA1250()
    {
        string ruta = Path.Combine(carpeta, "datos.csv");
        File.WriteAllText(ruta, "Košice", Encoding.BigEndianUnicode);
        // BigEndianUnicode writes its byte order mark first, which the preamble check matches.
        Assert.Equal(Encoding.BigEndianUnicode, TextEncoding.DetectEncoding(ruta));
        // Without an encoding argument, WriteAllText writes UTF-8 with no byte order mark.
        // Detection therefore succeeds through the strict decode.
        File.WriteAllText(ruta, "Košice");
        Assert.Equal(Encoding.UTF8, TextEncoding.DetectEncoding(ruta));

        // "Košice,Jiří" in code page 1250, without a byte order mark.
        File.WriteAllBytes(ruta, new byte[] { 0x4B, 0x6F, 0x9A, 0x69, 0x63, 0x65, 0x2C, 0x4A, 0x69, 0xF8, 0xED });
        // These bytes are not valid UTF-8 and carry no byte order mark, so detection gives null.
        Assert.Null(TextEncoding.DetectEncoding(ruta));
        // Null Params makes ApplyParams return at once. The accented letters survive only through
        // the code page 1250 fallback.
        Convertir(null);
        Assert.Equal("Košice", Celda("A1"));
        Assert.Equal("Jiří", Celda("B1"));
    }

    [Fact]
    public void FicheroInexistenteDejaElErrorEnElResultado()
    {
        string resultado = Path.Combine(carpeta, "resultado.txt");

        // Otro names no field, so it is skipped and FileResult is still applied.
        BranoNex.BranoNex vAppEje = Convertir("Otro=1;FileResult=" + resultado);

        Assert.Equal("No existe el fichero " + vAppEje.Origen, vAppEje.GetErrorText());
        // The error reaches the file through ProcError, which shows FileResult was set before the
        // missing source was reported.
        Assert.Equal(vAppEje.GetErrorText() + Environment.NewLine, File.ReadAllText(resultado));
        // A missing source leaves no workbook behind.
        Assert.False(File.Exists(vAppEje.Destino));
    }
}
