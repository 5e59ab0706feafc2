using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace FireFormCode;

/// <summary>
/// Prints filled PDFs on pre-printed stock: each page's content is moved by an offset and resized
/// by a size offset, both in points, then sent to the default printer with the system's lp.
/// </summary>
public class Render {
  private readonly List<string> _paths;
  private readonly PointF _offset;
  private readonly SizeF _sizeOffset;

  /// <summary>
  /// Takes the PDFs as Generate.SaveToFiles gives them; they are removed once printed.
  /// </summary>
  public Render(List<string> paths, PointF offset, SizeF sizeOffset) {
    _paths = paths;
    _offset = offset;
    _sizeOffset = sizeOffset;
  }// end Render()


  /// <summary>
  /// Sends each file as one print job, in order. An lp that fails throws with what it printed.
  /// </summary>
  public void PrintPdf() {
    try {
      foreach(var path in _paths) {
        var shifted = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
        try {
          Shift(path, shifted);
          SendToPrinter(shifted);
        }
        finally {
          File.Delete(shifted);
        }// end try
      }// end foreach()
    }
    finally {
      foreach(var path in _paths) {
        File.Delete(path);
      }// end foreach()
    }// end try
  }// end PrintPdf()


  /// <summary>
  /// Draws every page of the source, moved and resized, on a page of the same size.
  /// </summary>
  private void Shift(string source, string destination) {
    var document = new PdfDocument();
    Generate.SetPrintableOptions(document);
    using(var form = XPdfForm.FromFile(source)) {
      for(int pageNo = 1; pageNo <= form.PageCount; ++pageNo) {
        form.PageNumber = pageNo;
        var page = document.AddPage();
        page.Width = XUnit.FromPoint(form.PointWidth);
        page.Height = XUnit.FromPoint(form.PointHeight);
        using(var graphics = XGraphics.FromPdfPage(page)) {
          graphics.DrawImage(form, _offset.X, _offset.Y, form.PointWidth + _sizeOffset.Width, form.PointHeight + _sizeOffset.Height);
        }// end using()
      }// end for()
    }// end using()
    document.Save(destination);
  }// end Shift()


  private static void SendToPrinter(string path) {
    var start = new ProcessStartInfo("lp", new[] { path }) { RedirectStandardOutput = true, RedirectStandardError = true };
    using(var process = Process.Start(start)) {
      var output = process.StandardOutput.ReadToEndAsync();
      var error = process.StandardError.ReadToEnd();
      process.WaitForExit();
      if(process.ExitCode != 0) {
        throw new Exception($"lp failed ({process.ExitCode}): {error}{output.Result}".Trim());
      }// end if()
    }// end using()
  }// end SendToPrinter()
}//end class
