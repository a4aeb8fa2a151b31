/*
 * Holds one open SQL Server connection and runs every command through it: readers, scalar reads,
 * stored procedures, temp-table creation and removal, and storing an exported file in the
 * database. All methods share _conn. A temp table such as #TMP_EXP_TOWARY made by TMPTabelaUtworz
 * stays visible to later calls like TMPTowaryUzup until TMPTabeleUsun or Disconnect. Methods that
 * return an SqlDataReader leave it open on this connection, and it must be closed before another
 * command runs on it. ZapiszEksport returns the new file id, which ZapiszInfoPlik then uses to
 * find the row that receives the file bytes.
 */
using EksportPOSNet.Klasy;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace EksportPOSNet.BazyDanychObsluga
{
    public class SQL
    {
        /// <summary>
        /// The one connection for this instance's lifetime. Disconnect sets it to null, and after
        /// that no command can run.
        /// </summary>
        private SqlConnection _conn;

        public SqlConnection Conn
        {
            get { return _conn; }
        }

        /// <summary>
        /// Builds the connection string and opens it at once, so a wrong server, database or login
        /// throws here and not on the first query. An empty app_name becomes "EksportPOSNet", the
        /// program name SQL Server shows for the session. Pooling is off, so closing really ends
        /// the server session, and its temp tables end with it.
        /// </summary>
        public SQL(string server, string baza, string user, string haslo, string app_name = "")
        {
            try
            {
                if (app_name == "")
                    app_name = "EksportPOSNet";

                var csb = new SqlConnectionStringBuilder()
                {
                    DataSource = server,
                    InitialCatalog = baza,
                    UserID = user,
                    Password = haslo,
                    Pooling = false,
                    ApplicationName = app_name
                };

                _conn = new SqlConnection() { ConnectionString = csb.ConnectionString };
                _conn.Open();
            }
            catch
            {
                throw;
            }
        }


        // pobranie danych -> ExecuteReader
        public SqlDataReader OdczytajDaneSEL(string polecenie, CommandType typ = CommandType.Text)
        {
            try
            {
                // An empty command returns null instead of a reader.
                if (polecenie != string.Empty)
                {
                    SqlCommand cmd = new SqlCommand(polecenie) { Connection = _conn, CommandType = typ };
                    // The reader is returned open. No timeout is set, so the default timeout
                    // applies, unlike most methods here, which use 0. The caller must close the
                    // reader before the connection can run another command.
                    return cmd.ExecuteReader();
                }
                return null;
            }
            catch
            {
                throw;
            }
        }

        // pobranie wartości skalarnej -> ExecuteScalar
        public Object OdczytajWartosc(string polecenie, params SqlParameter[] Parametry)
        {
            try
            {
                if (polecenie != string.Empty)
                {
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = _conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = polecenie;
                        // A timeout of 0 lets the command run with no time limit.
                        cmd.CommandTimeout = 0;
                        try
                        {
                            foreach (SqlParameter sparam in Parametry)
                                cmd.Parameters.Add(sparam);
                            // ExecuteScalar gives the first column of the first row. It returns
                            // null when there are no rows and DBNull when that value is NULL.
                            return cmd.ExecuteScalar();
                        }
                        finally
                        {
                            // Clearing detaches the caller's SqlParameter objects so they can be
                            // added to another command. A parameter can belong to only one
                            // collection at a time.
                            cmd.Parameters.Clear();
                        }
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }
        }

        public void Disconnect()
        {
            // A second call does nothing, because _conn is already null.
            if (_conn != null)
            {
                _conn.Close();
                _conn.Dispose();
                _conn = null;
            }
        }

        /// <summary>
        /// Reads points from V_PS whose DATA_ZAKONCZENIA is NULL, ordered by ID_SKLEPU. Each column
        /// becomes a string, and a NULL value becomes an empty string through DBNull.ToString.
        /// </summary>
        public List<SKLEP> ListaCzynnychPunktow()
        {
            List<SKLEP> list = new List<SKLEP>();
            SqlDataReader reader = OdczytajDaneSEL("SELECT ID_SKLEPU, ID_SKLEPU_ALT, ADRES FROM V_PS WHERE DATA_ZAKONCZENIA IS NULL ORDER BY ID_SKLEPU", CommandType.Text);
            try
            {
                while (reader.Read())
                {
                    SKLEP s = new SKLEP()
                    {
                        ID_SKLEPU = reader["ID_SKLEPU"].ToString(),
                        ID_SKLEPU_ALT = reader["ID_SKLEPU_ALT"].ToString(),
                        ADRES = reader["ADRES"].ToString()
                    };
                    list.Add(s);
                }
            }
            finally
            {
                // Closing in finally frees the connection for the next command even when reading a
                // row throws.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            return list;
        }

        public SqlDataReader WykonajProcedureSQLParamDataR(string nazwa_procedury, List<SqlParameter> ListaParam)
        {
            // Timeout 0 means no time limit. The command is not disposed, because the returned
            // reader still uses it.
            SqlCommand cmd = new SqlCommand() { CommandType = CommandType.StoredProcedure, CommandText = nazwa_procedury, Connection = _conn, CommandTimeout = 0 };
            if(ListaParam != null)
            {
                foreach(SqlParameter p in ListaParam)
                {
                    // Each parameter is copied into a new SqlParameter (name, table type name,
                    // direction, type and value), so the caller's objects are not attached to this
                    // command and can be reused. Any output values land in the copies.
                    cmd.Parameters.Add(new SqlParameter()
                    {
                        ParameterName = p.ParameterName,
                        TypeName = p.TypeName,
                        Direction = p.Direction,
                        SqlDbType = p.SqlDbType,
                        SqlValue = p.SqlValue,
                        Value = p.Value

                    });
                }
            }
            try
            {
                // The reader comes back open and the caller must close it.
                return cmd.ExecuteReader();
            }
            catch
            {
                throw;
            }
        }

        public SqlDataReader ProcToDataReader(string nazwa_procedury, SqlParameter[] ParamsSQL)
        {
            SqlCommand cmd = new SqlCommand() { CommandType = CommandType.StoredProcedure, CommandText = nazwa_procedury, Connection = _conn, CommandTimeout = 0 };
            if (ParamsSQL != null && ParamsSQL.Count() > 0)
            {
                // Unlike WykonajProcedureSQLParamDataR, the caller's own parameter objects are
                // added and never cleared, so they stay attached to this command's collection.
                foreach (SqlParameter par in ParamsSQL)
                    cmd.Parameters.Add(par);
            }
            try
            {
                return cmd.ExecuteReader();
            }
            catch
            {
                throw;
            }
        }

        public void WykonajProcedureSQLParamTrans(string nazwa_procedury, SqlParameter[] ParametrySQL)
        {
            // The procedure runs in its own transaction. It commits on success; if execution or
            // commit fails, it rolls back and rethrows the original exception.
            using (SqlTransaction transaction = _conn.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = nazwa_procedury;
                    cmd.Connection = _conn;
                    cmd.Transaction = transaction;
                    cmd.CommandTimeout = 0;
                    try
                    {
                        if (ParametrySQL != null && ParametrySQL.Count() > 0)
                        {
                            foreach (SqlParameter par in ParametrySQL)
                                cmd.Parameters.Add(par);
                        }
                        try
                        {
                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                    finally
                    {
                        // Clearing in finally frees the caller's array for reuse. Output values
                        // stay readable on those parameter objects.
                        cmd.Parameters.Clear();
                    }
                }
            }
        }

        public void WykonajProcedureSQLParam(string nazwa_procedury, SqlParameter[] ParametrySQL)
        {
            SqlCommand cmd = new SqlCommand() { CommandType = CommandType.StoredProcedure, CommandText = nazwa_procedury, Connection = _conn, CommandTimeout = 0 };
            if (ParametrySQL != null && ParametrySQL.Count() > 0)
            {
                // The parameters are copied as in WykonajProcedureSQLParamDataR, and there is no
                // transaction. Output values are written to the copies, not to the caller's
                // objects.
                foreach (SqlParameter p in ParametrySQL)
                    cmd.Parameters.Add(new SqlParameter()
                    {
                        ParameterName = p.ParameterName,
                        TypeName = p.TypeName,
                        Direction = p.Direction,
                        SqlDbType = p.SqlDbType,
                        SqlValue = p.SqlValue,
                        Value = p.Value
                    });
            }
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calls ZAPISZ_PLIK_BT in a transaction with the request fields and the store's alternate
        /// id. It hands back the new file id and version through the ref arguments, and these come
        /// from the procedure's output parameters.
        /// </summary>
        public void ZapiszEksport(EksportNetRequest req, string idSklepuAlt, string nazwa_pliku, ref long id_pliku, ref string wersja)
        {
            using (SqlTransaction transaction = _conn.BeginTransaction())
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = _conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = SQLProceduryEksportu.ZAPISZ_PLIK_BT;
                        cmd.Transaction = transaction;
                        cmd.CommandTimeout = 0;

                        // ID_EKSPORTU and idSklepuAlt must be GUID strings. Otherwise new Guid
                        // throws FormatException, which the catch below turns into a rollback and
                        // a wrapped exception.
                        cmd.Parameters.Add(new SqlParameter("@ID_EKSPORTU", new Guid(req.ID_EKSPORTU)));
                        cmd.Parameters.Add(new SqlParameter("@ID_UZYTKOWNIKA", req.ID_UZYTKOWNIKA));
                        cmd.Parameters.Add(new SqlParameter("@AUTOMATYCZNY", req.AUTOMATYCZNY));
                        cmd.Parameters.Add(new SqlParameter("@POLOZENIE_PLIKU", req.POLOZENIE_PLIKU));
                        cmd.Parameters.Add(new SqlParameter("@WSZYSTKIE_PS", req.WSZYSTKIE_PS));
                        cmd.Parameters.Add(new SqlParameter("@TRYB_SERWISOWY", req.TRYB_SERWISOWY));
                        cmd.Parameters.Add(new SqlParameter("@ID_SKLEPU_ALT", new Guid(idSklepuAlt)));
                        // The decimal output goes to the caller as a long through its string form;
                        // for example, an output of 123 gives "123" and then 123.
                        SqlParameter pIdPliku = new SqlParameter()
                        {
                            ParameterName = "@ID_PLIKU_O",
                            SqlDbType = System.Data.SqlDbType.Decimal,
                            Direction = ParameterDirection.Output
                        };
                        // Size 40 sets the buffer length for the returned varchar version.
                        SqlParameter pWersja = new SqlParameter()
                        {
                            ParameterName = "@WERSJA_O",
                            SqlDbType = System.Data.SqlDbType.VarChar,
                            Direction = ParameterDirection.Output,
                            Size = 40
                        };
                        cmd.Parameters.Add(pIdPliku);
                        cmd.Parameters.Add(pWersja);

                        cmd.ExecuteNonQuery();

                        id_pliku = Int64.Parse(pIdPliku.Value.ToString());
                        wersja = pWersja.Value.ToString();

                        transaction.Commit();
                    }
                }
                catch(Exception ex)
                {
                    transaction.Rollback();
                    // The message is prefixed with the method name, and the original exception is
                    // kept as InnerException.
                    throw new Exception("ZapiszEksport => " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Reads the whole file into memory, then updates the EKSPORT_POS_PLIKI row whose ID_POZ
        /// equals id_pliku. It sets STATUS 'T', the file name without its folder, the bytes, a
        /// scaled size and the raw byte length.
        /// </summary>
        public void ZapiszInfoPlik(long id_pliku, string pelna_nazwa_pliku)
        {
            try
            {
                using (var fs = new FileStream(pelna_nazwa_pliku,FileMode.Open, FileAccess.Read))
                using (var br = new BinaryReader(fs))
                {
                    // ReadBytes takes an int, so the cast limits this to files below 2 GB.
                    var image = br.ReadBytes((int)fs.Length);
                    var fInfo = new FileInfo(pelna_nazwa_pliku);

                    SqlCommand cmd1 = new SqlCommand() { CommandType = CommandType.Text, Connection = _conn, CommandTimeout = 0 };
                    cmd1.CommandText = "UPDATE EKSPORT_POS_PLIKI SET STATUS = 'T',  NAZWA_PLIKU = @NAZWA_PLIKU, PLIK_BAZY = @PLIK_BAZY, ROZMIAR_PLIKU = @ROZMIAR_PLIKU, FILE_SIZE = @FILE_SIZE  WHERE ID_POZ = @ID_PLIKU ";
                    cmd1.Parameters.Add(new SqlParameter("@NAZWA_PLIKU", Path.GetFileName(pelna_nazwa_pliku)));
                    cmd1.Parameters.Add(new SqlParameter("@PLIK_BAZY", image));
                    // Float division keeps the fraction; for example, a length of 1500 and a
                    // multiplier of 1000 give 1.5.
                    cmd1.Parameters.Add(new SqlParameter("@ROZMIAR_PLIKU", (float)fInfo.Length / Stale.PLIK_ROZMIAR_MNOZNIK));
                    cmd1.Parameters.Add(new SqlParameter("@ID_PLIKU", id_pliku));
                    cmd1.Parameters.Add(new SqlParameter("@FILE_SIZE", fInfo.Length));
                    // This update runs outside any transaction, separate from the one
                    // ZapiszEksport already committed.
                    cmd1.ExecuteNonQuery();
                    fs.Flush();
                    fs.Close();
                    br.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ZapiszInfoPlik => " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Calls BLOKADY with mode DODAJ for the resource EXBT.
        /// </summary>
        public void BLOKADA_DODAJ()
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = _conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = SQLProceduryEksportu.BLOKADY;
                    cmd.CommandTimeout = 0;

                    cmd.Parameters.Add(new SqlParameter("@MODE", "DODAJ"));
                    cmd.Parameters.Add(new SqlParameter("@ZASOB", "EXBT"));

                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Calls BLOKADY with mode USUN and an empty resource name.
        /// </summary>
        public void BLOKADA_USUN()
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = _conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = SQLProceduryEksportu.BLOKADY;
                    cmd.CommandTimeout = 0;

                    cmd.Parameters.Add(new SqlParameter("@MODE", "USUN"));
                    cmd.Parameters.Add(new SqlParameter("@ZASOB", ""));

                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs TMP_TOWARY_UZUP with the single parameter given. It then counts #TMP_EXP_TOWARY on
        /// the same session, so that temp table must already exist there.
        /// </summary>
        public void TMPTowaryUzup(SqlParameter par)
        {
            using(SqlCommand cmd1 = new SqlCommand())
            {
                cmd1.Connection = _conn;
                cmd1.CommandType = CommandType.StoredProcedure;
                cmd1.CommandText = SQLProceduryEksportu.TMP_TOWARY_UZUP;
                cmd1.CommandTimeout = 0;

                try
                {
                    cmd1.Parameters.Add(par);
                    cmd1.ExecuteNonQuery();
                }
                finally
                {
                    cmd1.Parameters.Clear();
                }
            }

            using(SqlCommand cmd2 = new SqlCommand())
            {
                cmd2.Connection = _conn;
                cmd2.CommandType = CommandType.Text;
                cmd2.CommandTimeout = 0;

                try
                {
                    cmd2.CommandText = "SELECT COUNT(*) FROM #TMP_EXP_TOWARY";
                    Object o = cmd2.ExecuteScalar();
                    // COUNT(*) returns an int, so the cast holds. A count of zero throws with the
                    // message that no goods were loaded for the export.
                    if(o == null || (int)o == 0)
                        throw new Exception("Nie pobrano towarów do eksportu bazy");
                }
                finally
                {
                    cmd2.Parameters.Clear();
                }
            }
            
        }

        public void TMPTabelaUtworz(string nazwaTabeli, string definicjaKolumn)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = _conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = 0;

                // The name and definition are inserted as text in one batch. For example, "#T" and
                // "ID INT" give "IF OBJECT_ID('TEMPDB..#T') IS NOT NULL DROP TABLE #T CREATE TABLE
                // #T(ID INT)". The tempdb lookup only matches # temp tables.
                cmd.CommandText = string.Format("IF OBJECT_ID('TEMPDB..{0}') IS NOT NULL DROP TABLE {0} CREATE TABLE {0}({1})"
                                                , nazwaTabeli, definicjaKolumn);
                cmd.ExecuteNonQuery();
            }

        }

        public void TMPTabeleUsun(string[] listaTabelTMP)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = _conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandTimeout = 0;

                // One command is reused, with one batch per name. Names with no existing table are
                // skipped by the IF.
                foreach (string nazwaTabeli in listaTabelTMP)
                {
                    cmd.CommandText = string.Format("IF OBJECT_ID('TEMPDB..{0}') IS NOT NULL DROP TABLE {0} ", nazwaTabeli);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void ZwrocDaneUzytkownikaSystemowegoICE(ref int IdUzytkownika, ref string NazwaUzytkownika)
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = _conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = 0;
                    // Looks up the user named CENTRALA. Anything other than exactly one row
                    // throws.
                    cmd.CommandText = "SELECT ID_UZYTKOWNIKA, UZYTKOWNIK FROM UZYTKOWNICY WHERE UZYTKOWNIK = 'CENTRALA'";
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        using (DataTable dataTable = new DataTable())
                        {
                            da.Fill(dataTable);
                            if (dataTable.Rows.Count != 1)
                                throw new Exception("Błąd odczytu użytkownika systemowego iCentrali");

                            // The id goes through Convert.ToInt16 before being stored in the int.
                            IdUzytkownika = Convert.ToInt16(dataTable.Rows[0]["ID_UZYTKOWNIKA"]);
                            NazwaUzytkownika = dataTable.Rows[0]["UZYTKOWNIK"].ToString();
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public List<SKLEP> ListaSklepowDlaEksportuAuto()
        {
            // Stores flagged UWZGLEDNIJ_BAZA_TOW_AUTO = 'T' get their address by joining to V_PS
            // on ID_SKLEPU_ALT, ordered by ID_SKLEPU.
            string polecenie = "SELECT S.ID_SKLEPU, S.ID_SKLEPU_ALT, V.ADRES\r\n                                   FROM SKLEPY S\r\n                                   JOIN V_PS V\r\n                                     ON S.ID_SKLEPU_ALT = V.ID_SKLEPU_ALT \r\n                                  WHERE S.UWZGLEDNIJ_BAZA_TOW_AUTO = 'T'\r\n                                  ORDER BY S.ID_SKLEPU";

            List<SKLEP> listSklepy = new List<SKLEP>();

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = _conn;
                cmd.CommandText = polecenie;
                cmd.CommandTimeout = 0;

                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Loading into a DataTable buffers all rows, so no reader stays open on the
                    // shared connection.
                    DataTable dtSklepy = new DataTable();
                    da.Fill(dtSklepy);

                    foreach (DataRow dr in dtSklepy.Rows)
                    {
                        SKLEP s = new SKLEP()
                        {
                            ID_SKLEPU = dr["ID_SKLEPU"].ToString(),
                            ID_SKLEPU_ALT = dr["ID_SKLEPU_ALT"].ToString(),
                            ADRES = dr["ADRES"].ToString()
                        };
                        listSklepy.Add(s);
                    }
                }
            }

            return listSklepy;
        }

        public DataTable CommandToTable(string command, CommandType type = CommandType.Text, params SqlParameter[] parametry)
        {
            try
            {
                DataTable dataTable = new DataTable();
                using (SqlCommand cmd = new SqlCommand()
                {
                    CommandText = command,
                    CommandType = type,
                    Connection = _conn,
                    CommandTimeout = 0

                })
                {
                    try
                    {
                        // A null array adds nothing. Parameters are cleared in finally so the
                        // caller can add them to another command.
                        if (parametry != null)
                            parametry.ToList<SqlParameter>().ForEach(p => cmd.Parameters.Add(p));

                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                            da.Fill(dataTable);
                    }
                    finally
                    {
                        cmd.Parameters.Clear();
                    }
                }
                // With no rows, the table keeps the query's columns but has no rows.
                return dataTable;
            }
            catch
            {
                throw;
            }
        }

        public void CommandWykonaj(string command)
        {
            using(SqlCommand cmd = new SqlCommand())
            {
                cmd.CommandText = command;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = _conn;
                cmd.CommandTimeout = 0;

                // Runs a text batch with no parameters and no time limit.
                cmd.ExecuteNonQuery();
            }
        }
    }
}
