using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Binarytree.Data.Extenders;
using SelmeLin.Utilities.Services;

namespace SELMELIN.Data
{
    public static class DataManager
    {
        private static string TableName<T>()
        {
            try
            {
                Type Type = typeof(T);
                TableName TableSource = (TableName)Attribute.GetCustomAttribute(Type, typeof(TableName));
                if (TableSource == null)
                {
                    Type MapType = Type.Assembly.GetTypes().FirstOrDefault(t => typeof(Binarytree.Data.Mapping.EntityMap<T>).IsAssignableFrom(t));
                    return MapType == null ? Type.Name.ToString() : ((Binarytree.Data.Mapping.IEntityMap)Activator.CreateInstance(MapType)).EntityName;
                }
                else
                {
                    return TableSource.GetTableName() ?? "";
                }
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        //From Data
        private static string KeyColumns<T>(dynamic Data)
        {
            try
            {
                string KeyColumns = "";
                Type Type = typeof(T);
                var props = Type.GetProperties();
                foreach (var prop in props)
                {
                    if (IsKey<T>(prop.Name))
                    {
                        dynamic propvalue = ColumnValue<T>(Data, prop.Name);
                        if (propvalue.Length > 0)
                        {
                            KeyColumns = KeyColumns + " and " + ColumnName<T>(prop.Name) + "=" + propvalue;
                        }
                    }
                }
                if (KeyColumns.Trim().Length > 0)
                    KeyColumns = KeyColumns.Substring(4);
                return KeyColumns;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static bool IsKey<T>(string Property)
        {
            try
            {
                Column PropertySource = (Column)Attribute.GetCustomAttribute(typeof(T).GetProperty(Property), typeof(Column));
                return PropertySource?.isKey() ?? false;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return false;
        }

        private static string ColumnValue<T>(dynamic Data, string Field)
        {
            try
            {
                var PropertyInfoType = typeof(T).GetProperty(Field);
                string PropertyType = Data.GetType().GetProperty(Field).PropertyType.ToString();
                autoAssign AutoSource = (autoAssign)Attribute.GetCustomAttribute(PropertyInfoType, typeof(autoAssign));
                Column PropertySource = (Column)Attribute.GetCustomAttribute(PropertyInfoType, typeof(Column));
                dynamic PropertyValue = Data.GetType().GetProperty(Field).GetValue(Data, null);
                if (PropertySource != null)
                {
                    if (!PropertySource.isMapped())
                    {
                        return "";
                    }
                }

                if (AutoSource != null)
                {
                    return AutoAssign(PropertyInfoType, (PropertyValue == null));
                }
                else
                {
                    if (PropertyValue != null)
                    {
                        switch (PropertyType)
                        {
                            case "System.Byte":
                                return "";
                            case "System.Boolean":
                                return (Convert.ToBoolean(PropertyValue) ? "1" : "0");
                            case "System.String":
                                return ("'" + Convert.ToString(PropertyValue).Replace("'", "''") + "'");
                            case "System.DateTime":
                                return (" '" + Regional.DateTime2DateDecimal(PropertyValue, CurrentProfile.LoginUser.Region) + "'");
                            case "System.Decimal":
                                return ("'" + Convert.ToString(Convert.ToDecimal(PropertyValue)) + "'");
                            case "System.Int32":
                                return ("'" + Convert.ToString(Convert.ToInt32(PropertyValue)) + "'");
                            case "System.Guid":
                                return ("'" + PropertyValue.ToString() + "'");
                            case "System.TimeSpan":
                                return ("'" + PropertyValue.ToString() + "'");
                            default:
                                return "";
                        }
                    }
                }
                return "";
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static string ColumnName<T>(string Property)
        {
            try
            {
                var PropertyInfoType = typeof(T).GetProperty(Property);
                Column PropertySource = (Column)Attribute.GetCustomAttribute(PropertyInfoType, typeof(Column));
                if (PropertySource == null)
                {
                    return PropertyInfoType.Name.ToString();
                }
                else
                {
                    return PropertySource.ColumnName() ?? "";
                }
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        #region AutoAssign

        private static string AutoValue(autoTypes type)
        {
            try
            {
                switch (type)
                {
                    case autoTypes.DateTime:
                        return ("'" + Regional.DateTime2DateDecimal(DateTime.Now, "GTB Standard Time") + "'");
                    case autoTypes.GUID:
                        return ("'" + Guid.NewGuid().ToString() + "'");
                    case autoTypes.UserID:
                        return ("'" + CurrentProfile.LoginUser.person_id + "'");
                    default:
                        return "";
                }
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static string AutoAssign(PropertyInfo prop, bool hasValue)
        {
            try
            {
                autoAssign AutoSource = (autoAssign)Attribute.GetCustomAttribute(prop, typeof(autoAssign));
                if ((AutoSource.AutoCondition() == autoCondition.EmptyOrNull) && (!hasValue))
                {
                    return AutoValue(AutoSource.Type());
                }
                else
                {
                    if (AutoSource.AutoCondition() == autoCondition.Always)
                    {
                        return AutoValue(AutoSource.Type());
                    }
                }
                return "";
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        // >>>> From Data
        private static string UpdateColumns<T>(dynamic Data)
        {
            try
            {
                string UpdateColumns = "";
                Type Type = typeof(T);
                var props = Type.GetProperties();
                foreach (var prop in props)
                {
                    
                    if (!IsKey<T>(prop.Name))
                    {   
                        dynamic propvalue = ColumnValue<T>(Data, prop.Name);
                        if (propvalue.Length > 0)
                        {
                            UpdateColumns = UpdateColumns + " , " + ColumnName<T>(prop.Name) + "=" + propvalue;
                        }
                    }
                }
                if (UpdateColumns.Trim().Length > 0)
                    UpdateColumns = UpdateColumns.Substring(2);
                return UpdateColumns;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }
        #endregion

        #region Insert

        private static string[] InsertColumns<T>(dynamic Data)
        {
            try
            {
                string[] InsertColumns = { "", "" };
                Type Type = typeof(T);
                var props = Type.GetProperties();
                foreach (var prop in props)
                {
                    Column propColumn = (Column)Attribute.GetCustomAttribute(prop, typeof(Column));
                    if (propColumn != null)
                    {
                        if (propColumn.isMapped() && (!propColumn.isKey() || !propColumn.isIdentity()))
                        {
                            dynamic propvalue = ColumnValue<T>(Data, prop.Name);
                            if (propvalue.Length > 0)
                            {
                                InsertColumns[0] = InsertColumns[0] + " , " + ColumnName<T>(prop.Name);
                                InsertColumns[1] = InsertColumns[1] + " , " + propvalue;
                            }
                        }
                    }
                    else
                    {
                        dynamic propvalue = ColumnValue<T>(Data, prop.Name);
                        if (propvalue.Length > 0)
                        {
                            InsertColumns[0] = InsertColumns[0] + " , " + ColumnName<T>(prop.Name);
                            InsertColumns[1] = InsertColumns[1] + " , " + propvalue;
                        }
                    }
                }
                if (InsertColumns[0].Trim().Length > 0)
                    InsertColumns[0] = InsertColumns[0].Substring(2);
                if (InsertColumns[1].Trim().Length > 0)
                    InsertColumns[1] = InsertColumns[1].Substring(2);
                return InsertColumns;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return new string[2] { "", "" };
        }

        private static string PrimeKey<T>(dynamic Data)
        {
            try
            {
                string PrimeKey = "";
                Type Type = typeof(T);
                var props = Type.GetProperties();
                foreach (var prop in props)
                {
                    Column propColumn = (Column)Attribute.GetCustomAttribute(prop, typeof(Column));
                    if (propColumn.isKey() && propColumn.isIdentity())
                    {
                        PrimeKey = " OUTPUT inserted." + ColumnName<T>(prop.Name);
                        break;
                    }
                }

                return PrimeKey;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }
        #endregion


        private static bool IsNew<T>(dynamic Data)
        {
            try
            {
                Type Type = typeof(T);
                var props = Type.GetProperties();
                foreach (var prop in props)
                {
                    if (IsKey<T>(prop.Name))
                    {
                        dynamic propvalue = Data.GetType().GetProperty(prop.Name).GetValue(Data, null);
                        
                        if (propvalue == null || propvalue == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return false;
        }
        public static List<dynamic> InsertUpdateAll<T>(List<dynamic> Data)
        {
            try
            {
                foreach (var item in Data)
                {
                    if (DataManager.IsNew<T>(item))
                    {
                        item.ID =DataManager.Insert<T>(item);
                    }
                    else
                    {
                        DataManager.Update<T>(item);
                    }
                }
                return Data;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
                return null;
            }
        }



        #region Generic Public Methods
        public static dynamic InsertUpdate<T>(dynamic Data)
        {
            try
            {
                
                if (DataManager.IsNew<T>(Data))
                {
                    Data.ID = DataManager.Insert<T>(Data);
                }
                else
                {
                    DataManager.Update<T>(Data);
                }
                
                return Data;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
                return null;
            }
        }

        public static bool Delete<T>(dynamic Data)
        {
            try
            {
                string Cond = KeyColumns<T>(Data);
                if (Cond.Length > 0)
                {
                    SQLExecute.NonQuery("Delete from " + TableName<T>() + " where " + Cond + " ;");
                    return true;
                }

            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
            }
            return false;
        }
        public static bool Update<T>(dynamic Data)
        {
            try
            {
                string UpdateColumn = UpdateColumns<T>(Data);
                string KeyColumn = KeyColumns<T>(Data);
                if (KeyColumn.Length > 0 && UpdateColumn.Length > 0)
                {
                    SQLExecute.NonQuery("Update " + TableName<T>() + " set " + UpdateColumn + " where " + KeyColumn + " ;");
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
            }
            return false;

        }
        public static int Insert<T>(dynamic Data)
        {
            try
            {
                string[] Columns = { "", "" };
                Columns = InsertColumns<T>(Data);
                string PrimeKeyColumn = PrimeKey<T>(Data);
                if (Columns[0].Length > 0 && Columns[1].Length > 0)
                {
                    return SQLExecute.QueryInt("INSERT INTO " + TableName<T>() + " ( " + Columns[0] + " ) " + PrimeKeyColumn  +" VALUES (" + Columns[1] + ") ;");
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
            }
            return 0;
        }
        #endregion

        private static string OrderBuilder<T>(PagingQuery Paging = null)
        {
            string Orders = "";
            try
            {
                Type Type = typeof(T);
                if (Paging != null)
                {
                    if (Paging.sortField.Length > 0)
                    {
                        string field = "";
                        var PropertyInfoType = Type.GetProperty(Paging.sortField);
                        Column PropertySource = (Column)Attribute.GetCustomAttribute(PropertyInfoType, typeof(Column));
                        if (PropertySource == null)
                        {
                            field = PropertyInfoType.Name.ToString();
                        }
                        else
                        {
                            field = PropertySource.ColumnName() ?? "";
                        }
                        string sortOrder = (Convert.ToString(Paging.sortOrder) ?? "").Trim().ToLower();
                        Orders = field + " " + ((sortOrder == "asc" || sortOrder == "desc") ? sortOrder : "");
                    }
                }

                if (Orders.Length == 0)
                {
                    string field = "";
                    var PropertyInfoType = Type.GetProperties().FirstOrDefault();
                    Column PropertySource = (Column)Attribute.GetCustomAttribute(PropertyInfoType, typeof(Column));
                    if (PropertySource == null)
                    {
                        field = PropertyInfoType.Name.ToString();
                    }
                    else
                    {
                        field = PropertySource.ColumnName() ?? "";
                    }
                    Orders = field;
                }
                return Orders;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static string OrderBuilder(SelectQuery Query)
        {
            string Orders = "";
            try
            {
                if (Query.Sort.Count > 0)
                {
                    foreach (var item in Query.Sort)
                    {
                        Orders = Orders + (Orders.Length > 0 ? ", " : "") + item.key + " " + (item.order == Binarytree.Data.Enums.dbSortDirection.Descending ? "Desc" : "Asc");
                    }

                }
                return Orders;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static string WhereBuilder<T>(List<FilterNode> SourceString)
        {
            string sWhere = "";
            try
            {
                Type Type = typeof(T);
                foreach (var item in SourceString)
                {

                    string PropertyTempName = "";
                    var PropertyInfoType = Type.GetProperty(item.key.Trim());
                    Column PropertySource = null;
                    if (PropertyInfoType != null)
                    {
                        PropertySource = (Column)Attribute.GetCustomAttribute(PropertyInfoType, typeof(Column));
                    }
                    if (PropertySource == null)
                    {
                        if (PropertyInfoType != null)
                        {
                            PropertyTempName = PropertyInfoType.Name.ToString();
                        }
                        else
                        {
                            PropertyTempName = item.key.Trim();
                        }
                    }
                    else
                    {
                        PropertyTempName = PropertySource.ColumnName() ?? "";
                    }
                    
                    switch (item.mark)
                    {
                        case "%":
                            item.mark = "like";
                            break;
                        case "*":
                            item.mark = "likeAny";
                            break;
                        case "~":
                            item.mark = "like";
                            break;
                        case ">":
                            item.mark = "greater";
                            break;
                        case ">=":
                            item.mark = "greaterequal";
                            break;
                        case "<":
                            item.mark = "smaller";
                            break;
                        case "=<":
                            item.mark = "smallerequal";
                            break;
                        case "=":
                            item.mark = "equals";
                            break;
                        default:
                            break;

                    }

                    string ValueTempName = item.value.Replace("'", "''").ToLower();

                    string tempColumnName = PropertyTempName;
                    double tempColumnValue = 0;
                    string NSign = "";
                    if (!double.TryParse(ValueTempName, out tempColumnValue))
                    {
                        tempColumnName = "lower(" + tempColumnName + ")";
                        NSign = "N";
                    }

                    switch (item.mark)
                    {
                        case "likeAny":
                            sWhere = sWhere + " and " + tempColumnName + " like " + NSign + "'%" + ValueTempName + "%' ";
                            break;
                        case "like":
                            if (ValueTempName.IndexOf("*") == 0)
                            {
                                ValueTempName = "%" + ValueTempName.Substring(1);
                            }
                            sWhere = sWhere + " and " + tempColumnName + " like " + NSign + "'" + ValueTempName + "%' ";
                            break;
                        case "greater":
                            sWhere = sWhere + " and " + tempColumnName + " > '" + ValueTempName + "' ";
                            break;
                        case "greaterequal":
                            sWhere = sWhere + " and " + tempColumnName + " >= '" + ValueTempName + "' ";
                            break;
                        case "smaller":
                            sWhere = sWhere + " and " + tempColumnName + " < '" + ValueTempName + "' ";
                            break;
                        case "smallerequal":
                            sWhere = sWhere + " and " + tempColumnName + " <= '" + ValueTempName + "' ";
                            break;
                        case "equals":
                            sWhere = sWhere + " and " + tempColumnName + " = " + NSign + "'" + ValueTempName + "' ";
                            break;
                        default:
                            sWhere = sWhere ?? "";
                            break;
                    }
                }
                if (sWhere.Trim().Length > 0)
                    sWhere = sWhere.Substring(4);
                return sWhere;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return "";
        }

        private static string[] columnBuilder<T>()
        {
            try
            {
                PropertyInfo[] properties = typeof(T).GetProperties();
                string[] Columns = { "", "" };
                foreach (PropertyInfo Property in properties)
                {
                    string CVTempName = "";
                    string CVTempType = Property.PropertyType.ToString();
                    Column PropertySource = (Column)Attribute.GetCustomAttribute(Property, typeof(Column));
                    if (PropertySource == null)
                    {
                        CVTempName = Property.Name.ToString();
                    }
                    else
                    {
                        if (PropertySource.isMapped())
                        {
                            CVTempName = PropertySource.ColumnName() ?? "";
                        }
                    }
                    if (CVTempName.Length > 0)
                    {
                        if (CVTempType == "System.DateTime")
                        {
                            Columns[0] = Columns[0] + " " + Property.Name.ToString() + "  ,";
                            Columns[1] = Columns[1] + " " + CVTempName.ToString() + " \"" + Property.Name.ToString() + "\" ,";
                        }
                        else
                        {
                            Columns[0] = Columns[0] + " \"" + Property.Name.ToString() + "\" ,";
                            Columns[1] = Columns[1] + " " + CVTempName.ToString() + " \"" + Property.Name.ToString() + "\" ,";
                        }
                    }
                }
                if (Columns[0].Length > 0)
                    Columns[0] = Columns[0].Substring(0, Columns[0].Length - 1);
                if (Columns[1].Length > 0)
                    Columns[1] = Columns[1].Substring(0, Columns[1].Length - 1);
                if (Columns[0].Length == 0)
                    Columns[0] = " * ";
                if (Columns[1].Length == 0)
                    Columns[1] = " * ";

                return Columns;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return null;
        }
        private static string[] columnBuilder(SelectQuery Query)
        {
            try
            {

                string[] Columns = { "", "" };
                if (Query.Select.Count > 0)
                {
                    foreach (var item in Query.Select)
                    {
                        Columns[1] = Columns[1] + " " + item.Name + " \"" + item.Alias + "\" ,";
                    }

                }
                if (Columns[0].Length > 0)
                    Columns[0] = Columns[0].Substring(0, Columns[0].Length - 1);
                if (Columns[1].Length > 0)
                    Columns[1] = Columns[1].Substring(0, Columns[1].Length - 1);
                if (Columns[0].Length == 0)
                    Columns[0] = " * ";
                if (Columns[1].Length == 0)
                    Columns[1] = " * ";
                return Columns;
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return null;
        }

        public static List<T> Search<T>(SelectQuery Query)
        {
            try
            {
                string TableName = "";
                var Columns = new string[2] { "", "" };
                string Where = "";
                string Order = "";
                List<T> qList = null;
                if (Query != null)
                {
                    if (Query.From.Trim().Length == 0)
                    {
                        TableName = DataManager.TableName<T>();
                    }
                    else
                    {
                        TableName = Query.From.Trim();
                    }

                    if (Query.Select.Count() == 0)
                    {
                        Columns = columnBuilder<T>();
                    }
                    else
                    {
                        Columns = columnBuilder(Query);
                    }
                    if (Query.Sort.Count() == 0)
                    {
                        Order = OrderBuilder<T>();
                    }
                    else
                    {
                        Order = OrderBuilder(Query);
                    }
                    Where = WhereBuilder<T>(Query.Where);

                    if (Where.Trim().Length > 0)
                    {
                        Where = " where " + Where;
                    }
                    if (Order.Trim().Length > 0)
                    {
                        Order = " Order By " + Order;
                    }

                    qList = SQLExecute.QueryList<T>(string.Format("SELECT {0} FROM {1} {2} {3} ;", Columns[1], TableName, Where, Order));
                }
                return qList;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
                return null;
            }
        }

        public static List<T> Search<T>(string Where = "")
        {
            try
            {
                string TableName = "";
                var Columns = new string[2] { "", "" };

                string Order = "";
                TableName = DataManager.TableName<T>();

                Columns = columnBuilder<T>();


                Order = OrderBuilder<T>();


                if (Where.Trim().Length > 0)
                {
                    Where = " where " + Where;
                }
                if (Order.Trim().Length > 0)
                {
                    Order = " Order By " + Order;
                }

                return SQLExecute.QueryList<T>(string.Format("SELECT {0} FROM {1} {2} {3} ;", Columns[1], TableName, Where, Order));
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex);
                return null;
            }
        }

        public static dynamic SearchPaged<T>(PagingQuery Paging)
        {
            string sql = "";
            try
            {
                string TableName = "";
                var Columns = new string[2] { "", "" };
                string Where = "";
                string Order = "";
                TableName = DataManager.TableName<T>();

                Columns = columnBuilder<T>();

                Where = WhereBuilder<T>(Paging.filter);

                Order = OrderBuilder<T>(Paging);


                int skip = ((Convert.ToInt32(Paging.pageIndex) - 1) * Convert.ToInt32(Paging.pageSize));

                if (Where.Trim().Length > 0)
                {
                    Where = " where " + Where;
                }
                if (Order.Trim().Length > 0)
                {
                    Order = " Order By " + Order;
                }

                sql = string.Format("SELECT COUNT(*) OVER() RowCount, {0} FROM  {1} {2} {3} LIMIT {4} OFFSET {5} ", Columns[1], TableName, Where, Order, Convert.ToInt32(Paging.pageSize), skip);
                int myPaginationTotalRow = 0;
                dynamic contacts = null;
                int totalrecords = 0;
                contacts = SQLExecute.QueryList(sql);
                if (contacts.Count > 0)
                {
                    totalrecords = Convert.ToInt32(contacts[0].rowcount);
                }
                if (totalrecords > 0)
                {
                    myPaginationTotalRow = (totalrecords / Convert.ToInt32(Paging.pageSize));

                    int Rem = 0;
                    Math.DivRem(totalrecords, Convert.ToInt32(Paging.pageSize), out Rem);

                    if (Rem > 0)
                    {
                        myPaginationTotalRow += 1;
                    }
                }
                return new k<int, int, object>(myPaginationTotalRow, totalrecords, contacts);


            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, sql);
                return null;
            }
        }

        public static T SelectSingle<T>(string Where = "", string Sort = "")
        {
            try
            {
                var Columns = new string[2] { "", "" };
                string TableName = "";
                string sWhere = "";
                string Order = "";
                Columns = columnBuilder<T>();
                TableName = DataManager.TableName<T>();

                if (Where.Trim().Length > 0)
                {
                    sWhere = " where " + Where;
                }
                if (Sort.Trim().Length > 0)
                {
                    Order = " Order by " + Sort;
                }
                return SQLExecute.QueryList<T>(string.Format("SELECT {0} FROM {1}{2}{3}", Columns[1], TableName, sWhere, Order)).FirstOrDefault<T>();
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return default(T);
        }
        public static int Count<T>(string Where = "")
        {
            try
            {
                var Columns = new string[2] { "", "" };
                string TableName = "";
                string sWhere = "";

                Columns = columnBuilder<T>();
                TableName = DataManager.TableName<T>();

                if (Where.Trim().Length > 0)
                {
                    sWhere = " where " + Where;
                }
                
                return SQLExecute.QueryInt(string.Format("SELECT count(*) FROM {0}{1}", TableName, sWhere));
            }
            catch (Exception ex) { ErrorLogger.ErrorLog(ex); }
            return 0;
        }
        /// <summary>
        /// The plain SQL calls of this layer, each on its own connection to the PgSqlServices
        /// database; rows map to T by column name.
        /// </summary>
        internal static class SQLExecute
        {
            private static IDbConnection Connection()
            {
                return Data_Helpers.ConnectionHelpers.GetConnectionInfo().Connection;
            }
            public static List<T> QueryList<T>(string sql)
            {
                using (IDbConnection conn = Connection())
                {
                    return Dapper.SqlMapper.Query<T>(conn, sql).ToList();
                }
            }
            public static List<dynamic> QueryList(string sql)
            {
                using (IDbConnection conn = Connection())
                {
                    return Dapper.SqlMapper.Query(conn, sql).ToList();
                }
            }
            public static T QuerySingle<T>(string sql)
            {
                return SynoTo.Data.SQLExecute.QuerySingle<T>(sql);
            }
            public static int QueryInt(string sql)
            {
                // An insert's "OUTPUT inserted.key VALUES (...)" is run as PostgreSQL's "VALUES (...) RETURNING key".
                sql = System.Text.RegularExpressions.Regex.Replace(sql, @"\s+OUTPUT inserted\.(\w+)\s+(VALUES\s*\(.*\))\s*;\s*$", " $2 RETURNING $1;", System.Text.RegularExpressions.RegexOptions.Singleline);
                using (IDbConnection conn = Connection())
                {
                    return Convert.ToInt32(Dapper.SqlMapper.ExecuteScalar(conn, sql));
                }
            }
            public static int NonQuery(string sql)
            {
                using (IDbConnection conn = Connection())
                {
                    return Dapper.SqlMapper.Execute(conn, sql);
                }
            }
        }
    }
}
