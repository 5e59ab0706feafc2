// Part of SqlServerStandIn, a stand-in for SQL Server that runs only this project's own statements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// The rows of a table-valued parameter as the client sent them, before they are converted into
    /// the columns of their table type.
    /// </summary>
    public class TableValue
    {
        public string Schema;
        public string TypeName;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>
    /// What one statement gives back: a result set when Columns is set, and the rows it touched.
    /// </summary>
    public class StatementResult
    {
        public List<Column> Columns;
        public List<object[]> Rows = new List<object[]>();
        public long RowCount;
    }

    /// <summary>
    /// Runs the statement shapes that the 1098-T database class sends: INSERT ... SELECT FROM a
    /// table-valued parameter, UPDATE, SELECT and DELETE joined to one, and the table type column
    /// query. One lock serialises the statements of all connections.
    /// </summary>
    public class Engine
    {
        private const string Name = Schema.Name;
        private const string Table = Name + @"\s*\.\s*" + Name;
        private const string Join = @"\s+FROM\s+" + Table + @"\s+(?<a>\w+)\s+INNER\s+JOIN\s+(?<p>@\w+)\s+(?<b>\w+)\s+ON\s+(?<on>.+)$";
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex Insert = new Regex(@"^INSERT\s+INTO\s+" + Table + @"\s*\((?<c>[^)]*)\)\s*SELECT\s+(?<s>.+?)\s+FROM\s+(?<p>@\w+)$", Options);
        private static readonly Regex Update = new Regex(@"^UPDATE\s+(?<u>\w+)\s+SET\s+(?<s>.+?)" + Join, Options);
        private static readonly Regex Select = new Regex(@"^SELECT\s+(?<s>.+?)" + Join, Options);
        private static readonly Regex Delete = new Regex(@"^DELETE\s+(?<u>\w+)" + Join, Options);
        private static readonly Regex TypeColumns = new Regex(@"^SELECT c\.name AS (?<alias>\w+) FROM sys\.table_types tt INNER JOIN sys\.columns c ON c\.object_id ?= ?tt\.type_table_object_id INNER JOIN sys\.schemas s ON tt\.schema_id ?= ?s\.schema_id WHERE tt\.name ?= ?(?<t>@\w+) AND s\.name ?= ?(?<s>@\w+) ORDER BY tt\.name ?, ?c\.column_id$", Options);
        private static readonly Regex Reference = new Regex(@"^(?:(?<alias>\w+)\.)?" + Name + "$");

        private readonly Database _database;
        private readonly object _lock = new object();

        public Engine(Database database)
        {
            _database = database;
        }

        public StatementResult Execute(string sql, Dictionary<string, object> parameters)
        {
            // Every run of whitespace becomes one space, including inside quoted text, which SQL
            // Server would keep as sent.
            sql = Regex.Replace(sql, @"\s+", " ").Trim();
            lock (_lock)
            {
                Match match;
                if ((match = TypeColumns.Match(sql)).Success)
                {
                    return TableTypeColumns(match, parameters);
                }
                if ((match = Insert.Match(sql)).Success)
                {
                    return InsertRows(match, parameters);
                }
                if ((match = Update.Match(sql)).Success || (match = Select.Match(sql)).Success || (match = Delete.Match(sql)).Success)
                {
                    return Joined(match, parameters);
                }
                throw new SqlError(102, "The SQL Server stand-in runs only this project's own statements, not: " + sql);
            }
        }

        private StatementResult TableTypeColumns(Match match, Dictionary<string, object> parameters)
        {
            string typeName = Parameter(parameters, match.Groups["t"].Value) as string;
            string schemaName = Parameter(parameters, match.Groups["s"].Value) as string;
            var result = new StatementResult { Columns = new List<Column> { new Column { Name = match.Groups["alias"].Value, Type = new ColumnType { Kind = "nvarchar", Length = 128 } } } };
            if (_database.Types.TryGetValue(schemaName + "." + typeName, out var type))
            {
                result.Rows = type.Columns.Select(c => new object[] { c.Name }).ToList();
            }
            result.RowCount = result.Rows.Count;
            return result;
        }

        private StatementResult InsertRows(Match match, Dictionary<string, object> parameters)
        {
            var table = _database.FindTable(Schema.NameOf(match, 1), Schema.NameOf(match, 3));
            var (type, rows) = TableParameter(parameters, match.Groups["p"].Value);
            var targets = Schema.SplitTopLevel(match.Groups["c"].Value).Select(c => table.IndexOf(Resolve(c).Column)).ToList();
            var sources = Schema.SplitTopLevel(match.Groups["s"].Value).Select(c => type.IndexOf(Resolve(c).Column)).ToList();
            if (targets.Count != sources.Count)
            {
                throw new SqlError(120, "The select list for the INSERT statement contains fewer or more items than the insert list.");
            }
            // Key values are compared by plain object equality after conversion, so text keys must
            // match exactly in case and trailing spaces. SQL Server compares nvarchar keys by
            // collation instead: it ignores trailing spaces, and under a case-insensitive
            // collation it also treats 'A' and 'a' as the same key.
            var keys = new HashSet<object>(table.PrimaryKey < 0 ? new object[0] : table.Rows.Select(r => r[table.PrimaryKey]));
            var added = new List<object[]>();
            foreach (var row in rows)
            {
                var newRow = new object[table.Columns.Count];
                for (int i = 0; i < targets.Count; i++)
                {
                    newRow[targets[i]] = Convert(row[sources[i]], table.Columns[targets[i]]);
                }
                CheckRow(table, newRow);
                if (table.PrimaryKey >= 0 && !keys.Add(newRow[table.PrimaryKey]))
                {
                    throw new SqlError(2627, $"Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object '{table.Schema}.{table.Name}'. The duplicate key value is ({newRow[table.PrimaryKey]}).");
                }
                added.Add(newRow);
            }
            table.Rows.AddRange(added);
            return new StatementResult { RowCount = added.Count };
        }

        /// <summary>
        /// UPDATE, SELECT and DELETE: table alias a inner joined to the parameter's rows under alias
        /// b on one equality.
        /// </summary>
        private StatementResult Joined(Match match, Dictionary<string, object> parameters)
        {
            var table = _database.FindTable(Schema.NameOf(match, 1), Schema.NameOf(match, 3));
            var (type, rows) = TableParameter(parameters, match.Groups["p"].Value);
            string tableAlias = match.Groups["a"].Value, rowsAlias = match.Groups["b"].Value;
            Func<string, (bool onTable, int index, Column column)> bind = text =>
            {
                var (alias, name) = Resolve(text);
                bool onTable = alias == null ? table.Columns.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) : string.Equals(alias, tableAlias, StringComparison.OrdinalIgnoreCase);
                if (!onTable && alias != null && !string.Equals(alias, rowsAlias, StringComparison.OrdinalIgnoreCase))
                {
                    throw new SqlError(4104, $"The multi-part identifier \"{text}\" could not be bound.");
                }
                var source = onTable ? table : type;
                int index = source.IndexOf(name);
                return (onTable, index, source.Columns[index]);
            };

            var on = match.Groups["on"].Value.Split('=');
            if (on.Length != 2)
            {
                throw new SqlError(102, "The stand-in joins on one equality only.");
            }
            var left = bind(on[0].Trim());
            var right = bind(on[1].Trim());
            if (left.onTable == right.onTable)
            {
                throw new SqlError(102, "The stand-in joins a table column to a parameter column only.");
            }
            var tableKey = left.onTable ? left : right;
            var rowsKey = left.onTable ? right : left;
            // Join keys also match by exact object equality, unlike SQL Server, which compares
            // text by collation and pads trailing spaces before comparing.
            var byKey = rows.Where(r => r[rowsKey.index] != null).GroupBy(r => Convert(r[rowsKey.index], tableKey.column)).ToDictionary(g => g.Key, g => g.ToList());
            var matched = table.Rows.Where(r => r[tableKey.index] != null && byKey.ContainsKey(r[tableKey.index])).ToList();
            var verb = match.Value.Substring(0, 6).ToUpperInvariant();

            if (verb == "DELETE" || verb == "UPDATE")
            {
                if (!string.Equals(match.Groups["u"].Value, tableAlias, StringComparison.OrdinalIgnoreCase))
                {
                    throw new SqlError(4104, $"The stand-in changes only the table under alias {tableAlias}.");
                }
            }
            if (verb == "DELETE")
            {
                var removed = new HashSet<object[]>(matched);
                table.Rows.RemoveAll(removed.Contains);
                return new StatementResult { RowCount = matched.Count };
            }
            if (verb == "UPDATE")
            {
                var sets = Schema.SplitTopLevel(match.Groups["s"].Value).Select(s => s.Split('=')).Select(s => (target: bind(s[0].Trim()), source: bind(s[1].Trim()))).ToList();
                var updated = new List<(object[] row, object[] values)>();
                foreach (var row in matched)
                {
                    // When several parameter rows match one table row, the last one sent supplies
                    // the new values. SQL Server does not define which of the matching rows it
                    // uses.
                    var source = byKey[row[tableKey.index]].Last();
                    var values = (object[])row.Clone();
                    foreach (var (target, from) in sets)
                    {
                        values[target.index] = Convert((from.onTable ? row : source)[from.index], target.column);
                    }
                    CheckRow(table, values);
                    updated.Add((row, values));
                }
                foreach (var (row, values) in updated)
                {
                    Array.Copy(values, row, values.Length);
                }
                return new StatementResult { RowCount = matched.Count };
            }

            var selected = Schema.SplitTopLevel(match.Groups["s"].Value).Select(bind).ToList();
            var result = new StatementResult { Columns = selected.Select(s => s.column).ToList() };
            foreach (var row in matched)
            {
                foreach (var source in byKey[row[tableKey.index]])
                {
                    result.Rows.Add(selected.Select(s => (s.onTable ? row : source)[s.index]).ToArray());
                }
            }
            result.RowCount = result.Rows.Count;
            return result;
        }

        private static (string Alias, string Column) Resolve(string text)
        {
            var reference = Reference.Match(text.Trim());
            if (!reference.Success)
            {
                throw new SqlError(102, $"The stand-in takes only column names here, not '{text}'.");
            }
            return (reference.Groups["alias"].Success ? reference.Groups["alias"].Value : null, Schema.NameOf(reference, 1));
        }

        private static object Parameter(Dictionary<string, object> parameters, string name)
        {
            if (!parameters.TryGetValue(name, out var value))
            {
                throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");
            }
            return value;
        }

        /// <summary>
        /// The parameter's rows converted into its table type's columns, by position, as SQL Server
        /// does when it receives a table-valued parameter.
        /// </summary>
        private (Table type, List<object[]> rows) TableParameter(Dictionary<string, object> parameters, string name)
        {
            if (!(Parameter(parameters, name) is TableValue value))
            {
                throw new SqlError(1087, $"Must declare the table variable \"{name}\".");
            }
            var type = _database.FindType(value.Schema, value.TypeName);
            var rows = new List<object[]>();
            foreach (var sent in value.Rows)
            {
                if (sent.Length != type.Columns.Count)
                {
                    throw new SqlError(8047, $"The table-valued parameter {name} has {sent.Length} columns; its type {type.Schema}.{type.Name} has {type.Columns.Count}.");
                }
                var row = sent.Select((v, i) => Convert(v, type.Columns[i])).ToArray();
                CheckRow(type, row);
                rows.Add(row);
            }
            return (type, rows);
        }

        private static void CheckRow(Table table, object[] row)
        {
            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] == null && !table.Columns[i].Nullable)
                {
                    throw new SqlError(515, $"Cannot insert the value NULL into column '{table.Columns[i].Name}', table '{table.Schema}.{table.Name}'; column does not allow nulls.");
                }
            }
        }

        /// <summary>
        /// Converts a value into a column's type the way SQL Server's implicit conversion does for
        /// the values this project sends: text such as "True", "12" or "1250.50".
        /// </summary>
        public static object Convert(object value, Column column)
        {
            if (value == null)
            {
                return null;
            }
            var type = column.Type;
            string text = value is bool flag ? (flag ? "1" : "0") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            switch (type.Kind)
            {
                case "bigint":
                    if (value is long) return value;
                    if (long.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number)) return number;
                    throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{text}' to data type bigint.");
                case "bit":
                    if (value is bool) return value;
                    if (string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase)) return true;
                    if (string.Equals(text.Trim(), "false", StringComparison.OrdinalIgnoreCase)) return false;
                    if (decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var bit)) return bit != 0;
                    throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{text}' to data type bit.");
                case "decimal":
                    // NumberStyles.Float also accepts exponent forms such as 1e3, which SQL Server
                    // rejects when it converts text to decimal.
                    if (!decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var amount))
                    {
                        throw new SqlError(8114, "Error converting data type nvarchar to numeric.");
                    }
                    amount = Math.Round(amount, type.Scale, MidpointRounding.AwayFromZero);
                    if (Math.Abs(amount) >= (decimal)Math.Pow(10, type.Precision - type.Scale))
                    {
                        throw new SqlError(8115, "Arithmetic overflow error converting nvarchar to data type numeric.");
                    }
                    return amount;
                default:
                    if (type.Length >= 0 && text.Length > type.Length)
                    {
                        throw new SqlError(2628, $"String or binary data would be truncated in column '{column.Name}'. Truncated value: '{text.Substring(0, type.Length)}'.");
                    }
                    return text;
            }
        }
    }
}
