/*
 * Runs the 1098-T module from the command line. It reads forms from a JSON file and validates each
 * one. It stores them through the database class named in the data type's attribute and selects
 * them back into fresh objects. It then hands those objects to every print layout marked with the
 * same form type and year. The form type and year are read once from _1098_T's attributes and are
 * reused to pick the layouts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using FireFormData.Forms2026;
using FireFormInterfaces;
using FireFormPDF.Forms2026;

namespace Example
{
    /// <summary>
    /// Does the forms program's part for the 1098-T module: finds its classes by their attributes
    /// and runs every job on the forms of a JSON file.
    /// dotnet run --project example -- forms.json output-folder, with the database's connection
    /// string in FORMS_DB.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly two arguments and a set FORMS_DB are required. Anything else prints usage
            // and returns 2 before the file or the database is touched.
            if (args.Length != 2 || Environment.GetEnvironmentVariable("FORMS_DB") == null)
            {
                Console.Error.WriteLine("usage: FORMS_DB=<connection string> dotnet run --project example -- <forms.json> <output folder>");
                return 2;
            }
            var forms = JsonSerializer.Deserialize<List<_1098_T>>(File.ReadAllText(args[0]));
            var formType = typeof(_1098_T).GetCustomAttribute<FormTypeAttribute>().FormType;
            var formYear = typeof(_1098_T).GetCustomAttribute<FormYearAttribute>().FormYear;

            Console.WriteLine($"== Validate ({formType} {formYear})");
            foreach (var form in forms)
            {
                var result = form.Validate();
                Console.WriteLine($"{result.Id}: valid {result.IsValid} {result.Errors}");
            }

            Console.WriteLine("== Save and load");
            var operationsType = typeof(_1098_T).GetCustomAttribute<DataOperationClassAttribute>().DataOperationClass;
            var operations = (IDatabaseOperations)Activator.CreateInstance(operationsType);
            operations.SetConnection(new DatabaseConnection(Environment.GetEnvironmentVariable("FORMS_DB")));
            var inserted = operations.Insert(forms.Cast<object>().ToList());
            // A failed insert is only reported, and the run goes on to select and print.
            Console.WriteLine(inserted.Success ? $"Inserted {forms.Count} forms" : $"Insert failed: {inserted.Exception.Message}");
            // The new objects are given only each form's Id, so what is printed below and written
            // to the PDFs reflects the database read, not the JSON values.
            var loaded = forms.Select(f => new _1098_T { Id = f.Id }).ToList();
            var selected = operations.Select(loaded.Cast<object>().ToList());
            Console.WriteLine(selected.Success ? "Selected them back:" : $"Select failed: {selected.Exception.Message}");
            foreach (var form in loaded)
            {
                Console.WriteLine($"{form.Id}: {form.STUDENTS_combined_name_}, Box 1 {form.Payments_received_}");
            }

            Console.WriteLine("== Print");
            Directory.CreateDirectory(args[1]);
            // With ?., a type lacking FormType or FormYear compares as null and drops out, so only
            // PrintAttribute layouts for this exact type and year remain. Each one writes its PDF
            // under the file name in its attribute.
            var printTypes = typeof(Print_5181_1098T_2026_OUTPUT).Assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<PrintAttribute>() != null
                    && t.GetCustomAttribute<FormTypeAttribute>()?.FormType == formType
                    && t.GetCustomAttribute<FormYearAttribute>()?.FormYear == formYear);
            foreach (var printType in printTypes)
            {
                var path = Path.Combine(args[1], printType.GetCustomAttribute<PrintAttribute>().FileName);
                // Both usings dispose the PDF stream and the file once the copy is done, and
                // File.Create replaces any file of the same name.
                using (var pdf = ((IPrint)Activator.CreateInstance(printType)).PrintToPDF(loaded.Cast<object>().ToList(), new PrintParameters()))
                using (var file = File.Create(path))
                {
                    pdf.CopyTo(file);
                }
                Console.WriteLine($"Wrote {path}");
            }
            // A new PrintParameters gives FormKind Form, PrintType Flattened, IsDraft false, an
            // empty DefaultData and zero offsets.
            new Print_5181_1098T_2026_FrVwng().Print(loaded.Cast<object>().ToList(), new PrintParameters());
            Console.WriteLine("Sent the forms to the default printer");
            return 0;
        }

        /// <summary>
        /// Wraps one SqlConnection, which the constructor does not open, and no transaction.
        /// </summary>
        private class DatabaseConnection : IDatabaseConnection
        {
            public DatabaseConnection(string connectionString)
            {
                Connection = new SqlConnection(connectionString);
            }

            public SqlConnection Connection { get; }
            public SqlTransaction Transaction => null;
        }
    }
}
