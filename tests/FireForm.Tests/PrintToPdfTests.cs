/*
 * Prints SampleForms records through the PDF layouts and reads each result back with PdfReading,
 * checking page counts, field values and page text. Every test goes through Print, which fills
 * PrintParameters with the form kind, print type, draft flag and optional default data, then calls
 * IPrint.PrintToPDF. Interactive output is checked by field names of the form copyN.field#slot,
 * where N is the page and slot is the position on it. Flattened output is checked by its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using FireFormPDF;
using FireFormPDF.Forms2026;
using Xunit;

namespace FireForm.Tests
{
    public class PrintToPdfTests
    {
        /// <summary>
        /// Ids run from 1 to count and each student name is made unique, so a field's value shows
        /// which form landed in which slot.
        /// </summary>
        private static List<object> Forms(int count)
        {
            return Enumerable.Range(1, count).Select(id =>
            {
                var form = SampleForms.Filled(id);
                form.STUDENTS_Name1_ = "Student" + id;
                return (object)form;
            }).ToList();
        }

        /// <summary>
        /// DefaultData is set only when given, so otherwise PrintParameters keeps its own value.
        /// </summary>
        private static PdfReading Print(IPrint layout, List<object> forms, PrintParameters.FormKindEnum kind, PrintParameters.PrintTypeEnum type, bool isDraft = false, List<FieldData> defaultData = null)
        {
            var parameters = new PrintParameters { FormKind = kind, PrintType = type, IsDraft = isDraft };
            if (defaultData != null)
            {
                parameters.DefaultData = defaultData;
            }
            return new PdfReading(layout.PrintToPDF(forms, parameters));
        }

        [Fact]
        public void OutputLayoutPutsThreeFormsOnAPage()
        {
            // With FormKind Form, the layout packs three forms per page, so 7 forms need 3 pages.
            // Form 5 goes to page (5-1)/3+1 = 2, slot (5-1)%3+1 = 2.
            var perForm = Print(new Print_5181_1098T_2026_OUTPUT(), Forms(7), PrintParameters.FormKindEnum.Form, PrintParameters.PrintTypeEnum.Interactive);
            Assert.Equal(3, perForm.PageCount);
            Assert.Equal("Student1", perForm.Fields["copy1.STUDENTS_Name1_#1"]);
            Assert.Equal("Student3", perForm.Fields["copy1.STUDENTS_Name1_#3"]);
            Assert.Equal("Student5", perForm.Fields["copy2.STUDENTS_Name1_#2"]);
            Assert.Equal("Student7", perForm.Fields["copy3.STUDENTS_Name1_#1"]);
            // The last page holds only form 7, so slots 2 and 3 stay empty.
            Assert.Equal("", perForm.Fields["copy3.STUDENTS_Name1_#2"]);
            // Amounts print with two decimals and a dot, true booleans as X, and null ones as
            // nothing.
            Assert.Equal("1250.50", perForm.Fields["copy2.Payments_received_#3"]);
            Assert.Equal("X", perForm.Fields["copy1.half_time_student_#1"]);
            Assert.Equal("", perForm.Fields["copy1.VOID_#1"]);

            // With FormKind Page, each form gets its own page and is repeated in all three slots.
            var perPage = Print(new Print_5181_1098T_2026_OUTPUT(), Forms(7), PrintParameters.FormKindEnum.Page, PrintParameters.PrintTypeEnum.Interactive);
            Assert.Equal(7, perPage.PageCount);
            Assert.Equal("Student2", perPage.Fields["copy2.STUDENTS_Name1_#1"]);
            Assert.Equal("Student2", perPage.Fields["copy2.STUDENTS_Name1_#3"]);
        }

        [Fact]
        public void OneFormLayoutsGiveAPageAForm()
        {
            // These two layouts put one form on each page. They are checked in flattened text,
            // where the student's name parts are joined with spaces.
            foreach (IPrint face in new IPrint[] { new Print_5181_1098T_2026_FrVwng(), new Print_1098T_2026_Backer_FrVwng() })
            {
                var printed = Print(face, Forms(2), PrintParameters.FormKindEnum.Form, PrintParameters.PrintTypeEnum.Flattened);
                Assert.Equal(2, printed.PageCount);
                Assert.Contains("Student1 B Lee Jr", printed.Pages[0]);
                Assert.Contains("Student2 B Lee Jr", printed.Pages[1]);
                // The filer's city line is built from the separate filer fields, with US added.
                Assert.Contains("Austin, TX 78701 US", printed.Pages[1]);
            }

            foreach (var type in new[] { PrintParameters.PrintTypeEnum.Flattened, PrintParameters.PrintTypeEnum.Interactive })
            {
                // The Backer layout gives one page per form whether FormKind is Form or Page, and
                // for both print types.
                Assert.Equal(3, Print(new Print_5181_1098T_2026_Backer(), Forms(3), PrintParameters.FormKindEnum.Form, type).PageCount);
                Assert.Equal(3, Print(new Print_5181_1098T_2026_Backer(), Forms(3), PrintParameters.FormKindEnum.Page, type).PageCount);
            }
        }

        [Fact]
        public void FlattenedDrawsTheValuesAndDraftIsMarked()
        {
            // Flattened output keeps no form fields; the values and the DRAFT mark are drawn as
            // page text.
            var flattened = Print(new Print_5181_1098T_2026_FrVwng(), Forms(1), PrintParameters.FormKindEnum.Form, PrintParameters.PrintTypeEnum.Flattened, isDraft: true);
            Assert.Empty(flattened.Fields);
            Assert.Contains("Student1", flattened.Pages[0]);
            Assert.Contains("1250.50", flattened.Pages[0]);
            Assert.Contains("DRAFT", flattened.Pages[0]);

            var final = Print(new Print_5181_1098T_2026_FrVwng(), Forms(1), PrintParameters.FormKindEnum.Form, PrintParameters.PrintTypeEnum.Interactive);
            // An interactive, non-draft copy keeps all 43 fields, shows the TIN in full, and has
            // no DRAFT mark on any page.
            Assert.Equal(43, final.Fields.Count);
            Assert.Equal("234-56-7890", final.Fields["copy1.STUDENTS_TIN_#1"]);
            Assert.DoesNotContain("DRAFT", string.Concat(final.Pages));
        }

        [Fact]
        public void DefaultDataFillsItsSlots()
        {
            var defaults = new List<FieldData>
            {
                new FieldDataString { Name = "FILERS_email_#1", Value = "first@lsc.edu" },
                new FieldDataString { Name = "FILERS_email_#3", Value = "third@lsc.edu" },
            };
            // Defaults are named per slot, and a slot's default replaces the value of the form
            // printed there, as slot 1 shows.
            var perForm = Print(new Print_5181_1098T_2026_OUTPUT(), Forms(2), PrintParameters.FormKindEnum.Form, PrintParameters.PrintTypeEnum.Interactive, defaultData: defaults);
            Assert.Equal("first@lsc.edu", perForm.Fields["copy1.FILERS_email_#1"]);
            Assert.Equal("bursar@lsc.edu", perForm.Fields["copy1.FILERS_email_#2"]);
            // With only two forms, slot 3 holds none and stays empty even though a default is
            // named for it.
            Assert.Equal("", perForm.Fields["copy1.FILERS_email_#3"]);

            var perPage = Print(new Print_5181_1098T_2026_OUTPUT(), Forms(2), PrintParameters.FormKindEnum.Page, PrintParameters.PrintTypeEnum.Interactive, defaultData: defaults);
            // In Page kind every slot holds the form, so the slot-3 default shows on page 2.
            Assert.Equal("third@lsc.edu", perPage.Fields["copy2.FILERS_email_#3"]);
        }

        [Fact]
        public void NoFormToPrintThrows()
        {
            // A list with no _1098_T in it throws, and Assert.Throws requires exactly Exception.
            var error = Assert.Throws<Exception>(() => new Print_5181_1098T_2026_OUTPUT().PrintToPDF(new List<object> { "not a form" }, new PrintParameters()));
            Assert.Equal("No printable forms found", error.Message);
        }
    }
}
