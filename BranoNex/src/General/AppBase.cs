/*
 * Holds the settings and error record for a conversion app. ApplyParams copies Nombre=Valor
 * settings from Params into public fields by reflection, FileResult among them. ProcError keeps
 * each error in memory and, if FileResult is already set, also appends it to that file.
 * ApplyParams must run before any error for that error to reach the file. GetErrorText joins the
 * stored errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace General
{
    public class AppBase
    {
        public string Params;
        public string FileResult;

        private List<string> Errores = new List<string>();

        public string GetFullPath(string path)
        {
            return (Path.GetFullPath(path));
        }

        // Params holds Nombre=Valor pairs separated by ';'; each sets the public field of that name.
        public void ApplyParams()
        {
            if (string.IsNullOrEmpty(Params))
            {
                return;
            }

            foreach (string par in Params.Split(';'))
            {
                int pos = par.IndexOf('=');
                // pos > 0 skips pieces with no '=' or an empty name, and an unknown name such as
                // Otro gives null, so that pair is ignored. Only the name is trimmed: "FileResult=
                // r.txt" stores " r.txt".
                FieldInfo campo = pos > 0 ? GetType().GetField(par.Substring(0, pos).Trim(), BindingFlags.Public | BindingFlags.Instance) : null;
                if (campo != null)
                {
                    // GetType() is the runtime type, so subclass fields can be set too. A field
                    // that is not a string makes SetValue throw an ArgumentException.
                    campo.SetValue(this, par.Substring(pos + 1));
                }
            }
        }

        public bool ProcError(string text, Exception ex)
        {
            string linea = ex == null ? text : text + ": " + ex.Message;
            Errores.Add(linea);

            if (FileResult != null)
            {
                CreateResult(linea);
            }

            // The result is always false, so "return ProcError(...)" ends a bool method as failed.
            return (false);
        }

        public void CreateResult(string text)
        {
            // AppendAllText creates the file if it is missing, so results from repeated runs
            // accumulate.
            File.AppendAllText(FileResult, text + Environment.NewLine);
        }

        public string GetErrorText()
        {
            return (string.Join(Environment.NewLine, Errores));
        }
    }
}
