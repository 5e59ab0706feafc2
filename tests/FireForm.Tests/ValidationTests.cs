/*
 * Exercises the form's Validate and ToFieldData with xUnit facts. Each fact starts from a sample
 * built by SampleForms.Filled with an id, then breaks or changes one or more fields. Validate
 * returns a result whose Errors is one string of quoted field and message pairs inside braces,
 * ending with a "form" entry that joins the field messages with "|". Most facts therefore search
 * that string for one exact pair. One fact swaps the current culture and restores it in finally,
 * and another runs Validate on a worker task under a time limit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FireFormData.Forms2026;
using FireFormPDF;
using Xunit;

namespace FireForm.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void CompleteFormIsValid()
        {
            var result = SampleForms.Filled(42).Validate();

            Assert.True(result.IsValid);
            // A valid form still yields braces around two spaces, so this pins the exact empty
            // shape and not just IsValid.
            Assert.Equal("{  }", result.Errors);
            // The id given to Filled comes back on the result, 42 here.
            Assert.Equal(42, result.Id);

            var culture = CultureInfo.CurrentCulture;
            // A machine that upper-cases "i" as "İ" still reads a lowercase state code.
            CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                var lowercase = SampleForms.Filled(43);
                lowercase.FILERS_state_ = "il";
                // The setter stores the code upper-cased, so the getter returns IL even under
                // tr-TR.
                Assert.Equal("IL", lowercase.FILERS_state_);
                Assert.True(lowercase.Validate().IsValid);
            }
            finally
            {
                // Restoring the saved culture keeps tr-TR from leaking into later tests on the
                // same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task HarmlessMistakesAreReportedByField()
        {
            var form = SampleForms.Filled(7);
            form.STUDENTS_TIN_ = "";
            form.FILERS_zip_ = "7870";
            form.Payments_received_ = -5m;
            // A mistyped address with no dot in its domain is answered at once, not after hours.
            form.Recipient_email_ = "ann@universityofhoustonclearlakecampus";

            // Validate runs on the thread pool so that WhenAny can race it against a 30-second
            // delay. If Validate hangs, the delay finishes first and Assert.Same fails instead of
            // the test blocking.
            var validation = Task.Run(form.Validate);
            Assert.Same(validation, await Task.WhenAny(validation, Task.Delay(TimeSpan.FromSeconds(30))));
            var result = await validation;

            Assert.False(result.IsValid);
            // Entries follow the order the checks ran, not the order the fields were set: ZIP,
            // TIN, email, then amount. The two validity flags appear here but are asserted absent
            // in the amount-only fact below.
            Assert.Equal("{ \"FILERS_zip_\":\"Please enter a valid ZIP code.\", \"STUDENTS_TIN_\":\"This field is required.\", "
                + "\"Recipient_email_\":\"Please enter a valid email.\", "
                + "\"Payments_received_\":\"Please enter a valid amount.\", \"isPayerValid\":\"false\", \"isRecipientValid\":\"false\", "
                + "\"form\":\"Please enter a valid ZIP code.|This field is required.|Please enter a valid email.|Please enter a valid amount.\" }", result.Errors);
            // A second call starts from a clean list.
            Assert.Equal(result.Errors, form.Validate().Errors);
        }

        [Fact]
        public void FormWithNoAmountFlagsTheFiveBoxes()
        {
            var form = SampleForms.Filled(1);
            // Clearing Boxes 1 and 5 leaves all five amount boxes empty in the sample. One message
            // is then filed under each of the five field names.
            form.Payments_received_ = null;
            form.Scholarships_grants_ = null;

            var errors = form.Validate().Errors;

            const string message = "A value is required in at least one of Boxes 1, 4, 5, 6, or 10.";
            foreach (var box in new[] { "Payments_received_", "Adjustments_prior_year_", "Scholarships_grants_", "Adjustments_scholarships_", "contract_reimb_refund_" })
            {
                Assert.Contains($"\"{box}\":\"{message}\"", errors);
            }
            Assert.DoesNotContain("isPayerValid", errors);
            Assert.DoesNotContain("isRecipientValid", errors);
            // The doubled closing brace in the interpolated string yields a single brace, so this
            // checks that "form" is the last entry.
            Assert.EndsWith($"\"form\":\"{message}\" }}", errors);
        }

        [Fact]
        public void PayerNameRulesFollowTheTinType()
        {
            var ein = SampleForms.Filled(1);
            ein.FILERS_Name1_ = null;
            Assert.Contains("\"FILERS_Name1_\":\"Payer's business or entity name is required when TIN type is EIN.\"", ein.Validate().Errors);

            var ssn = SampleForms.Filled(1);
            // An SSN-shaped payer TIN switches the name rule from the business name to the first
            // and last names.
            ssn.FILERS_employer_ID_no_ = "987-65-4321";
            ssn.FILERS_firstname_ = null;
            ssn.FILERS_lastname_ = null;
            ssn.FILERS_Name1_ = null;
            var errors = ssn.Validate().Errors;
            Assert.Contains("\"FILERS_firstname_\":\"Payer's first name is required if TIN type is SSN.\"", errors);
            Assert.Contains("\"FILERS_lastname_\":\"Payer’s last name is required if TIN type is SSN.\"", errors);
            Assert.DoesNotContain("FILERS_Name1_", errors);
        }

        [Fact]
        public void Box7NeedsBox1ByCorrectedFlag()
        {
            var form = SampleForms.Filled(1);
            form.includes_amounts_ = true;
            // Box 7 set with Box 1 at zero fails until CORRECTED is set. Under CORRECTED, zero
            // passes, but null still fails with its own message.
            form.Payments_received_ = 0m;
            Assert.Contains("\"includes_amounts_\":\"A value greater than 0 is required in Box 1 if Box 7 is True.\"", form.Validate().Errors);

            form.CORRECTED_ = true;
            Assert.True(form.Validate().IsValid);

            form.Payments_received_ = null;
            Assert.Contains("\"Payments_received_\":\"A value is required in Box 1 if Box 7 is True. Zero is accepted.\"", form.Validate().Errors);
        }

        [Fact]
        public void AccountNumberMayNotBeATin()
        {
            var form = SampleForms.Filled(1);
            // This account number equals the sample's student TIN. The next one equals the payer's
            // employer identification number.
            form.Service_Provider_Acct_No_ = "234567890";
            Assert.Contains("\"Service_Provider_Acct_No_\":\"Account number cannot be the student's TIN.\"", form.Validate().Errors);

            form.Service_Provider_Acct_No_ = "12-3456789";
            Assert.Contains("\"Service_Provider_Acct_No_\":\"Account number cannot be the filer's employer identification no.\"", form.Validate().Errors);
        }

        [Fact]
        public void CanadianStudentNeedsAProvince()
        {
            var form = SampleForms.Filled(1);
            // A lowercase "ca" is taken as Canada. A province code is then required, and "on"
            // satisfies it.
            form.STUDENTS_country_ = "ca";
            form.STUDENTS_zip_ = "K1A 0B1";
            Assert.Contains("\"STUDENTS_state_\":\"Please enter a valid Canadian Province or Territory code in Student Box 'State or province'.\"", form.Validate().Errors);

            form.STUDENTS_state_ = "on";
            Assert.True(form.Validate().IsValid);
        }

        [Fact]
        public void PhoneOutsideUsAndCanadaTakesTheInternationalRule()
        {
            var form = SampleForms.Filled(1);
            // With a country other than the US or Canada, free-text state and postal values pass.
            // The phone follows the international rule, so a leading plus and spaces are accepted.
            form.STUDENTS_country_ = "UK";
            form.STUDENTS_state_ = "London";
            form.STUDENTS_zip_ = "SW1A 1AA";
            form.Recipient_phone_ = "+44 20 7946 0958";
            Assert.True(form.Validate().IsValid);

            form.Recipient_phone_ = "call me";
            Assert.Contains("\"Recipient_phone_\":\"Please enter a valid phone number.\"", form.Validate().Errors);
        }

        [Fact]
        public void FieldDataCombinesNamesAndAddressLines()
        {
            var fields = SampleForms.Filled(1).ToFieldData();
            // The local helper throws unless exactly one field has the name and that field is a
            // FieldDataString.
            string Value(string name) => ((FieldDataString)fields.Single(f => f.Name == name)).Value;

            // Names ending in "#" hold combined values whose parts are joined by single spaces,
            // with a comma after the city.
            Assert.Equal("Pat Doe", Value("FILERS_combined_name_#"));
            Assert.Equal("Ann B Lee Jr", Value("STUDENTS_combined_name_#"));
            Assert.Equal("Austin, TX 78701 US", Value("FILERS_city_state_country_zip_#"));
            Assert.Equal("Austin, TX 78705 US", Value("STUDENTS_city_state_country_zip_#"));
            // With no business name set, the combined field is null rather than an empty string.
            Assert.Null(Value("STUDENTS_businessname_#"));
            Assert.Equal(1250.50m, ((FieldDataDecimal)fields.Single(f => f.Name == "Payments_received_#")).Value);
            // A newly constructed form has no state filing entries.
            Assert.Empty(new _1098_T().StateFilingList());
        }
    }
}
