using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;

namespace Binarytree.Data
{
    /// <summary>
    /// Runs selects, inserts, updates and deletes through the objects' table maps, and raw SQL
    /// (Query&lt;object&gt; and Query&lt;dynamic&gt; give one ExpandoObject per row),
    /// on the connection of an IConnectionInfo. The connection is opened here if it is closed,
    /// and closed again on Dispose.
    /// </summary>
    public class SQLExecute : IDisposable
    {
        protected readonly IConnectionInfo info;
        protected IDbTransaction transaction;
        private readonly bool opened;

        public SQLExecute(IConnectionInfo connectionInfo)
        {
            info = connectionInfo;
            if (info.Connection.State != ConnectionState.Open)
            {
                info.Connection.Open();
                opened = true;
            }
        }

        /// <summary>
        /// The exception of the last ...NE call or transaction step that failed.
        /// </summary>
        public Exception last_error { get; protected set; }

        /// <summary>
        /// Rows of T's table that match the extender (a PagingExtender is turned into one for T):
        /// a SelectRows&lt;T&gt;, or with single the first row or null.
        /// </summary>
        public dynamic Select<T>(QueryExtender queryExtender = null, bool single = false)
        {
            if (queryExtender is PagingExtender paging)
                queryExtender = paging.GetExtender<T>(info.DatabaseType);
            queryExtender = queryExtender ?? new QueryExtender();
            IEntityMap map = MapCache.Get(typeof(T));
            bool sqlServer = info.DatabaseType == dbType.SQLServer;
            string sql = "SELECT * FROM " + map.EntityName;
            if (!string.IsNullOrWhiteSpace(queryExtender.Where))
                sql += " WHERE " + queryExtender.Where;
            if (!string.IsNullOrWhiteSpace(queryExtender.OrderBy))
                sql += " ORDER BY " + queryExtender.OrderBy;
            var parameters = new Dictionary<string, object>(queryExtender.Parameters);
            if (queryExtender.Limit > 0)
            {
                sql += sqlServer ? (string.IsNullOrWhiteSpace(queryExtender.OrderBy) ? " ORDER BY (SELECT NULL)" : "") + " OFFSET @page_offset ROWS FETCH NEXT @page_limit ROWS ONLY"
                    : " LIMIT @page_limit OFFSET @page_offset";
                parameters.Add("@page_limit", queryExtender.Limit);
                parameters.Add("@page_offset", queryExtender.Offset);
            }
            List<T> rows = Read<T>(sql, parameters);
            if (single)
                return rows.FirstOrDefault();
            return new SelectRows<T>(rows);
        }

        public dynamic Select<T>(QueryExtender<T> queryExtender, bool single = false)
        {
            return Select<T>((QueryExtender)queryExtender, single);
        }

        public List<T> Query<T>(string sql)
        {
            return Read<T>(sql, null);
        }

        /// <summary>
        /// Query that reports failure by returning null and leaving the exception in last_error.
        /// </summary>
        public List<T> QueryNE<T>(string sql)
        {
            try
            {
                return Read<T>(sql, null);
            }
            catch (Exception ex)
            {
                last_error = ex;
                return null;
            }
        }

        public int NonQuery(string sql)
        {
            using (IDbCommand command = Command(sql, null))
                return command.ExecuteNonQuery();
        }

        private T ExecuteScalar<T>(string sql)
        {
            using (IDbCommand command = Command(sql, null))
                return (T)(Values.ToType(command.ExecuteScalar(), typeof(T)) ?? default(T));
        }

        /// <summary>
        /// ExecuteScalar that reports failure by returning default(T) and leaving the exception in
        /// last_error.
        /// </summary>
        public T ExecuteScalarNE<T>(string sql)
        {
            try
            {
                return ExecuteScalar<T>(sql);
            }
            catch (Exception ex)
            {
                last_error = ex;
                return default(T);
            }
        }

        /// <summary>
        /// Inserts the object's writable columns, less keys that are new (IsNew); generated values
        /// (serial keys, defaults) come back into the object, which is returned.
        /// </summary>
        public T Insert<T>(T entity)
        {
            IEntityMap map = MapCache.Get(typeof(T));
            var parameters = new Dictionary<string, object>();
            List<PropertyMap> columns = map.Properties.Where(p => p.Writes(dbCommandType.Insert) && !(p.IsKey && IsNew(p, entity))).ToList();
            List<string> names = columns.Select(p => Parameter(p, entity, parameters)).ToList();
            bool sqlServer = info.DatabaseType == dbType.SQLServer;
            string sql = "INSERT INTO " + map.EntityName + (columns.Count == 0 ? (sqlServer ? " OUTPUT INSERTED.* DEFAULT VALUES" : " DEFAULT VALUES")
                : " (" + string.Join(", ", columns.Select(p => PropertyMap.Quote(p.ColumnName, info.DatabaseType))) + ")" + (sqlServer ? " OUTPUT INSERTED.*" : "") + " VALUES (" + string.Join(", ", names) + ")")
                + (sqlServer ? "" : " RETURNING *");
            using (IDbCommand command = Command(sql, parameters))
            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                    Fill(entity, reader, Setters(typeof(T), reader, map), columns);
            }
            return entity;
        }

        public List<T> Insert<T>(List<T> entities)
        {
            return entities.Select(e => Insert(e)).ToList();
        }

        /// <summary>
        /// Writes the object's writable columns to the row with its key values.
        /// </summary>
        public T Update<T>(T entity)
        {
            IEntityMap map = MapCache.Get(typeof(T));
            var parameters = new Dictionary<string, object>();
            string set = string.Join(", ", map.Properties.Where(p => !p.IsKey && p.Writes(dbCommandType.Update)).Select(p => PropertyMap.Quote(p.ColumnName, info.DatabaseType) + " = " + Parameter(p, entity, parameters)));
            using (IDbCommand command = Command("UPDATE " + map.EntityName + " SET " + set + " WHERE " + KeyCondition(map, entity, parameters, info.DatabaseType), parameters))
                command.ExecuteNonQuery();
            return entity;
        }

        /// <summary>
        /// Deletes the row with the object's key values; true when a row went.
        /// </summary>
        public bool Delete<T>(T entity)
        {
            IEntityMap map = MapCache.Get(typeof(T));
            var parameters = new Dictionary<string, object>();
            using (IDbCommand command = Command("DELETE FROM " + map.EntityName + " WHERE " + KeyCondition(map, entity, parameters, info.DatabaseType), parameters))
                return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Updates the object's row if it exists, else inserts it. With an extender the row exists
        /// when the extender finds one; without, a database-generated key exists when it is set
        /// and above 0, any other key when the table holds a row with its values.
        /// </summary>
        public T UpSert<T>(T entity, QueryExtender queryExtender = null)
        {
            return Exists(entity, queryExtender) ? Update(entity) : Insert(entity);
        }

        private bool Exists<T>(T entity, QueryExtender queryExtender)
        {
            if (queryExtender != null)
                return (object)Select<T>(queryExtender, true) != null;
            IEntityMap map = MapCache.Get(typeof(T));
            List<PropertyMap> keys = map.Properties.Where(p => p.IsKey).ToList();
            if (keys.Count == 0)
                return false;
            if (keys.All(p => !p.Writes(dbCommandType.Insert)))
                return keys.All(p => !IsNew(p, entity));
            var parameters = new Dictionary<string, object>();
            string sql = "SELECT COUNT(*) FROM " + map.EntityName + " WHERE " + KeyCondition(map, entity, parameters, info.DatabaseType);
            using (IDbCommand command = Command(sql, parameters))
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
        }

        public List<T> UpSert<T>(List<T> entities, QueryExtender queryExtender = null)
        {
            return entities.Select(e => UpSert(e, queryExtender)).ToList();
        }

        /// <summary>
        /// UpSert that first stamps the audit columns the object has: on a new object the creating
        /// and last user, dates, times and company; on an existing one the last user, date and time.
        /// </summary>
        public T UpSert<T>(int person_id, int company_id, T entity, QueryExtender queryExtender = null)
        {
            bool exists = Exists(entity, queryExtender);
            DateTime now = DateTime.Now;
            var stamps = new Dictionary<string, object> { { "last_user", person_id }, { "last_update", now }, { "last_time", now.TimeOfDay } };
            if (!exists)
            {
                stamps.Add("create_user", person_id);
                stamps.Add("create_date", now);
                stamps.Add("create_time", now.TimeOfDay);
                stamps.Add("company_id", company_id);
            }
            foreach (KeyValuePair<string, object> stamp in stamps)
            {
                PropertyInfo property = typeof(T).GetProperties().FirstOrDefault(p => p.Name == stamp.Key && p.CanWrite);
                if (property != null)
                    property.SetValue(entity, Values.ToType(stamp.Value, property.PropertyType));
            }
            return exists ? Update(entity) : Insert(entity);
        }

        public virtual void Dispose()
        {
            if (opened)
                info.Connection.Close();
        }

        protected IDbCommand Command(string sql, Dictionary<string, object> parameters)
        {
            IDbCommand command = info.Connection.CreateCommand();
            command.CommandText = sql;
            command.CommandTimeout = info.TimeOut;
            command.Transaction = transaction;
            foreach (KeyValuePair<string, object> value in parameters ?? new Dictionary<string, object>())
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = value.Key;
                parameter.Value = value.Value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            if (info.QueryCaching)
                command.Prepare();
            return command;
        }

        private List<T> Read<T>(string sql, Dictionary<string, object> parameters)
        {
            var rows = new List<T>();
            using (IDbCommand command = Command(sql, parameters))
            using (IDataReader reader = command.ExecuteReader())
            {
                if (typeof(T) == typeof(object))
                {
                    while (reader.Read())
                    {
                        IDictionary<string, object> row = new System.Dynamic.ExpandoObject();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add((T)row);
                    }
                    return rows;
                }
                if (PropertyMap.IsColumnType(typeof(T)) || typeof(T).IsEnum)
                {
                    while (reader.Read())
                        rows.Add((T)(Values.ToType(reader.GetValue(0), typeof(T)) ?? default(T)));
                    return rows;
                }
                IEntityMap map = MapCache.Get(typeof(T));
                PropertyMap[] setters = Setters(typeof(T), reader, map);
                // A column that no property takes goes to a public field of that name.
                FieldInfo[] fields = Enumerable.Range(0, reader.FieldCount).Select(i => setters[i] == null ? typeof(T).GetField(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null).ToArray();
                while (reader.Read())
                {
                    T row = Activator.CreateInstance<T>();
                    Fill(row, reader, setters, null);
                    for (int i = 0; i < fields.Length; i++)
                        if (fields[i] != null && !reader.IsDBNull(i))
                            fields[i].SetValue(row, Values.ToType(reader.GetValue(i), fields[i].FieldType));
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// For each result column, the property it goes to: the mapped column of that name, else a
        /// writable property of that name.
        /// </summary>
        private static PropertyMap[] Setters(Type type, IDataReader reader, IEntityMap map)
        {
            var setters = new PropertyMap[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                setters[i] = map.Properties.FirstOrDefault(p => !p.IsIgnored && string.Equals(p.ColumnName, name, StringComparison.OrdinalIgnoreCase));
                if (setters[i] == null)
                {
                    PropertyInfo property = type.GetProperties().FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (property != null)
                        setters[i] = new PropertyMap(property);
                }
            }
            return setters;
        }

        private static void Fill(object row, IDataReader reader, PropertyMap[] setters, List<PropertyMap> written)
        {
            for (int i = 0; i < setters.Length; i++)
            {
                PropertyMap setter = setters[i];
                object value = reader.GetValue(i);
                if (setter == null || value is DBNull)
                    continue;
                if (written != null && setter.ReturnedValue != null && !written.Contains(setter))
                    value = setter.ReturnedValue(value);
                setter.Property.SetValue(row, Values.ToType(value, setter.Property.PropertyType));
            }
        }

        private static string Parameter(PropertyMap property, object entity, Dictionary<string, object> parameters)
        {
            object value = property.Property.GetValue(entity);
            if (value != null && value.GetType().IsEnum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            string name = "@p" + parameters.Count;
            parameters.Add(name, value);
            return name;
        }

        /// <summary>
        /// A key value that names no row yet: unset, or for a generated key a number of 0 or less.
        /// </summary>
        private static bool IsNew(PropertyMap key, object entity)
        {
            object value = key.Property.GetValue(entity);
            return Values.IsDefault(value) || (key.IsGenerated && (value is int || value is long || value is short || value is decimal) && Convert.ToDecimal(value) <= 0);
        }

        private static string KeyCondition(IEntityMap map, object entity, Dictionary<string, object> parameters, dbType type)
        {
            List<PropertyMap> keys = map.Properties.Where(p => p.IsKey).ToList();
            if (keys.Count == 0)
                throw new InvalidOperationException(map.EntityName + " has no key in its map.");
            return string.Join(" AND ", keys.Select(k => PropertyMap.Quote(k.ColumnName, type) + " = " + Parameter(k, entity, parameters)));
        }
    }
}
