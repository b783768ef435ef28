using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Dapper;

namespace BTInfra.Data.Dapper
{
    /// <summary>
    /// Reads and writes T through SQL templates that a repository overrides. selectSql and
    /// countSql may hold {where}, {orderby}, {page_offset} and {page_limit} (PostgreSQL) or
    /// {page_start} and {page_end} (a 1-based inclusive row window); they are filled from the
    /// caller's where text and PagingParams. insertSql, updateSql and deleteSql take their
    /// :name or @name parameters from the object's properties. A template that is not overridden
    /// is made from the table named in selectSql, the key column and T's simple properties.
    /// </summary>
    public class DapperRepository<T> where T : class
    {
        public DapperContext context { get; set; }
        public string keyColumn { get; set; }

        public DapperRepository(string connstr, string providerName, string keyColumn)
            : this(new DapperContext(connstr, providerName), keyColumn)
        {
        }

        public DapperRepository(DapperContext ctx, string keyColumn)
        {
            this.context = ctx;
            this.keyColumn = keyColumn;
        }

        #region SQL templates

        public virtual string selectSql
        {
            get { return "SELECT * FROM " + typeof(T).Name.ToLower() + " {where} {orderby} {page_offset} {page_limit};"; }
        }

        public virtual string countSql
        {
            get { return "SELECT count(*) FROM (" + selectSql.Trim().TrimEnd(';').Replace("{orderby}", "").Replace("{page_offset}", "").Replace("{page_limit}", "") + ") bt_count;"; }
        }

        public virtual string insertSql
        {
            get
            {
                var columns = ColumnNames().Where(c => !c.Equals(keyColumn, StringComparison.OrdinalIgnoreCase)).ToList();
                return "INSERT INTO " + TableName() + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => ":" + c)) + ") RETURNING *;";
            }
        }

        public virtual string updateSql
        {
            get
            {
                var columns = ColumnNames().Where(c => !c.Equals(keyColumn, StringComparison.OrdinalIgnoreCase));
                return "UPDATE " + TableName() + " SET " + string.Join(", ", columns.Select(c => c + "=:" + c)) + " WHERE " + keyColumn + "=:" + keyColumn + " RETURNING *;";
            }
        }

        public virtual string deleteSql
        {
            get { return "DELETE FROM " + TableName() + " WHERE " + keyColumn + "=:" + keyColumn + ";"; }
        }

        /// <summary>
        /// The first table or view named after FROM in selectSql.
        /// </summary>
        protected virtual string TableName()
        {
            return Regex.Match(selectSql, @"\bFROM\s+([\w\.\[\]""]+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        /// <summary>
        /// T's public read/write properties of simple types, less State and [NotMapped] ones.
        /// </summary>
        protected virtual IEnumerable<string> ColumnNames()
        {
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.Name != "State" && p.GetCustomAttribute<NotMappedAttribute>() == null && IsSimple(p.PropertyType))
                .Select(p => p.Name);
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

        #endregion

        #region Filling the templates

        /// <summary>
        /// Puts the where text, the order and the page of pagingParams into a template.
        /// </summary>
        protected virtual string FillSql(string sql, string where, PagingParams pagingParams)
        {
            string orderby = string.Empty;
            bool paged = pagingParams != null && pagingParams.pageSize > 0;

            if (pagingParams != null)
            {
                if (!string.IsNullOrWhiteSpace(pagingParams.orderByClause))
                    orderby = pagingParams.orderByClause;
                else if (pagingParams.OrderByColumnNames().Any())
                    orderby = " ORDER BY " + string.Join(", ", pagingParams.OrderByColumnNames().Select(c => c + (pagingParams.orderByDesc ? " DESC" : " ASC")));
            }

            return sql.Replace("{where}", string.IsNullOrWhiteSpace(where) ? string.Empty : " WHERE " + where)
                .Replace("{orderby}", orderby)
                .Replace("{page_offset}", paged ? " OFFSET @page_offset" : string.Empty)
                .Replace("{page_limit}", paged ? " LIMIT @page_limit" : string.Empty)
                .Replace("{page_start}", "@page_start")
                .Replace("{page_end}", "@page_end");
        }

        /// <summary>
        /// filterParams with the values of the paging placeholders for the page of pagingParams.
        /// </summary>
        protected DynamicParameters PageParameters(object filterParams, PagingParams pagingParams)
        {
            bool paged = pagingParams != null && pagingParams.pageSize > 0;
            int offset = paged ? (pagingParams.pageIndex - 1) * pagingParams.pageSize : 0;
            var param = new DynamicParameters(filterParams);
            param.Add("page_offset", offset);
            param.Add("page_limit", paged ? pagingParams.pageSize : 0);
            param.Add("page_start", offset + 1);
            param.Add("page_end", paged ? offset + pagingParams.pageSize : int.MaxValue);
            return param;
        }

        #endregion

        #region Reads

        /// <summary>
        /// Rows of selectSql that match the where text (a condition without the WHERE word).
        /// </summary>
        public IQueryable<T> GetData(string where)
        {
            return GetData(where, null);
        }

        public IQueryable<T> GetData(string where, PagingParams pagingParams)
        {
            return context.conn.Query<T>(FillSql(selectSql, where, pagingParams), PageParameters(null, pagingParams)).AsQueryable();
        }

        /// <summary>
        /// Rows of selectSql that match the where text, whose :name or @name parameters take their
        /// values from filterParams (an object or a dictionary such as an ExpandoObject).
        /// </summary>
        public IQueryable<T> GetData(object filterParams, string where, PagingParams<string> pagingParams = null)
        {
            return context.conn.Query<T>(FillSql(selectSql, where, pagingParams), PageParameters(filterParams, pagingParams)).AsQueryable();
        }

        /// <summary>
        /// Rows of selectSql that match the predicate. Without a predicate the page is read by
        /// SQL; with one, the rows are filtered here first and the page taken after.
        /// </summary>
        public IQueryable<T> GetData(Expression<Func<T, bool>> wherePredicate = null, PagingParams<string> pagingParams = null)
        {
            if (wherePredicate == null)
                return GetData((string)null, pagingParams);

            var order = pagingParams == null ? null : new PagingParams<string> { orderByColumns = pagingParams.orderByColumns, orderByDesc = pagingParams.orderByDesc, orderByClause = pagingParams.orderByClause };
            var rows = context.conn.Query<T>(FillSql(selectSql, null, order), PageParameters(null, order)).AsQueryable().Where(wherePredicate);
            if (pagingParams != null && pagingParams.pageSize > 0)
                rows = rows.Skip((pagingParams.pageIndex - 1) * pagingParams.pageSize).Take(pagingParams.pageSize);
            return rows;
        }

        public int GetTotalCount(string where)
        {
            return GetTotalCount(where, null);
        }

        /// <summary>
        /// Rows counted by countSql; the paging is not applied to the count.
        /// </summary>
        public int GetTotalCount(string where, PagingParams pagingParams)
        {
            return context.conn.ExecuteScalar<int>(FillSql(countSql, where, null), PageParameters(null, null));
        }

        public int GetTotalCount(object filterParams, string where, PagingParams<string> pagingParams = null)
        {
            return context.conn.ExecuteScalar<int>(FillSql(countSql, where, null), PageParameters(filterParams, null));
        }

        public int GetTotalCount(Expression<Func<T, bool>> wherePredicate = null, PagingParams<string> pagingParams = null)
        {
            if (wherePredicate == null)
                return GetTotalCount((string)null, pagingParams);
            return GetData(wherePredicate).Count();
        }

        /// <summary>
        /// The row whose key column equals id, or null.
        /// </summary>
        public T Find(object id)
        {
            var param = PageParameters(null, null);
            param.Add(keyColumn, id);
            return context.conn.Query<T>(FillSql(selectSql, keyColumn + " = @" + keyColumn, null), param).FirstOrDefault();
        }

        public IEnumerable<TT> QueryContext<TT>(string sql)
        {
            return context.conn.Query<TT>(sql);
        }

        public IEnumerable<T> QueryContext(string sql)
        {
            return context.conn.Query<T>(sql);
        }

        #endregion

        #region Writes

        /// <summary>
        /// Runs insertSql with the object's values. Returns the object passed in with the values of
        /// the row that its RETURNING clause gives back, the new key among them (null when no row
        /// comes back); an insertSql without RETURNING returns the object itself.
        /// </summary>
        public T Insert(T entity)
        {
            T stored = Write(insertSql, entity);
            PropertyInfo key = typeof(T).GetProperty(keyColumn, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (stored != null && key != null && key.CanWrite)
                key.SetValue(entity, key.GetValue(stored));
            return stored;
        }

        /// <summary>
        /// Runs updateSql with the object's values. Returns the object passed in with the values of
        /// the row its RETURNING clause gives back, or null when no row matched; an updateSql without
        /// RETURNING returns the object itself.
        /// </summary>
        public T Update(T entity)
        {
            return Write(updateSql, entity);
        }

        private T Write(string sql, T entity)
        {
            using (IDataReader reader = context.conn.ExecuteReader(sql, entity))
            {
                if (reader.FieldCount == 0)
                    return entity;
                T stored = reader.Parse<T>().FirstOrDefault();
                if (stored == null)
                    return stored;
                // The returned columns are copied onto the object passed in, which keeps its lists
                // of child rows for the caller to save next.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    PropertyInfo column = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (column != null && column.CanRead && column.CanWrite)
                        column.SetValue(entity, column.GetValue(stored));
                }
                return entity;
            }
        }

        /// <summary>
        /// Runs deleteSql with the object's values; returns the number of rows deleted.
        /// </summary>
        public int Delete(T entity)
        {
            return context.conn.Execute(deleteSql, entity);
        }

        public int ExecuteQuery(string sql)
        {
            return context.conn.Execute(sql);
        }

        /// <summary>
        /// Runs the stored procedure procName with the given parameters.
        /// </summary>
        public int ExecuteProc(string procName, object param)
        {
            return context.conn.Execute(procName, param, commandType: CommandType.StoredProcedure);
        }

        public void EnsureOpenConnection()
        {
            context.EnsureOpenConnection();
        }

        #endregion
    }
}
