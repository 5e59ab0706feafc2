/*
 * Fills a 1098-T backer template whose slot count is zero, and either returns the result as an
 * in-memory PDF stream or sends it to physical printing. Both public methods filter the input to
 * I_1098_T objects, convert each to FieldData, group the lists through FillFormsData, and apply
 * each group to the embedded template through Generate. Because the count is 0, page mode yields
 * one empty field list per form. Per-form mode still yields one page per form, with names given
 * slot 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormCode;
using FireFormData.Forms2026;
using FireFormInterfaces;
using FireFormInterfaces.Forms2026;

namespace FireFormPDF.Forms2026;

/// <summary>
/// Print layout for 1098-T backers. FORMS_PER_PAGE is 0, and it is the slot count passed to
/// FillFormsData below.
/// </summary>
[FormType("1098-T")]
[FormYear(2026)]
[Print("5181-1098T-2026-Backer.pdf")]
public class Print_5181_1098T_2026_Backer : IPrint, IPhysicalPrint {
  /// <summary>
  /// Manifest resource read as the template stream by both PrintToPDF and Print.
  /// </summary>
  public const string RESOURCE_NAME = "598cd272-6f8c-4b1c-a194-1b1d79e1066d";
  /// <summary>
  /// In per-form mode the check formNo2 &gt;= 0 passes after every form, so every form closes its
  /// own page.
  /// </summary>
  public const int FORMS_PER_PAGE = 0;

  /// <summary>
  /// Returns the I_1098_T objects in input order; objects of other types are left out, and if none
  /// remain the callers throw.
  /// </summary>
  public List<I_1098_T> ExtractOperableItems(List<Object> objects) {
    Type interfaceType = typeof(I_1098_T);
    return objects.Where(q=>interfaceType.IsAssignableFrom(q.GetType()))
        .Select(q=>(I_1098_T)q).ToList();
  }// end ExtractOperableItems()


  public Stream PrintToPDF(List<Object> forms, PrintParameters parameters) {
    var operableForms = ExtractOperableItems(forms);
    if(operableForms.Count == 0) {
      throw new Exception("No printable forms found");
    }// end if()

    var parameterData = new List<List<FieldData>>();
    foreach(var formInterface in operableForms) {
      // The concrete _1098_T supplies ToFieldData, which produces the field list for one form.
      var formData = formInterface as _1098_T;
      parameterData.Add(formData.ToFieldData());
    }// end foreach()

    var fillData = FillFormsData(parameterData, FORMS_PER_PAGE, parameters.FormKind==PrintParameters.FormKindEnum.Page, parameters.DefaultData);

    Assembly asm = Assembly.GetExecutingAssembly();
    var stream = asm.GetManifestResourceStream(RESOURCE_NAME);
    // Passes the draft flag and whether PrintType is Interactive, then receives one
    // ApplyDataToPage call per page list, in order.
    var generate = new Generate(stream, parameters.IsDraft, parameters.PrintType==PrintParameters.PrintTypeEnum.Interactive);
    foreach(var formData in fillData) {
      generate.ApplyDataToPage(formData);
    }// end foreach()
    // The temp file exists only between Save and Delete; the returned MemoryStream holds a full
    // copy of its bytes.
    var tempPath = Path.GetTempFileName();
    generate.Save(tempPath);

    var output = new MemoryStream(File.ReadAllBytes(tempPath));
    output.Position=0;
    File.Delete(tempPath);
    return output;
  }// end PrintToPDF()


  public void Print(List<object> forms, PrintParameters parameters) {
    var operableForms = ExtractOperableItems(forms);
    if(operableForms.Count == 0) {
      throw new Exception("No printable forms found");
    }// end if()

    var parameterData = new List<List<FieldData>>();
    foreach(var formInterface in operableForms) {
      var formData = formInterface as _1098_T;
      parameterData.Add(formData.ToFieldData());
    }// end foreach()

    var fillData = FillFormsData(parameterData, FORMS_PER_PAGE, parameters.FormKind==PrintParameters.FormKindEnum.Page, parameters.DefaultData);

    Assembly asm = Assembly.GetExecutingAssembly();
    var stream = asm.GetManifestResourceStream(RESOURCE_NAME);
    var generate = new Generate(stream, parameters.IsDraft, parameters.PrintType==PrintParameters.PrintTypeEnum.Interactive);
    foreach(var formData in fillData) {
      generate.ApplyDataToPage(formData);
    }// end foreach()
    // Print saves to files rather than one temp file and passes the paths to Render with the
    // pre-printed offsets.
    var paths = generate.SaveToFiles();

    var render = new Render(paths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
    render.PrintPdf();
  }// end Print()


  /// <summary>
  /// Maps per-form field lists to per-page lists, renaming "#" fields with their slot number on
  /// cloned copies. Page mode loops slots 1 to numberOfFormsPerPage for each form. Per-form mode
  /// advances a slot counter and closes a page when it reaches the count.
  /// </summary>
  private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData) {
    var filledData = new List<List<FieldData>>();
    if(sameRecipientPerPage) {
      foreach(var parameterData in data) {
        var page = new List<FieldData>();
        // With a count of 0 this loop body never runs, so in page mode each form adds an empty
        // page and no default fields.
        for(int formNo = 1;formNo<=numberOfFormsPerPage;++formNo) {
          foreach(var fieldData in parameterData) {
            var newFieldData = fieldData.Clone();
            if(newFieldData.Name.Contains("#")) {
              newFieldData.Name = newFieldData.Name+formNo;
            }// end if()
            page.Add(newFieldData);
          }// end foreach()

          if(defaultData.Count>0) {
            page.AddRange(defaultData);
          }// end if()
        }// end for()
        filledData.Add(page);
      }//end foreach()
      return filledData;
    }// end if()

    int formNo2 = 1;
    var page2 = new List<FieldData>();
    foreach(var parameterData in data) {
      foreach(var fieldData in parameterData) {
        var newFieldData = fieldData.Clone();
        // A name containing "#" gets its slot number appended; in per-form mode here the slot is
        // always 1, so A# becomes A#1.
        if(newFieldData.Name.Contains("#")) {
          newFieldData.Name = newFieldData.Name+formNo2;
        }// end if()
        page2.Add(newFieldData);
      }// end foreach()

      if(defaultData.Count > 0) {
        // Only default fields whose names end with "1" are added, since formNo2 is always 1 at
        // this point.
        var formSpecificData = defaultData.Where(q=>q.Name.EndsWith(formNo2.ToString())).ToList();
        page2.AddRange(formSpecificData);
      }// end if()

      // Always true here, so the page closes after its one form and the counter is reset to
      // restart at slot 1.
      if(formNo2>=numberOfFormsPerPage) {
        filledData.Add(page2);
        formNo2=0;
        page2 = new List<FieldData>();
      }// end if()
      formNo2++;
    }// end foreach()

    // Never true here, because every page was already closed inside the loop.
    if(page2.Count>0) {
      filledData.Add(page2);
    }// end if()

    return filledData;
  }// end FillFormsData()


}//end class
