/*
 * Generic CRUD over one SQL Server table for models derived from BaseModel. Subclasses supply the
 * table name, a column-to-value map for a model and a row-to-model converter. The public methods
 * build INSERT, SELECT, UPDATE and DELETE text from these, run writes inside a transaction on the
 * caller's connection, and turn database and row-conversion errors into null or false instead of
 * exceptions. Because writes call BeginTransaction on the connection directly, they fail and
 * return the default result when it is closed.
 */
using CommonUtils.ModelProviders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VisualRadioPlugin.Utils.Helpers.ModelHelpers
{
    public abstract class BaseModelSqlProvider<TModel> : IModelSqlProvider<TModel> 
        where TModel : BaseModel
    {
        protected readonly string TableName;

        /// <summary>
        /// Maps column names to values for INSERT and UPDATE. A key starting with "::" names a
        /// column whose value is written into the SQL text as is, rather than sent as a parameter.
        /// The query builders remove those keys from the map, so a dictionary reused across calls
        /// would lose them after the first.
        /// </summary>
        protected abstract Dictionary<string, object> BuildSqlQueryParams(TModel model);

        /// <summary>
        /// Осуществляет преобразование DataRow в TModel без перестраховки, в случае ошибок будет выброшено исключение
        /// </summary>
        protected abstract TModel UnsafeConvertDataRowToModel(DataRow row);

        protected BaseModelSqlProvider(string table_name)
        {
            TableName = table_name;
        }

        public async Task<TModel> AddAsync(SqlConnection connection, TModel model)
        {
            var parameters = BuildSqlQueryParams(model);
            var insert_query = BuildInsertQuery(TableName, parameters);

            // insert_id is null when any step failed and the transaction was rolled back. The
            // model is then left without an Id and null is returned.
            var insert_id = await SafeExecuteInsertQuery(connection, insert_query, parameters, TableName);

            if (!insert_id.HasValue)
            {
                return default;
            }

            model.Id = insert_id.Value;

            return model;
        }

        public async Task<TModel> GetAsync(SqlConnection connection, int id)
        {
            var get_query = $"SELECT * FROM {TableName} WHERE id = {id}";

            var data_table = await SafeExecuteSelectQuery(connection, get_query);

            // Only the first row is converted. A failed query, a missing row or a conversion error
            // all give null.
            if (data_table == null || data_table.Rows.Count == 0)
            {
                return default;
            }

            try
            {
                return UnsafeConvertDataRowToModel(data_table.Rows[0]);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public async Task<IEnumerable<TModel>> GetAsync(SqlConnection connection, string filter = null)
        {
            var get_query = "SELECT * FROM " + TableName;

            // filter is raw SQL text appended after WHERE; null or empty selects every row.
            if (!string.IsNullOrEmpty(filter))
            {
                get_query += " WHERE " + filter;
            }

            var data_table = await SafeExecuteSelectQuery(connection, get_query);

            if (data_table == null)
            {
                return null;
            }

            try
            {
                // A single row that fails conversion makes the whole call return null rather than
                // a partial list, while an empty table gives an empty list.
                return data_table.Rows.OfType<DataRow>().Select(UnsafeConvertDataRowToModel).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> UpdateAsync(SqlConnection connection, TModel model)
        {
            var parameters = BuildSqlQueryParams(model);
            var filtering = $"id = {model.Id}";
            var query = BuildUpdateQuery(TableName, filtering, parameters);

            // Zero affected rows and a failed query both give false, for example when updating a
            // model whose Id no longer exists.
            return await SafeExecuteQuery(connection, query, parameters) != 0;
        }

        public async Task<bool> DeleteAsync(SqlConnection connection, int id)
        {
            var filtering = $"id = {id}";
            var query = BuildDeleteQuery(TableName, filtering);
            // An empty dictionary is passed because UnsafeExecuteQuery iterates the parameters,
            // and the delete needs none.
            return await SafeExecuteQuery(connection, query, new Dictionary<string, object>()) != 0;
        }
        
        private static string BuildInsertQuery(string table_name, IDictionary<string, object> parameters)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO " + table_name);

            var columns = new List<string>();
            var values = new List<string>();
            var extra_keys_to_remove = new List<string>();

            foreach (var pair in parameters)
            {
                if (pair.Key.StartsWith("::"))
                {
                    columns.Add(pair.Key.Substring(2));
                    values.Add(pair.Value.ToString());
                    extra_keys_to_remove.Add(pair.Key);
                }
                else
                {
                    columns.Add(pair.Key);
                    values.Add("@" + pair.Key);
                }
            }

            // Removal happens after the loop because a dictionary cannot be changed while it is
            // being enumerated.
            foreach (var extra_key in extra_keys_to_remove)
            {
                parameters.Remove(extra_key);
            }

            query.Append("(" + string.Join(",", columns.ToArray()) + ")");
            query.Append(" VALUES ");
            query.Append("(" + string.Join(",", values.ToArray()) + ")");

            return query.ToString();
        }

        private static string BuildUpdateQuery(string table_name, string filter, IDictionary<string, object> parameters)
        {
            var query = new StringBuilder();
            query.Append("UPDATE " + table_name + " SET ");

            var values = new List<string>();
            var extra_keys_to_remove = new List<string>();

            foreach (var pair in parameters)
            {
                if (pair.Key.StartsWith("::"))
                {
                    values.Add($"{pair.Key.Substring(2)} = {pair.Value}");
                    extra_keys_to_remove.Add(pair.Key);
                }
                else
                {
                    values.Add(pair.Key + " = @" + pair.Key);
                }
            }

            foreach (var extra_key in extra_keys_to_remove)
            {
                parameters.Remove(extra_key);
            }

            query.Append(string.Join(",", values.ToArray()));
            query.Append(" WHERE " + filter);

            return query.ToString();
        }

        private static string BuildDeleteQuery(string table_name, string filter)
        {
            return "DELETE FROM " + table_name + " WHERE " + filter;
        }

        /// <summary>
        /// Обёртка для операций вставки записей в базу данных, осуществляет создание транзакции и его обработку,
        /// в случае отсутствия ошибок также производит запрос ID вставленной записи
        /// </summary>
        public static async Task<int?> SafeExecuteInsertQuery(SqlConnection connection, string query_text, Dictionary<string, object> parameters, string table_name)
        {
            // The insert and the identity read share one transaction, so the ID is read before
            // commit in the same session. Any failure, including parsing the identity, rolls the
            // insert back and returns null.
            SqlTransaction transaction = null;

            try
            {
                transaction = connection.BeginTransaction();
                await UnsafeExecuteQuery(connection, query_text, parameters, transaction);
                var insert_id = await GetLastIdentity(connection, table_name, transaction);
                transaction.Commit();
                transaction.Dispose();

                return insert_id;
            }
            catch (Exception)
            {
                try
                {
                    // The null-conditional calls cover a failure in BeginTransaction itself.
                    // Errors from the rollback are swallowed, so null is still returned.
                    transaction?.Rollback();
                    transaction?.Dispose();
                }
                catch { }

                return null;
            }
        }

        /// <summary>
        /// Обёртка для операции выборки из базы данных, в случае ошибок возвращает null
        /// </summary>
        private static async Task<DataTable> SafeExecuteSelectQuery(SqlConnection connection, string query_text, Dictionary<string, object> parameters = null)
        {
            try
            {
                using (var data_adapter = new SqlDataAdapter(query_text, connection))
                {
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            data_adapter.SelectCommand.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                    }

                    var data_table = new DataTable();
                    // Fill is synchronous, so it runs on a thread-pool task. It opens and closes
                    // the connection itself if it is closed.
                    await Task.Run(() => data_adapter.Fill(data_table));

                    return data_table;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Обёртка для операций изменения записей в базе данных (например, update или delete).
        /// Осуществляет создание транзакции и его обработку, а так же учёт ошибок.
        /// Возвращает кол-во затронутых строк, в случае ошибок – 0
        /// </summary>
        private static async Task<int> SafeExecuteQuery(SqlConnection connection, string query_text, Dictionary<string, object> parameters)
        {
            SqlTransaction transaction = null;

            try
            {
                // Same commit-or-roll-back pattern as SafeExecuteInsertQuery. An error returns 0,
                // which callers cannot tell apart from zero affected rows.
                transaction = connection.BeginTransaction();
                var result = await UnsafeExecuteQuery(connection, query_text, parameters, transaction);
                transaction.Commit();
                transaction.Dispose();
                return result;
            }
            catch (Exception)
            {
                try
                {
                    transaction?.Rollback();
                    transaction?.Dispose();
                }
                catch { }

                return 0;
            }
        }

        /// <summary>
        /// Осуществляет операцию над базой данных в переданной транзакции, в случае отсутствия ошибок, возвращает кол-во строк
        /// в случае наличия ошибок в операции - выбрасывает исключение
        /// </summary>
        private static async Task<int> UnsafeExecuteQuery(SqlConnection connection, string query_text, Dictionary<string, object> parameters, SqlTransaction transaction)
        {
            using (var command = new SqlCommand(query_text, connection))
            {
                foreach (var parameter in parameters)
                {
                    // Null values are sent as DBNull.Value, because SqlClient treats a parameter
                    // whose value is null as not supplied.
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }

                // The command must carry the transaction begun on this connection; SqlClient
                // rejects a command without it while a transaction is pending.
                command.Transaction = transaction;
                return await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Осуществляет операцию получения последнего идентификатора добавленной записи,
        /// в случае наличия ошибок в операции - выбрасывает исключение
        /// </summary>
        private static async Task<int> GetLastIdentity(SqlConnection connection, string table_name, SqlTransaction transaction)
        {
            // the identity made by this connection's own insert, whatever other sessions insert meanwhile
            var get_query = "select @@IDENTITY";

            using (var command = new SqlCommand(get_query, connection))
            {
                command.Transaction = transaction;
                var identity = await command.ExecuteScalarAsync();
                // The scalar is parsed through its text. A result that does not parse as an int
                // throws, for example a bigint identity above Int32.MaxValue, and the caller's
                // catch then rolls the insert back.
                return int.Parse(identity.ToString());
            }
        }
    }
}
