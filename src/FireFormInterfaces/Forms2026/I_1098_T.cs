/*
 * Describes one 2026 1098-T as settable properties: a long Id key, the filer's and the student's
 * name, address and contact text, the box amounts, the checkboxes, the service provider account
 * number and the CORRECTED and VOID marks.
 */
namespace FireFormInterfaces.Forms2026
{
    /// <summary>
    /// The stored fields of a 2026 form 1098-T, as the database class reads and writes them.
    /// </summary>
    public interface I_1098_T
    {
        long Id { get; set; }
        string FILERS_employer_ID_no_ { get; set; }
        string FILERS_firstname_ { get; set; }
        string FILERS_lastname_ { get; set; }
        string FILERS_Name1_ { get; set; }
        string FILERS_address_1_ { get; set; }
        string FILERS_address_2_ { get; set; }
        string FILERS_country_ { get; set; }
        string FILERS_city_ { get; set; }
        string FILERS_state_ { get; set; }
        string FILERS_zip_ { get; set; }
        string FILERS_telephone_number_ { get; set; }
        string FILERS_email_ { get; set; }
        string FILERS_contact_name_ { get; set; }
        /// <summary>
        /// Held as text, like every ID and phone number here, so leading zeros and dashes stay as
        /// entered and string tests such as IsMatch apply.
        /// </summary>
        string STUDENTS_TIN_ { get; set; }
        /// <summary>
        /// Checkboxes are bool?, so a box that was never set stays null, distinct from false.
        /// </summary>
        bool? TIN_verification_ { get; set; }
        string STUDENTS_Name1_ { get; set; }
        string STUDENTS_middle_ { get; set; }
        string STUDENTS_Name2_ { get; set; }
        string STUDENTS_suffix_ { get; set; }
        string STUDENTS_businessname_ { get; set; }
        string STUDENTS_address_1_ { get; set; }
        string STUDENTS_address_2_ { get; set; }
        string STUDENTS_country_ { get; set; }
        string STUDENTS_city_ { get; set; }
        string STUDENTS_state_ { get; set; }
        string STUDENTS_zip_ { get; set; }
        string Recipient_phone_ { get; set; }
        string Recipient_email_ { get; set; }
        /// <summary>
        /// Amounts are decimal?, so with ValidationExtensions a null amount IsEmpty, while 0 is not
        /// empty but IsZero. Program prints this one as Box 1.
        /// </summary>
        decimal? Payments_received_ { get; set; }
        decimal? Adjustments_prior_year_ { get; set; }
        decimal? Scholarships_grants_ { get; set; }
        decimal? Adjustments_scholarships_ { get; set; }
        bool? includes_amounts_ { get; set; }
        bool? half_time_student_ { get; set; }
        bool? graduate_student_ { get; set; }
        decimal? contract_reimb_refund_ { get; set; }
        string Service_Provider_Acct_No_ { get; set; }
        bool? CORRECTED_ { get; set; }
        bool? VOID_ { get; set; }
    }
}
