/*
 * Declares twelve SqliteKolumna columns with internal setters and no TabelaZrodlowa names. SFTL_ID
 * is also a column of SHOPPING_FROM_THE_LIST_LISTS.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class SHOPPING_FROM_THE_LIST_HEADING : SqliteTabela
    {
        public SqliteKolumna SFTL_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna START_DATE { get; internal set; }
        public SqliteKolumna END_DATE { get; internal set; }
        public SqliteKolumna ACTION { get; internal set; }
        public SqliteKolumna DISCOUNT { get; internal set; }
        /// <summary>
        /// HH_TIME_FROM and HH_TIME_TO reuse the PRICES property names. There they are paired with
        /// GODZ_OD and GODZ_DO, and here with nothing.
        /// </summary>
        public SqliteKolumna HH_TIME_FROM { get; internal set; }
        public SqliteKolumna HH_TIME_TO { get; internal set; }
        public SqliteKolumna LIMIT_OF_USE { get; internal set; }
        public SqliteKolumna REQ_CLIENT_CARD { get; internal set; }
        public SqliteKolumna REQ_APP_MOB { get; internal set; }
        public SqliteKolumna INDIVIDUAL { get; internal set; }
    }
}
