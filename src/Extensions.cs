/*
 * Helpers that turn values into SQL literal text or into SQLite parameters, and that copy
 * DataTable rows into a SQLite table. ToSqlScript formats literals, ToSQLiteParam and
 * MapperSqlParams build parameters from row columns, and ToSqlite runs a table's insert command
 * once per row using the parameters from SqliteTabela.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace EksportPOSNet
{
    using global::EksportPOSNet.BazyDanychObsluga;
    using global::EksportPOSNet.Klasy;
    public static class Extensions
    {
        /// <summary>
        /// Null and DBNull become NULL. For decimal and float, commas become dots, so 12,50 becomes
        /// 12.50. Strings and GUIDs are quoted with inner quotes doubled, so O'Hara becomes
        /// 'O''Hara'. Any other type uses ToString.
        /// </summary>
        public static string ToSqlScript(this object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            else
            {
               var typeList = new List<Type>();
                typeList.Add(typeof(decimal));
                typeList.Add(typeof(float));
                if (typeList.Contains(value.GetType()))
                {
                    return value.ToString().Replace(",", ".");
                }
                else
                if (value.GetType() == typeof(string) || value.GetType() == typeof(Guid))
                {
                    return String.Format("'{0}'", value.ToString().Replace("'", "''"));
                }
                else
                {
                    return value.ToString();
                }
            }
        }
        /// <summary>
        /// The branch is chosen by Typ, not by the runtime type. The value is converted with
        /// Convert.ChangeType, which throws if it cannot convert, and then formatted with the mask;
        /// 3.5m with mask 0.00 gives 3,50 in a comma culture and then 3.50. Quotes are doubled even
        /// though the result is left unquoted.
        /// </summary>
        public static string ToSqlScript<Typ>(this object value, string formatMask)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            else
            {
                if (typeof(Typ) == typeof(string) || typeof(Typ) == typeof(Guid))
                {
                    return String.Format("'{0}'", value.ToString().Replace("'", "''"));
                }
                else
                {
                    var obiekt = (Typ)Convert.ChangeType(value, typeof(Typ));
                    string obiektStr = string.Format("{0:" + formatMask + "}", obiekt);
                    obiektStr = obiektStr.Replace("'", "''");

                    var typeList = new List<Type>();
                    typeList.Add(typeof(decimal));
                    typeList.Add(typeof(float));
                    if (typeList.Contains(typeof(Typ)))
                    {
                        return obiektStr.Replace(",", ".");
                    } else
                    return obiektStr;
                }
            }
        }


        /// <summary>
        /// A GUID becomes its string form, null and DBNull become DBNull, and any other value is
        /// passed as it is.
        /// </summary>
        public static SQLiteParameter ToSQLiteParam(this object value, string paramName)
        {
            if (value == null || value == DBNull.Value)
            {
                return new SQLiteParameter(paramName, DBNull.Value);
            }
            else
            {
                if (value.GetType() == typeof(Guid))
                {
                    return new SQLiteParameter(paramName, value.ToString());
                }
                else
                {
                    return new SQLiteParameter(paramName, value);
                }
            }
        }

        public static SQLiteParameter[] MapperSqlParams(this DataRow r, List<string> listMap, Dictionary<string, string> dictMap = null)
        {
            var parametersList = new List<SQLiteParameter>();

            if (listMap?.Any() ?? false)
            {
                parametersList.AddRange(
                     listMap.Select(m => r[m].ToSQLiteParam("@" + m))
                );
            }

            if (dictMap?.Any() ?? false)
            {
                parametersList.AddRange(
                    dictMap.Select(m => r[m.Key].ToSQLiteParam(GetParamName(m.Key, m.Value)))
                );
            }


            return parametersList.ToArray();
        }

        static string GetParamName(string s1, string s2)
        {
            return "@" + (!string.IsNullOrWhiteSpace(s2) ? s2 : s1);
        }

        /// <summary>
        /// Does nothing for a null table or one with no rows; otherwise it executes one insert per
        /// row and does not open a transaction of its own.
        /// </summary>
        public static void ToSqlite(this DataTable dataSource, SQLITE sqlite, SqliteTabela sqliteTable)
        {
            if (dataSource?.Rows?.Count > 0)
            {
                foreach (DataRow r in dataSource.Rows)
                {
                    sqlite.WykonajCommand(sqliteTable.InsertCommand, sqliteTable.GetSqliteParameters(r));
                }
            }
        }

    }
}
