using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// Names the form a class serves, such as "1098-T". The forms program finds the data object,
    /// its database class and its print layouts by this value together with FormYear.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }

        public string FormType { get; }
    }

    /// <summary>
    /// The tax year a class serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public FormYearAttribute(short formYear)
        {
            FormYear = formYear;
        }

        public short FormYear { get; }
    }

    /// <summary>
    /// Marks the class that holds one form's data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataObjectAttribute : Attribute
    {
    }

    /// <summary>
    /// Names, on a data object, the class that stores it in the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataOperationClassAttribute : Attribute
    {
        public DataOperationClassAttribute(Type dataOperationClass)
        {
            DataOperationClass = dataOperationClass;
        }

        public Type DataOperationClass { get; }
    }

    /// <summary>
    /// Marks a class that stores forms in the database.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataOperationsAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a print layout and gives the file name of its PDF template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
