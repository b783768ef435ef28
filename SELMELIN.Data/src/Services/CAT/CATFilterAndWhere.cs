/*
 * Turns a list of filter nodes into WHERE text plus the parameter values it refers to.
 * FiltersAndWhere reads each node's key, mark and value, and skips any node that IsSafeFilter
 * rejects. For the rest it stores a typed value in the dynamic parameter object under a unique
 * name. It then appends a condition that references that name and joins the conditions with AND.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATFilterAndWhere
    {
        /// <summary>
        /// Marks accepted by IsSafeFilter; a node with any other mark is skipped entirely.
        /// </summary>
        private static readonly HashSet<String> allowedMarks = new HashSet<String>
        {
            "like", "in", "valInArray", "equals", "=", "<>", "!=", "<", ">", "<=", ">="
        };

        public static void FiltersAndWhere(ref dynamic filtersObject, ref String whereClauseString, PagingQuery Paging)
        {
            #region Prepping filter and where clause begin here

            // The ExpandoObject is used through its dictionary view so that parameters can be
            // added by name. Each entry becomes a parameter that the WHERE text refers to.
            IDictionary<String, Object> filtersDict = filtersObject;

            DateTime dateValue;
            bool boolValue;
            decimal decimalValue;
            String[] stringValueArray;
            int outvar;

            String filterKey = "";

            StringBuilder whereClause = new StringBuilder(whereClauseString ?? "");


            foreach (FilterNode filter in Paging.filter)
            {
                String mark = filter.mark;
                if (!IsSafeFilter(filter.key, mark))
                {
                    continue;
                }
                int duplicateCounter = 0;
                // Parameter names are the key plus a counter, so two filters on score become
                // score0 and score1 instead of colliding.
                filterKey = filter.key + duplicateCounter;
                while (filtersDict.ContainsKey(filterKey))
                {
                    filterKey = filter.key + (++duplicateCounter);
                }
                if (mark == "like")
                {
                    // Case-insensitive containment: the value "Ab" is bound as "%ab%" and compared
                    // against lower(column).
                    filtersDict.Add(filterKey, "%" + filter.value.ToLower() + "%");
                }
                else if (mark == "in" || mark == "valInArray")
                {
                    // For example, "1, 2,3" becomes the integers 1, 2 and 3, while "a,1" stays a
                    // list of strings.
                    stringValueArray = filter.value.Split(',').Select(v => v.Trim()).ToArray();
                    // The list is numeric only when every element is an integer; otherwise it is
                    // bound as text.
                    if (stringValueArray.All(v => Int32.TryParse(v, out outvar)))
                    {
                        filtersDict.Add(filterKey, new List<int>(stringValueArray.Select(int.Parse)));
                    }
                    else
                    {
                        filtersDict.Add(filterKey, new List<String>(stringValueArray));
                    }
                }
                else if (!Decimal.TryParse(filter.value, NumberStyles.Float, CultureInfo.CurrentCulture, out decimalValue)
                    && DateTime.TryParse(filter.value, out dateValue))
                {
                    // A date is taken only when the value is not a decimal in the current culture.
                    // A value such as "3.5" skips this branch, fails the bool and int tests and is
                    // bound as the string "3.5".
                    filtersDict.Add(filterKey, dateValue);
                }
                else if (bool.TryParse(filter.value, out boolValue))
                {
                    filtersDict.Add(filterKey, boolValue);
                }
                else if (Int32.TryParse(filter.value, out outvar))
                {
                    filtersDict.Add(filterKey, outvar);
                }
                else
                {
                    filtersDict.Add(filterKey, filter.value);
                }
                // Removing the last character strips the counter, so score0 maps back to the
                // quoted column "score" while the parameter stays @score0.
                String pgColumnName = "\"" + filterKey.Remove(filterKey.Length - 1) + "\"";
                String startVarStr = "@" + filterKey;
                if (mark == "like")
                {
                    whereClause.Append("lower(" + pgColumnName + ") ").Append(mark + " " + startVarStr);
                }
                else
                {
                    whereClause.Append(pgColumnName);
                    if (mark == "equals")
                    {
                        whereClause.Append("=" + startVarStr);
                    }
                    else if (mark == "in")
                    {
                        // Matches when the column equals any element of the bound list.
                        whereClause.Append("= ANY(" + startVarStr + ")");
                    }
                    else if (mark == "valInArray")
                    {
                        // Postgres array containment: the column array must contain the bound
                        // values.
                        whereClause.Append(" @> (ARRAY[" + startVarStr + "]) ");
                    }
                    else
                    {
                        // Comparison marks are written as given; <= yields "score"<= @score0.
                        whereClause.Append(mark + " " + startVarStr);
                    }
                }
                whereClause.Append(" AND ");
            }


            whereClauseString = whereClause.ToString();
            if (!String.IsNullOrEmpty(whereClauseString))
            {
                // Drops the trailing " AND " (five characters) left after the last condition.
                whereClauseString = whereClauseString.Remove(whereClauseString.Length - 5);
            }
            #endregion Prepping filter and where clause ends here
        }

        private static bool IsSafeFilter(String key, String mark)
        {
            // The key must be a plain identifier and the mark one of allowedMarks; otherwise
            // FiltersAndWhere skips the node without an error.
            return key != null
                && mark != null
                && Regex.IsMatch(key, "^[A-Za-z_][A-Za-z0-9_]*$")
                && allowedMarks.Contains(mark);
        }

    }
}
