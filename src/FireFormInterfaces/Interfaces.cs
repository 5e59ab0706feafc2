using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace FireFormInterfaces
{
    /// <summary>
    /// A stored form's key. Every database operation matches rows to objects by it.
    /// </summary>
    public interface IId
    {
        long Id { get; set; }
    }

    public interface IFormValidation
    {
        ValidationResult Validate();
    }

    /// <summary>
    /// The payer's section as the shared validation rules see it, whatever a form calls its
    /// fields.
    /// </summary>
    public interface IFireFormPayer
    {
        string TinNumber { get; set; }
        string Name { get; set; }
        string StreetAddress { get; set; }
        string StreetAddress2 { get; set; }
        string Country { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }
        string PhoneNumber { get; set; }
        string Email { get; set; }
    }

    public interface IFireFormPayerContact
    {
        string Contact { get; set; }
    }

    /// <summary>
    /// A payer that can be a person, so the name rules follow the TIN type.
    /// </summary>
    public interface IFireFormPayerNames
    {
        string FirstName { get; set; }
        string LastName { get; set; }
    }

    /// <summary>
    /// The recipient's section as the shared validation rules see it.
    /// </summary>
    public interface IFireFormRecipient
    {
        string TinNumber { get; set; }
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string Suffix { get; set; }
        string StreetAddress1 { get; set; }
        string StreetAddress2 { get; set; }
        string Country { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }
        string PhoneNumber { get; set; }
        string Email { get; set; }
    }

    /// <summary>
    /// A recipient that can be a business, so the name rules follow the TIN type.
    /// </summary>
    public interface IFireFormRecipientBusinessName
    {
        string BusinessName { get; set; }
    }

    /// <summary>
    /// The connection, and the transaction if any, that the caller owns and hands to a database
    /// class.
    /// </summary>
    public interface IDatabaseConnection
    {
        SqlConnection Connection { get; }
        SqlTransaction Transaction { get; }
    }

    /// <summary>
    /// Stores one form type's objects. Items of other types in a list are passed over.
    /// </summary>
    public interface IDatabaseOperations
    {
        void SetEncryptionMethods(Func<string, string> encrypt, Func<string, string> decrypt);
        void SetConnection(IDatabaseConnection connection);
        DatabaseOperationResult Select(List<object> dataItems);
        DatabaseOperationResult Insert(List<object> dataItems);
        DatabaseOperationResult Update(List<object> dataItems);
        DatabaseOperationResult Delete(List<object> dataItems);
        List<object> ExtractOperableItems(List<object> objects);
        List<string> GetTableParameterColumnNames(string schemaName, string tableTypeName);
    }

    /// <summary>
    /// A print layout that fills its template and returns the PDF.
    /// </summary>
    public interface IPrint
    {
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);
    }

    /// <summary>
    /// A print layout that sends its filled pages to the printer.
    /// </summary>
    public interface IPhysicalPrint
    {
        void Print(List<object> forms, PrintParameters parameters);
    }
}
