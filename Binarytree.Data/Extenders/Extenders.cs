using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace Binarytree.Data.Extenders
{
    /// <summary>
    /// What a select adds to "SELECT * FROM entity": a condition (Where, with its values in
    /// Parameters), an ORDER BY list and a page (Limit rows after Offset rows; Limit 0 = all).
    /// </summary>
    public class QueryExtender
    {
        public string Where { get; set; }
        public string OrderBy { get; set; }
        public int Limit { get; set; }
        public int Offset { get; set; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// An extender made for the rows of T, so that a select can take T from it.
    /// </summary>
    public class QueryExtender<T> : QueryExtender
    {
    }

    /// <summary>
    /// A condition on one column: mark is the comparison, value the text of the value. "like"
    /// matches the start of the text ("*" first: anywhere), "likeAny" anywhere, both without
    /// regard to case; "in" takes a comma list; then equals (on text without regard to case, as
    /// on SQL Server), greater, smallerequal ... or the operators themselves.
    /// </summary>
    public class FilterNode
    {
        public FilterNode(string Value = "", string Key = "", string Mark = "", string Type = "")
        {
            value = Value;
            key = Key;
            mark = Mark;
            type = Type;
        }

        public string value { get; set; }
        public string key { get; set; }
        public string mark { get; set; }
        public string type { get; set; }
        public string options { get; set; }
    }

    public class SortNode
    {
        public SortNode(string Key = "", dbSortDirection Order = dbSortDirection.Ascending)
        {
            key = Key;
            order = Order;
        }

        public string key { get; set; }
        public dbSortDirection order { get; set; }
    }

    /// <summary>
    /// A grid's paging request: every filter node must hold, at least one quickFilter node must
    /// hold, rows come sorted by sort (else by the map's OrderBy columns), and pageIndex (from 1)
    /// with pageSize picks the page; pageIndex 0 asks for all rows.
    /// </summary>
    public class PagingExtender : QueryExtender
    {
        public int totalPages { get; set; }
        public int totalRows { get; set; }
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
        public List<FilterNode> filter { get; set; } = new List<FilterNode>();
        public List<SortNode> sort { get; set; } = new List<SortNode>();
        public List<FilterNode> quickFilter { get; set; } = new List<FilterNode>();

        public QueryExtender<T> GetExtender<T>(dbType type = dbType.PostgreSQL)
        {
            IEntityMap map = MapCache.Get(typeof(T));
            var result = new QueryExtender<T>();
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(Where))
                conditions.Add("(" + Where + ")");
            foreach (FilterNode node in filter ?? new List<FilterNode>())
                conditions.Add(Condition(node, map, type, result.Parameters));
            List<string> quick = (quickFilter ?? new List<FilterNode>()).Select(n => Condition(n, map, type, result.Parameters)).ToList();
            if (quick.Count > 0)
                conditions.Add("(" + string.Join(" OR ", quick) + ")");
            result.Where = string.Join(" AND ", conditions);

            List<string> orders = (sort ?? new List<SortNode>()).Where(s => !string.IsNullOrEmpty(s.key))
                .Select(s => Column(s.key, type) + (s.order == dbSortDirection.Descending ? " DESC" : " ASC")).ToList();
            if (orders.Count == 0)
                orders = map.Properties.Where(p => p.SortDirection.HasValue).OrderBy(p => p.SortPosition)
                    .Select(p => PropertyMap.Quote(p.ColumnName, type) + (p.SortDirection == dbSortDirection.Descending ? " DESC" : " ASC")).ToList();
            result.OrderBy = string.Join(", ", orders);
            if (pageIndex > 0 && pageSize > 0)
            {
                result.Limit = pageSize;
                result.Offset = (pageIndex - 1) * pageSize;
            }
            return result;
        }

        private static string Column(string key, dbType type)
        {
            if (!Regex.IsMatch(key, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
                throw new ArgumentException("Not a column name: " + key);
            return PropertyMap.Quote(key, type);
        }

        private static string Condition(FilterNode node, IEntityMap map, dbType type, Dictionary<string, object> parameters)
        {
            // The key name "thisUniqueID" stands for the map's key column.
            string key = node.key == "thisUniqueID" ? map.Properties.Where(p => p.IsKey).Select(p => p.ColumnName).DefaultIfEmpty(node.key).First() : node.key;
            string column = Column(key, type);
            PropertyMap property = map.Properties.FirstOrDefault(p => string.Equals(p.ColumnName, key, StringComparison.OrdinalIgnoreCase));
            Type valueType = property == null ? typeof(string) : property.Property.PropertyType;
            string text = type == dbType.SQLServer ? "CAST(" + column + " AS nvarchar(max))" : "CAST(" + column + " AS text)";
            Func<object, string> add = v =>
            {
                string name = "@f" + parameters.Count;
                parameters.Add(name, v);
                return name;
            };
            string target = property == null ? text : column;
            string like = type == dbType.SQLServer ? " LIKE " : " ILIKE ";
            switch ((node.mark ?? "equals").Trim().ToLowerInvariant())
            {
                case "like": case "~":
                    string value = node.value ?? "";
                    return text + like + add((value.StartsWith("*") ? "%" + value.Substring(1) : value) + "%");
                case "likeany":
                    return text + like + add("%" + node.value + "%");
                case "in": case "valinarray":
                    List<string> values = (node.value ?? "").Split(',').Select(v => v.Trim().Trim('\'')).Where(v => v.Length > 0).ToList();
                    return values.Count == 0 ? "1 = 0" : target + " IN (" + string.Join(", ", values.Select(v => add(Values.ToType(v, valueType)))) + ")";
                case "equals": case "equal": case "=":
                    if (node.value != null && valueType == typeof(string) && type != dbType.SQLServer)
                        return "lower(" + text + ") = lower(" + add(node.value) + ")";
                    return node.value == null ? column + " IS NULL" : target + " = " + add(Values.ToType(node.value, valueType));
                case "<>": case "!=":
                    return node.value == null ? column + " IS NOT NULL" : target + " <> " + add(Values.ToType(node.value, valueType));
                case "greater": case ">":
                    return target + " > " + add(Values.ToType(node.value, valueType));
                case "greaterequal": case "greaterorequal": case "equal/greater": case ">=":
                    return target + " >= " + add(Values.ToType(node.value, valueType));
                case "smaller": case "<":
                    return target + " < " + add(Values.ToType(node.value, valueType));
                case "smallerequal": case "smallerorequal": case "equal/smaller": case "<=": case "=<":
                    return target + " <= " + add(Values.ToType(node.value, valueType));
                default:
                    throw new ArgumentException("Unknown filter mark: " + node.mark);
            }
        }
    }
}
