namespace FireFormValidations
{
    /// <summary>
    /// A payer's name as written on the form: "First Last". Empty parts are left out.
    /// </summary>
    public class PayerFullNameFormatter
    {
        public string First { get; set; }
        public string Last { get; set; }

        public string Format()
        {
            return ValidationExtensions.JoinParts(" ", First, Last);
        }
    }

    /// <summary>
    /// A person's full name as written on the form: "Ann B Lee Jr". Empty parts are left out.
    /// </summary>
    public class FullNameFormatter
    {
        public string First { get; set; }
        public string Middle { get; set; }
        public string Last { get; set; }
        public string Suffix { get; set; }

        public string Format()
        {
            return ValidationExtensions.JoinParts(" ", First, Middle, Last, Suffix);
        }
    }

    /// <summary>
    /// The last address line as written on the form: "Austin, TX 78701 US". Empty parts are left
    /// out, and the comma only stands between the city and what follows it.
    /// </summary>
    public class CityStateZipCountryFormatter
    {
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }

        public string Format()
        {
            return ValidationExtensions.JoinParts(", ", City, ValidationExtensions.JoinParts(" ", State, Zip, Country));
        }
    }
}
