/*
 * Exercises _1098_T_DatabaseOperations against one database that xUnit builds once and shares
 * across every test in the class. Because rows from one test stay visible to the others, each test
 * uses its own range of Ids. Each test takes a fresh, connected operations object from
 * Operations(), writes SampleForms records, and reads them back with Select. Select fills forms
 * that already hold an Id instead of returning new ones. Outcomes are checked through the Success,
 * Exception and Sql of DatabaseOperationResult.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using FireFormData.Forms2026;
using FireFormInterfaces;
using Xunit;

namespace FireForm.Tests
{
    public class DatabaseTests : IClassFixture<StandInDatabase>
    {
        private readonly StandInDatabase _database;

        public DatabaseTests(StandInDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Every call builds and connects a new operations object, so settings such as encryption
        /// methods made on one do not carry over to the next. SetConnection has to come first, or
        /// the other methods throw (see FailuresAreReported).
        /// </summary>
        private _1098_T_DatabaseOperations Operations()
        {
            var operations = new _1098_T_DatabaseOperations();
            operations.SetConnection(_database);
            return operations;
        }

        /// <summary>
        /// Select loads rows into the given forms in place, matched by Id. The params array lets a
        /// test pass one form or several.
        /// </summary>
        private DatabaseOperationResult SelectInto(params _1098_T[] forms)
        {
            return Operations().Select(forms.Cast<object>().ToList());
        }

        [Fact]
        public void InsertedFormsSelectBackWithEveryKindOfValue()
        {
            var first = SampleForms.Filled(101);
            var second = SampleForms.Filled(102);
            // The second form differs in a string, in two nullable fields set to null, and in
            // VOID_ set to false instead of left null, so the read-back can tell null apart from
            // false.
            second.STUDENTS_Name1_ = "Bo";
            second.TIN_verification_ = null;
            second.Payments_received_ = null;
            second.VOID_ = false;
            var culture = CultureInfo.CurrentCulture;
            // A machine that writes amounts as 1250,50 stores the same values.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The list also holds a string, and Insert must still report success with it
                // there.
                Assert.True(Operations().Insert(new List<object> { first, second, "not a form" }).Success);
            }
            finally
            {
                // Restoring in finally keeps a failed Insert from leaving de-DE as the culture for
                // later tests on this thread.
                CultureInfo.CurrentCulture = culture;
            }

            // Id 199 was never inserted, so Select must leave that form as it was: its preset name
            // stays and FILERS_Name1_ stays null.
            var loaded = new[] { new _1098_T { Id = 101 }, new _1098_T { Id = 102 }, new _1098_T { Id = 199, STUDENTS_Name1_ = "Kept" } };
            var result = SelectInto(loaded);

            Assert.True(result.Success, result.Exception?.ToString());
            Assert.Equal("Ann", loaded[0].STUDENTS_Name1_);
            Assert.Equal("12-3456789", loaded[0].FILERS_employer_ID_no_);
            Assert.Equal("234-56-7890", loaded[0].STUDENTS_TIN_);
            // The combined line is expected from the separate city, state and zip fields, with US
            // added even though the sample sets no country.
            Assert.Equal("Austin, TX 78705 US", loaded[0].STUDENTS_city_state_country_zip_);
            Assert.Equal(1250.50m, loaded[0].Payments_received_);
            Assert.Equal(500m, loaded[0].Scholarships_grants_);
            Assert.True(loaded[0].TIN_verification_);
            Assert.False(loaded[0].includes_amounts_);
            // VOID_ and STUDENTS_businessname_ are unset in SampleForms, so null must come back as
            // null, not as false or an empty string.
            Assert.Null(loaded[0].VOID_);
            Assert.Null(loaded[0].STUDENTS_businessname_);
            Assert.Equal("Bo", loaded[1].STUDENTS_Name1_);
            Assert.Null(loaded[1].TIN_verification_);
            Assert.Null(loaded[1].Payments_received_);
            Assert.False(loaded[1].VOID_);
            Assert.Equal("Kept", loaded[2].STUDENTS_Name1_);
            Assert.Null(loaded[2].FILERS_Name1_);
        }

        [Fact]
        public void UpdateAndDeleteChangeOnlyTheirForms()
        {
            var first = SampleForms.Filled(201);
            var second = SampleForms.Filled(202);
            Assert.True(Operations().Insert(new List<object> { first, second }).Success);

            // Three kinds of value change before Update: a string, a decimal, and a nullable bool
            // that was null.
            first.STUDENTS_Name2_ = "Moreno";
            first.Payments_received_ = 99.95m;
            first.CORRECTED_ = true;
            Assert.True(Operations().Update(new List<object> { first }).Success);
            var updated = new _1098_T { Id = 201 };
            SelectInto(updated);
            Assert.Equal("Moreno", updated.STUDENTS_Name2_);
            Assert.Equal(99.95m, updated.Payments_received_);
            Assert.True(updated.CORRECTED_);

            // Deleting the second form must leave the first row, with its update, in place.
            Assert.True(Operations().Delete(new List<object> { second }).Success);
            var loaded = new[] { new _1098_T { Id = 201 }, new _1098_T { Id = 202 } };
            SelectInto(loaded);
            Assert.Equal("Moreno", loaded[0].STUDENTS_Name2_);
            // No row for 202 remains, so Select leaves that form's field null.
            Assert.Null(loaded[1].STUDENTS_Name2_);
        }

        [Fact]
        public void LargeInsertGoesInChunks()
        {
            // 1200 forms with Ids 10000 through 11199, kept clear of the other tests' Ids; every
            // one must read back with its filer name.
            var forms = Enumerable.Range(10000, 1200).Select(id => (object)SampleForms.Filled(id)).ToList();
            var result = Operations().Insert(forms);
            Assert.True(result.Success, result.Exception?.ToString());

            var loaded = Enumerable.Range(10000, 1200).Select(id => new _1098_T { Id = id }).ToArray();
            Assert.True(SelectInto(loaded).Success);
            Assert.All(loaded, form => Assert.Equal("Lone Star College", form.FILERS_Name1_));
        }

        [Fact]
        public void EncryptedTinsAreStoredOnlyInTheEncColumns()
        {
            // The test encryption reverses the text and appends '#', so 234-56-7890 becomes
            // 0987-65-432#; decrypt trims the '#' and reverses it back.
            Func<string, string> encrypt = value => value == null ? null : new string(value.Reverse().ToArray()) + "#";
            Func<string, string> decrypt = value => value == null ? null : new string(value.TrimEnd('#').Reverse().ToArray());
            var operations = Operations();
            // Only an encryptor is set for the insert, so the TINs are written in encrypted form.
            operations.SetEncryptionMethods(encrypt, null);
            Assert.True(operations.Insert(new List<object> { SampleForms.Filled(301) }).Success);

            // Selecting through a fresh operations object, which has no decryptor, shows what the
            // plain TIN columns hold: empty strings.
            var plain = new _1098_T { Id = 301 };
            SelectInto(plain);
            Assert.Equal("", plain.STUDENTS_TIN_);
            Assert.Equal("", plain.FILERS_employer_ID_no_);

            var decrypted = new _1098_T { Id = 301 };
            // The same object now gets only a decryptor, and Select turns the _enc values back
            // into the original TINs.
            operations.SetEncryptionMethods(null, decrypt);
            Assert.True(operations.Select(new List<object> { decrypted }).Success);
            Assert.Equal("234-56-7890", decrypted.STUDENTS_TIN_);
            Assert.Equal("12-3456789", decrypted.FILERS_employer_ID_no_);
        }

        [Fact]
        public void FailuresAreReported()
        {
            Assert.True(Operations().Insert(new List<object> { SampleForms.Filled(401) }).Success);
            // Inserting Id 401 a second time breaks the key. Insert reports this in its result
            // instead of throwing, and the result carries the SqlException and the statement it
            // ran.
            var result = Operations().Insert(new List<object> { SampleForms.Filled(401) });
            Assert.False(result.Success);
            Assert.IsType<SqlException>(result.Exception);
            Assert.Contains("duplicate key", result.Exception.Message);
            Assert.StartsWith("INSERT INTO [Forms2026].[1098-T] ([Id], ", result.Sql);

            var unconnected = new _1098_T_DatabaseOperations();
            // Assert.Throws matches the exact type, so skipping SetConnection must raise a plain
            // Exception, not a subclass.
            var error = Assert.Throws<Exception>(() => unconnected.Select(new List<object> { SampleForms.Filled(401) }));
            Assert.Equal("SetConnection must be called before other methods", error.Message);
        }

        [Fact]
        public void TableTypeColumnsComeInDeclaredOrder()
        {
            // Reads the columns of table type 1098-T_tbl in schema Forms2026 in their declared
            // order: 42 in all. They start with Id, have the employer ID followed by its _enc
            // column, and end with VOID_.
            var columns = Operations().GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            Assert.Equal(42, columns.Count);
            Assert.Equal(new[] { "Id", "FILERS_employer_ID_no_", "FILERS_employer_ID_no__enc", "FILERS_firstname_" }, columns.Take(4));
            Assert.Equal("VOID_", columns.Last());
        }
    }
}
