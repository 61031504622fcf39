using System;
using System.IO;
using System.Text;

namespace General
{
    public static class TextEncoding
    {
        // Code page 1250, the fallback of the callers, exists on .NET only once the provider is registered.
        static TextEncoding()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        // The encoding from the byte order mark; without one, UTF-8 when every byte is valid UTF-8, else null.
        public static Encoding DetectEncoding(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);

            foreach (Encoding encoding in new[] { Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode })
            {
                if (bytes.AsSpan().StartsWith(encoding.GetPreamble()))
                {
                    return (encoding);
                }
            }

            try
            {
                new UTF8Encoding(false, true).GetString(bytes);
                return (Encoding.UTF8);
            }
            catch (DecoderFallbackException)
            {
                return (null);
            }
        }
    }
}
