/*
 * Copies data from a SQL Server database into SQLite tables, with one public method per data area.
 * Each step creates an empty target table object, writes its type name into the caller's ref
 * string, and runs a stored procedure or query into a DataTable through the shared SQL wrapper. A
 * non-null result is passed to ToSqlite together with the SQLite connection and the target table.
 * Because the ref string is overwritten before each step, after an exception the caller's variable
 * still names the step that was running. Methods that pass @ID_SKLEPU_ALT need IdSklepuAlt set
 * before they are called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EksportPOSNet.BazyDanychObsluga;
using EksportPOSNet.Klasy;
using EksportPOSNet.Tabele;

namespace EksportPOSNet.BazaDanych
{
    /// <summary>
    /// Holds the source and target connections, which every export method shares, plus the store
    /// identifier that the store-scoped procedures use.
    /// </summary>
    public class DataConvert
    {
        /// <summary>
        /// Source side: runs the export procedures and queries, and its Conn is used directly for
        /// the price insert.
        /// </summary>
        SQL sql { get; set; }
        /// <summary>
        /// Target side: handed to every ToSqlite call as the destination.
        /// </summary>
        SQLITE sqlite { get; set; }
        public Guid? IdSklepuAlt { get; set; }

        public DataConvert(SQL sql, SQLITE sqlite)
        {
            this.sql = sql;
            this.sqlite = sqlite;
        }

        private string GenerujScriptInsert(string table, params string[] columns)
        {
            return "INSERT INTO " + table +
                                 "(" + String.Join(", ", columns) + ")" +
                         " VALUES(" + String.Join(", ", columns.Select(s => "@" + s)) + ")";
        }

        public void Eksport_Towary(ref string sekcja)
        {
            PRODUCTS tableSqlite = new PRODUCTS();
            
            // Set before the identifier check, so a missing identifier is reported under PRODUCTS.
            sekcja = tableSqlite.GetType().Name;


            if (IdSklepuAlt == null) throw new Exception("Towary - brak identyfikatora sklepu"); 
            var data = sql.CommandToTable(SQLProceduryEksportu.TOWARY, CommandType.StoredProcedure,
                                                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value)); 
            // A null result writes nothing and leaves the target table untouched by this method.
            if (data == null) return;
            
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Works in two phases. The procedure output is first inserted into a temp table on
        /// sql.Conn and then read back. The " [1]" and " [2]" suffixes tell the two phases apart in
        /// the caller's section name. Client price promotions are exported afterwards.
        /// </summary>
        public void Eksport_Ceny(ref string sekcja)
        {
            PRICES tableSqlite = new PRICES();

            // The check runs before sekcja is assigned, so on failure the caller's string keeps
            // its previous value.
            if (IdSklepuAlt == null) throw new Exception("Ceny - brak identyfikatora sklepu"); 

            sekcja = tableSqlite.GetType().Name + " [1]";

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = sql.Conn;
                // A timeout of 0 lets the command run with no time limit.
                cmd.CommandTimeout = 0;
                // INSERT ... EXEC needs #TMP_EXP_CENY_TOWAROW to already exist in this
                // connection's session. The procedure's result columns must also match the listed
                // columns in order and type.
                cmd.CommandText =
@"INSERT INTO #TMP_EXP_CENY_TOWAROW(ID_TOWARU_INT, ID_TOWARU_CENTR, CENA, CENA_Z_KARTA, KOD_KRESKOWY, ID_NUMERU, RODZAJ_PARTII, CENA_SRC, 
	                                              CENA_GODZINOWA, GODZ_OD, GODZ_DO, RABAT_PROCENT, DNI_TYGODNIA, WART_PARAG_MIN, DATE_FROM, DATE_TO, NR_SERII, ID_PROMOCJI_CENOWEJ, 
                                                  ROK_NUMERU, LIMIT_OF_USE, GROSS_SELL_PRICE_APP_MOB, MAX_SELL_PRICE, MIN_SELL_PRICE, GROSS_SALE_PRICE_SL, GROSS_SALE_PRICE_PP,
							                  REQ_APP_MOB, REQ_CLIENT_CARD, INDIVIDUAL, PP_POZ_ID, TYP_KODU, DEFAULT_PRICE)
                 EXEC ICEX_CENY_TOWAROW_EXT @ID_SKLEPU_ALT, 'T'"; 

                cmd.Parameters.Add(new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt));
                // ExecuteNonQuery needs sql.Conn to be open. The inserted rows stay in the session
                // temp table for the next step.
                cmd.ExecuteNonQuery();
            }

            sekcja = tableSqlite.GetType().Name + " [2]";
            // A local temp table is visible only to its own session, so this SELECT sees the rows
            // only if CommandToTable runs on the same session as the insert.
            var dataTmp = sql.CommandToTable("SELECT * FROM #TMP_EXP_CENY_TOWAROW"); 
            // Unlike the single-table methods, a null here does not return early, so the client
            // promotions below are still exported.
            if (dataTmp != null) dataTmp.ToSqlite(sqlite, tableSqlite);

            PRICE_PROMOTIONS_CLIENTS tablePriceCl = new PRICE_PROMOTIONS_CLIENTS();
            sekcja = tablePriceCl.GetType().Name;
            // Called by literal name with no parameters, so it is not scoped to the store.
            var dataPC = sql.CommandToTable("ICEX_PROMOCJE_CENOWE_KLIENCI", CommandType.StoredProcedure);
            if (dataPC == null) return;
            dataPC.ToSqlite(sqlite, tablePriceCl);
        }

        public void Eksport_Komunikaty(ref string sekcja)
        {
            MESSAGES tableMsg = new MESSAGES();
            sekcja = tableMsg.GetType().Name;
            var dataMsg = sql.CommandToTable(SQLProceduryEksportu.KOMUNIKATY, CommandType.StoredProcedure,
                                   new SqlParameter("@P_TRYB", "NAGLOWKI"));
            // A null result skips only this table; the later modes still run.
            if (dataMsg != null) dataMsg.ToSqlite(sqlite, tableMsg);

            MESSAGES_PRODUCTS tableMP = new MESSAGES_PRODUCTS();
            sekcja = tableMP.GetType().Name;
            var dataMP = sql.CommandToTable(SQLProceduryEksportu.KOMUNIKATY, CommandType.StoredProcedure,
                       new SqlParameter("@P_TRYB", "TOWARY"));
            if (dataMP != null) dataMP.ToSqlite(sqlite, tableMP);

            MESSAGES_GROUPS tableMG = new MESSAGES_GROUPS();
            sekcja = tableMG.GetType().Name;
            var dataMG = sql.CommandToTable(SQLProceduryEksportu.KOMUNIKATY, CommandType.StoredProcedure,
                       new SqlParameter("@P_TRYB", "TYPY_TOW"));
            // This is the last step, so returning on null has the same effect as the if-not-null
            // form used above.
            if (dataMG == null) return;
            dataMG.ToSqlite(sqlite, tableMG);
        
        }

        /// <summary>
        /// No parameters are passed, so the cards are not filtered by IdSklepuAlt.
        /// </summary>
        public void Eksport_KartyStalegoKlienta(ref string sekcja)
        {
            CLIENTS_CARDS tableSqlite = new CLIENTS_CARDS();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.KARTY_STALEGO_KLIENTA, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);

        }

        /// <summary>
        /// sekcja is set first, so if IdSklepuAlt is null the InvalidOperationException from .Value
        /// is reported under CONFIG_DATA.
        /// </summary>
        public void Eksport_ConfigData(ref string sekcja)
        {
            CONFIG_DATA tableSqlite = new CONFIG_DATA();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.CONFIG_DATA, CommandType.StoredProcedure,
                    new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value));
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Single-table export with no parameters.
        /// </summary>
        public void Eksport_OperacjeKasowe(ref string sekcja)
        {
            D_CASH_OPERATIONS tableSqlite = new D_CASH_OPERATIONS();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.OPERACJE_KASOWE, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Single-table dictionary export with no parameters.
        /// </summary>
        public void Eksport_Jednostki(ref string sekcja)
        {
            D_MEASURE_UNITS tableSqlite = new D_MEASURE_UNITS();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.SL_JEDNOSTEK, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Single-table dictionary export with no parameters.
        /// </summary>
        public void Eksport_FormyPlatnosci(ref string sekcja)
        {
            D_PAYMENTS_FORMS tableSqlite = new D_PAYMENTS_FORMS();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.SL_FORMY_PLATNOSCI, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Single-table dictionary export with no parameters.
        /// </summary>
        public void Eksport_StawkiVAT(ref string sekcja)
        {
            D_TAX_RATES tableSqlite = new D_TAX_RATES();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.SL_VAT, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Exports users and then their permissions from two procedures, both scoped by
        /// IdSklepuAlt. A null user result does not stop the permissions step.
        /// </summary>
        public void Eksport_Uzytkownicy(ref string sekcja)
        {
            USERS tableSqlite = new USERS();
            sekcja = tableSqlite.GetType().Name;
            
            var data = sql.CommandToTable(SQLProceduryEksportu.UZYTKOWNICY, CommandType.StoredProcedure, 
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value));
            if (data != null) data.ToSqlite(sqlite, tableSqlite);

            USERS_PERMISSIONS tableSqlite2 = new USERS_PERMISSIONS();
            sekcja = tableSqlite2.GetType().Name;

            var data2 = sql.CommandToTable(SQLProceduryEksportu.UZYTKOWNICY_PRAWA, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value));
            if (data2 == null) return;
            data2.ToSqlite(sqlite, tableSqlite2);
        }

        /// <summary>
        /// Fills five tables from two procedures. ZAKUPY_LACZONE with NAGLOWKI, POZYCJE and KLIENCI
        /// feeds the header, product and client tables. ZAKUPY_LACZONE_NAGRODY with NAGLOWKI and
        /// POZYCJE feeds the prize header and prize product tables. Every call carries IdSklepuAlt.
        /// </summary>
        public void Eksport_ZakupyLaczone(ref string sekcja)
        {
            COMBINED_SHOPPING tableSqlite = new COMBINED_SHOPPING();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_LACZONE, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "NAGLOWKI"));
            if (data != null) data.ToSqlite(sqlite, tableSqlite);
			

            COMBINED_SHOPPING_PRODUCTS tableSqlite2 = new COMBINED_SHOPPING_PRODUCTS();
            sekcja = tableSqlite2.GetType().Name;

            var data2 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_LACZONE, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "POZYCJE"));
            if (data2 != null) data2.ToSqlite(sqlite, tableSqlite2);

            COMBINED_SHOPPING_CLIENTS tableSqlite3 = new COMBINED_SHOPPING_CLIENTS();
            sekcja = tableSqlite3.GetType().Name;

            var data3 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_LACZONE, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "KLIENCI"));
            if (data3 != null) data3.ToSqlite(sqlite, tableSqlite3);

            COMBINED_SHOPPING_PRIZE tableSqlite4 = new COMBINED_SHOPPING_PRIZE();
            sekcja = tableSqlite4.GetType().Name;

            // A different procedure, which reuses the same mode names as ZAKUPY_LACZONE.
            var data4 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_LACZONE_NAGRODY, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "NAGLOWKI"));
            if (data4 != null) data4.ToSqlite(sqlite, tableSqlite4);


            COMBINED_SHOPPING_PRIZE_PRODUCTS tableSqlite5 = new COMBINED_SHOPPING_PRIZE_PRODUCTS();
            sekcja = tableSqlite5.GetType().Name;

            var data5 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_LACZONE_NAGRODY, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "POZYCJE"));
            if (data5 == null) return;
            data5.ToSqlite(sqlite, tableSqlite5);
        }

        public void Eksport_ZakupyWgList(ref string sekcja)
        {
            SHOPPING_FROM_THE_LIST_HEADING tableSqlite = new SHOPPING_FROM_THE_LIST_HEADING();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "NAGLOWKI"));
            if (data != null) data.ToSqlite(sqlite, tableSqlite);


            SHOPPING_FROM_THE_LIST_LISTS tableSqlite2 = new SHOPPING_FROM_THE_LIST_LISTS();
            sekcja = tableSqlite2.GetType().Name;

            var data2 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "LISTY"));
            if (data2 != null) data2.ToSqlite(sqlite, tableSqlite2);

            SHOPPING_FROM_THE_LIST_ITEMS tableSqlite3 = new SHOPPING_FROM_THE_LIST_ITEMS();
            sekcja = tableSqlite3.GetType().Name;

            var data3 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "TOWARY"));
            if (data3 != null) data3.ToSqlite(sqlite, tableSqlite3);


            SHOPPING_FROM_THE_LIST_PRIZES tableSqlite4 = new SHOPPING_FROM_THE_LIST_PRIZES();
            sekcja = tableSqlite4.GetType().Name;

            var data4 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "NAGRODY"));
            if (data4 != null) data4.ToSqlite(sqlite, tableSqlite4);


            SHOPPING_FROM_THE_LIST_ITEMS_OCURENCE tableSqlite5 = new SHOPPING_FROM_THE_LIST_ITEMS_OCURENCE();
            sekcja = tableSqlite5.GetType().Name;

            var data5 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "TOWARY_WYSTEPOWANIE"));
            if (data5 != null) data5.ToSqlite(sqlite, tableSqlite5);


            SHOPPING_FROM_THE_LIST_CLIENTS tableSqlite6 = new SHOPPING_FROM_THE_LIST_CLIENTS();
            sekcja = tableSqlite6.GetType().Name;

            var data6 = sql.CommandToTable(SQLProceduryEksportu.ZAKUPY_WG_LIST, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "KLIENCI"));
            if (data6 == null) return;
            data6.ToSqlite(sqlite, tableSqlite6);

 
        }

        /// <summary>
        /// Single-table export with no parameters.
        /// </summary>
        public void Eksport_Wielopaki(ref string sekcja)
        {
            MULTIPACKS tableSqlite = new MULTIPACKS();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.WIELOPAKI, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        /// <summary>
        /// Exports promotion-code prize headers (NAGLOWKI) and their positions (POZYCJE) from one
        /// procedure, both scoped by IdSklepuAlt.
        /// </summary>
        public void Eksport_KodyPromo(ref string sekcja)
        {
            PROMOTION_CODE_PRIZE tableSqlite = new PROMOTION_CODE_PRIZE();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.POS_PROMO_Z_KODAMI, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "NAGLOWKI"));
            if (data != null) data.ToSqlite(sqlite, tableSqlite);

            PROMOTION_CODE_PRIZE_PRODUCTS tableSqlite2 = new PROMOTION_CODE_PRIZE_PRODUCTS();
            sekcja = tableSqlite2.GetType().Name;

            var data2 = sql.CommandToTable(SQLProceduryEksportu.POS_PROMO_Z_KODAMI, CommandType.StoredProcedure,
                       new SqlParameter("@ID_SKLEPU_ALT", IdSklepuAlt.Value),
                       new SqlParameter("@P_TRYB", "POZYCJE"));
            if (data2 == null) return;
            data2.ToSqlite(sqlite, tableSqlite2);

        }

        /// <summary>
        /// Single-table export with no parameters, so it is not scoped to the store.
        /// </summary>
        public void Eksport_AkcjeKodyNagrody(ref string sekcja)
        {
            ACTION_CODE_PRIZE tableSqlite = new ACTION_CODE_PRIZE();
            sekcja = tableSqlite.GetType().Name;

            var data = sql.CommandToTable(SQLProceduryEksportu.AKCJE_KODY_NAGRODY, CommandType.StoredProcedure);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

        public void Eksport_ProduktyTowarzyszace(ref string sekcja)
        {
            PRODUCTS_RELATED tableSqlite = new PRODUCTS_RELATED();
            sekcja = tableSqlite.GetType().Name;

            // The procedure is named by literal and given an explicit empty parameter array, so it
            // runs with no arguments.
            var data = sql.CommandToTable("ICEX_PRODUCTS_RELATED", CommandType.StoredProcedure, new SqlParameter[0]);
            if (data == null) return;
            data.ToSqlite(sqlite, tableSqlite);
        }

    }
}
