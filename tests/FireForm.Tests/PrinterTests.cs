/*
 * Sends forms to the system's default printer through Print_5181_1098T_2026_FrVwng.Print and
 * checks where words land on the pages that come out. PrintAndCollect prints, waits for the new
 * PDFs in the output folder, and turns each one into pdftotext -bbox markup. WordPosition takes a
 * word's top-left corner from that markup, so that two prints can be compared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using FireFormInterfaces;
using FireFormPDF.Forms2026;
using Xunit;

namespace FireForm.Tests
{
    /// <summary>
    /// Prints on the printer's stand-in, the cups-pdf queue that stubs/printer.sh makes the default:
    /// each job comes out as a PDF in ~/PDF.
    /// </summary>
    public class PrinterTests
    {
        private static readonly string OutputFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        /// <summary>
        /// Prints and waits, at most a minute, for the jobs' PDFs; returns the text of each with the
        /// position of every word.
        /// </summary>
        private static List<string> PrintAndCollect(List<object> forms, PointF offset, int jobs, PrintParameters.PrintTypeEnum type = PrintParameters.PrintTypeEnum.Flattened)
        {
            Directory.CreateDirectory(OutputFolder);
            // Files already there before printing are remembered, so only this call's jobs are
            // counted.
            var before = new HashSet<string>(Directory.GetFiles(OutputFolder));
            new Print_5181_1098T_2026_FrVwng().Print(forms, new PrintParameters { PrePrintedOffset = offset, PrintType = type });

            var deadline = DateTime.UtcNow.AddSeconds(60);
            List<string> printed;
            // Polls every 250 ms until the expected number of new files appears or 60 seconds
            // pass; the assert then fails on a short count.
            while ((printed = Directory.GetFiles(OutputFolder).Where(f => !before.Contains(f)).ToList()).Count < jobs && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(250);
            }
            Assert.Equal(jobs, printed.Count);
            // A file can be listed before it is fully written, so the method waits briefly before
            // reading it.
            Thread.Sleep(500);
            return printed.Select(path => PdfReading.PdfToText("-bbox", path)).ToList();
        }

        private static PointF WordPosition(IEnumerable<string> pages, string word)
        {
            // Uses the first page whose markup has the word, and First throws if no page does. The
            // xMin and yMin captures are the word's left and top edges.
            var match = pages.Select(p => Regex.Match(p, $"<word xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\"[^>]*>{word}</word>")).First(m => m.Success);
            // The coordinates are written with a dot, so they are parsed with the invariant
            // culture.
            return new PointF(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void PrintedFormsLandMovedByTheOffset()
        {
            var forms = new List<object> { SampleForms.Filled(1), SampleForms.Filled(2) };
            ((FireFormData.Forms2026._1098_T)forms[1]).STUDENTS_Name1_ = "Second";

            var plain = PrintAndCollect(forms, PointF.Empty, 2);
            // The second run shifts by 36 across and 18 down and uses the interactive type, so the
            // shift must hold across print types. Two forms must give two output files in each
            // run.
            var moved = PrintAndCollect(forms, new PointF(36, 18), 2, PrintParameters.PrintTypeEnum.Interactive);

            Assert.Contains(moved, page => page.Contains(">Ann</word>"));
            Assert.Contains(moved, page => page.Contains(">Second</word>"));
            var from = WordPosition(plain, "Second");
            var to = WordPosition(moved, "Second");
            // pdftotext measures y from the top, so the Y offset of 18 must raise yMin by 18; each
            // difference must be within one unit of the offset.
            Assert.Equal(36, to.X - from.X, 1.0);
            Assert.Equal(18, to.Y - from.Y, 1.0);
        }

        [Fact]
        public void NoFormToPrintThrows()
        {
            // A list holding only a number has no form to print.
            var error = Assert.Throws<Exception>(() => new Print_5181_1098T_2026_FrVwng().Print(new List<object> { 42 }, new PrintParameters()));
            Assert.Equal("No printable forms found", error.Message);
        }
    }
}
