/*
 * Declares ten SqliteKolumna columns with internal setters and no TabelaZrodlowa names. MESSAGE_ID
 * is the column name also used by MESSAGES_GROUPS and MESSAGES_PRODUCTS.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class MESSAGES : SqliteTabela
    {
        public SqliteKolumna MESSAGE_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna TEXT { get; internal set; }
        /// <summary>
        /// Date bounds and hour bounds are kept as four separate columns: DATE_FROM and DATE_TO,
        /// then HOUR_FROM and HOUR_TO.
        /// </summary>
        public SqliteKolumna DATE_FROM { get; internal set; }
        public SqliteKolumna DATE_TO { get; internal set; }
        public SqliteKolumna HOUR_FROM { get; internal set; }
        public SqliteKolumna HOUR_TO { get; internal set; }
        public SqliteKolumna OCCURRENCE { get; internal set; }
        public SqliteKolumna RECEIPT_VALUE { get; internal set; }
        public SqliteKolumna DURATION { get; internal set; }
    }
}
