using System;
using System.Collections.Generic;
using System.Drawing;
using FireFormPDF;

namespace FireFormInterfaces
{
    /// <summary>
    /// The outcome of one rule for one field.
    /// </summary>
    public class ValidatorResult
    {
        public ValidatorResult(bool isValid, string message, string field)
        {
            IsValid = isValid;
            Message = message;
            Field = field;
        }

        public bool IsValid { get; }
        public string Message { get; }
        public string Field { get; }
    }

    /// <summary>
    /// A whole form's validation: its Id, whether it passed, and the errors text.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(long id, bool isValid, string errors)
        {
            Id = id;
            IsValid = isValid;
            Errors = errors;
        }

        public long Id { get; }
        public bool IsValid { get; }
        public string Errors { get; }
    }

    /// <summary>
    /// The outcome of one database operation. A failure carries the exception and the SQL text
    /// that was run.
    /// </summary>
    public class DatabaseOperationResult
    {
        public DatabaseOperationResult(bool success, Exception exception, string sql)
        {
            Success = success;
            Exception = exception;
            Sql = sql;
        }

        public bool Success { get; }
        public Exception Exception { get; }
        public string Sql { get; }
    }

    /// <summary>
    /// How forms are printed. The offsets are in points and only move and resize the pages sent
    /// to a printer.
    /// </summary>
    public class PrintParameters
    {
        public enum FormKindEnum { Form, Page }
        public enum PrintTypeEnum { Flattened, Interactive }

        public FormKindEnum FormKind { get; set; }
        public PrintTypeEnum PrintType { get; set; }
        public bool IsDraft { get; set; }
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();
        public PointF PrePrintedOffset { get; set; }
        public SizeF PrePrintedSizeOffset { get; set; }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// Splits a list into consecutive chunks of the given size, in order. The last chunk holds
        /// what is left.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            List<List<T>> chunks = new List<List<T>>();
            for (int i = 0; i < source.Count; i += chunkSize)
            {
                chunks.Add(source.GetRange(i, Math.Min(chunkSize, source.Count - i)));
            }
            return chunks;
        }
    }
}
