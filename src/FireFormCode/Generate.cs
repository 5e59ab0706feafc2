using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FireFormPDF;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace FireFormCode;

/// <summary>
/// Fills a PDF template with form data. Each ApplyDataToPage adds a filled copy of the template's
/// pages; Save writes all copies as one PDF and SaveToFiles each copy as a PDF of its own.
/// </summary>
public class Generate {
  private readonly byte[] _template;
  private readonly bool _isDraft;
  private readonly bool _interactive;
  private readonly List<Dictionary<string, string>> _copies = new List<Dictionary<string, string>>();

  /// <summary>
  /// With interactive the fields that Save writes stay fillable and hold the values; without it,
  /// and always in SaveToFiles, the values are drawn on the pages and the fields are removed. A
  /// draft gets DRAFT on every page.
  /// </summary>
  public Generate(Stream template, bool isDraft, bool interactive) {
    if(template == null) {
      throw new ArgumentNullException(nameof(template), "The PDF template was not found");
    }// end if()
    var buffer = new MemoryStream();
    template.CopyTo(buffer);
    _template = buffer.ToArray();
    _isDraft = isDraft;
    _interactive = interactive;
    DejaVuFontResolver.Register();
  }// end Generate()


  /// <summary>
  /// Adds a copy of the template to fill with the data. A field takes the value of the FieldData of
  /// its name; names that no field has are passed over, and a field with no FieldData stays empty.
  /// </summary>
  public void ApplyDataToPage(List<FieldData> data) {
    var values = new Dictionary<string, string>();
    foreach(var fieldData in data) {
      values[fieldData.Name] = Text(fieldData);
    }// end foreach()
    _copies.Add(values);
  }// end ApplyDataToPage()


  /// <summary>
  /// Fills a copy of the template with the values: in the fields when interactive, else drawn on
  /// the pages, whose fields are then removed.
  /// </summary>
  private byte[] Fill(Dictionary<string, string> values, bool interactive) {
    var copy = PdfReader.Open(new MemoryStream(_template), PdfDocumentOpenMode.Modify);
    SetPrintableOptions(copy);
    var font = new XFont(DejaVuFontResolver.FamilyName, 8);
    foreach(var page in copy.Pages) {
      using(var graphics = XGraphics.FromPdfPage(page)) {
        // The mark is opaque and drawn first, under the values: transparency would make the print
        // path turn the page's text into outlines.
        if(_isDraft) {
          graphics.DrawString("DRAFT", new XFont(DejaVuFontResolver.FamilyName, 96), new XSolidBrush(XColor.FromArgb(255, 235, 190, 190)),
            new XRect(0, 0, page.Width.Point, page.Height.Point), XStringFormats.Center);
        }// end if()
        var annotations = page.Elements.GetArray("/Annots");
        for(int i = 0; annotations != null && i < annotations.Elements.Count; i++) {
          var field = annotations.Elements.GetDictionary(i);
          if(field == null || !values.TryGetValue(field.Elements.GetString("/T"), out var text)) {
            continue;
          }// end if()
          if(interactive) {
            field.Elements["/V"] = new PdfString(text, PdfStringEncoding.Unicode);
          }
          else {
            var rect = field.Elements.GetRectangle("/Rect");
            graphics.DrawString(text, font, XBrushes.Black,
              new XRect(rect.X1 + 2, page.Height.Point - rect.Y2, rect.Width - 4, rect.Height), XStringFormats.CenterLeft);
          }// end if()
        }// end for()
        if(!interactive) {
          page.Elements.Remove("/Annots");
        }// end if()
      }// end using()
    }// end foreach()

    if(interactive) {
      copy.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.SetBoolean("/NeedAppearances", true);
    }
    else {
      copy.Internals.Catalog.Elements.Remove("/AcroForm");
    }// end if()
    var output = new MemoryStream();
    copy.Save(output);
    return output.ToArray();
  }// end Fill()


  /// <summary>
  /// Writes all copies, in order, as one PDF. The fields of copy n are gathered under a parent
  /// field named "copyn", so two copies never share a value.
  /// </summary>
  public void Save(string path) {
    var document = new PdfDocument();
    SetPrintableOptions(document);
    var fields = new PdfArray(document);
    for(int copyNo = 1; copyNo <= _copies.Count; ++copyNo) {
      var copy = PdfReader.Open(new MemoryStream(Fill(_copies[copyNo - 1], _interactive)), PdfDocumentOpenMode.Import);
      var parent = new PdfDictionary(document);
      var kids = new PdfArray(document);
      foreach(var page in copy.Pages) {
        var added = document.AddPage(page);
        var annotations = added.Elements.GetArray("/Annots");
        for(int i = 0; annotations != null && i < annotations.Elements.Count; i++) {
          var field = annotations.Elements.GetDictionary(i);
          field.Elements["/P"] = added.Reference;
          field.Elements["/Parent"] = parent.Reference ?? AddObject(document, parent);
          kids.Elements.Add(field.Reference);
        }// end for()
      }// end foreach()
      if(kids.Elements.Count > 0) {
        parent.Elements["/T"] = new PdfString("copy" + copyNo);
        parent.Elements["/Kids"] = kids;
        fields.Elements.Add(parent.Reference);
      }// end if()
    }// end for()

    if(fields.Elements.Count > 0) {
      // The template's field appearance (/DA) names Helvetica as /Helv, so the form's resources
      // hold it under that name.
      var font = new PdfDictionary(document);
      font.Elements["/Type"] = new PdfName("/Font");
      font.Elements["/Subtype"] = new PdfName("/Type1");
      font.Elements["/BaseFont"] = new PdfName("/Helvetica");
      var fonts = new PdfDictionary(document);
      fonts.Elements["/Helv"] = font;
      var resources = new PdfDictionary(document);
      resources.Elements["/Font"] = fonts;
      var acroForm = new PdfDictionary(document);
      acroForm.Elements["/Fields"] = fields;
      acroForm.Elements["/DR"] = resources;
      acroForm.Elements["/DA"] = new PdfString("/Helv 8 Tf 0 g");
      acroForm.Elements.SetBoolean("/NeedAppearances", true);
      document.Internals.Catalog.Elements["/AcroForm"] = AddObject(document, acroForm);
    }// end if()
    document.Save(path);
  }// end Save()


  /// <summary>
  /// Writes each copy to a temporary PDF of its own, for the printer, and returns the paths in
  /// order. A printed page has no fields, so the values are drawn on the pages even when
  /// interactive. The caller removes the files.
  /// </summary>
  public List<string> SaveToFiles() {
    var paths = new List<string>();
    foreach(var copy in _copies) {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
      File.WriteAllBytes(path, Fill(copy, false));
      paths.Add(path);
    }// end foreach()
    return paths;
  }// end SaveToFiles()


  /// <summary>
  /// Streams are written uncompressed, since the deflate streams of this PDFsharp build fail their
  /// checksum in stricter readers (qpdf, Ghostscript). No page transparency group is written: the
  /// print path (CUPS) wraps each page in a form, and Ghostscript turns the text of a transparency
  /// group into outlines, which then no longer reads as text.
  /// </summary>
  internal static void SetPrintableOptions(PdfDocument document) {
    document.Options.NoCompression = true;
    document.Options.CompressContentStreams = false;
    document.Options.ColorMode = PdfColorMode.Undefined;
  }// end SetPrintableOptions()


  private static PdfReference AddObject(PdfDocument document, PdfDictionary dictionary) {
    document.Internals.AddObject(dictionary);
    return dictionary.Reference;
  }// end AddObject()


  /// <summary>
  /// The text a field shows: text as it is, an amount with two decimals, a true box as "X", and
  /// nothing for a null or false value.
  /// </summary>
  private static string Text(FieldData fieldData) {
    switch(fieldData) {
      case FieldDataString text:
        return text.Value ?? "";
      case FieldDataDecimal amount:
        return amount.Value?.ToString("0.00", CultureInfo.InvariantCulture) ?? "";
      case FieldDataBool box:
        return box.Value == true ? "X" : "";
      default:
        return "";
    }// end switch()
  }// end Text()
}//end class


/// <summary>
/// Gives PDFsharp the DejaVu Sans font from Debian's fonts-dejavu-core, since Linux has no font
/// folder that PDFsharp searches by itself.
/// </summary>
internal class DejaVuFontResolver : IFontResolver {
  public const string FamilyName = "DejaVu Sans";
  private const string FontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
  private static readonly object Lock = new object();

  public static void Register() {
    lock(Lock) {
      if(GlobalFontSettings.FontResolver == null) {
        GlobalFontSettings.FontResolver = new DejaVuFontResolver();
      }// end if()
    }// end lock()
  }// end Register()

  public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) {
    return new FontResolverInfo(FamilyName);
  }// end ResolveTypeface()

  public byte[] GetFont(string faceName) {
    return File.ReadAllBytes(FontPath);
  }// end GetFont()
}//end class
