/*
 * Fills SQLite inserts from DataRow values by reflection. Each SqliteTabela subclass declares one
 * SqliteKolumna property per column. The constructor collects these properties and builds an
 * INSERT named after the subclass with one @name parameter per column. GetSqliteParameters then
 * builds the matching parameters from a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EksportPOSNet.Klasy
{
    public class SqliteKolumna
    {

    }
    public class SqliteTabela
    {
        public string InsertCommand { get; internal set; }
        private List<PropertyInfo> propertyList;

        public SqliteTabela()
        {
            // InsertCommand and GetSqliteParameters both read this one list, so the column order
            // and the parameter order match.
            this.propertyList = this.GetType().GetProperties().Where(p => p.PropertyType == typeof(SqliteKolumna)).ToList();
            var columnNames = this.propertyList?.Select(s => s.Name);
            // For SHOPPING_FROM_THE_LIST_CLIENTS this gives INSERT INTO
            // SHOPPING_FROM_THE_LIST_CLIENTS(SFTL_ID, CLIENT_ID) VALUES(@SFTL_ID, @CLIENT_ID).
            this.InsertCommand = $"INSERT INTO {this.GetType().Name}({string.Join(", ", columnNames)}) VALUES({string.Join(", ", columnNames.Select(s => '@' + s))})";
        }
        public System.Data.SQLite.SQLiteParameter[] GetSqliteParameters(System.Data.DataRow row)
        {
            var array = this.propertyList?.Select(p =>
           {
               // The row column is the TabelaZrodlowa name when present, otherwise the property
               // name, while the parameter stays @ plus the property name to match InsertCommand.
               var val = p.GetCustomAttributes(true).Where(ca => ca is TabelaZrodlowa).Select(ca => (TabelaZrodlowa)ca).FirstOrDefault()?.NazwaKolumny ?? p.Name;

               return row[val].ToSQLiteParam("@" + p.Name);
           });
            return array?.ToArray();
        }
    }
    [AttributeUsage(AttributeTargets.Property)]
    public class TabelaZrodlowa : Attribute
    {
        public string NazwaKolumny { get; set; }
    }
}
