// Part of SqlServerStandIn, a stand-in for SQL Server that runs only this project's own statements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// A column type: bigint, bit, decimal(p,s) or nvarchar(n), with Length -1 for nvarchar(max).
    /// </summary>
    public class ColumnType
    {
        public string Kind;
        public int Length;
        public byte Precision;
        public byte Scale;
    }

    public class Column
    {
        public string Name;
        public ColumnType Type;
        public bool Nullable = true;
    }

    /// <summary>
    /// A table, or a table type, which holds no rows. Rows are stored in insertion order.
    /// </summary>
    public class Table
    {
        public string Schema;
        public string Name;
        public List<Column> Columns = new List<Column>();
        public int PrimaryKey = -1;
        public List<object[]> Rows = new List<object[]>();

        public int IndexOf(string column)
        {
            int index = Columns.FindIndex(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new SqlError(207, $"Invalid column name '{column}'.");
            }
            return index;
        }
    }

    /// <summary>
    /// The schemas, tables and table types that a schema script creates. Names compare without
    /// regard to case, as in a default SQL Server database.
    /// </summary>
    public class Database
    {
        public HashSet<string> Schemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Table> Tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Table> Types = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        public Table FindTable(string schema, string name)
        {
            if (!Tables.TryGetValue(schema + "." + name, out var table))
            {
                throw new SqlError(208, $"Invalid object name '{schema}.{name}'.");
            }
            return table;
        }

        public Table FindType(string schema, string name)
        {
            if (!Types.TryGetValue(schema + "." + name, out var type))
            {
                throw new SqlError(2715, $"Column, parameter, or variable #1: Cannot find data type {schema}.{name}.");
            }
            return type;
        }
    }

    /// <summary>
    /// An error the way SQL Server reports it: its number and message go back to the client in an
    /// ERROR token.
    /// </summary>
    public class SqlError : Exception
    {
        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }

    /// <summary>
    /// Reads CREATE SCHEMA, CREATE TYPE ... AS TABLE and CREATE TABLE statements from a T-SQL script.
    /// </summary>
    public static class Schema
    {
        public const string Name = @"(?:\[([^\]]+)\]|(\w+))";
        private static readonly Regex CreateSchema = new Regex(@"CREATE\s+SCHEMA\s+" + Name, RegexOptions.IgnoreCase);
        private static readonly Regex CreateTable = new Regex(@"CREATE\s+(TYPE|TABLE)\s+" + Name + @"\s*\.\s*" + Name + @"\s+(?:AS\s+TABLE\s*)?\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ColumnDefinition = new Regex(@"^" + Name + @"\s+(BIGINT|BIT|DECIMAL\s*\(\s*(\d+)\s*,\s*(\d+)\s*\)|NVARCHAR\s*\(\s*(\d+|MAX)\s*\))\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static Database Load(string script)
        {
            var database = new Database();
            script = Regex.Replace(script, @"--[^\n]*", "");
            foreach (var statement in Regex.Split(script, @"^\s*GO\s*$|;", RegexOptions.Multiline | RegexOptions.IgnoreCase).Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                var schema = CreateSchema.Match(statement);
                var table = CreateTable.Match(statement);
                if (table.Success)
                {
                    var created = ReadTable(NameOf(table, 2), NameOf(table, 4), table.Groups[6].Value);
                    (table.Groups[1].Value.ToUpperInvariant() == "TYPE" ? database.Types : database.Tables)[created.Schema + "." + created.Name] = created;
                }
                else if (schema.Success)
                {
                    database.Schemas.Add(NameOf(schema, 1));
                }
                else
                {
                    throw new FormatException("The stand-in cannot read this statement: " + statement);
                }
            }
            return database;
        }

        /// <summary>
        /// The bracketed or plain name held by the two groups that start at the given one.
        /// </summary>
        public static string NameOf(Match match, int group)
        {
            return match.Groups[group].Success ? match.Groups[group].Value : match.Groups[group + 1].Value;
        }

        private static Table ReadTable(string schema, string name, string body)
        {
            var table = new Table { Schema = schema, Name = name };
            foreach (var definition in SplitTopLevel(body))
            {
                var column = ColumnDefinition.Match(definition);
                if (!column.Success)
                {
                    throw new FormatException("The stand-in cannot read this column: " + definition);
                }
                var kind = column.Groups[3].Value.ToUpperInvariant();
                var type = new ColumnType { Kind = kind.StartsWith("DECIMAL") ? "decimal" : kind.StartsWith("NVARCHAR") ? "nvarchar" : kind.ToLowerInvariant() };
                if (type.Kind == "decimal")
                {
                    type.Precision = byte.Parse(column.Groups[4].Value);
                    type.Scale = byte.Parse(column.Groups[5].Value);
                }
                if (type.Kind == "nvarchar")
                {
                    type.Length = column.Groups[6].Value.ToUpperInvariant() == "MAX" ? -1 : int.Parse(column.Groups[6].Value);
                }
                var rest = column.Groups[7].Value.ToUpperInvariant();
                if (rest.Contains("PRIMARY KEY"))
                {
                    table.PrimaryKey = table.Columns.Count;
                }
                table.Columns.Add(new Column { Name = NameOf(column, 1), Type = type, Nullable = !rest.Contains("NOT NULL") && !rest.Contains("PRIMARY KEY") });
            }
            return table;
        }

        /// <summary>
        /// Splits on the commas that are not inside parentheses, so DECIMAL(12,2) stays whole.
        /// </summary>
        public static List<string> SplitTopLevel(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                if (text[i] == ')') depth--;
                if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start).Trim());
            return parts.Where(p => p.Length > 0).ToList();
        }
    }
}
