// Stand-in for Microsoft SQL Server: runs the SQL of one TDS session on its own SQLite connection.
// Two rewrites bring T-SQL to SQLite: #name is the session's temp table, and
// INSERT INTO t(cols) EXEC proc args inserts the procedure's first result set. Stored procedures
// are rows of table PROCEDURY(NAZWA, WARUNEK, PARAMETRY, TRESC).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    internal enum TypKolumny { Int, BigInt, Float, Binary, Text }

    /// <summary>
    /// What one statement gave: columns and rows when it yields columns, else the rows it changed.
    /// </summary>
    internal class Wynik
    {
        public string[] Kolumny;
        public List<object[]> Wiersze = new List<object[]>();
        public int Zmienione;

        /// <summary>
        /// Integers that all fit 32 bits are int, other integers bigint, reals (also mixed with
        /// integers) float, blobs varbinary, anything else nvarchar.
        /// </summary>
        public static TypKolumny TypWartosci(IEnumerable<object> wartosci)
        {
            List<object> v = wartosci.Where(w => w != null && !(w is DBNull)).ToList();
            // A column with no rows or only NULLs comes out as nvarchar here, while SQL Server
            // keeps its declared type.
            if (v.Count == 0 || v.Any(w => w is string)) return TypKolumny.Text;
            if (v.All(w => w is byte[])) return TypKolumny.Binary;
            if (v.Any(w => w is byte[])) return TypKolumny.Text;
            if (v.Any(w => w is double)) return TypKolumny.Float;
            return v.All(w => (long)w >= int.MinValue && (long)w <= int.MaxValue) ? TypKolumny.Int : TypKolumny.BigInt;
        }

        public static string Tekst(object v)
        {
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    internal class BrakProcedury : Exception
    {
        public BrakProcedury(string nazwa) : base("Could not find stored procedure '" + nazwa + "'.") { }
    }

    internal class BazaSqlite : IDisposable
    {
        private static readonly Regex RxInsertExec = new Regex(@"^\s*INSERT\s+INTO\s+(?<tabela>[^\s(]+)\s*\((?<kolumny>[^)]*)\)\s*EXEC(UTE)?\s+(?<proc>[\w.]+)(?<argumenty>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex RxTemp = new Regex(@"'(?:[^']|'')*'|(?<![\w\[])#(\w+)");
        private static readonly Regex RxParametr = new Regex(@"'(?:[^']|'')*'|(@\w+)");

        private readonly SQLiteConnection _conn;

        public BazaSqlite(string plikBazy)
        {
            _conn = new SQLiteConnection("Data Source=" + plikBazy + ";Version=3;Default Timeout=30;");
            _conn.Open();
        }

        public void Dispose()
        {
            _conn.Dispose();
        }

        public void Wycofaj()
        {
            if (!_conn.AutoCommit)
                WykonajTekst("ROLLBACK", null);
        }

        /// <summary>
        /// Runs every statement of the text; each one's parameters are bound by name, NULL where
        /// the call did not give them.
        /// </summary>
        public List<Wynik> WykonajTekst(string sql, Dictionary<string, object> parametry)
        {
            List<Wynik> wyniki = new List<Wynik>();
            foreach (string polecenie in Podziel(sql))
            {
                Match m = RxInsertExec.Match(polecenie);
                if (m.Success)
                {
                    wyniki.Add(InsertExec(m, parametry));
                    continue;
                }
                using (SQLiteCommand cmd = Polecenie(RxTemp.Replace(polecenie, TempTabela), parametry))
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    Wynik w = new Wynik();
                    if (r.FieldCount > 0)
                    {
                        w.Kolumny = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                        while (r.Read())
                            w.Wiersze.Add(Enumerable.Range(0, r.FieldCount).Select(i => Wartosc(r, i)).ToArray());
                    }
                    else
                        w.Zmienione = Math.Max(0, r.RecordsAffected);
                    wyniki.Add(w);
                }
            }
            return wyniki;
        }

        /// <summary>
        /// Runs, in rowid order, the TRESC of every PROCEDURY row of that name whose WARUNEK is
        /// empty or true for the call's parameters.
        /// </summary>
        public List<Wynik> WykonajProcedure(string nazwa, Dictionary<string, object> parametry)
        {
            nazwa = nazwa.Split('.').Last().Trim('[', ']');
            List<Wynik> czesci = WykonajTekst("SELECT WARUNEK, TRESC FROM PROCEDURY WHERE NAZWA = @NAZWA_PROCEDURY COLLATE NOCASE ORDER BY rowid",
                new Dictionary<string, object>() { { "@NAZWA_PROCEDURY", nazwa } });
            if (czesci[0].Wiersze.Count == 0)
                throw new BrakProcedury(nazwa);

            List<Wynik> wyniki = new List<Wynik>();
            foreach (object[] czesc in czesci[0].Wiersze)
            {
                string warunek = czesc[0] as string;
                if (!string.IsNullOrWhiteSpace(warunek))
                {
                    object spelniony = WykonajTekst("SELECT (" + warunek + ")", parametry)[0].Wiersze[0][0];
                    if (spelniony is DBNull || Convert.ToDouble(spelniony, CultureInfo.InvariantCulture) == 0)
                        continue;
                }
                wyniki.AddRange(WykonajTekst((string)czesc[1], parametry));
            }
            return wyniki;
        }

        private Wynik InsertExec(Match m, Dictionary<string, object> parametry)
        {
            string proc = m.Groups["proc"].Value.Split('.').Last();
            List<object> argumenty = Podziel(m.Groups["argumenty"].Value, ',').Select(a => Argument(a, parametry)).ToList();
            List<Wynik> lista = WykonajTekst("SELECT PARAMETRY FROM PROCEDURY WHERE NAZWA = @NAZWA_PROCEDURY COLLATE NOCASE AND IFNULL(PARAMETRY, '') <> '' ORDER BY rowid LIMIT 1",
                new Dictionary<string, object>() { { "@NAZWA_PROCEDURY", proc } });
            string[] nazwy = lista[0].Wiersze.Count == 0 ? new string[0] : ((string)lista[0].Wiersze[0][0]).Split(',').Select(s => s.Trim()).ToArray();
            Dictionary<string, object> wywolanie = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < nazwy.Length && i < argumenty.Count; i++)
                wywolanie[nazwy[i]] = argumenty[i];

            Wynik zrodlo = WykonajProcedure(proc, wywolanie).FirstOrDefault(w => w.Kolumny != null);
            string[] kolumny = m.Groups["kolumny"].Value.Split(',').Select(k => k.Trim()).ToArray();
            string insert = "INSERT INTO " + RxTemp.Replace(m.Groups["tabela"].Value, TempTabela) + "(" + string.Join(", ", kolumny) + ") VALUES("
                          + string.Join(", ", kolumny.Select((k, i) => "@P" + i)) + ")";
            Wynik w = new Wynik();
            foreach (object[] wiersz in zrodlo == null ? new List<object[]>() : zrodlo.Wiersze)
            {
                Dictionary<string, object> wartosci = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < kolumny.Length; i++)
                    wartosci["@P" + i] = i < wiersz.Length ? wiersz[i] : DBNull.Value;
                using (SQLiteCommand cmd = Polecenie(insert, wartosci))
                    w.Zmienione += cmd.ExecuteNonQuery();
            }
            return w;
        }

        private static object Argument(string tekst, Dictionary<string, object> parametry)
        {
            tekst = tekst.Trim();
            object wartosc;
            if (tekst.StartsWith("@"))
                return parametry != null && parametry.TryGetValue(tekst, out wartosc) ? wartosc : DBNull.Value;
            if (tekst.StartsWith("N'") || tekst.StartsWith("'"))
                return tekst.Substring(tekst.IndexOf('\'') + 1, tekst.Length - tekst.IndexOf('\'') - 2).Replace("''", "'");
            long l;
            if (long.TryParse(tekst, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                return l;
            double d;
            if (double.TryParse(tekst, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return DBNull.Value;
        }

        private SQLiteCommand Polecenie(string sql, Dictionary<string, object> parametry)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, _conn);
            foreach (string nazwa in RxParametr.Matches(sql).Cast<Match>().Where(m => m.Groups[1].Success).Select(m => m.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                object wartosc;
                if (parametry == null || !parametry.TryGetValue(nazwa, out wartosc))
                    wartosc = DBNull.Value;
                cmd.Parameters.Add(new SQLiteParameter(nazwa, DoSqlite(wartosc)));
            }
            return cmd;
        }

        /// <summary>
        /// The value as SQLite keeps it: GUIDs as uppercase text (as SQL Server prints them),
        /// decimals and singles as reals, small integers as 64-bit integers.
        /// </summary>
        public static object DoSqlite(object v)
        {
            if (v == null) return DBNull.Value;
            // A GUID parameter is stored and returned as text, so it comes back as nvarchar rather
            // than as SQL Server's uniqueidentifier.
            if (v is Guid) return v.ToString().ToUpperInvariant();
            if (v is decimal || v is float) return Convert.ToDouble(v);
            if (v is int || v is short || v is byte) return Convert.ToInt64(v);
            return v;
        }

        private static object Wartosc(SQLiteDataReader r, int i)
        {
            switch (r.GetFieldAffinity(i))
            {
                case TypeAffinity.Int64: return r.GetInt64(i);
                case TypeAffinity.Double: return r.GetDouble(i);
                case TypeAffinity.Blob:
                    byte[] dane = new byte[r.GetBytes(i, 0, null, 0, 0)];
                    r.GetBytes(i, 0, dane, 0, dane.Length);
                    return dane;
                case TypeAffinity.Null: return DBNull.Value;
                default: return r.GetString(i);
            }
        }

        private static string TempTabela(Match m)
        {
            return m.Groups[1].Success ? "temp.[#" + m.Groups[1].Value + "]" : m.Value;
        }

        /// <summary>
        /// Splits at the separator outside quotes, brackets and comments.
        /// </summary>
        private static List<string> Podziel(string sql, char separator = ';')
        {
            List<string> czesci = new List<string>();
            StringBuilder sb = new StringBuilder();
            char cudzyslow = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (cudzyslow != '\0')
                {
                    sb.Append(c);
                    if (c == cudzyslow) cudzyslow = '\0';
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    sb.Append('\n');
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int koniec = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = koniec < 0 ? sql.Length : koniec + 1;
                    sb.Append(' ');
                    continue;
                }
                if (c == separator)
                {
                    czesci.Add(sb.ToString());
                    sb.Clear();
                    continue;
                }
                if (c == '\'' || c == '"') cudzyslow = c;
                if (c == '[') cudzyslow = ']';
                sb.Append(c);
            }
            czesci.Add(sb.ToString());
            return czesci.Where(s => separator != ';' || s.Trim().Length > 0).ToList();
        }
    }
}
