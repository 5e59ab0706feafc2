/*
 * Holds one 1098-T record for form year 2026: filer and student identity and address, the box
 * amounts and flags, and the corrected and void marks. Each text value passes through a length
 * limit on both set and get. Validate clears earlier results and runs the payer, recipient and
 * form rules, each adding failing ValidatorResult entries through ValidateTrue. It then groups
 * those entries by field into a JSON-like error string with section flags and returns it in a
 * ValidationResult keyed by Id. ToFieldData flattens the values, plus the formatted name and city
 * lines, into named FieldData entries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using FireFormInterfaces;
using FireFormInterfaces.Forms2026;
using FireFormValidations;
using FireFormPDF;


namespace FireFormData.Forms2026
{
	/// <summary>
	/// The attributes tag the class with its form year and form type and link it to
	/// _1098_T_DatabaseOperations as its data operation class.
	/// </summary>
	[FormYear(2026)]
	[FormType("1098-T")]
	[DataObject]
	[DataOperationClass(typeof(_1098_T_DatabaseOperations))]
	public class _1098_T : I_1098_T, IId, IFormValidation, IFireFormPayer, IFireFormPayerContact, IFireFormPayerNames, IFireFormRecipient, IFireFormRecipientBusinessName
	{
		/// <summary>
		/// Backing fields for the limited text properties. They are written only through the
		/// property setters, so each holds a value already cut by Truncate and, where the setter
		/// does so, upper-cased.
		/// </summary>
		private string _FILERS_employer_ID_no_;
		private string _FILERS_firstname_;
		private string _FILERS_lastname_;
		private string _FILERS_Name1_;
		private string _FILERS_address_1_;
		private string _FILERS_address_2_;
		private string _FILERS_country_;
		private string _FILERS_city_;
		private string _FILERS_state_;
		private string _FILERS_zip_;
		private string _FILERS_telephone_number_;
		private string _FILERS_email_;
		private string _FILERS_contact_name_;
		private string _STUDENTS_TIN_;
		private string _STUDENTS_Name1_;
		private string _STUDENTS_middle_;
		private string _STUDENTS_Name2_;
		private string _STUDENTS_suffix_;
		private string _STUDENTS_businessname_;
		private string _STUDENTS_address_1_;
		private string _STUDENTS_address_2_;
		private string _STUDENTS_country_;
		private string _STUDENTS_city_;
		private string _STUDENTS_state_;
		private string _STUDENTS_zip_;
		private string _Recipient_phone_;
		private string _Recipient_email_;
		private string _Service_Provider_Acct_No_;

		/// <summary>
		/// Both countries go through their setters, so a new record starts with "US" for filer and
		/// student. With that default, the payer country check passes and the US-only state and ZIP
		/// checks for the student apply until the country is changed.
		/// </summary>
		public _1098_T()
		{
			// The filer country setter limits to 20 characters, while the student country setter
			// below limits to 2 before upper-casing.
			FILERS_country_ = "US";
			STUDENTS_country_ = "US";
		}

		//Public Properties
		public long Id { get; set; }
		/// <summary>
		/// Each limited property applies Truncate with its limit on set and again on get, keeping
		/// null as null. For example, setting FILERS_employer_ID_no_ to a 12-character string
		/// stores at most 11 characters.
		/// </summary>
		public string FILERS_employer_ID_no_{ get=> _FILERS_employer_ID_no_ == null ? null : _FILERS_employer_ID_no_.Truncate(11); set=> _FILERS_employer_ID_no_ = value == null ? null : value.Truncate(11); }
		public string FILERS_firstname_{ get=> _FILERS_firstname_ == null ? null : _FILERS_firstname_.Truncate(20); set=> _FILERS_firstname_ = value == null ? null : value.Truncate(20); }
		public string FILERS_lastname_{ get=> _FILERS_lastname_ == null ? null : _FILERS_lastname_.Truncate(20); set=> _FILERS_lastname_ = value == null ? null : value.Truncate(20); }
		public string FILERS_Name1_{ get=> _FILERS_Name1_ == null ? null : _FILERS_Name1_.Truncate(40); set=> _FILERS_Name1_ = value == null ? null : value.Truncate(40); }
		public string FILERS_address_1_{ get=> _FILERS_address_1_ == null ? null : _FILERS_address_1_.Truncate(35); set=> _FILERS_address_1_ = value == null ? null : value.Truncate(35); }
		public string FILERS_address_2_{ get=> _FILERS_address_2_ == null ? null : _FILERS_address_2_.Truncate(35); set=> _FILERS_address_2_ = value == null ? null : value.Truncate(35); }
		/// <summary>
		/// The setter upper-cases after limiting, so "us" is stored and read as "US". The payer
		/// check against ^(US)$ therefore matches lower-case input too.
		/// </summary>
		public string FILERS_country_{ get=> _FILERS_country_ == null ? null : _FILERS_country_.Truncate(20).ToUpperInvariant(); set=> _FILERS_country_ = value == null ? null : value.Truncate(20).ToUpperInvariant(); }
		public string FILERS_city_{ get=> _FILERS_city_ == null ? null : _FILERS_city_.Truncate(35); set=> _FILERS_city_ = value == null ? null : value.Truncate(35); }
		/// <summary>
		/// The state is limited to 2 characters and upper-cased. Setting "ny" yields "NY", which
		/// passes the US state list in PayerValidation.
		/// </summary>
		public string FILERS_state_{ get=> _FILERS_state_ == null ? null : _FILERS_state_.Truncate(2).ToUpperInvariant(); set=> _FILERS_state_ = value == null ? null : value.Truncate(2).ToUpperInvariant(); }
		public string FILERS_zip_{ get=> _FILERS_zip_ == null ? null : _FILERS_zip_.Truncate(12); set=> _FILERS_zip_ = value == null ? null : value.Truncate(12); }
		public string FILERS_telephone_number_{ get=> _FILERS_telephone_number_ == null ? null : _FILERS_telephone_number_.Truncate(15); set=> _FILERS_telephone_number_ = value == null ? null : value.Truncate(15); }
		public string FILERS_email_{ get=> _FILERS_email_ == null ? null : _FILERS_email_.Truncate(100); set=> _FILERS_email_ = value == null ? null : value.Truncate(100); }
		public string FILERS_contact_name_{ get=> _FILERS_contact_name_ == null ? null : _FILERS_contact_name_.Truncate(27); set=> _FILERS_contact_name_ = value == null ? null : value.Truncate(27); }
		public string STUDENTS_TIN_{ get=> _STUDENTS_TIN_ == null ? null : _STUDENTS_TIN_.Truncate(11); set=> _STUDENTS_TIN_ = value == null ? null : value.Truncate(11); }
		/// <summary>
		/// A nullable flag with no backing field. It is not checked in Validate and is only
		/// exported by ToFieldData.
		/// </summary>
		public bool? TIN_verification_{ get; set; }
		public string STUDENTS_Name1_{ get=> _STUDENTS_Name1_ == null ? null : _STUDENTS_Name1_.Truncate(20); set=> _STUDENTS_Name1_ = value == null ? null : value.Truncate(20); }
		/// <summary>
		/// The middle name is limited to 1 character. RecipientValidation additionally requires
		/// that character to be a letter.
		/// </summary>
		public string STUDENTS_middle_{ get=> _STUDENTS_middle_ == null ? null : _STUDENTS_middle_.Truncate(1); set=> _STUDENTS_middle_ = value == null ? null : value.Truncate(1); }
		public string STUDENTS_Name2_{ get=> _STUDENTS_Name2_ == null ? null : _STUDENTS_Name2_.Truncate(20); set=> _STUDENTS_Name2_ = value == null ? null : value.Truncate(20); }
		public string STUDENTS_suffix_{ get=> _STUDENTS_suffix_ == null ? null : _STUDENTS_suffix_.Truncate(25); set=> _STUDENTS_suffix_ = value == null ? null : value.Truncate(25); }
		public string STUDENTS_businessname_{ get=> _STUDENTS_businessname_ == null ? null : _STUDENTS_businessname_.Truncate(40); set=> _STUDENTS_businessname_ = value == null ? null : value.Truncate(40); }
		public string STUDENTS_address_1_{ get=> _STUDENTS_address_1_ == null ? null : _STUDENTS_address_1_.Truncate(35); set=> _STUDENTS_address_1_ = value == null ? null : value.Truncate(35); }
		public string STUDENTS_address_2_{ get=> _STUDENTS_address_2_ == null ? null : _STUDENTS_address_2_.Truncate(35); set=> _STUDENTS_address_2_ = value == null ? null : value.Truncate(35); }
		/// <summary>
		/// The student country is cut to 2 characters and upper-cased, so "ca" becomes "CA". That
		/// value triggers the Canadian province check in FormValidation.
		/// </summary>
		public string STUDENTS_country_{ get=> _STUDENTS_country_ == null ? null : _STUDENTS_country_.Truncate(2).ToUpperInvariant(); set=> _STUDENTS_country_ = value == null ? null : value.Truncate(2).ToUpperInvariant(); }
		public string STUDENTS_city_{ get=> _STUDENTS_city_ == null ? null : _STUDENTS_city_.Truncate(35); set=> _STUDENTS_city_ = value == null ? null : value.Truncate(35); }
		/// <summary>
		/// The student state allows 17 characters, unlike the 2-character filer state, because it
		/// is only checked against the US list when the country is US and the Canadian list when it
		/// is CA.
		/// </summary>
		public string STUDENTS_state_{ get=> _STUDENTS_state_ == null ? null : _STUDENTS_state_.Truncate(17).ToUpperInvariant(); set=> _STUDENTS_state_ = value == null ? null : value.Truncate(17).ToUpperInvariant(); }
		public string STUDENTS_zip_{ get=> _STUDENTS_zip_ == null ? null : _STUDENTS_zip_.Truncate(12); set=> _STUDENTS_zip_ = value == null ? null : value.Truncate(12); }
		public string Recipient_phone_{ get=> _Recipient_phone_ == null ? null : _Recipient_phone_.Truncate(15); set=> _Recipient_phone_ = value == null ? null : value.Truncate(15); }
		public string Recipient_email_{ get=> _Recipient_email_ == null ? null : _Recipient_email_.Truncate(100); set=> _Recipient_email_ = value == null ? null : value.Truncate(100); }
		/// <summary>
		/// Box amounts are nullable. FormValidation requires at least one of the five decimal
		/// amounts to be filled and pattern-checks each filled one.
		/// </summary>
		public decimal? Payments_received_ { get; set; }
		public decimal? Adjustments_prior_year_ { get; set; }
		public decimal? Scholarships_grants_ { get; set; }
		public decimal? Adjustments_scholarships_ { get; set; }
		/// <summary>
		/// This flag, with CORRECTED_, decides whether Payments_received_ must be present or above
		/// zero in FormValidation.
		/// </summary>
		public bool? includes_amounts_ { get; set; }
		public bool? half_time_student_ { get; set; }
		public bool? graduate_student_ { get; set; }
		public decimal? contract_reimb_refund_ { get; set; }
		/// <summary>
		/// The account number is checked in FormValidation: it must not equal the filer EIN or
		/// student TIN digit for digit, and it may use only the listed characters.
		/// </summary>
		public string Service_Provider_Acct_No_{ get=> _Service_Provider_Acct_No_ == null ? null : _Service_Provider_Acct_No_.Truncate(20); set=> _Service_Provider_Acct_No_ = value == null ? null : value.Truncate(20); }
		/// <summary>
		/// CORRECTED_ switches the Box 1 rule between requiring a nonzero value and accepting zero.
		/// </summary>
		public bool? CORRECTED_ { get; set; }
		public bool? VOID_ { get; set; }
		//Summary Properties
		public string FILERS_combined_name_ 
		{ 
			// Built from first and last name only; FILERS_Name1_ does not feed this line. The
			// braces after the constructor are a plain statement block, so the properties are set
			// in order before Format is called.
			get
			{
				var formatter = new PayerFullNameFormatter();
				{
					formatter.First = FILERS_firstname_;
					formatter.Last = FILERS_lastname_;
				};
				return formatter.Format();
			}
		}
		/// <summary>
		/// Computed on every read from the current, already limited city, state, zip and country
		/// values. Nothing is cached, so later edits show up at once.
		/// </summary>
		public string FILERS_city_state_country_zip_ 
		{ 
			get
			{
				var formatter = new CityStateZipCountryFormatter();
				{
					formatter.City = FILERS_city_;
					formatter.State = FILERS_state_;
					formatter.Zip = FILERS_zip_;
					formatter.Country = FILERS_country_;
				};
				return formatter.Format();
			}
		}
		/// <summary>
		/// Same formatter as the filer line, fed from the student address fields.
		/// </summary>
		public string STUDENTS_city_state_country_zip_ 
		{ 
			get
			{
				var formatter = new CityStateZipCountryFormatter();
				{
					formatter.City = STUDENTS_city_;
					formatter.State = STUDENTS_state_;
					formatter.Zip = STUDENTS_zip_;
					formatter.Country = STUDENTS_country_;
				};
				return formatter.Format();
			}
		}
		/// <summary>
		/// Uses all four student name parts, including middle initial and suffix, unlike the filer
		/// name, which has only first and last.
		/// </summary>
		public string STUDENTS_combined_name_ 
		{ 
			get
			{
				var formatter = new FullNameFormatter();
				{
					formatter.First = STUDENTS_Name1_;
					formatter.Middle = STUDENTS_middle_;
					formatter.Last = STUDENTS_Name2_;
					formatter.Suffix = STUDENTS_suffix_;
				};
				return formatter.Format();
			}
		}

		//StateFilingList
		private static readonly string[] StateFiling = new string[]{};
		/// <summary>
		/// Returns a new list on each call, so a caller changing it does not touch the shared
		/// static array. With the array empty, the result is always an empty list.
		/// </summary>
		public List<string> StateFilingList()
		{
			return new List<string>(StateFiling);
		}

		//Validation
		private List<ValidatorResult> _formErrors = new List<ValidatorResult>();
		/// <summary>
		/// Field-name sets used only to decide the isPayerValid and isRecipientValid flags.
		/// Validate adds to them on every call, and the HashSet ignores repeats, so they stay at 13
		/// and 14 names.
		/// </summary>
		private HashSet<string> _payerFields = new HashSet<string>();
		private HashSet<string> _recipientFields = new HashSet<string>();
		/// <summary>
		/// Explicit interface members route the shared payer and recipient rules onto this form's
		/// own properties. Reads and writes therefore go through the same Truncate and upper-case
		/// steps.
		/// </summary>
		string IFireFormPayer.TinNumber { get => FILERS_employer_ID_no_; set => FILERS_employer_ID_no_ = value; }
		string IFireFormPayer.Name { get => FILERS_Name1_; set => FILERS_Name1_ = value; }
		string IFireFormPayer.StreetAddress { get => FILERS_address_1_; set => FILERS_address_1_ = value; }
		string IFireFormPayer.StreetAddress2 { get => FILERS_address_2_; set => FILERS_address_2_ = value; }
		string IFireFormPayer.Country { get => FILERS_country_; set => FILERS_country_ = value; }
		string IFireFormPayer.City { get => FILERS_city_; set => FILERS_city_ = value; }
		string IFireFormPayer.State { get => FILERS_state_; set => FILERS_state_ = value; }
		string IFireFormPayer.PostalCode { get => FILERS_zip_; set => FILERS_zip_ = value; }
		string IFireFormPayer.PhoneNumber { get => FILERS_telephone_number_; set => FILERS_telephone_number_ = value; }
		string IFireFormPayer.Email { get => FILERS_email_; set => FILERS_email_ = value; }
		string IFireFormPayerContact.Contact { get => FILERS_contact_name_; set => FILERS_contact_name_ = value; }
		string IFireFormPayerNames.FirstName { get => FILERS_firstname_; set => FILERS_firstname_ = value; }
		string IFireFormPayerNames.LastName { get => FILERS_lastname_; set => FILERS_lastname_ = value; }
		string IFireFormRecipient.TinNumber { get => STUDENTS_TIN_; set => STUDENTS_TIN_ = value; }
		string IFireFormRecipient.FirstName { get => STUDENTS_Name1_; set => STUDENTS_Name1_ = value; }
		string IFireFormRecipient.MiddleName { get => STUDENTS_middle_; set => STUDENTS_middle_ = value; }
		string IFireFormRecipient.LastName { get => STUDENTS_Name2_; set => STUDENTS_Name2_ = value; }
		string IFireFormRecipient.Suffix { get => STUDENTS_suffix_; set => STUDENTS_suffix_ = value; }
		string IFireFormRecipient.StreetAddress1 { get => STUDENTS_address_1_; set => STUDENTS_address_1_ = value; }
		string IFireFormRecipient.StreetAddress2 { get => STUDENTS_address_2_; set => STUDENTS_address_2_ = value; }
		string IFireFormRecipient.Country { get => STUDENTS_country_; set => STUDENTS_country_ = value; }
		string IFireFormRecipient.City { get => STUDENTS_city_; set => STUDENTS_city_ = value; }
		string IFireFormRecipient.State { get => STUDENTS_state_; set => STUDENTS_state_ = value; }
		string IFireFormRecipient.PostalCode { get => STUDENTS_zip_; set => STUDENTS_zip_ = value; }
		/// <summary>
		/// Recipient phone and email come from the Recipient_ fields rather than the STUDENTS_
		/// fields. RecipientToField maps them back the same way so errors land on these keys.
		/// </summary>
		string IFireFormRecipient.PhoneNumber { get => Recipient_phone_; set => Recipient_phone_ = value; }
		string IFireFormRecipient.Email { get => Recipient_email_; set => Recipient_email_ = value; }
		string IFireFormRecipientBusinessName.BusinessName { get => STUDENTS_businessname_; set => STUDENTS_businessname_ = value; }
		/// <summary>
		/// Turns an interface property name back into this form's field name, so payer errors are
		/// keyed by the real property. An unknown name returns an empty string, and the error is
		/// then recorded under an empty field key.
		/// </summary>
		private string PayerToField(string payerFieldName)
        {
			switch(payerFieldName)
            {
				case "TinNumber":
					return "FILERS_employer_ID_no_";
				case "FirstName":
					return "FILERS_firstname_";
				case "LastName":
					return "FILERS_lastname_";
				case "Name":
					return "FILERS_Name1_";
				case "StreetAddress":
					return "FILERS_address_1_";
				case "StreetAddress2":
					return "FILERS_address_2_";
				case "Country":
					return "FILERS_country_";
				case "City":
					return "FILERS_city_";
				case "State":
					return "FILERS_state_";
				case "PostalCode":
					return "FILERS_zip_";
				case "PhoneNumber":
					return "FILERS_telephone_number_";
				case "Email":
					return "FILERS_email_";
				case "Contact":
					return "FILERS_contact_name_";
				default:
					return "";
			}
		}
		/// <summary>
		/// The recipient counterpart of PayerToField. It covers the names used by
		/// RecipientValidation, including BusinessName and StreetAddress1, and returns an empty
		/// string for any other name.
		/// </summary>
		private string RecipientToField(string recipientFieldName)
        {
			switch(recipientFieldName)
            {
				case "TinNumber":
					return "STUDENTS_TIN_";
				case "FirstName":
					return "STUDENTS_Name1_";
				case "MiddleName":
					return "STUDENTS_middle_";
				case "LastName":
					return "STUDENTS_Name2_";
				case "Suffix":
					return "STUDENTS_suffix_";
				case "BusinessName":
					return "STUDENTS_businessname_";
				case "StreetAddress1":
					return "STUDENTS_address_1_";
				case "StreetAddress2":
					return "STUDENTS_address_2_";
				case "Country":
					return "STUDENTS_country_";
				case "City":
					return "STUDENTS_city_";
				case "State":
					return "STUDENTS_state_";
				case "PostalCode":
					return "STUDENTS_zip_";
				case "PhoneNumber":
					return "Recipient_phone_";
				case "Email":
					return "Recipient_email_";
				default:
					return "";
			}
		}
		/// <summary>
		/// Clearing first matters: without it, errors from an earlier call would stay in the result
		/// even after the data was fixed.
		/// </summary>
		public ValidationResult Validate()
		{
			_formErrors.Clear();
			_payerFields.Add("FILERS_employer_ID_no_");
			_payerFields.Add("FILERS_firstname_");
			_payerFields.Add("FILERS_lastname_");
			_payerFields.Add("FILERS_Name1_");
			_payerFields.Add("FILERS_address_1_");
			_payerFields.Add("FILERS_address_2_");
			_payerFields.Add("FILERS_country_");
			_payerFields.Add("FILERS_city_");
			_payerFields.Add("FILERS_state_");
			_payerFields.Add("FILERS_zip_");
			_payerFields.Add("FILERS_telephone_number_");
			_payerFields.Add("FILERS_email_");
			_payerFields.Add("FILERS_contact_name_");

			_recipientFields.Add("STUDENTS_TIN_");
			_recipientFields.Add("STUDENTS_Name1_");
			_recipientFields.Add("STUDENTS_middle_");
			_recipientFields.Add("STUDENTS_Name2_");
			_recipientFields.Add("STUDENTS_suffix_");
			_recipientFields.Add("STUDENTS_businessname_");
			_recipientFields.Add("STUDENTS_address_1_");
			_recipientFields.Add("STUDENTS_address_2_");
			_recipientFields.Add("STUDENTS_country_");
			_recipientFields.Add("STUDENTS_city_");
			_recipientFields.Add("STUDENTS_state_");
			_recipientFields.Add("STUDENTS_zip_");
			_recipientFields.Add("Recipient_phone_");
			_recipientFields.Add("Recipient_email_");

			//Determine type of personnel section
			IFireFormPayer payer = this as IFireFormPayer;
			// The class implements IFireFormPayer and IFireFormRecipient, so both casts succeed
			// and both section validations always run before FormValidation.
			if(payer != null)
            {
				PayerValidation(payer);
			}
			IFireFormRecipient recipient = this as IFireFormRecipient;
			if(recipient != null)
            {
				RecipientValidation(recipient);
			}
			FormValidation();

			//Determine the overall validity

			bool valid = true; //assumes
			bool isPayerValid = true; //assumes
			bool isRecipientValid = true; //assumes
			List<string> fieldValidatorList = new List<string>();
			HashSet<string> fieldValidatorMsgs = new HashSet<string>();

			// Only results with IsValid false are used. ValidateTrue and ValidateFalse only ever
			// add false results, so here every collected result counts.
			IEnumerable<IGrouping<string,ValidatorResult>> groupedErrors = _formErrors.Where(q => !q.IsValid).GroupBy(q => q.Field);
			foreach (var field in groupedErrors)
			{
				// Since we are iterating over an error, the whole is false
				valid = false;

				//Combine multiple validations against passed fields
				List<string> variableMessages = new List<string>();
				// Within a field, the Contains check keeps each message once in first-seen order.
				// fieldValidatorMsgs gathers the unique messages across the whole form for the
				// "form" entry.
				foreach (ValidatorResult validator in field.Distinct())
				{
					//Create unique list of validations
					if (!variableMessages.Contains(validator.Message))
					{
						variableMessages.Add(validator.Message);
					}

					//Create unique messages for the entire form
					fieldValidatorMsgs.Add(validator.Message);
				}
				string messages = string.Join("|", variableMessages);

				// A field can set the payer flag, the recipient flag or neither; amount and
				// account fields set neither and only appear as their own entries.
				if(_payerFields.Contains(field.Key))
				{
					isPayerValid = false;
				}
				if(_recipientFields.Contains(field.Key))
                {
					isRecipientValid = false;
                }

				//Format "field":"messages"
				fieldValidatorList.Add(string.Format("\"{0}\":\"{1}\"", field.Key, messages));
			}

			//Add in personnel section validation
			if (!isPayerValid) { fieldValidatorList.Add(string.Format("\"{0}\":\"{1}\"", "isPayerValid", "false")); }
			// Section flags are appended after all field entries, and only when false. A fully
			// valid form yields the string "{  }" with valid true.
			if (!isRecipientValid) { fieldValidatorList.Add(string.Format("\"{0}\":\"{1}\"", "isRecipientValid", "false")); }

			//Form message
			string otherMessages = string.Join("|", fieldValidatorMsgs);
			if(otherMessages.Length > 0)
            {
				// The "form" entry holds every distinct message on the form joined by "|", added
				// only when at least one error exists.
				fieldValidatorList.Add(string.Format("\"{0}\":\"{1}\"", "form", otherMessages));
            }
			// Messages are inserted as they are, so the result reads as JSON only while messages
			// contain no double quotes.
			string errors = "{ " + string.Join(", ", fieldValidatorList) + " }";
			
			return new ValidationResult(Id, valid, errors);
		}

		private void FormValidation()
		{
			// This pattern allows an optional minus, 1 to 10 digits, and an optional dot with 1 or
			// 2 decimals. An amount with 11 whole digits fails it and gets the 12-character
			// message.
			ValidateTrue(!Payments_received_.IsEmpty() && !Payments_received_.IsMatch(@"^-?([0-9]{1,10}[.][0-9]{1,2}|[0-9]{1,10}|^$)$"), "You can only enter up to 12 numeric characters in Box 1.", new[] { "Payments_received_" });
			ValidateTrue(!Adjustments_prior_year_.IsEmpty() && !Adjustments_prior_year_.IsMatch(@"^-?([0-9]{1,10}[.][0-9]{1,2}|[0-9]{1,10}|^$)$"), "You can only enter up to 12 numeric characters in Box 4.", new[] { "Adjustments_prior_year_" });
			ValidateTrue(!Scholarships_grants_.IsEmpty() && !Scholarships_grants_.IsMatch(@"^-?([0-9]{1,10}[.][0-9]{1,2}|[0-9]{1,10}|^$)$"), "You can only enter up to 12 numeric characters in Box 5.", new[] { "Scholarships_grants_" });
			ValidateTrue(!Adjustments_scholarships_.IsEmpty() && !Adjustments_scholarships_.IsMatch(@"^-?([0-9]{1,10}[.][0-9]{1,2}|[0-9]{1,10}|^$)$"), "You can only enter up to 12 numeric characters in Box 6.", new[] { "Adjustments_scholarships_" });
			ValidateTrue(!contract_reimb_refund_.IsEmpty() && !contract_reimb_refund_.IsMatch(@"^-?([0-9]{1,10}[.][0-9]{1,2}|[0-9]{1,10}|^$)$"), "You can only enter up to 12 numeric characters in Box 10.", new[] { "contract_reimb_refund_" });
			
			// This second pattern has no minus sign, so a negative amount such as -5 passes the
			// length check above but fails here with "Please enter a valid amount." Both checks
			// can add messages to the same field.
			ValidateTrue(!Payments_received_.IsEmpty() && !Payments_received_.IsMatch(@"^\d+(\.?\d{1,2})?$"), "Please enter a valid amount.", new[] { "Payments_received_" });
			ValidateTrue(!Adjustments_prior_year_.IsEmpty() && !Adjustments_prior_year_.IsMatch(@"^\d+(\.?\d{1,2})?$"), "Please enter a valid amount.", new[] { "Adjustments_prior_year_" });
			ValidateTrue(!Scholarships_grants_.IsEmpty() && !Scholarships_grants_.IsMatch(@"^\d+(\.?\d{1,2})?$"), "Please enter a valid amount.", new[] { "Scholarships_grants_" });
			ValidateTrue(!Adjustments_scholarships_.IsEmpty() && !Adjustments_scholarships_.IsMatch(@"^\d+(\.?\d{1,2})?$"), "Please enter a valid amount.", new[] { "Adjustments_scholarships_" });
			ValidateTrue(!contract_reimb_refund_.IsEmpty() && !contract_reimb_refund_.IsMatch(@"^\d+(\.?\d{1,2})?$"), "Please enter a valid amount.", new[] { "contract_reimb_refund_" });
			
			// Only fires when all five amounts are empty. It then adds the same message under each
			// of the five fields, so every one of them shows the error.
			ValidateTrue(Payments_received_.IsEmpty() && Adjustments_prior_year_.IsEmpty() && Scholarships_grants_.IsEmpty() && Adjustments_scholarships_.IsEmpty() && contract_reimb_refund_.IsEmpty(), "A value is required in at least one of Boxes 1, 4, 5, 6, or 10.", new[] { "Payments_received_", "Adjustments_prior_year_", "Scholarships_grants_", "Adjustments_scholarships_", "contract_reimb_refund_" });
			
			// For an original form with Box 7 true, Box 1 must be present and nonzero. For a
			// corrected form, the next rule accepts zero and only rejects an empty Box 1. Both add
			// the error to Box 7 and Box 1.
			ValidateTrue(!CORRECTED_.IsTrue() && includes_amounts_.IsTrue() && (Payments_received_.IsEmpty() || Payments_received_.IsZero()), "A value greater than 0 is required in Box 1 if Box 7 is True.", new[] { "includes_amounts_", "Payments_received_" });
			ValidateTrue(CORRECTED_.IsTrue() && includes_amounts_.IsTrue() && Payments_received_.IsEmpty(), "A value is required in Box 1 if Box 7 is True. Zero is accepted.", new[] { "includes_amounts_", "Payments_received_" });
			// Digits are stripped of every non-digit before comparing. For example, an account
			// "12-345 6789" and an EIN "123456789" both reduce to "123456789" and raise the error.
			ValidateTrue(!Service_Provider_Acct_No_.IsEmpty() && !FILERS_employer_ID_no_.IsEmpty() && Regex.Replace(Service_Provider_Acct_No_, @"[^0-9]+", "", RegexOptions.Compiled).IsEqual(Regex.Replace(FILERS_employer_ID_no_, @"[^0-9]+", "", RegexOptions.Compiled)), "Account number cannot be the filer's employer identification no.", new[] { "Service_Provider_Acct_No_" });
			ValidateTrue(!Service_Provider_Acct_No_.IsEmpty() && !STUDENTS_TIN_.IsEmpty() && Regex.Replace(Service_Provider_Acct_No_, @"[^0-9]+", "", RegexOptions.Compiled).IsEqual(Regex.Replace(STUDENTS_TIN_, @"[^0-9]+", "", RegexOptions.Compiled)), "Account number cannot be the student's TIN.", new[] { "Service_Provider_Acct_No_" });
			// The first pattern flags any character outside letters, digits and - ' . , &. The
			// second tests only the first character, so "-A1" fails because it starts with a
			// hyphen. The emptiness check comes first, which keeps the [0] index from running on
			// an empty value.
			ValidateTrue(!Service_Provider_Acct_No_.IsEmpty() && (Regex.IsMatch(Service_Provider_Acct_No_, "[^A-Za-z0-9-'.,&]", RegexOptions.Compiled) || Regex.IsMatch(Service_Provider_Acct_No_[0].ToString(), "[^A-Za-z0-9]", RegexOptions.Compiled)), "Only characters including A-Z, 0-9, hyphens ( - ), apostrophes ('), period (.), comma (,) and ampersand (&) can be used in Account Number. Must start with letter or number.", new[] { "Service_Provider_Acct_No_" });
			
			// Only applies when the student country is CA and a state is given. Because the setter
			// upper-cases, "on" is stored as "ON" and passes.
			ValidateTrue(STUDENTS_country_.IsMatch("CA") && !STUDENTS_state_.IsEmpty() && !STUDENTS_state_.IsMatch(@"^(AB|BC|MB|NB|NL|NS|NT|NU|ON|PE|QC|SK|YT)$"), "Please enter a valid Canadian Province or Territory code in Student Box 'State or province'.", new[] { "STUDENTS_state_" });
		
			
		}

		/// <summary>
		/// Adds payer errors keyed through PayerToField. Some rules only fire once another value is
		/// present, so an empty field gets "required" and not the format message too.
		/// </summary>
		private void PayerValidation(IFireFormPayer payer)
		{
			ValidateTrue(payer.TinNumber.IsEmpty(), "This field is required.", new[] { PayerToField("TinNumber") });

			// This class implements IFireFormPayerNames, so the branch below always runs and the
			// else branch is not reached for this form.
			IFireFormPayerNames payer_names = this as IFireFormPayerNames;
			if (payer_names != null)
			{
				// The TIN shape picks the required names: "12-3456789" (EIN shape) requires Name,
				// and "123-45-6789" (SSN shape) requires first and last name. A TIN matching
				// neither shape requires Name.
				ValidateTrue(payer.Name.IsEmpty() && payer.TinNumber.IsMatch(@"^\d{2}-\d{7}$"), "Payer's business or entity name is required when TIN type is EIN.", new[] { PayerToField("Name") });
				ValidateTrue(payer.Name.IsEmpty() && !payer.TinNumber.IsMatch(@"^\d{2}-\d{7}$") && !payer.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$"), "Payer's business or entity name is required.", new[] { PayerToField("Name") });
				ValidateTrue(payer_names.FirstName.IsEmpty() && payer.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$"), "Payer's first name is required if TIN type is SSN.", new[] { PayerToField("FirstName") });
				ValidateTrue(payer_names.LastName.IsEmpty() && payer.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$"), "Payer’s last name is required if TIN type is SSN.", new[] { PayerToField("LastName") });
			}
			else
			{
				ValidateTrue(payer.Name.IsEmpty(), "Payer's name is required.", new[] { PayerToField("Name") });
			}

			ValidateTrue(!payer.Name.IsEmpty() && !payer.Name.IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Payer name may only contain A-Z, 0-9, hyphens, apostrophes, period, comma, and ampersand.", new[] { PayerToField("Name") });

			ValidateTrue(payer.StreetAddress.IsEmpty(), "This field is required.", new[] { PayerToField("StreetAddress") });
			// An address made up only of zeros, such as "000", is rejected after trimming.
			ValidateTrue(!payer.StreetAddress.IsEmpty() && payer.StreetAddress.Trim().IsMatch(@"^[0]+$"), "Please enter a valid Address.", new[] { PayerToField("StreetAddress") });

			ValidateTrue(payer.Country.IsEmpty(), "This field is required.", new[] { PayerToField("Country") });
			// Country is upper-cased on set, so only "US" in any case passes. That is why the
			// payer state and ZIP checks below assume US formats.
			ValidateTrue(!payer.Country.IsEmpty() && !payer.Country.IsMatch(@"^(US)$"), "Only US is accepted for Payer country.", new[] { PayerToField("Country") });

			ValidateTrue(payer.State.IsEmpty(), "This field is required.", new[] { PayerToField("State") });
			// The list covers states, DC, territories and military codes; the state setter has
			// already upper-cased the value.
			ValidateTrue(!payer.State.IsEmpty()  && !payer.State.IsMatch(@"^(AL|AK|AZ|AR|CA|CO|CT|DE|DC|FL|GA|HI|ID|IL|IN|IA|KS|KY|LA|ME|MD|MA|MI|MN|MS|MO|MT|NE|NV|NH|NJ|NM|NY|NC|ND|OH|OK|OR|PA|RI|SC|SD|TN|TX|UT|VT|VA|WA|WV|WI|WY|AS|GU|PR|VI|AA|AE|AP|FM|MP|MH|PW)$"), "Please enter a valid state code.", new[] { PayerToField("State") });

			ValidateTrue(payer.City.IsEmpty(), "This field is required.", new[] { PayerToField("City") });
			ValidateTrue(!payer.City.IsEmpty() && !payer.City.Trim().IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Please enter a valid City.", new[] { PayerToField("City") });

			ValidateTrue(payer.PostalCode.IsEmpty(), "This field is required.", new[] { PayerToField("PostalCode") });
			if (! (this is I_1042_S))
			{
				// Accepted forms are 5 digits, 9 digits or 5-4 with a hyphen, e.g. "12345",
				// "123456789" or "12345-6789".
				ValidateTrue(!payer.PostalCode.IsEmpty() && !payer.PostalCode.IsMatch(@"^(\d{5})$|^(\d{9})$|^(\d{5})-(\d{4})$"), "Please enter a valid ZIP code.", new[] { PayerToField("PostalCode") });
			}

			// For an empty, US or CA country, this pattern accepts forms like "(555) 123-4567". It
			// rejects repeated-digit numbers such as 111-111-1111, the sequences 123-456-7890 and
			// 987-654-3210, area code 000 and a middle group of 000.
			ValidateTrue(!payer.PhoneNumber.IsEmpty() && ((payer.Country.IsEmpty() || payer.Country.IsEqual("US") || payer.Country.IsEqual("CA")) && !payer.PhoneNumber.IsMatch(@"^(?!\(?111\)?-? *(111)-? *-?(1111))(?!\(?222\)?-? *(222)-? *-?(2222))(?!\(?333\)?-? *(333)-? *-?(3333))(?!\(?444\)?-? *(444)-? *-?(4444))(?!\(?555\)?-? *(555)-? *-?(5555))(?!\(?666\)?-? *(666)-? *-?(6666))(?!\(?777\)?-? *(777)-? *-?(7777))(?!\(?888\)?-? *(888)-? *-?(8888))(?!\(?999\)?-? *(999)-? *-?(9999))(?!\(?987\)?-? *(654)-? *-?(3210))(?!\(?123\)?-? *(456)-? *-?(7890))(?!\(?000\)?)\(?\d{3}\)?-? *(?!000)\d{3}-? *-?\d{4}$")), "Please enter a valid phone number.", new[] { PayerToField("PhoneNumber") });

			// The local part allows letters, digits and a set of symbols, with single dots,
			// hyphens or plus signs between them. The domain needs at least one dot-separated part
			// after the first label.
			ValidateTrue(!payer.Email.IsEmpty() && !payer.Email.IsMatch(@"^(([A-Za-z0-9~!#$%^&*_+{}|?’=/`](\.|-|\+){0,1})+[A-Za-z0-9~!#$%^&*_+{}|?’=/`]|[A-Za-z0-9])\@([A-Za-z0-9])((-){0,1}[A-Za-z0-9])+((\.){1}[A-Za-z0-9]+)+$"), "Please enter a valid email.", new[] { PayerToField("Email") });

			// Each group of form interfaces adds the same "phone required" check with its own role
			// wording. Because this class implements I_1098_T, the Filer wording at least always
			// applies here.
			if (this is I_1099_MISC || this is I_1099_NEC || this is I_1099_B || this is I_1099_DIV || this is I_1099_INT || this is I_1099_R || this is I_1099_G)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Payer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is IW_2 || this is IW_2C || this is I_1094_C || this is I_1095_C)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Employer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_1098_T || this is I_1099_S || this is I_1099_K)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Filer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_1095_B || this is I_5498_QA)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Issuer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_5498)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Trustee or Issuer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_5498_SA || this is I_941)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Trustee Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_1098)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Lender Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_1099_C)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Creditor Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_1042_S)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Witholding Agent Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
			if (this is I_940)
			{
				ValidateTrue(payer.PhoneNumber.IsEmpty(), "Please enter a valid Employer Telephone no.", new[] { PayerToField("PhoneNumber") });
			}
		}
		/// <summary>
		/// Adds recipient errors keyed through RecipientToField. It mirrors PayerValidation, but
		/// the state, ZIP and phone formats depend on the student's country.
		/// </summary>
		private void RecipientValidation(IFireFormRecipient recipient)
		{
			if (!(this is I_1095_B))
			{
				ValidateTrue(recipient.TinNumber.IsEmpty(), "This field is required.", new[] { RecipientToField("TinNumber") });
			}

			ValidateTrue(!recipient.FirstName.IsEmpty() && !recipient.FirstName.IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Recipient first name may only contain A-Z, 0-9, hyphens, apostrophes, period, comma, and ampersand.", new[] { RecipientToField("FirstName") });

			// This class implements IFireFormRecipientBusinessName, so this branch always runs and
			// the last-name-only else rule is not used for this form.
			IFireFormRecipientBusinessName recipient_business = this as IFireFormRecipientBusinessName;
			if (recipient_business != null)
			{
				ValidateTrue(recipient_business.BusinessName.IsEmpty() && recipient.TinNumber.IsMatch(@"^\d{2}-\d{7}$"), "Recipient's business or entity name is required when TIN type is EIN.", new[] { RecipientToField("BusinessName") });
				ValidateTrue(recipient.FirstName.IsEmpty() && recipient.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$"), "Recipient's first name is required if TIN type is SSN.", new[] { RecipientToField("FirstName") });
				ValidateTrue(recipient.LastName.IsEmpty() && recipient.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$"), "Recipient's last name is required if TIN type is SSN.", new[] { RecipientToField("LastName") });
				// When the TIN is neither EIN nor SSN shaped, it needs either a business name or
				// both first and last names. A first name alone with no business name fails, and
				// the error goes to all three fields.
				ValidateTrue(recipient_business.BusinessName.IsEmpty() && (recipient.FirstName.IsEmpty() || recipient.LastName.IsEmpty()) && !recipient.TinNumber.IsMatch(@"^\d{3}-\d{2}-\d{4}$") && !recipient.TinNumber.IsMatch(@"^\d{2}-\d{7}$"), "You must enter either both first and last name or business or entity name.", new[] { RecipientToField("FirstName"), RecipientToField("LastName"), RecipientToField("BusinessName") });
			}
			else
			{
				ValidateTrue(recipient.LastName.IsEmpty(), "Recipient's last name is required.", new[] { RecipientToField("LastName") });
			}

			ValidateTrue(!recipient.LastName.IsEmpty() && !recipient.LastName.IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Recipient last name may only contain A-Z, 0-9, hyphens, apostrophes, period, comma, and ampersand.", new[] { RecipientToField("LastName") });
			// Combined with the 1-character limit on STUDENTS_middle_, this allows a single letter
			// or nothing.
			ValidateTrue(!recipient.MiddleName.IsEmpty() && !recipient.MiddleName.IsMatch(@"^[a-zA-Z]*$|^$"), "Recipient's Middle Initial may only contain 1 alpha character.", new[] { RecipientToField("MiddleName") });
			ValidateTrue(!recipient.Suffix.IsEmpty() && !recipient.Suffix.IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Recipient suffix may only contain A-Z, 0-9, hyphens, apostrophes, period, comma, and ampersand.", new[] { RecipientToField("Suffix") });


			ValidateTrue(recipient.StreetAddress1.IsEmpty(), "This field is required.", new[] { RecipientToField("StreetAddress1") });
			ValidateTrue(!recipient.StreetAddress1.IsEmpty() && recipient.StreetAddress1.Trim().IsMatch(@"^[0]+$"), "Please enter a valid Address.", new[] { RecipientToField("StreetAddress1") });

			ValidateTrue(recipient.Country.IsEmpty(), "This field is required.", new[] { RecipientToField("Country") });
			// Accepts only the two-letter codes in this list; the country setter has already cut
			// the value to 2 characters and upper-cased it.
			ValidateTrue(!recipient.Country.IsEmpty() && !recipient.Country.IsMatch(@"^(AF|AX|AL|AG|AQ|AN|AO|AV|AY|AC|AR|AM|AA|AT|AS|AU|AJ|BF|BA|FQ|BG|BB|BO|BE|BH|BN|BD|BT|BL|BK|BC|BV|BR|IO|VI|BX|BU|UV|BM|BY|CB|CM|CA|CV|CJ|CT|CD|CI|CH|KT|IP|CK|CO|CN|CF|CG|CW|CR|CS|IV|HR|CU|UC|CY|EZ|DA|DX|DJ|DO|DR|TT|EC|EG|ES|EK|ER|EN|ET|FK|FO|FM|FJ|FI|FR|FP|FS|GB|GA|GG|GM|GH|GI|GR|GL|GJ|GQ|GT|GK|GV|PU|GY|HA|HM|VT|HO|HK|HQ|HU|IC|IN|ID|IR|IZ|EI|IS|IT|JM|JN|JA|DQ|JE|JQ|JO|KZ|KE|KQ|KR|KN|KS|KV|KU|KG|LA|LG|LE|LT|LI|LY|LS|LH|LU|MC|MK|MA|MI|MY|MV|ML|MT|IM|RM|MR|MP|MF|MX|MQ|MD|MN|MG|MJ|MH|MO|MZ|WA|NR|BQ|NP|NL|NC|NZ|NU|NG|NI|NE|NF|CQ|NO|MU|OC|PK|PS|LQ|PM|PP|PF|PA|PE|RP|PC|PL|PO|RQ|QA|RO|RS|RW|TB|RN|WS|SM|TP|SA|SG|RI|SE|SL|SN|NN|LO|SI|BP|SO|SF|SX|SP|PG|CE|SH|SC|ST|SB|VC|SU|NS|SV|WZ|SW|SZ|SY|TW|TI|TZ|TH|TO|TL|TN|TD|TS|TU|TX|TK|TV|UG|UP|AE|UK|US|UY|UZ|NH|VE|VM|VQ|WQ|WF|WI|YM|ZA|ZI|OD)$"), "Please enter a valid country code.", new[] { RecipientToField("Country") });

			ValidateTrue(recipient.State.IsEmpty(), "This field is required.", new[] { RecipientToField("State") });
			// The US state list is only applied for country US. Other countries need only a
			// non-empty state, apart from the separate CA province rule in FormValidation.
			ValidateTrue(!recipient.Country.IsEmpty() && recipient.Country.IsEqual("US") && !recipient.State.IsEmpty() && !recipient.State.IsMatch(@"^(AL|AK|AZ|AR|CA|CO|CT|DE|DC|FL|GA|HI|ID|IL|IN|IA|KS|KY|LA|ME|MD|MA|MI|MN|MS|MO|MT|NE|NV|NH|NJ|NM|NY|NC|ND|OH|OK|OR|PA|RI|SC|SD|TN|TX|UT|VT|VA|WA|WV|WI|WY|AS|GU|PR|VI|AA|AE|AP|FM|MP|MH|PW)$"), "Please enter a valid state code.", new[] { RecipientToField("State") });

			ValidateTrue(recipient.City.IsEmpty(), "This field is required.", new[] { RecipientToField("City") });
			ValidateTrue(!recipient.City.IsEmpty() && !recipient.City.Trim().IsMatch(@"^[a-zA-Z0-9,.&'\- ]*$|^$"), "Please enter a valid City.", new[] { RecipientToField("City") });

			ValidateTrue(recipient.PostalCode.IsEmpty(), "This field is required.", new[] { RecipientToField("PostalCode") });
			if (!(this is I_1042_S))
			{
				// The ZIP format is only enforced for country US, so a foreign postal code passes
				// once it is non-empty.
				ValidateTrue(!recipient.Country.IsEmpty() && recipient.Country.IsEqual("US") && !recipient.PostalCode.IsEmpty() && !recipient.PostalCode.IsMatch(@"^(\d{5})$|^(\d{9})$|^(\d{5})-(\d{4})$"), "Please enter a valid ZIP code.", new[] { RecipientToField("PostalCode") });
			}

			ValidateTrue(!recipient.PhoneNumber.IsEmpty() && ((recipient.Country.IsEmpty() || recipient.Country.IsEqual("US") || recipient.Country.IsEqual("CA")) && !recipient.PhoneNumber.IsMatch(@"^(?!\(?111\)?-? *(111)-? *-?(1111))(?!\(?222\)?-? *(222)-? *-?(2222))(?!\(?333\)?-? *(333)-? *-?(3333))(?!\(?444\)?-? *(444)-? *-?(4444))(?!\(?555\)?-? *(555)-? *-?(5555))(?!\(?666\)?-? *(666)-? *-?(6666))(?!\(?777\)?-? *(777)-? *-?(7777))(?!\(?888\)?-? *(888)-? *-?(8888))(?!\(?999\)?-? *(999)-? *-?(9999))(?!\(?987\)?-? *(654)-? *-?(3210))(?!\(?123\)?-? *(456)-? *-?(7890))(?!\(?000\)?)\(?\d{3}\)?-? *(?!000)\d{3}-? *-?\d{4}$")), "Please enter a valid phone number.", new[] { RecipientToField("PhoneNumber") });
			// Allows an optional leading + followed by up to 19 digits, spaces, parentheses or
			// hyphens, or 1 to 20 of them without +. For example, "+44 20 7946 0000" passes.
			ValidateTrue(!recipient.PhoneNumber.IsEmpty() && ((recipient.Country.IsEmpty() || (!recipient.Country.IsEqual("US") && !recipient.Country.IsEqual("CA"))) && !recipient.PhoneNumber.IsMatch(@"^([+][\d\s\(\)-]{1,19}|[\d\s\(\)-]{1,20})$")), "Please enter a valid phone number.", new[] { RecipientToField("PhoneNumber") });

			ValidateTrue(!recipient.Email.IsEmpty() && !recipient.Email.IsMatch(@"^(([A-Za-z0-9~!#$%^&*_+{}|?’=/`](\.|-|\+){0,1})+[A-Za-z0-9~!#$%^&*_+{}|?’=/`]|[A-Za-z0-9])\@([A-Za-z0-9])((-){0,1}[A-Za-z0-9])+((\.){1}[A-Za-z0-9]+)+$"), "Please enter a valid email.", new[] { RecipientToField("Email") });
		}

		private void ValidateTrue(bool trueExpression, string message, params string[] fields)
		{
			if (trueExpression)
			{
				foreach (var field in fields)
				{
					_formErrors.Add(new ValidatorResult(false, message, field));
				}
			}
		}

		/// <summary>
		/// The inverse of ValidateTrue: it records an error when the expression is false, again
		/// once per listed field.
		/// </summary>
		private void ValidateFalse(bool falseExpression, string message, params string[] fields)
		{
			if (!falseExpression)
			{
				foreach (var field in fields)
				{
					_formErrors.Add(new ValidatorResult(false, message, field));
				}
			}
        }

		/// <summary>
		/// Names carry a "#" suffix after the property name, and values are read through the
		/// getters, so they come out already limited. The four formatted summary lines are computed
		/// at call time and come last.
		/// </summary>
		public List<FieldData> ToFieldData()
		{
			//Add all fields to field data list
			var fieldDataList = new List<FieldData>();
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_employer_ID_no_#", Value = FILERS_employer_ID_no_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_firstname_#", Value = FILERS_firstname_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_lastname_#", Value = FILERS_lastname_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_Name1_#", Value = FILERS_Name1_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_address_1_#", Value = FILERS_address_1_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_address_2_#", Value = FILERS_address_2_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_country_#", Value = FILERS_country_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_city_#", Value = FILERS_city_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_state_#", Value = FILERS_state_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_zip_#", Value = FILERS_zip_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_telephone_number_#", Value = FILERS_telephone_number_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_email_#", Value = FILERS_email_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_contact_name_#", Value = FILERS_contact_name_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_TIN_#", Value = STUDENTS_TIN_});
			// The bool and decimal entries use their own FieldData types and keep the nullable
			// values as they are, with no formatting here.
			fieldDataList.Add(new FieldDataBool{ Name = "TIN_verification_#", Value = TIN_verification_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_Name1_#", Value = STUDENTS_Name1_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_middle_#", Value = STUDENTS_middle_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_Name2_#", Value = STUDENTS_Name2_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_suffix_#", Value = STUDENTS_suffix_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_businessname_#", Value = STUDENTS_businessname_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_address_1_#", Value = STUDENTS_address_1_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_address_2_#", Value = STUDENTS_address_2_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_country_#", Value = STUDENTS_country_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_city_#", Value = STUDENTS_city_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_state_#", Value = STUDENTS_state_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_zip_#", Value = STUDENTS_zip_});
			fieldDataList.Add(new FieldDataString{ Name = "Recipient_phone_#", Value = Recipient_phone_});
			fieldDataList.Add(new FieldDataString{ Name = "Recipient_email_#", Value = Recipient_email_});
			fieldDataList.Add(new FieldDataDecimal{ Name = "Payments_received_#", Value = Payments_received_});
			fieldDataList.Add(new FieldDataDecimal{ Name = "Adjustments_prior_year_#", Value = Adjustments_prior_year_});
			fieldDataList.Add(new FieldDataDecimal{ Name = "Scholarships_grants_#", Value = Scholarships_grants_});
			fieldDataList.Add(new FieldDataDecimal{ Name = "Adjustments_scholarships_#", Value = Adjustments_scholarships_});
			fieldDataList.Add(new FieldDataBool{ Name = "includes_amounts_#", Value = includes_amounts_});
			fieldDataList.Add(new FieldDataBool{ Name = "half_time_student_#", Value = half_time_student_});
			fieldDataList.Add(new FieldDataBool{ Name = "graduate_student_#", Value = graduate_student_});
			fieldDataList.Add(new FieldDataDecimal{ Name = "contract_reimb_refund_#", Value = contract_reimb_refund_});
			fieldDataList.Add(new FieldDataString{ Name = "Service_Provider_Acct_No_#", Value = Service_Provider_Acct_No_});
			fieldDataList.Add(new FieldDataBool{ Name = "CORRECTED_#", Value = CORRECTED_});
			fieldDataList.Add(new FieldDataBool{ Name = "VOID_#", Value = VOID_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_combined_name_#", Value = FILERS_combined_name_});
			fieldDataList.Add(new FieldDataString{ Name = "FILERS_city_state_country_zip_#", Value = FILERS_city_state_country_zip_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_city_state_country_zip_#", Value = STUDENTS_city_state_country_zip_});
			fieldDataList.Add(new FieldDataString{ Name = "STUDENTS_combined_name_#", Value = STUDENTS_combined_name_});
			return fieldDataList;
		}

		/// <summary>
		/// Removes a leading underscore only when a digit follows, so "_1098" becomes "1098" while
		/// "_abc" and strings shorter than 2 stay as they are. A null argument throws at
		/// value.Length.
		/// </summary>
		private string StripLeadingUnderscore(string value)
		{
			if (value.Length >= 2 && value[0] == '_' && char.IsDigit(value[1]))
			{
				return value.Substring(1);
			}
			return value;
		}



	}




}
