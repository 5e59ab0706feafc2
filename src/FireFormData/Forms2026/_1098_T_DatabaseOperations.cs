/*
 * Moves 1098-T form records between I_1098_T objects and the [Forms2026].[1098-T] table on SQL
 * Server. Each batch is sent as one table-valued parameter, @rows, of the Forms2026.1098-T_tbl
 * type. A caller first supplies a connection through SetConnection and may also supply encryption
 * delegates; each public operation then checks the connection, builds its SQL from the table
 * type's column list and runs that SQL once per batch. The column list is read from the server
 * catalog on first use and kept in a static list, so the SQL text, the DataTable rows and the
 * read-back mapping all follow the same set of columns. Select writes the query results back into
 * the caller's objects, matching them by Id through a map filled just before the query, while
 * Insert, Update and Delete only report success or the caught exception. The employer ID and the
 * student TIN can each be stored encrypted in a paired _enc column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using FireFormInterfaces;
using FireFormInterfaces.Forms2026;
using System.Collections.Concurrent;

namespace FireFormData.Forms2026
{
    /// <summary>
    /// Implements IDatabaseOperations for items of type I_1098_T; the attributes tag the class with
    /// the form type "1098-T" and the year 2026. An instance keeps its connection, transaction and
    /// delegates in fields. Select, Update and Delete each replace the same Id map, and Select
    /// reads that map while it maps the result rows.
    /// </summary>
    [FormType("1098-T")]
    [FormYear(2026)]
    [DataOperations()]
    public class _1098_T_DatabaseOperations : IDatabaseOperations
    {
        /// <summary>
        /// Set only by SetConnection. Select, Insert, Update and Delete each call CheckConnection
        /// first, which throws while this field is null.
        /// </summary>
        private SqlConnection _connection;
        /// <summary>
        /// May be null, in which case commands run on the connection without a transaction. When it
        /// is set, every command built here joins it, including the catalog query for column names.
        /// </summary>
        private SqlTransaction _transaction;
        /// <summary>
        /// When set, GetDataIntoTableValue stores the employer ID and the student TIN only in their
        /// _enc columns and sends an empty string in the plain columns.
        /// </summary>
        private Func<string, string> _encrypt;
        /// <summary>
        /// When set, FillObjectFromDataRow decrypts the _enc column only if the plain column is
        /// blank or whitespace. When null, the plain column is read as it is.
        /// </summary>
        private Func<string, string> _decrypt;

        /// <summary>
        /// Either delegate may be null, and the two are used independently: writing looks only at
        /// the encrypt delegate and reading looks only at the decrypt delegate. Rows are encoded
        /// when Insert or Update runs, so the delegates must be set before those calls to take
        /// effect.
        /// </summary>
        public void SetEncryptionMethods(Func<string, string> encrypt, Func<string, string> decrypt)
        {
            _encrypt = encrypt;
            _decrypt = decrypt;
        }

        /// <summary>
        /// Reads Connection and Transaction once and keeps the references, so a transaction started
        /// on the IDatabaseConnection afterwards is not used until this method is called again. It
        /// must precede Select, Insert, Update and Delete.
        /// </summary>
        public void SetConnection(IDatabaseConnection connection)
        {
            _connection = connection.Connection;
            _transaction = connection.Transaction;
        }

        /// <summary>
        /// Refreshes the given objects from the table. The Id map is rebuilt from the items first;
        /// ExecuteData then selects the matching rows and copies each one into the object with the
        /// same Id. Items whose Id has no row stay unchanged, and objects that are not I_1098_T are
        /// dropped. Both calls to ChangeListType build new lists, but the lists hold the same
        /// object references, so the values land in the caller's own objects.
        /// </summary>
        public DatabaseOperationResult Select(List<object> dataItems)
        {
            CheckConnection();
            string sql = GetSelectSql();
            // This step runs outside any try block, so duplicate Ids make ToDictionary throw an
            // ArgumentException to the caller before any SQL is sent. For example, two items with
            // Id 7 throw here.
            FillDictionary(ChangeListType(dataItems));
            return ExecuteData(ChangeListType(dataItems), sql);
        }

        /// <summary>
        /// Inserts the I_1098_T items, with each item's own Id written to the [Id] column. No Id
        /// map is built and nothing is read back into the objects.
        /// </summary>
        public DatabaseOperationResult Insert(List<object> dataItems)
        {
            CheckConnection();
            string sql = GetInsertSql();

            // Fewer than 1000 objects (999, for example) go in a single command, and 1000 or more
            // take the batched path. The count covers all the objects passed in, before
            // ChangeListType filters them.
            if (dataItems.Count < 1000)
            {
                return ExecuteSql(ChangeListType(dataItems), sql, _connection, _transaction);
            }
            else
            {
                string connectionString = _connection.ConnectionString;
                ConcurrentBag<DatabaseOperationResult> results = new ConcurrentBag<DatabaseOperationResult>();

                // Each batch from ChunkBy(500) runs in turn on the same connection and
                // transaction. A failed batch does not stop the later ones, because ExecuteSql
                // catches the exception and returns it.
                foreach (var items in dataItems.ChunkBy(500))
                {
                    var result = ExecuteSql(ChangeListType(items), sql, _connection, _transaction);
                    results.Add(result);
                }

                // A failed result is returned in preference to any success, so the caller sees an
                // exception whenever at least one batch failed. The bag's enumeration order is not
                // specified, so when several batches fail, which failure is returned is not fixed.
                foreach (var res in results)
                {
                    if (!res.Success) return res;
                }

                // Reached only when every batch succeeded. Each success result is built the same
                // way, as (true, null, ""), so taking any one of them gives the same answer.
                results.TryTake(out var value);
                return value;
            }
        }

        /// <summary>
        /// Overwrites every table-type column of each matching row with the item's values, nulls
        /// included, matching rows on Id. An item with no row in the table changes nothing.
        /// </summary>
        public DatabaseOperationResult Update(List<object> dataItems)
        {
            CheckConnection();
            string sql = GetUpdateSql();
            // Filling the Id map here rejects duplicate Ids with an ArgumentException before any
            // SQL runs. No rows are read back, so the map is not consulted afterwards.
            FillDictionary(ChangeListType(dataItems));

            return ExecuteSql(ChangeListType(dataItems), sql, _connection, _transaction);
        }

        public DatabaseOperationResult Delete(List<object> dataItems)
        {
            CheckConnection();
            string sql = GetDeleteSql();
            FillDictionary(ChangeListType(dataItems));
            return ExecuteSql(ChangeListType(dataItems), sql, _connection, _transaction);
        }

        /// <summary>
        /// Keeps only objects whose runtime type implements I_1098_T and drops the rest without any
        /// error; a null element throws NullReferenceException from GetType. For example, [item A,
        /// a string, item B] becomes [A, B].
        /// </summary>
        private List<I_1098_T> ChangeListType(List<object> objects)
        {
            var type = typeof(I_1098_T);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1098_T)q).ToList();
        }

        /// <summary>
        /// Applies the same filter as ChangeListType but returns the objects untyped, so a caller
        /// can pick out the items this class handles before calling the operations.
        /// </summary>
        public List<object> ExtractOperableItems(List<object> objects)
        {
            var type = typeof(I_1098_T);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).ToList();
        }

        /// <summary>
        /// Guards only the connection; the transaction and the encryption delegates may be null.
        /// </summary>
        private void CheckConnection()
        {
            if (_connection == null)
            {
                throw new Exception("SetConnection must be called before other methods");
            }
        }

        private void ClearDictionaries()
        {
            // Only the Id map is emptied here.
            _IdDataObjectDict.Clear();
        }

        /// <summary>
        /// Clears the current map and then replaces it with a new one keyed by Id. If ToDictionary
        /// throws on a duplicate Id, the field keeps the old map, which is now empty.
        /// </summary>
        private void FillDictionary(List<I_1098_T> dataItems)
        {
            ClearDictionaries();
            _IdDataObjectDict = dataItems.ToDictionary(x => x.Id, x => x);
        }

        /// <summary>
        /// Maps Id to object and is used by FindDataObjectUsingDataRow. It reflects only the items
        /// passed to the latest Select, Update or Delete on this instance.
        /// </summary>
        private Dictionary<Int64, I_1098_T> _IdDataObjectDict = new Dictionary<Int64, I_1098_T>();
        private Dictionary<Guid, I_1098_T> _ObjectIdDataObjectDict = new Dictionary<Guid, I_1098_T>();

        private DatabaseOperationResult ExecuteData(List<I_1098_T> dataItems, string sql)
        {
            if (_connection.State == ConnectionState.Closed)
            {
                // The connection is opened if it is closed and is left open afterwards; closing it
                // is left to the owner of the IDatabaseConnection.
                _connection.Open();
            }

            DatabaseOperationResult dataResult;

            using (SqlCommand sqlCommand = new SqlCommand())
            {
                // SqlClient refuses to run a command on a connection that has a pending local
                // transaction unless the command carries that transaction, so the transaction is
                // attached whenever one exists.
                if (_transaction != null)
                {
                    sqlCommand.Transaction = _transaction;
                }
                sqlCommand.Connection = _connection;
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = sql;

                // Built before the try block, so a failure while building the rows, such as an
                // encrypt delegate that throws, propagates to the caller instead of becoming a
                // failed result.
                DataTable dataTable = GetDataIntoTableValue(dataItems);

                // The type name must name the same table type that GetTableParameterColumnNames
                // reads, schema Forms2026 and type 1098-T_tbl, and the DataTable's columns follow
                // that type's order.
                var rowsParameter = new SqlParameter("@rows", SqlDbType.Structured)
                {
                    Value = dataTable,
                    TypeName = "Forms2026.1098-T_tbl"
                };

                sqlCommand.Parameters.Add(rowsParameter);

                try
                {
                    using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
                    {
                        DataSet dataSet = new DataSet();
                        // The SELECT produces a single result set, so Tables[0] holds all the
                        // matched rows.
                        sqlDataAdapter.Fill(dataSet);

                        DataTable dt = dataSet.Tables[0];
                        foreach (DataRow row in dt.Rows)
                        {
                            //this finds an existing object to populate
                            var dataObjectItem = FindDataObjectUsingDataRow(row);
                            // A row with no matching object is treated as an error rather than
                            // skipped. The exception lands in the catch below, so the result
                            // reports failure, yet the rows mapped before it have already been
                            // written into their objects.
                            if (dataObjectItem == null)
                            {
                                throw new Exception("Value not found when mapping results");
                            }
                            // Overwrites the object's properties, Id included, with the stored
                            // values.
                            FillObjectFromDataRow(row, dataObjectItem);
                        }
                    }

                    dataResult = new DatabaseOperationResult(true, null, "");
                }
                catch (Exception ex)
                {
                    // Any exception from the query or from the mapping becomes a failed result
                    // that carries the SQL text. A transaction, if there is one, is left for the
                    // caller to handle.
                    dataResult = new DatabaseOperationResult(false, ex, sql);
                }
            }

            return dataResult;
        }

        /// <summary>
        /// Returns null when the Id is not in the map, which ExecuteData treats as an error. The
        /// cast requires the Id column to arrive as a 64-bit integer, as a bigint column does; any
        /// other type throws InvalidCastException.
        /// </summary>
        private I_1098_T FindDataObjectUsingDataRow(DataRow row)
        {
            //default find using dictionary
            Int64 anId = (Int64)row["Id"];
            if (_IdDataObjectDict.ContainsKey(anId))
            {
                return _IdDataObjectDict[anId];
            }

            return null;
        }

        /// <summary>
        /// Copies each column that the table type has into the matching property. It checks the
        /// table type's column list rather than the row's own columns, which works because
        /// GetSelectSql selects exactly those columns plus their _enc partners. Adding a column
        /// therefore means changing this method, GetSelectSql, GetInsertSql, GetUpdateSql and
        /// GetDataIntoTableValue together. Field&lt;T&gt; turns a database null into null for
        /// strings and nullable types.
        /// </summary>
        private void FillObjectFromDataRow(DataRow row, I_1098_T dataObject)
        {
            // After the first call this list comes from the static cache, so rebuilding the set
            // for every row runs no query.
            List<string> fields = GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            HashSet<string> columnNameHashset = new HashSet<string>();
            foreach (var field in fields)
            {
                columnNameHashset.Add(field);
            }

            dataObject.Id = (Int64)row["Id"];

            // The plain column is read first even when decryption is available, so rows written
            // without encryption still load. For example, a plain value of "" with ciphertext in
            // _enc gives _decrypt(ciphertext), while a plain column that holds a value returns
            // that value and the _enc column is ignored.
            if (columnNameHashset.Contains("FILERS_employer_ID_no_"))
            {
                if (_decrypt != null)
                {
                    if (!string.IsNullOrWhiteSpace(row.Field<string>("FILERS_employer_ID_no_")))
                    {
                        dataObject.FILERS_employer_ID_no_ = row.Field<string>("FILERS_employer_ID_no_");
                    }
                    else
                    {
                        // Passes the _enc column's value to the delegate as it is, null included.
                        dataObject.FILERS_employer_ID_no_ = _decrypt(row.Field<string>("FILERS_employer_ID_no__enc"));
                    }
                }
                else
                {
                    // Without a decrypt delegate only the plain column is read, so a row stored
                    // encrypted loads with the empty string from its plain column.
                    dataObject.FILERS_employer_ID_no_ = row.Field<string>("FILERS_employer_ID_no_");
                }
            }

            if (columnNameHashset.Contains("FILERS_firstname_"))
            {
                dataObject.FILERS_firstname_ = row.Field<string>("FILERS_firstname_");
            }

            if (columnNameHashset.Contains("FILERS_lastname_"))
            {
                dataObject.FILERS_lastname_ = row.Field<string>("FILERS_lastname_");
            }

            if (columnNameHashset.Contains("FILERS_Name1_"))
            {
                dataObject.FILERS_Name1_ = row.Field<string>("FILERS_Name1_");
            }

            if (columnNameHashset.Contains("FILERS_address_1_"))
            {
                dataObject.FILERS_address_1_ = row.Field<string>("FILERS_address_1_");
            }

            if (columnNameHashset.Contains("FILERS_address_2_"))
            {
                dataObject.FILERS_address_2_ = row.Field<string>("FILERS_address_2_");
            }

            if (columnNameHashset.Contains("FILERS_country_"))
            {
                dataObject.FILERS_country_ = row.Field<string>("FILERS_country_");
            }

            if (columnNameHashset.Contains("FILERS_city_"))
            {
                dataObject.FILERS_city_ = row.Field<string>("FILERS_city_");
            }

            if (columnNameHashset.Contains("FILERS_state_"))
            {
                dataObject.FILERS_state_ = row.Field<string>("FILERS_state_");
            }

            if (columnNameHashset.Contains("FILERS_zip_"))
            {
                dataObject.FILERS_zip_ = row.Field<string>("FILERS_zip_");
            }

            if (columnNameHashset.Contains("FILERS_telephone_number_"))
            {
                dataObject.FILERS_telephone_number_ = row.Field<string>("FILERS_telephone_number_");
            }

            if (columnNameHashset.Contains("FILERS_email_"))
            {
                dataObject.FILERS_email_ = row.Field<string>("FILERS_email_");
            }

            if (columnNameHashset.Contains("FILERS_contact_name_"))
            {
                dataObject.FILERS_contact_name_ = row.Field<string>("FILERS_contact_name_");
            }

            // Applies the same plain-or-decrypt rule as the employer ID, using STUDENTS_TIN__enc.
            if (columnNameHashset.Contains("STUDENTS_TIN_"))
            {
                if (_decrypt != null)
                {
                    if (!string.IsNullOrWhiteSpace(row.Field<string>("STUDENTS_TIN_")))
                    {
                        dataObject.STUDENTS_TIN_ = row.Field<string>("STUDENTS_TIN_");
                    }
                    else
                    {
                        dataObject.STUDENTS_TIN_ = _decrypt(row.Field<string>("STUDENTS_TIN__enc"));
                    }
                }
                else
                {
                    dataObject.STUDENTS_TIN_ = row.Field<string>("STUDENTS_TIN_");
                }
            }

            // Field<bool?> needs a bit column or a null. Any other column type throws
            // InvalidCastException, which ExecuteData's catch turns into a failed result.
            if (columnNameHashset.Contains("TIN_verification_"))
            {
                dataObject.TIN_verification_ = row.Field<bool?>("TIN_verification_");
            }

            if (columnNameHashset.Contains("STUDENTS_Name1_"))
            {
                dataObject.STUDENTS_Name1_ = row.Field<string>("STUDENTS_Name1_");
            }

            if (columnNameHashset.Contains("STUDENTS_middle_"))
            {
                dataObject.STUDENTS_middle_ = row.Field<string>("STUDENTS_middle_");
            }

            if (columnNameHashset.Contains("STUDENTS_Name2_"))
            {
                dataObject.STUDENTS_Name2_ = row.Field<string>("STUDENTS_Name2_");
            }

            if (columnNameHashset.Contains("STUDENTS_suffix_"))
            {
                dataObject.STUDENTS_suffix_ = row.Field<string>("STUDENTS_suffix_");
            }

            if (columnNameHashset.Contains("STUDENTS_businessname_"))
            {
                dataObject.STUDENTS_businessname_ = row.Field<string>("STUDENTS_businessname_");
            }

            if (columnNameHashset.Contains("STUDENTS_address_1_"))
            {
                dataObject.STUDENTS_address_1_ = row.Field<string>("STUDENTS_address_1_");
            }

            if (columnNameHashset.Contains("STUDENTS_address_2_"))
            {
                dataObject.STUDENTS_address_2_ = row.Field<string>("STUDENTS_address_2_");
            }

            if (columnNameHashset.Contains("STUDENTS_country_"))
            {
                dataObject.STUDENTS_country_ = row.Field<string>("STUDENTS_country_");
            }

            if (columnNameHashset.Contains("STUDENTS_city_"))
            {
                dataObject.STUDENTS_city_ = row.Field<string>("STUDENTS_city_");
            }

            if (columnNameHashset.Contains("STUDENTS_state_"))
            {
                dataObject.STUDENTS_state_ = row.Field<string>("STUDENTS_state_");
            }

            if (columnNameHashset.Contains("STUDENTS_zip_"))
            {
                dataObject.STUDENTS_zip_ = row.Field<string>("STUDENTS_zip_");
            }

            if (columnNameHashset.Contains("Recipient_phone_"))
            {
                dataObject.Recipient_phone_ = row.Field<string>("Recipient_phone_");
            }

            if (columnNameHashset.Contains("Recipient_email_"))
            {
                dataObject.Recipient_email_ = row.Field<string>("Recipient_email_");
            }

            if (columnNameHashset.Contains("Payments_received_"))
            {
                // Field<decimal?> unboxes the value, so the column must come back as a type that
                // SqlClient maps to decimal.
                dataObject.Payments_received_ = row.Field<decimal?>("Payments_received_");
            }

            if (columnNameHashset.Contains("Adjustments_prior_year_"))
            {
                dataObject.Adjustments_prior_year_ = row.Field<decimal?>("Adjustments_prior_year_");
            }

            if (columnNameHashset.Contains("Scholarships_grants_"))
            {
                dataObject.Scholarships_grants_ = row.Field<decimal?>("Scholarships_grants_");
            }

            if (columnNameHashset.Contains("Adjustments_scholarships_"))
            {
                dataObject.Adjustments_scholarships_ = row.Field<decimal?>("Adjustments_scholarships_");
            }

            if (columnNameHashset.Contains("includes_amounts_"))
            {
                dataObject.includes_amounts_ = row.Field<bool?>("includes_amounts_");
            }

            if (columnNameHashset.Contains("half_time_student_"))
            {
                dataObject.half_time_student_ = row.Field<bool?>("half_time_student_");
            }

            if (columnNameHashset.Contains("graduate_student_"))
            {
                dataObject.graduate_student_ = row.Field<bool?>("graduate_student_");
            }

            if (columnNameHashset.Contains("contract_reimb_refund_"))
            {
                dataObject.contract_reimb_refund_ = row.Field<decimal?>("contract_reimb_refund_");
            }

            if (columnNameHashset.Contains("Service_Provider_Acct_No_"))
            {
                dataObject.Service_Provider_Acct_No_ = row.Field<string>("Service_Provider_Acct_No_");
            }

            if (columnNameHashset.Contains("CORRECTED_"))
            {
                dataObject.CORRECTED_ = row.Field<bool?>("CORRECTED_");
            }

            if (columnNameHashset.Contains("VOID_"))
            {
                dataObject.VOID_ = row.Field<bool?>("VOID_");
            }
        }

        private DatabaseOperationResult ExecuteSql(List<I_1098_T> dataItems, string sql, SqlConnection connection, SqlTransaction transaction)
        {
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            DatabaseOperationResult dataResult;

            using (SqlCommand sqlCommand = new SqlCommand())
            {
                if (transaction != null)
                {
                    sqlCommand.Transaction = transaction;
                }
                sqlCommand.Connection = connection;
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = sql;

                // Built outside the try block, so a missing column such as an _enc partner, or an
                // encrypt delegate that throws, raises an exception to the caller rather than a
                // failed result.
                DataTable dataTable = GetDataIntoTableValue(dataItems);

                var rowsParameter = new SqlParameter("@rows", SqlDbType.Structured)
                {
                    Value = dataTable,
                    TypeName = "Forms2026.1098-T_tbl"
                };

                sqlCommand.Parameters.Add(rowsParameter);

                try
                {
                    // The affected row count is discarded, so an Update or Delete that matches no
                    // row still reports success.
                    sqlCommand.ExecuteNonQuery();
                    dataResult = new DatabaseOperationResult(true, null, "");
                }
                catch (Exception ex)
                {
                    dataResult = new DatabaseOperationResult(false, ex, sql);
                }
            }

            return dataResult;
        }

        private DataTable GetDataIntoTableValue(List<I_1098_T> dataItems)
        {
            DataTable dataTable = new DataTable();

            List<string> columnNames = GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            HashSet<string> columnNameHashset = new HashSet<string>();
            foreach (var columnName in columnNames)
            {
                // Columns are added in the table type's order, which is what lets the rows line up
                // with the server type. They are added without a data type, so each one is a
                // string column, and booleans and decimals are converted to text here and
                // converted back by the server. Amounts are written in the invariant culture,
                // "1250.50", which the server reads whatever this machine's culture is.
                dataTable.Columns.Add(columnName);
                columnNameHashset.Add(columnName);
            }

            foreach (var dataItem in dataItems)
            {
                var rowData = dataTable.NewRow();
                // Id is written unconditionally, so the table type must have an Id column. It is
                // the join key for Select, Update and Delete and the inserted key for Insert.
                rowData["Id"] = dataItem.Id;


                if (columnNameHashset.Contains("CORRECTED_"))
                {
                    // A null flag is sent as DBNull, so the server receives NULL for that column.
                    if (dataItem.CORRECTED_ != null)
                    {
                        rowData["CORRECTED_"] = dataItem.CORRECTED_;
                    }
                    else
                    {
                        rowData["CORRECTED_"] = DBNull.Value;
                    }
                }

                if (columnNameHashset.Contains("FILERS_address_2_"))
                {
                    rowData["FILERS_address_2_"] = dataItem.FILERS_address_2_;
                }

                if (columnNameHashset.Contains("FILERS_telephone_number_"))
                {
                    rowData["FILERS_telephone_number_"] = dataItem.FILERS_telephone_number_;
                }

                // Both the plain and the _enc column are written, so the type must have
                // STUDENTS_TIN__enc whenever it has STUDENTS_TIN_; otherwise the row indexer
                // throws ArgumentException. With encryption the plain column holds an empty
                // string, and that empty string is what makes the read side fall back to
                // decrypting.
                if (columnNameHashset.Contains("STUDENTS_TIN_"))
                {
                    if (_encrypt != null)
                    {
                        rowData["STUDENTS_TIN_"] = string.Empty;
                        rowData["STUDENTS_TIN__enc"] = _encrypt(dataItem.STUDENTS_TIN_);
                    }
                    else
                    {
                        rowData["STUDENTS_TIN_"] = dataItem.STUDENTS_TIN_;
                        rowData["STUDENTS_TIN__enc"] = string.Empty;
                    }
                }

                if (columnNameHashset.Contains("STUDENTS_Name1_"))
                {
                    rowData["STUDENTS_Name1_"] = dataItem.STUDENTS_Name1_;
                }

                if (columnNameHashset.Contains("STUDENTS_Name2_"))
                {
                    rowData["STUDENTS_Name2_"] = dataItem.STUDENTS_Name2_;
                }

                if (columnNameHashset.Contains("FILERS_city_"))
                {
                    rowData["FILERS_city_"] = dataItem.FILERS_city_;
                }

                if (columnNameHashset.Contains("FILERS_address_1_"))
                {
                    rowData["FILERS_address_1_"] = dataItem.FILERS_address_1_;
                }

                if (columnNameHashset.Contains("STUDENTS_address_1_"))
                {
                    rowData["STUDENTS_address_1_"] = dataItem.STUDENTS_address_1_;
                }

                if (columnNameHashset.Contains("STUDENTS_address_2_"))
                {
                    rowData["STUDENTS_address_2_"] = dataItem.STUDENTS_address_2_;
                }

                if (columnNameHashset.Contains("STUDENTS_city_"))
                {
                    rowData["STUDENTS_city_"] = dataItem.STUDENTS_city_;
                }

                if (columnNameHashset.Contains("STUDENTS_state_"))
                {
                    rowData["STUDENTS_state_"] = dataItem.STUDENTS_state_;
                }

                if (columnNameHashset.Contains("STUDENTS_country_"))
                {
                    rowData["STUDENTS_country_"] = dataItem.STUDENTS_country_;
                }

                if (columnNameHashset.Contains("VOID_"))
                {
                    if (dataItem.VOID_ != null)
                    {
                        rowData["VOID_"] = dataItem.VOID_;
                    }
                    else
                    {
                        rowData["VOID_"] = DBNull.Value;
                    }
                }

                // Uses the same scheme as the student TIN. With encryption the ciphertext goes to
                // FILERS_employer_ID_no__enc and the plain column gets an empty string; without it
                // the plain value goes in and _enc gets an empty string.
                if (columnNameHashset.Contains("FILERS_employer_ID_no_"))
                {
                    if (_encrypt != null)
                    {
                        rowData["FILERS_employer_ID_no_"] = string.Empty;
                        rowData["FILERS_employer_ID_no__enc"] = _encrypt(dataItem.FILERS_employer_ID_no_);
                    }
                    else
                    {
                        rowData["FILERS_employer_ID_no_"] = dataItem.FILERS_employer_ID_no_;
                        rowData["FILERS_employer_ID_no__enc"] = string.Empty;
                    }
                }

                if (columnNameHashset.Contains("Service_Provider_Acct_No_"))
                {
                    rowData["Service_Provider_Acct_No_"] = dataItem.Service_Provider_Acct_No_;
                }

                if (columnNameHashset.Contains("Payments_received_"))
                {
                    // The ?. operator leaves a null amount as null instead of calling ToString on
                    // it.
                    rowData["Payments_received_"] = dataItem.Payments_received_?.ToString(CultureInfo.InvariantCulture);
                }

                if (columnNameHashset.Contains("Adjustments_prior_year_"))
                {
                    rowData["Adjustments_prior_year_"] = dataItem.Adjustments_prior_year_?.ToString(CultureInfo.InvariantCulture);
                }

                if (columnNameHashset.Contains("Adjustments_scholarships_"))
                {
                    rowData["Adjustments_scholarships_"] = dataItem.Adjustments_scholarships_?.ToString(CultureInfo.InvariantCulture);
                }

                if (columnNameHashset.Contains("includes_amounts_"))
                {
                    if (dataItem.includes_amounts_ != null)
                    {
                        rowData["includes_amounts_"] = dataItem.includes_amounts_;
                    }
                    else
                    {
                        rowData["includes_amounts_"] = DBNull.Value;
                    }
                }

                if (columnNameHashset.Contains("graduate_student_"))
                {
                    if (dataItem.graduate_student_ != null)
                    {
                        rowData["graduate_student_"] = dataItem.graduate_student_;
                    }
                    else
                    {
                        rowData["graduate_student_"] = DBNull.Value;
                    }
                }

                if (columnNameHashset.Contains("Scholarships_grants_"))
                {
                    rowData["Scholarships_grants_"] = dataItem.Scholarships_grants_?.ToString(CultureInfo.InvariantCulture);
                }

                if (columnNameHashset.Contains("contract_reimb_refund_"))
                {
                    rowData["contract_reimb_refund_"] = dataItem.contract_reimb_refund_?.ToString(CultureInfo.InvariantCulture);
                }

                if (columnNameHashset.Contains("FILERS_Name1_"))
                {
                    rowData["FILERS_Name1_"] = dataItem.FILERS_Name1_;
                }

                if (columnNameHashset.Contains("half_time_student_"))
                {
                    if (dataItem.half_time_student_ != null)
                    {
                        rowData["half_time_student_"] = dataItem.half_time_student_;
                    }
                    else
                    {
                        rowData["half_time_student_"] = DBNull.Value;
                    }
                }

                if (columnNameHashset.Contains("Recipient_email_"))
                {
                    rowData["Recipient_email_"] = dataItem.Recipient_email_;
                }

                if (columnNameHashset.Contains("Recipient_phone_"))
                {
                    rowData["Recipient_phone_"] = dataItem.Recipient_phone_;
                }

                if (columnNameHashset.Contains("FILERS_email_"))
                {
                    rowData["FILERS_email_"] = dataItem.FILERS_email_;
                }

                if (columnNameHashset.Contains("FILERS_state_"))
                {
                    rowData["FILERS_state_"] = dataItem.FILERS_state_;
                }

                if (columnNameHashset.Contains("FILERS_country_"))
                {
                    rowData["FILERS_country_"] = dataItem.FILERS_country_;
                }

                if (columnNameHashset.Contains("FILERS_contact_name_"))
                {
                    rowData["FILERS_contact_name_"] = dataItem.FILERS_contact_name_;
                }

                if (columnNameHashset.Contains("STUDENTS_zip_"))
                {
                    rowData["STUDENTS_zip_"] = dataItem.STUDENTS_zip_;
                }

                if (columnNameHashset.Contains("FILERS_zip_"))
                {
                    rowData["FILERS_zip_"] = dataItem.FILERS_zip_;
                }

                if (columnNameHashset.Contains("STUDENTS_suffix_"))
                {
                    rowData["STUDENTS_suffix_"] = dataItem.STUDENTS_suffix_;
                }

                if (columnNameHashset.Contains("STUDENTS_middle_"))
                {
                    rowData["STUDENTS_middle_"] = dataItem.STUDENTS_middle_;
                }

                if (columnNameHashset.Contains("STUDENTS_businessname_"))
                {
                    rowData["STUDENTS_businessname_"] = dataItem.STUDENTS_businessname_;
                }

                if (columnNameHashset.Contains("FILERS_lastname_"))
                {
                    rowData["FILERS_lastname_"] = dataItem.FILERS_lastname_;
                }

                if (columnNameHashset.Contains("FILERS_firstname_"))
                {
                    rowData["FILERS_firstname_"] = dataItem.FILERS_firstname_;
                }

                if (columnNameHashset.Contains("TIN_verification_"))
                {
                    if (dataItem.TIN_verification_ != null)
                    {
                        rowData["TIN_verification_"] = dataItem.TIN_verification_;
                    }
                    else
                    {
                        rowData["TIN_verification_"] = DBNull.Value;
                    }
                }

                dataTable.Rows.Add(rowData);
            }

            return dataTable;
        }

        private string GetInsertSql()
        {
            List<string> fields = GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            HashSet<string> columnNameHashset = new HashSet<string>();
            foreach (var field in fields)
            {
                columnNameHashset.Add(field);
            }
            string sql1 = "INSERT INTO [Forms2026].[1098-T] (";
            string sql2 = ") SELECT ";
            // [Id] is always included, so both lists end with a trailing ", " for the cut below to
            // remove.
            sql1 += "[Id], ";
            sql2 += "[Id], ";

            if (columnNameHashset.Contains("CORRECTED_"))
            {
                sql1 += "[CORRECTED_], ";
                sql2 += "[CORRECTED_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_2_"))
            {
                sql1 += "[FILERS_address_2_], ";
                sql2 += "[FILERS_address_2_], ";
            }

            if (columnNameHashset.Contains("FILERS_telephone_number_"))
            {
                sql1 += "[FILERS_telephone_number_], ";
                sql2 += "[FILERS_telephone_number_], ";
            }

            // The _enc partner is listed whenever the plain column is, matching the two values
            // that GetDataIntoTableValue writes.
            if (columnNameHashset.Contains("STUDENTS_TIN_"))
            {
                sql1 += "[STUDENTS_TIN_], ";
                sql2 += "[STUDENTS_TIN_], ";
                sql1 += "[STUDENTS_TIN__enc], ";
                sql2 += "[STUDENTS_TIN__enc], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name1_"))
            {
                sql1 += "[STUDENTS_Name1_], ";
                sql2 += "[STUDENTS_Name1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name2_"))
            {
                sql1 += "[STUDENTS_Name2_], ";
                sql2 += "[STUDENTS_Name2_], ";
            }

            if (columnNameHashset.Contains("FILERS_city_"))
            {
                sql1 += "[FILERS_city_], ";
                sql2 += "[FILERS_city_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_1_"))
            {
                sql1 += "[FILERS_address_1_], ";
                sql2 += "[FILERS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_1_"))
            {
                sql1 += "[STUDENTS_address_1_], ";
                sql2 += "[STUDENTS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_2_"))
            {
                sql1 += "[STUDENTS_address_2_], ";
                sql2 += "[STUDENTS_address_2_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_city_"))
            {
                sql1 += "[STUDENTS_city_], ";
                sql2 += "[STUDENTS_city_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_state_"))
            {
                sql1 += "[STUDENTS_state_], ";
                sql2 += "[STUDENTS_state_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_country_"))
            {
                sql1 += "[STUDENTS_country_], ";
                sql2 += "[STUDENTS_country_], ";
            }

            if (columnNameHashset.Contains("VOID_"))
            {
                sql1 += "[VOID_], ";
                sql2 += "[VOID_], ";
            }

            if (columnNameHashset.Contains("FILERS_employer_ID_no_"))
            {
                sql1 += "[FILERS_employer_ID_no_], ";
                sql2 += "[FILERS_employer_ID_no_], ";
                sql1 += "[FILERS_employer_ID_no__enc], ";
                sql2 += "[FILERS_employer_ID_no__enc], ";
            }

            if (columnNameHashset.Contains("Service_Provider_Acct_No_"))
            {
                sql1 += "[Service_Provider_Acct_No_], ";
                sql2 += "[Service_Provider_Acct_No_], ";
            }

            if (columnNameHashset.Contains("Payments_received_"))
            {
                sql1 += "[Payments_received_], ";
                sql2 += "[Payments_received_], ";
            }

            if (columnNameHashset.Contains("Adjustments_prior_year_"))
            {
                sql1 += "[Adjustments_prior_year_], ";
                sql2 += "[Adjustments_prior_year_], ";
            }

            if (columnNameHashset.Contains("Adjustments_scholarships_"))
            {
                sql1 += "[Adjustments_scholarships_], ";
                sql2 += "[Adjustments_scholarships_], ";
            }

            if (columnNameHashset.Contains("includes_amounts_"))
            {
                sql1 += "[includes_amounts_], ";
                sql2 += "[includes_amounts_], ";
            }

            if (columnNameHashset.Contains("graduate_student_"))
            {
                sql1 += "[graduate_student_], ";
                sql2 += "[graduate_student_], ";
            }

            if (columnNameHashset.Contains("Scholarships_grants_"))
            {
                sql1 += "[Scholarships_grants_], ";
                sql2 += "[Scholarships_grants_], ";
            }

            if (columnNameHashset.Contains("contract_reimb_refund_"))
            {
                sql1 += "[contract_reimb_refund_], ";
                sql2 += "[contract_reimb_refund_], ";
            }

            if (columnNameHashset.Contains("FILERS_Name1_"))
            {
                sql1 += "[FILERS_Name1_], ";
                sql2 += "[FILERS_Name1_], ";
            }

            if (columnNameHashset.Contains("half_time_student_"))
            {
                sql1 += "[half_time_student_], ";
                sql2 += "[half_time_student_], ";
            }

            if (columnNameHashset.Contains("Recipient_email_"))
            {
                sql1 += "[Recipient_email_], ";
                sql2 += "[Recipient_email_], ";
            }

            if (columnNameHashset.Contains("Recipient_phone_"))
            {
                sql1 += "[Recipient_phone_], ";
                sql2 += "[Recipient_phone_], ";
            }

            if (columnNameHashset.Contains("FILERS_email_"))
            {
                sql1 += "[FILERS_email_], ";
                sql2 += "[FILERS_email_], ";
            }

            if (columnNameHashset.Contains("FILERS_state_"))
            {
                sql1 += "[FILERS_state_], ";
                sql2 += "[FILERS_state_], ";
            }

            if (columnNameHashset.Contains("FILERS_country_"))
            {
                sql1 += "[FILERS_country_], ";
                sql2 += "[FILERS_country_], ";
            }

            if (columnNameHashset.Contains("FILERS_contact_name_"))
            {
                sql1 += "[FILERS_contact_name_], ";
                sql2 += "[FILERS_contact_name_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_zip_"))
            {
                sql1 += "[STUDENTS_zip_], ";
                sql2 += "[STUDENTS_zip_], ";
            }

            if (columnNameHashset.Contains("FILERS_zip_"))
            {
                sql1 += "[FILERS_zip_], ";
                sql2 += "[FILERS_zip_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_suffix_"))
            {
                sql1 += "[STUDENTS_suffix_], ";
                sql2 += "[STUDENTS_suffix_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_middle_"))
            {
                sql1 += "[STUDENTS_middle_], ";
                sql2 += "[STUDENTS_middle_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_businessname_"))
            {
                sql1 += "[STUDENTS_businessname_], ";
                sql2 += "[STUDENTS_businessname_], ";
            }

            if (columnNameHashset.Contains("FILERS_lastname_"))
            {
                sql1 += "[FILERS_lastname_], ";
                sql2 += "[FILERS_lastname_], ";
            }

            if (columnNameHashset.Contains("FILERS_firstname_"))
            {
                sql1 += "[FILERS_firstname_], ";
                sql2 += "[FILERS_firstname_], ";
            }

            if (columnNameHashset.Contains("TIN_verification_"))
            {
                sql1 += "[TIN_verification_], ";
                sql2 += "[TIN_verification_], ";
            }

            // Removes the final ", " from each list, two characters in each case.
            sql1 = sql1.Substring(0, sql1.Length - 2);
            sql2 = sql2.Substring(0, sql2.Length - 2);

            return sql1 + sql2 + " FROM @rows";
        }

        private string GetUpdateSql()
        {
            List<string> fields = GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            HashSet<string> columnNameHashset = new HashSet<string>();
            foreach (var field in fields)
            {
                columnNameHashset.Add(field);
            }
            string sql1 = "UPDATE a SET ";
            string sql2 = " FROM [Forms2026].[1098-T] a INNER JOIN @rows b ";
            string sql3 = "ON a.[Id] = b.Id";

            if (columnNameHashset.Contains("CORRECTED_"))
            {
                sql1 += "a.[CORRECTED_] = b.[CORRECTED_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_2_"))
            {
                sql1 += "a.[FILERS_address_2_] = b.[FILERS_address_2_], ";
            }

            if (columnNameHashset.Contains("FILERS_telephone_number_"))
            {
                sql1 += "a.[FILERS_telephone_number_] = b.[FILERS_telephone_number_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_TIN_"))
            {
                // Both the plain and the _enc column are assigned, so rewriting a row with
                // encryption on replaces the old plain value with an empty string.
                sql1 += "a.[STUDENTS_TIN_] = b.[STUDENTS_TIN_], ";
                sql1 += "a.[STUDENTS_TIN__enc] = b.[STUDENTS_TIN__enc], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name1_"))
            {
                sql1 += "a.[STUDENTS_Name1_] = b.[STUDENTS_Name1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name2_"))
            {
                sql1 += "a.[STUDENTS_Name2_] = b.[STUDENTS_Name2_], ";
            }

            if (columnNameHashset.Contains("FILERS_city_"))
            {
                sql1 += "a.[FILERS_city_] = b.[FILERS_city_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_1_"))
            {
                sql1 += "a.[FILERS_address_1_] = b.[FILERS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_1_"))
            {
                sql1 += "a.[STUDENTS_address_1_] = b.[STUDENTS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_2_"))
            {
                sql1 += "a.[STUDENTS_address_2_] = b.[STUDENTS_address_2_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_city_"))
            {
                sql1 += "a.[STUDENTS_city_] = b.[STUDENTS_city_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_state_"))
            {
                sql1 += "a.[STUDENTS_state_] = b.[STUDENTS_state_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_country_"))
            {
                sql1 += "a.[STUDENTS_country_] = b.[STUDENTS_country_], ";
            }

            if (columnNameHashset.Contains("VOID_"))
            {
                sql1 += "a.[VOID_] = b.[VOID_], ";
            }

            if (columnNameHashset.Contains("FILERS_employer_ID_no_"))
            {
                sql1 += "a.[FILERS_employer_ID_no_] = b.[FILERS_employer_ID_no_], ";
                sql1 += "a.[FILERS_employer_ID_no__enc] = b.[FILERS_employer_ID_no__enc], ";
            }

            if (columnNameHashset.Contains("Service_Provider_Acct_No_"))
            {
                sql1 += "a.[Service_Provider_Acct_No_] = b.[Service_Provider_Acct_No_], ";
            }

            if (columnNameHashset.Contains("Payments_received_"))
            {
                sql1 += "a.[Payments_received_] = b.[Payments_received_], ";
            }

            if (columnNameHashset.Contains("Adjustments_prior_year_"))
            {
                sql1 += "a.[Adjustments_prior_year_] = b.[Adjustments_prior_year_], ";
            }

            if (columnNameHashset.Contains("Adjustments_scholarships_"))
            {
                sql1 += "a.[Adjustments_scholarships_] = b.[Adjustments_scholarships_], ";
            }

            if (columnNameHashset.Contains("includes_amounts_"))
            {
                sql1 += "a.[includes_amounts_] = b.[includes_amounts_], ";
            }

            if (columnNameHashset.Contains("graduate_student_"))
            {
                sql1 += "a.[graduate_student_] = b.[graduate_student_], ";
            }

            if (columnNameHashset.Contains("Scholarships_grants_"))
            {
                sql1 += "a.[Scholarships_grants_] = b.[Scholarships_grants_], ";
            }

            if (columnNameHashset.Contains("contract_reimb_refund_"))
            {
                sql1 += "a.[contract_reimb_refund_] = b.[contract_reimb_refund_], ";
            }

            if (columnNameHashset.Contains("FILERS_Name1_"))
            {
                sql1 += "a.[FILERS_Name1_] = b.[FILERS_Name1_], ";
            }

            if (columnNameHashset.Contains("half_time_student_"))
            {
                sql1 += "a.[half_time_student_] = b.[half_time_student_], ";
            }

            if (columnNameHashset.Contains("Recipient_email_"))
            {
                sql1 += "a.[Recipient_email_] = b.[Recipient_email_], ";
            }

            if (columnNameHashset.Contains("Recipient_phone_"))
            {
                sql1 += "a.[Recipient_phone_] = b.[Recipient_phone_], ";
            }

            if (columnNameHashset.Contains("FILERS_email_"))
            {
                sql1 += "a.[FILERS_email_] = b.[FILERS_email_], ";
            }

            if (columnNameHashset.Contains("FILERS_state_"))
            {
                sql1 += "a.[FILERS_state_] = b.[FILERS_state_], ";
            }

            if (columnNameHashset.Contains("FILERS_country_"))
            {
                sql1 += "a.[FILERS_country_] = b.[FILERS_country_], ";
            }

            if (columnNameHashset.Contains("FILERS_contact_name_"))
            {
                sql1 += "a.[FILERS_contact_name_] = b.[FILERS_contact_name_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_zip_"))
            {
                sql1 += "a.[STUDENTS_zip_] = b.[STUDENTS_zip_], ";
            }

            if (columnNameHashset.Contains("FILERS_zip_"))
            {
                sql1 += "a.[FILERS_zip_] = b.[FILERS_zip_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_suffix_"))
            {
                sql1 += "a.[STUDENTS_suffix_] = b.[STUDENTS_suffix_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_middle_"))
            {
                sql1 += "a.[STUDENTS_middle_] = b.[STUDENTS_middle_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_businessname_"))
            {
                sql1 += "a.[STUDENTS_businessname_] = b.[STUDENTS_businessname_], ";
            }

            if (columnNameHashset.Contains("FILERS_lastname_"))
            {
                sql1 += "a.[FILERS_lastname_] = b.[FILERS_lastname_], ";
            }

            if (columnNameHashset.Contains("FILERS_firstname_"))
            {
                sql1 += "a.[FILERS_firstname_] = b.[FILERS_firstname_], ";
            }

            if (columnNameHashset.Contains("TIN_verification_"))
            {
                sql1 += "a.[TIN_verification_] = b.[TIN_verification_], ";
            }

            // Drops the trailing ", " after the last assignment, before the FROM clause is
            // appended.
            sql1 = sql1.Substring(0, sql1.Length - 2);
            return sql1 + sql2 + sql3;
        }

        private string GetSelectSql()
        {
            List<string> fields = GetTableParameterColumnNames("Forms2026", "1098-T_tbl");
            HashSet<string> columnNameHashset = new HashSet<string>();
            foreach (var field in fields)
            {
                columnNameHashset.Add(field);
            }
            string sql1 = "SELECT a.[Id], ";
            string sql2 = " FROM [Forms2026].[1098-T] a INNER JOIN @rows b ";
            string sql3 = "ON a.[Id] = b.Id";

            if (columnNameHashset.Contains("CORRECTED_"))
            {
                sql1 += "a.[CORRECTED_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_2_"))
            {
                sql1 += "a.[FILERS_address_2_], ";
            }

            if (columnNameHashset.Contains("FILERS_telephone_number_"))
            {
                sql1 += "a.[FILERS_telephone_number_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_TIN_"))
            {
                sql1 += "a.[STUDENTS_TIN_], ";
                sql1 += "a.[STUDENTS_TIN__enc], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name1_"))
            {
                sql1 += "a.[STUDENTS_Name1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_Name2_"))
            {
                sql1 += "a.[STUDENTS_Name2_], ";
            }

            if (columnNameHashset.Contains("FILERS_city_"))
            {
                sql1 += "a.[FILERS_city_], ";
            }

            if (columnNameHashset.Contains("FILERS_address_1_"))
            {
                sql1 += "a.[FILERS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_1_"))
            {
                sql1 += "a.[STUDENTS_address_1_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_address_2_"))
            {
                sql1 += "a.[STUDENTS_address_2_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_city_"))
            {
                sql1 += "a.[STUDENTS_city_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_state_"))
            {
                sql1 += "a.[STUDENTS_state_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_country_"))
            {
                sql1 += "a.[STUDENTS_country_], ";
            }

            if (columnNameHashset.Contains("VOID_"))
            {
                sql1 += "a.[VOID_], ";
            }

            if (columnNameHashset.Contains("FILERS_employer_ID_no_"))
            {
                sql1 += "a.[FILERS_employer_ID_no_], ";
                sql1 += "a.[FILERS_employer_ID_no__enc], ";
            }

            if (columnNameHashset.Contains("Service_Provider_Acct_No_"))
            {
                sql1 += "a.[Service_Provider_Acct_No_], ";
            }

            if (columnNameHashset.Contains("Payments_received_"))
            {
                sql1 += "a.[Payments_received_], ";
            }

            if (columnNameHashset.Contains("Adjustments_prior_year_"))
            {
                sql1 += "a.[Adjustments_prior_year_], ";
            }

            if (columnNameHashset.Contains("Adjustments_scholarships_"))
            {
                sql1 += "a.[Adjustments_scholarships_], ";
            }

            if (columnNameHashset.Contains("includes_amounts_"))
            {
                sql1 += "a.[includes_amounts_], ";
            }

            if (columnNameHashset.Contains("graduate_student_"))
            {
                sql1 += "a.[graduate_student_], ";
            }

            if (columnNameHashset.Contains("Scholarships_grants_"))
            {
                sql1 += "a.[Scholarships_grants_], ";
            }

            if (columnNameHashset.Contains("contract_reimb_refund_"))
            {
                sql1 += "a.[contract_reimb_refund_], ";
            }

            if (columnNameHashset.Contains("FILERS_Name1_"))
            {
                sql1 += "a.[FILERS_Name1_], ";
            }

            if (columnNameHashset.Contains("half_time_student_"))
            {
                sql1 += "a.[half_time_student_], ";
            }

            if (columnNameHashset.Contains("Recipient_email_"))
            {
                sql1 += "a.[Recipient_email_], ";
            }

            if (columnNameHashset.Contains("Recipient_phone_"))
            {
                sql1 += "a.[Recipient_phone_], ";
            }

            if (columnNameHashset.Contains("FILERS_email_"))
            {
                sql1 += "a.[FILERS_email_], ";
            }

            if (columnNameHashset.Contains("FILERS_state_"))
            {
                sql1 += "a.[FILERS_state_], ";
            }

            if (columnNameHashset.Contains("FILERS_country_"))
            {
                sql1 += "a.[FILERS_country_], ";
            }

            if (columnNameHashset.Contains("FILERS_contact_name_"))
            {
                sql1 += "a.[FILERS_contact_name_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_zip_"))
            {
                sql1 += "a.[STUDENTS_zip_], ";
            }

            if (columnNameHashset.Contains("FILERS_zip_"))
            {
                sql1 += "a.[FILERS_zip_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_suffix_"))
            {
                sql1 += "a.[STUDENTS_suffix_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_middle_"))
            {
                sql1 += "a.[STUDENTS_middle_], ";
            }

            if (columnNameHashset.Contains("STUDENTS_businessname_"))
            {
                sql1 += "a.[STUDENTS_businessname_], ";
            }

            if (columnNameHashset.Contains("FILERS_lastname_"))
            {
                sql1 += "a.[FILERS_lastname_], ";
            }

            if (columnNameHashset.Contains("FILERS_firstname_"))
            {
                sql1 += "a.[FILERS_firstname_], ";
            }

            if (columnNameHashset.Contains("TIN_verification_"))
            {
                sql1 += "a.[TIN_verification_], ";
            }

            // With no optional columns, this trims "SELECT a.[Id], " to "SELECT a.[Id]".
            sql1 = sql1.Substring(0, sql1.Length - 2);
            return sql1 + sql2 + sql3;
        }

        /// <summary>
        /// The only statement not built from the column list; it matches on Id alone.
        /// </summary>
        private string GetDeleteSql()
        {
            string sql1 = "DELETE a ";
            string sql2 = "FROM [Forms2026].[1098-T] a INNER JOIN @rows b ";
            string sql3 = "ON a.[Id] = b.Id";

            return sql1 + sql2 + sql3;
        }

        /// <summary>
        /// Static, so a single cache serves every instance of this class in the process.
        /// </summary>
        private static List<string> _tableColumnNames = new List<string>();

        /// <summary>
        /// Returns the table type's column names in declared order, read from sys.table_types
        /// joined to sys.columns. The first non-empty result is cached in the static field and
        /// returned on every later call without a query, whatever schema and type names are passed.
        /// An empty result is not cached, so it is queried again on the next call. This method uses
        /// _connection without CheckConnection, so before SetConnection it throws
        /// NullReferenceException unless the cache is already filled.
        /// </summary>
        public List<string> GetTableParameterColumnNames(string schemaName, string tableTypeName)
        {
            if (_tableColumnNames.Count > 0)
            {
                return _tableColumnNames;
            }

            // Opens the connection if it is closed and leaves it open for the caller's later
            // commands.
            if (_connection.State == ConnectionState.Closed)
            {
                _connection.Open();
            }

            List<string> names = new List<string>();

            // ORDER BY c.column_id gives the declared column order, which GetDataIntoTableValue
            // relies on when it adds the DataTable columns in the type's order.
            string sql = @"SELECT c.name AS ColumnName
                FROM sys.table_types tt
                	INNER JOIN sys.columns c ON c.object_id = tt.type_table_object_id
                	INNER JOIN sys.schemas s ON tt.schema_id=s.schema_id
                WHERE tt.name=@tableTypeName
                	AND s.name=@schemaName
                	ORDER BY tt.name, c.column_id";

            using (SqlCommand command = new SqlCommand())
            {
                // Attached for the same SqlClient rule as in ExecuteData; without it, this catalog
                // query would fail inside an open transaction.
                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }
                command.Connection = _connection;
                command.CommandType = CommandType.Text;
                command.CommandText = sql;

                command.Parameters.AddWithValue("tableTypeName", tableTypeName);
                command.Parameters.AddWithValue("schemaName", schemaName);

                using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(command))
                {
                    DataSet dataSet = new DataSet();
                    sqlDataAdapter.Fill(dataSet);

                    DataTable dt = dataSet.Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        // Adds one entry per column of the table type.
                        names.Add(row["ColumnName"].ToString());
                    }
                }
            }

            // Replaces the list rather than adding to it, so the cache holds exactly one result.
            _tableColumnNames = names;
            return names;
        }

        private delegate void SetSqlParameters(SqlParameterCollection parameters, I_1098_T data);
    }
}
