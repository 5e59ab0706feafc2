using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace FireForm.Tests
{
    /// <summary>
    /// Reads back what a print class wrote: page count, form fields by full name, and page text.
    /// </summary>
    public class PdfReading
    {
        public PdfReading(Stream pdf)
        {
            Bytes = ((MemoryStream)pdf).ToArray();
            var document = PdfReader.Open(new MemoryStream(Bytes), PdfDocumentOpenMode.Import);
            PageCount = document.PageCount;
            var acroForm = document.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            var fields = acroForm?.Elements.GetArray("/Fields");
            for (int i = 0; fields != null && i < fields.Elements.Count; i++)
            {
                ReadField(fields.Elements.GetDictionary(i), "");
            }
            Pages = PageText(Bytes);
        }

        public byte[] Bytes { get; }
        public int PageCount { get; }
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        public List<string> Pages { get; }

        private void ReadField(PdfDictionary field, string prefix)
        {
            string name = prefix + field.Elements.GetString("/T");
            var kids = field.Elements.GetArray("/Kids");
            for (int i = 0; kids != null && i < kids.Elements.Count; i++)
            {
                ReadField(kids.Elements.GetDictionary(i), name + ".");
            }
            if (kids == null)
            {
                Fields[name] = field.Elements.GetString("/V");
            }
        }

        /// <summary>
        /// The text of each page, through Debian's pdftotext.
        /// </summary>
        public static List<string> PageText(byte[] pdf)
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, pdf);
            var process = Process.Start(new ProcessStartInfo("pdftotext", new[] { "-layout", path, "-" }) { RedirectStandardOutput = true });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(path);
            return text.Split('\f').Take(text.Split('\f').Length - 1).ToList();
        }
    }
}
