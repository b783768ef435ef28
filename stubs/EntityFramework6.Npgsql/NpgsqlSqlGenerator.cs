// Stand-in EF6 provider for PostgreSQL over Npgsql (the package EntityFramework6.Npgsql is not served):
// turns EF6 command trees (queries, inserts, updates, deletes) into PostgreSQL SQL.
// Every relational node becomes a SELECT whose columns are the flattened members of its element type
// (a member reached through nested records is named "a.b.c"); a variable is the alias of such a SELECT.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Npgsql
{
    internal class NpgsqlSqlGenerator : DbExpressionVisitor<string>
    {
        private readonly NpgsqlProviderManifest manifest;
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private bool constantsAsParameters;

        public NpgsqlSqlGenerator(NpgsqlProviderManifest manifest)
        {
            this.manifest = manifest;
            Constants = new List<Tuple<string, DbConstantExpression>>();
        }

        // The constants sent as parameters: their names and expressions.
        public List<Tuple<string, DbConstantExpression>> Constants { get; private set; }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return query.Query.Accept(this);
            }
            constantsAsParameters = true;
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                return GenerateInsert(insert);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return GenerateUpdate(update);
            }
            var delete = tree as DbDeleteCommandTree;
            if (delete != null)
            {
                return "DELETE FROM " + Table(delete.Target) + " WHERE " + delete.Predicate.Accept(this);
            }
            throw new NotSupportedException("The Npgsql provider does not run " + tree.GetType().Name + ".");
        }

        #region Modifications

        private string GenerateInsert(DbInsertCommandTree tree)
        {
            var sql = new StringBuilder("INSERT INTO ").Append(Table(tree.Target));
            if (tree.SetClauses.Count == 0)
            {
                sql.Append(" DEFAULT VALUES");
            }
            else
            {
                var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
                sql.Append(" (").Append(string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name))));
                sql.Append(") VALUES (").Append(string.Join(", ", clauses.Select(c => c.Value.Accept(this)))).Append(")");
            }
            return sql.Append(Returning(tree.Returning)).ToString();
        }

        private string GenerateUpdate(DbUpdateCommandTree tree)
        {
            var sql = new StringBuilder("UPDATE ").Append(Table(tree.Target)).Append(" SET ");
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            if (clauses.Count == 0)
            {
                // Nothing to change (only a concurrency check or a store-generated value to read back):
                // a no-op assignment keeps the row count EF checks.
                var first = Quote(((EntityType)tree.Target.VariableType.EdmType).KeyMembers[0].Name);
                sql.Append(first).Append(" = ").Append(first);
            }
            else
            {
                sql.Append(string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name) + " = " + c.Value.Accept(this))));
            }
            sql.Append(" WHERE ").Append(tree.Predicate.Accept(this));
            return sql.Append(Returning(tree.Returning)).ToString();
        }

        private string Table(DbExpressionBinding target)
        {
            return FromTable(((DbScanExpression)target.Expression).Target) + " AS " + Quote(target.VariableName);
        }

        private string Returning(DbExpression returning)
        {
            if (returning == null)
            {
                return "";
            }
            return " RETURNING " + string.Join(", ", Columns(returning).Select(c => c.Item2 + " AS " + Quote(c.Item1)));
        }

        #endregion

        #region Names and types

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        // The column name of a member path; PostgreSQL keeps 63 bytes of a name, so long paths are shortened
        // to a prefix and a hash that stays the same wherever the path is named.
        private static string ColumnName(IList<string> path)
        {
            var name = path.Count == 0 ? "value" : string.Join(".", path);
            if (Encoding.UTF8.GetByteCount(name) <= 60)
            {
                return name;
            }
            uint hash = 2166136261;
            foreach (var c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return name.Substring(0, 40) + "~" + hash.ToString("x8");
        }

        private static string FromTable(EntitySetBase set)
        {
            var schema = set.MetadataProperties.Contains("Schema") ? set.MetadataProperties["Schema"].Value as string : null;
            var table = set.MetadataProperties.Contains("Table") ? set.MetadataProperties["Table"].Value as string : null;
            return Quote(string.IsNullOrEmpty(schema) ? set.EntityContainer.Name : schema) + "." + Quote(string.IsNullOrEmpty(table) ? set.Name : table);
        }

        private static IList<EdmProperty> Properties(EdmType type)
        {
            var row = type as RowType;
            if (row != null)
            {
                return row.Properties;
            }
            var structural = type as EntityType;
            if (structural != null)
            {
                return structural.Properties;
            }
            var complex = type as ComplexType;
            if (complex != null)
            {
                return complex.Properties;
            }
            return null;
        }

        private static bool IsPrimitive(TypeUsage type)
        {
            return type.EdmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType;
        }

        private static TypeUsage ElementType(TypeUsage collection)
        {
            return ((CollectionType)collection.EdmType).TypeUsage;
        }

        // The member paths of a type, each with its primitive type, in member order.
        private static List<Tuple<List<string>, TypeUsage>> Flatten(TypeUsage type)
        {
            var result = new List<Tuple<List<string>, TypeUsage>>();
            Flatten(type, new List<string>(), result);
            return result;
        }

        private static void Flatten(TypeUsage type, List<string> prefix, List<Tuple<List<string>, TypeUsage>> result)
        {
            var properties = Properties(type.EdmType);
            if (properties == null)
            {
                result.Add(Tuple.Create(prefix, type));
                return;
            }
            foreach (var property in properties)
            {
                Flatten(property.TypeUsage, new List<string>(prefix) { property.Name }, result);
            }
        }

        private string StoreTypeName(TypeUsage type)
        {
            if (type.EdmType.NamespaceName == manifest.NamespaceName)
            {
                return type.EdmType.Name;
            }
            return manifest.GetStoreType(type).EdmType.Name;
        }

        private string TypedNull(TypeUsage type)
        {
            return "CAST(NULL AS " + StoreTypeName(type) + ")";
        }

        private string Variable(string name)
        {
            string alias;
            return Quote(aliases.TryGetValue(name, out alias) ? alias : name);
        }

        // A chain of member accesses that starts at a variable: the variable and the member path.
        private static bool TryGetPath(DbExpression expression, out string variable, out List<string> path)
        {
            path = new List<string>();
            while (expression.ExpressionKind == DbExpressionKind.Property)
            {
                var property = (DbPropertyExpression)expression;
                path.Insert(0, property.Property.Name);
                expression = property.Instance;
            }
            variable = expression.ExpressionKind == DbExpressionKind.VariableReference ? ((DbVariableReferenceExpression)expression).VariableName : null;
            return variable != null;
        }

        // The columns of an expression of a record type: member path name and SQL of each.
        private List<Tuple<string, string>> Columns(DbExpression expression)
        {
            string variable;
            List<string> path;
            if (TryGetPath(expression, out variable, out path))
            {
                return Flatten(expression.ResultType)
                    .Select(c => Tuple.Create(ColumnName(c.Item1), Variable(variable) + "." + Quote(ColumnName(path.Concat(c.Item1).ToList()))))
                    .ToList();
            }
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.NewInstance:
                    var instance = (DbNewInstanceExpression)expression;
                    var properties = Properties(instance.ResultType.EdmType);
                    var result = new List<Tuple<string, string>>();
                    for (var i = 0; i < properties.Count; i++)
                    {
                        var argument = instance.Arguments[i];
                        if (IsPrimitive(argument.ResultType))
                        {
                            result.Add(Tuple.Create(ColumnName(new[] { properties[i].Name }), argument.Accept(this)));
                        }
                        else
                        {
                            var prefix = properties[i].Name;
                            result.AddRange(Columns(argument).Select(c => Tuple.Create(ColumnName(new[] { prefix + "." + c.Item1 }), c.Item2)));
                        }
                    }
                    return result;
                case DbExpressionKind.Null:
                    return Flatten(expression.ResultType).Select(c => Tuple.Create(ColumnName(c.Item1), TypedNull(c.Item2))).ToList();
                case DbExpressionKind.Property:
                    var member = (DbPropertyExpression)expression;
                    var owner = member.Instance as DbNewInstanceExpression;
                    if (owner != null)
                    {
                        return Columns(owner.Arguments[Properties(owner.ResultType.EdmType).IndexOf((EdmProperty)member.Property)]);
                    }
                    break;
            }
            throw new NotSupportedException("The Npgsql provider cannot read the record expression " + expression.ExpressionKind + ".");
        }

        private string SelectList(DbExpression projection)
        {
            if (IsPrimitive(projection.ResultType))
            {
                return projection.Accept(this) + " AS " + Quote(ColumnName(new string[0]));
            }
            var columns = Columns(projection);
            return columns.Count == 0 ? "1" : string.Join(", ", columns.Select(c => c.Item2 + " AS " + Quote(c.Item1)));
        }

        // The columns of a relational expression bound to an alias, in member order, named as the members of
        // another collection type of the same shape (the two sides of a UNION ALL match by position).
        private static string ColumnList(TypeUsage collection, string alias, TypeUsage result)
        {
            var names = Flatten(ElementType(result));
            return string.Join(", ", Flatten(ElementType(collection)).Select((c, i) => Quote(alias) + "." + Quote(ColumnName(c.Item1)) + " AS " + Quote(ColumnName(names[i].Item1))));
        }

        #endregion

        #region Relational expressions

        private string From(DbExpression expression)
        {
            if (expression.ExpressionKind == DbExpressionKind.Scan)
            {
                return FromTable(((DbScanExpression)expression).Target);
            }
            return "(" + expression.Accept(this) + ")";
        }

        private string From(DbExpressionBinding binding)
        {
            return From(binding.Expression) + " AS " + Quote(binding.VariableName);
        }

        private string OrderBy(IList<DbSortClause> keys)
        {
            return " ORDER BY " + string.Join(", ", keys.Select(k => k.Expression.Accept(this) + (k.Ascending ? " ASC" : " DESC")));
        }

        public override string Visit(DbScanExpression expression)
        {
            return "SELECT * FROM " + FromTable(expression.Target);
        }

        public override string Visit(DbFilterExpression expression)
        {
            return "SELECT * FROM " + From(expression.Input) + " WHERE " + expression.Predicate.Accept(this);
        }

        public override string Visit(DbProjectExpression expression)
        {
            var sort = expression.Input.Expression as DbSortExpression;
            if (sort != null)
            {
                // A projection of sorted rows keeps the sort in its own SELECT.
                aliases[expression.Input.VariableName] = sort.Input.VariableName;
                var sql = "SELECT " + SelectList(expression.Projection) + " FROM " + From(sort.Input) + OrderBy(sort.SortOrder);
                aliases.Remove(expression.Input.VariableName);
                return sql;
            }
            return "SELECT " + SelectList(expression.Projection) + " FROM " + From(expression.Input);
        }

        public override string Visit(DbSortExpression expression)
        {
            return "SELECT * FROM " + From(expression.Input) + OrderBy(expression.SortOrder);
        }

        public override string Visit(DbSkipExpression expression)
        {
            return "SELECT * FROM " + From(expression.Input) + OrderBy(expression.SortOrder) + " OFFSET " + expression.Count.Accept(this);
        }

        public override string Visit(DbLimitExpression expression)
        {
            var limit = expression.WithTies ? " FETCH FIRST (" + expression.Limit.Accept(this) + ") ROWS WITH TIES" : " LIMIT " + expression.Limit.Accept(this);
            var sort = expression.Argument as DbSortExpression;
            if (sort != null)
            {
                return Visit(sort) + limit;
            }
            var skip = expression.Argument as DbSkipExpression;
            if (skip != null)
            {
                return "SELECT * FROM " + From(skip.Input) + OrderBy(skip.SortOrder) + limit + " OFFSET " + skip.Count.Accept(this);
            }
            return "SELECT * FROM " + From(expression.Argument) + " AS \"limit\"" + limit;
        }

        public override string Visit(DbDistinctExpression expression)
        {
            return "SELECT DISTINCT * FROM " + From(expression.Argument) + " AS \"distinct\"";
        }

        private string Joined(IList<DbExpressionBinding> inputs, string from)
        {
            var columns = new List<string>();
            foreach (var input in inputs)
            {
                foreach (var column in Flatten(input.VariableType))
                {
                    columns.Add(Quote(input.VariableName) + "." + Quote(ColumnName(column.Item1)) + " AS "
                        + Quote(ColumnName(new[] { input.VariableName }.Concat(column.Item1).ToList())));
                }
            }
            return "SELECT " + string.Join(", ", columns) + " FROM " + from;
        }

        public override string Visit(DbJoinExpression expression)
        {
            string kind;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.InnerJoin: kind = " INNER JOIN "; break;
                case DbExpressionKind.LeftOuterJoin: kind = " LEFT OUTER JOIN "; break;
                default: kind = " FULL OUTER JOIN "; break;
            }
            return Joined(new[] { expression.Left, expression.Right },
                From(expression.Left) + kind + From(expression.Right) + " ON " + expression.JoinCondition.Accept(this));
        }

        public override string Visit(DbCrossJoinExpression expression)
        {
            return Joined(expression.Inputs, string.Join(" CROSS JOIN ", expression.Inputs.Select(From)));
        }

        public override string Visit(DbApplyExpression expression)
        {
            var right = "LATERAL (" + expression.Apply.Expression.Accept(this) + ") AS " + Quote(expression.Apply.VariableName);
            return Joined(new[] { expression.Input, expression.Apply },
                From(expression.Input) + (expression.ExpressionKind == DbExpressionKind.CrossApply ? " CROSS JOIN " + right : " LEFT OUTER JOIN " + right + " ON TRUE"));
        }

        public override string Visit(DbGroupByExpression expression)
        {
            var input = expression.Input;
            aliases[input.GroupVariableName] = input.VariableName;
            var properties = Properties(ElementType(expression.ResultType).EdmType);
            var columns = new List<string>();
            var i = 0;
            foreach (var key in expression.Keys)
            {
                columns.Add(key.Accept(this) + " AS " + Quote(ColumnName(new[] { properties[i++].Name })));
            }
            foreach (var aggregate in expression.Aggregates)
            {
                columns.Add(Aggregate(aggregate) + " AS " + Quote(ColumnName(new[] { properties[i++].Name })));
            }
            var sql = "SELECT " + (columns.Count == 0 ? "1" : string.Join(", ", columns)) + " FROM " + From(expression.Input.Expression) + " AS " + Quote(input.VariableName);
            if (expression.Keys.Count > 0)
            {
                // The keys are the first columns of the SELECT; grouping by position keeps them the same expressions.
                sql += " GROUP BY " + string.Join(", ", Enumerable.Range(1, expression.Keys.Count));
            }
            aliases.Remove(input.GroupVariableName);
            return sql;
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = aggregate as DbFunctionAggregate;
            if (function == null)
            {
                throw new NotSupportedException("The Npgsql provider runs only function aggregates.");
            }
            var argument = (function.Distinct ? "DISTINCT " : "") + string.Join(", ", function.Arguments.Select(a => a.Accept(this)));
            switch (function.Function.Name)
            {
                case "Count":
                case "Sum":
                case "Avg":
                    // PostgreSQL widens these (count gives int8, sum of int4 gives int8); EF reads the type it asked for.
                    return "CAST(" + function.Function.Name.ToUpperInvariant() + "(" + argument + ") AS " + StoreTypeName(aggregate.ResultType) + ")";
                case "BigCount":
                    return "COUNT(" + argument + ")";
                case "Max":
                case "Min":
                    return function.Function.Name.ToUpperInvariant() + "(" + argument + ")";
                case "StDev":
                    return "stddev_samp(" + argument + ")";
                case "StDevP":
                    return "stddev_pop(" + argument + ")";
                case "Var":
                    return "var_samp(" + argument + ")";
                case "VarP":
                    return "var_pop(" + argument + ")";
                default:
                    return function.Function.Name + "(" + argument + ")";
            }
        }

        private string SetOperation(DbBinaryExpression expression, string operation)
        {
            return "SELECT " + ColumnList(expression.Left.ResultType, "left", expression.ResultType) + " FROM (" + expression.Left.Accept(this) + ") AS \"left\" " + operation
                + " SELECT " + ColumnList(expression.Right.ResultType, "right", expression.ResultType) + " FROM (" + expression.Right.Accept(this) + ") AS \"right\"";
        }

        public override string Visit(DbUnionAllExpression expression)
        {
            return SetOperation(expression, "UNION ALL");
        }

        public override string Visit(DbIntersectExpression expression)
        {
            return SetOperation(expression, "INTERSECT");
        }

        public override string Visit(DbExceptExpression expression)
        {
            return SetOperation(expression, "EXCEPT");
        }

        public override string Visit(DbElementExpression expression)
        {
            var columns = Flatten(ElementType(expression.Argument.ResultType));
            return "(SELECT " + Quote("element") + "." + Quote(ColumnName(columns[0].Item1)) + " FROM (" + expression.Argument.Accept(this) + ") AS \"element\")";
        }

        public override string Visit(DbQuantifierExpression expression)
        {
            if (expression.ExpressionKind == DbExpressionKind.Any)
            {
                return "EXISTS (SELECT 1 FROM " + From(expression.Input) + " WHERE " + expression.Predicate.Accept(this) + ")";
            }
            return "NOT EXISTS (SELECT 1 FROM " + From(expression.Input) + " WHERE NOT " + expression.Predicate.Accept(this) + ")";
        }

        public override string Visit(DbIsEmptyExpression expression)
        {
            return "NOT EXISTS (" + expression.Argument.Accept(this) + ")";
        }

        public override string Visit(DbNewInstanceExpression expression)
        {
            if (expression.ResultType.EdmType.BuiltInTypeKind != BuiltInTypeKind.CollectionType)
            {
                throw new NotSupportedException("The Npgsql provider reads records only as columns.");
            }
            if (expression.Arguments.Count == 0)
            {
                var nulls = Flatten(ElementType(expression.ResultType)).Select(c => TypedNull(c.Item2) + " AS " + Quote(ColumnName(c.Item1)));
                return "SELECT " + string.Join(", ", nulls) + " WHERE FALSE";
            }
            return string.Join(" UNION ALL ", expression.Arguments.Select(a => "SELECT " + SelectList(a)));
        }

        #endregion

        #region Scalar expressions

        public override string Visit(DbExpression expression)
        {
            throw new NotSupportedException("The Npgsql provider does not translate " + expression.ExpressionKind + ".");
        }

        public override string Visit(DbDerefExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbEntityRefExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbIsOfExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbOfTypeExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbRefExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbRefKeyExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbRelationshipNavigationExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbTreatExpression expression)
        {
            return Visit((DbExpression)expression);
        }

        public override string Visit(DbConstantExpression expression)
        {
            var value = expression.Value;
            if (!constantsAsParameters)
            {
                var kind = ((PrimitiveType)expression.ResultType.EdmType).PrimitiveTypeKind;
                switch (kind)
                {
                    case PrimitiveTypeKind.Boolean:
                        return (bool)value ? "TRUE" : "FALSE";
                    case PrimitiveTypeKind.Int32:
                        return ((int)value).ToString(CultureInfo.InvariantCulture);
                    case PrimitiveTypeKind.Byte:
                    case PrimitiveTypeKind.SByte:
                    case PrimitiveTypeKind.Int16:
                    case PrimitiveTypeKind.Int64:
                    case PrimitiveTypeKind.Decimal:
                        return "CAST(" + Convert.ToString(value, CultureInfo.InvariantCulture) + " AS " + StoreTypeName(expression.ResultType) + ")";
                }
            }
            var name = "p" + Constants.Count;
            Constants.Add(Tuple.Create(name, expression));
            return "@" + name;
        }

        public override string Visit(DbParameterReferenceExpression expression)
        {
            return "@" + expression.ParameterName;
        }

        public override string Visit(DbNullExpression expression)
        {
            return TypedNull(expression.ResultType);
        }

        public override string Visit(DbVariableReferenceExpression expression)
        {
            return Variable(expression.VariableName) + "." + Quote(ColumnName(new string[0]));
        }

        public override string Visit(DbPropertyExpression expression)
        {
            string variable;
            List<string> path;
            if (TryGetPath(expression, out variable, out path))
            {
                return Variable(variable) + "." + Quote(ColumnName(path));
            }
            var owner = expression.Instance as DbNewInstanceExpression;
            if (owner != null)
            {
                return owner.Arguments[Properties(owner.ResultType.EdmType).IndexOf((EdmProperty)expression.Property)].Accept(this);
            }
            throw new NotSupportedException("The Npgsql provider cannot read member " + expression.Property.Name + ".");
        }

        public override string Visit(DbComparisonExpression expression)
        {
            string op;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Equals: op = " = "; break;
                case DbExpressionKind.NotEquals: op = " <> "; break;
                case DbExpressionKind.LessThan: op = " < "; break;
                case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
                case DbExpressionKind.GreaterThan: op = " > "; break;
                default: op = " >= "; break;
            }
            return "(" + expression.Left.Accept(this) + op + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbArithmeticExpression expression)
        {
            var args = expression.Arguments;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.UnaryMinus: return "(-" + args[0].Accept(this) + ")";
                case DbExpressionKind.Plus: return "(" + args[0].Accept(this) + " + " + args[1].Accept(this) + ")";
                case DbExpressionKind.Minus: return "(" + args[0].Accept(this) + " - " + args[1].Accept(this) + ")";
                case DbExpressionKind.Multiply: return "(" + args[0].Accept(this) + " * " + args[1].Accept(this) + ")";
                case DbExpressionKind.Divide: return "(" + args[0].Accept(this) + " / " + args[1].Accept(this) + ")";
                default: return "(" + args[0].Accept(this) + " % " + args[1].Accept(this) + ")";
            }
        }

        public override string Visit(DbAndExpression expression)
        {
            return "(" + expression.Left.Accept(this) + " AND " + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbOrExpression expression)
        {
            return "(" + expression.Left.Accept(this) + " OR " + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbNotExpression expression)
        {
            return "(NOT " + expression.Argument.Accept(this) + ")";
        }

        public override string Visit(DbIsNullExpression expression)
        {
            if (!IsPrimitive(expression.Argument.ResultType))
            {
                return "(" + string.Join(" AND ", Columns(expression.Argument).Select(c => c.Item2 + " IS NULL")) + ")";
            }
            return "(" + expression.Argument.Accept(this) + " IS NULL)";
        }

        public override string Visit(DbLikeExpression expression)
        {
            var sql = "(" + expression.Argument.Accept(this) + " LIKE " + expression.Pattern.Accept(this);
            if (expression.Escape.ExpressionKind != DbExpressionKind.Null)
            {
                sql += " ESCAPE " + expression.Escape.Accept(this);
            }
            return sql + ")";
        }

        public override string Visit(DbInExpression expression)
        {
            if (expression.List.Count == 0)
            {
                return "FALSE";
            }
            return "(" + expression.Item.Accept(this) + " IN (" + string.Join(", ", expression.List.Select(e => e.Accept(this))) + "))";
        }

        public override string Visit(DbCaseExpression expression)
        {
            var sql = new StringBuilder("CASE");
            for (var i = 0; i < expression.When.Count; i++)
            {
                sql.Append(" WHEN ").Append(expression.When[i].Accept(this)).Append(" THEN ").Append(expression.Then[i].Accept(this));
            }
            return sql.Append(" ELSE ").Append(expression.Else.Accept(this)).Append(" END").ToString();
        }

        public override string Visit(DbCastExpression expression)
        {
            return "CAST(" + expression.Argument.Accept(this) + " AS " + StoreTypeName(expression.ResultType) + ")";
        }

        public override string Visit(DbFunctionExpression expression)
        {
            var args = expression.Arguments.Select(a => a.Accept(this)).ToList();
            if (expression.Function.NamespaceName != "Edm")
            {
                return expression.Function.Name + "(" + string.Join(", ", args) + ")";
            }
            switch (expression.Function.Name)
            {
                // Strings
                case "Concat": return "(" + args[0] + " || " + args[1] + ")";
                case "Contains": return "(strpos(" + args[0] + ", " + args[1] + ") > 0)";
                case "StartsWith": return "starts_with(" + args[0] + ", " + args[1] + ")";
                case "EndsWith": return "(right(" + args[0] + ", length(" + args[1] + ")) = " + args[1] + ")";
                case "IndexOf": return "strpos(" + args[1] + ", " + args[0] + ")";
                case "Length": return "length(" + args[0] + ")";
                case "Substring": return "substr(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Left": return "left(" + args[0] + ", " + args[1] + ")";
                case "Right": return "right(" + args[0] + ", " + args[1] + ")";
                case "Replace": return "replace(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Reverse": return "reverse(" + args[0] + ")";
                case "ToLower": return "lower(" + args[0] + ")";
                case "ToUpper": return "upper(" + args[0] + ")";
                case "Trim": return "btrim(" + args[0] + ")";
                case "LTrim": return "ltrim(" + args[0] + ")";
                case "RTrim": return "rtrim(" + args[0] + ")";
                // Dates and times
                case "Year": return DatePart("year", args[0]);
                case "Month": return DatePart("month", args[0]);
                case "Day": return DatePart("day", args[0]);
                case "Hour": return DatePart("hour", args[0]);
                case "Minute": return DatePart("minute", args[0]);
                case "Second": return "CAST(floor(date_part('second', " + args[0] + ")) AS int4)";
                case "Millisecond": return "(CAST(floor(date_part('milliseconds', " + args[0] + ")) AS int4) % 1000)";
                case "DayOfYear": return DatePart("doy", args[0]);
                case "CurrentDateTime": return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime": return "CAST(now() AT TIME ZONE 'UTC' AS timestamp)";
                case "CurrentDateTimeOffset": return "now()";
                case "TruncateTime": return "date_trunc('day', " + args[0] + ")";
                case "CreateDateTime": return "make_timestamp(" + string.Join(", ", args) + ")";
                case "CreateTime": return "make_time(" + string.Join(", ", args) + ")";
                case "AddYears": return AddInterval(args, "1 year");
                case "AddMonths": return AddInterval(args, "1 month");
                case "AddDays": return AddInterval(args, "1 day");
                case "AddHours": return AddInterval(args, "1 hour");
                case "AddMinutes": return AddInterval(args, "1 minute");
                case "AddSeconds": return AddInterval(args, "1 second");
                case "AddMilliseconds": return AddInterval(args, "1 millisecond");
                case "DiffYears": return "(" + DatePart("year", args[1]) + " - " + DatePart("year", args[0]) + ")";
                case "DiffMonths": return "((" + DatePart("year", args[1]) + " - " + DatePart("year", args[0]) + ") * 12 + " + DatePart("month", args[1]) + " - " + DatePart("month", args[0]) + ")";
                case "DiffDays": return "(CAST(" + args[1] + " AS date) - CAST(" + args[0] + " AS date))";
                case "DiffHours": return DiffSeconds(args, 3600);
                case "DiffMinutes": return DiffSeconds(args, 60);
                case "DiffSeconds": return DiffSeconds(args, 1);
                // Numbers
                case "Abs": return "abs(" + args[0] + ")";
                case "Ceiling": return "ceiling(" + args[0] + ")";
                case "Floor": return "floor(" + args[0] + ")";
                case "Round": return args.Count == 1 ? "round(" + args[0] + ")" : "round(CAST(" + args[0] + " AS numeric), " + args[1] + ")";
                case "Truncate": return args.Count == 1 ? "trunc(" + args[0] + ")" : "trunc(CAST(" + args[0] + " AS numeric), " + args[1] + ")";
                case "Power": return "power(" + args[0] + ", " + args[1] + ")";
                case "BitwiseAnd": return "(" + args[0] + " & " + args[1] + ")";
                case "BitwiseOr": return "(" + args[0] + " | " + args[1] + ")";
                case "BitwiseXor": return "(" + args[0] + " # " + args[1] + ")";
                case "BitwiseNot": return "(~" + args[0] + ")";
                case "NewGuid": return "gen_random_uuid()";
                default:
                    throw new NotSupportedException("The Npgsql provider does not translate the function Edm." + expression.Function.Name + ".");
            }
        }

        private static string DatePart(string part, string argument)
        {
            return "CAST(date_part('" + part + "', " + argument + ") AS int4)";
        }

        private static string AddInterval(IList<string> args, string unit)
        {
            return "(" + args[0] + " + " + args[1] + " * INTERVAL '" + unit + "')";
        }

        private static string DiffSeconds(IList<string> args, int seconds)
        {
            return "CAST(floor(date_part('epoch', " + args[1] + " - " + args[0] + ") / " + seconds + ") AS int4)";
        }

        #endregion
    }
}
