/*
 * Opens a PDF stream in two ways. PdfSharp counts the pages and collects the value of every
 * terminal form field under its dotted full name. A temporary copy run through pdftotext gives
 * each page's text. Tests then check PageCount, Fields and Pages.
 */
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
            // The stream must be a MemoryStream, or the cast throws; ToArray copies all of its
            // bytes whatever the current position.
            var bytes = ((MemoryStream)pdf).ToArray();
            var document = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import);
            PageCount = document.PageCount;
            var acroForm = document.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            var fields = acroForm?.Elements.GetArray("/Fields");
            for (int i = 0; fields != null && i < fields.Elements.Count; i++)
            {
                ReadField(fields.Elements.GetDictionary(i), "");
            }
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            // Each page's text ends with a form feed, so splitting leaves an empty piece after the
            // last page, dropped below: "A\fB\f" splits into A, B and an empty string, and only A
            // and B are kept.
            var pages = PdfToText("-layout", path).Split('\f');
            File.Delete(path);
            Pages = pages.Take(pages.Length - 1).ToList();
        }

        public int PageCount { get; }
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        public List<string> Pages { get; }

        private void ReadField(PdfDictionary field, string prefix)
        {
            // Full names join each parent's /T to its kids' names with a dot, so a kid
            // STUDENTS_Name1_#1 under copy1 is read as copy1.STUDENTS_Name1_#1. Only fields
            // without /Kids record a value, and a repeated name keeps the last one.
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
        /// The text of a PDF file through Debian's pdftotext, with the option given; a form feed
        /// ends each page.
        /// </summary>
        public static string PdfToText(string option, string path)
        {
            // The "-" argument sends the text to standard output. Reading all of it before
            // WaitForExit keeps the child process from blocking on a full pipe.
            var process = Process.Start(new ProcessStartInfo("pdftotext", new[] { option, path, "-" }) { RedirectStandardOutput = true });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }
    }
}
