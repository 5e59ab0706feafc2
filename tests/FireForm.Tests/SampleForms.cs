/*
 * Supplies one fully filled _1098_T record for the database and print tests, which assert against
 * its names, TINs, amounts and flags.
 */
using FireFormData.Forms2026;

namespace FireForm.Tests
{
    /// <summary>
    /// Builds a complete 1098-T that passes every rule, for the tests to change one field at a time.
    /// </summary>
    public static class SampleForms
    {
        /// <summary>
        /// Each call returns a new object, so a test may change it freely. The Id comes from the
        /// caller so that tests sharing a database stay apart. VOID_, CORRECTED_ and
        /// STUDENTS_businessname_ are left unset and no country is given, and the tests expect
        /// those to read back as null or to print as empty.
        /// </summary>
        public static _1098_T Filled(long id)
        {
            return new _1098_T
            {
                Id = id,
                FILERS_employer_ID_no_ = "12-3456789",
                FILERS_firstname_ = "Pat",
                FILERS_lastname_ = "Doe",
                FILERS_Name1_ = "Lone Star College",
                FILERS_address_1_ = "1 College Way",
                FILERS_address_2_ = "Suite 4",
                FILERS_city_ = "Austin",
                FILERS_state_ = "TX",
                FILERS_zip_ = "78701",
                FILERS_telephone_number_ = "512-555-0100",
                FILERS_email_ = "bursar@lsc.edu",
                FILERS_contact_name_ = "Pat Doe",
                STUDENTS_TIN_ = "234-56-7890",
                TIN_verification_ = true,
                STUDENTS_Name1_ = "Ann",
                STUDENTS_middle_ = "B",
                STUDENTS_Name2_ = "Lee",
                STUDENTS_suffix_ = "Jr",
                STUDENTS_address_1_ = "2 Dorm Rd",
                STUDENTS_city_ = "Austin",
                STUDENTS_state_ = "TX",
                STUDENTS_zip_ = "78705",
                Recipient_phone_ = "512-555-0199",
                Recipient_email_ = "ann@example.com",
                Payments_received_ = 1250.50m,
                Scholarships_grants_ = 500m,
                includes_amounts_ = false,
                half_time_student_ = true,
                Service_Provider_Acct_No_ = "ACCT-001",
            };
        }
    }
}
