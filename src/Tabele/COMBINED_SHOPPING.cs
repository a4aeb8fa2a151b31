/*
 * Declares eleven SqliteKolumna columns on a SqliteTabela subclass, none with a TabelaZrodlowa
 * name. Setters are internal to this assembly.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class COMBINED_SHOPPING : SqliteTabela
    {
        /// <summary>
        /// CS_ID is the column name also used by COMBINED_SHOPPING_CLIENTS and
        /// COMBINED_SHOPPING_PRODUCTS.
        /// </summary>
        public SqliteKolumna CS_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna START_DATE { get; internal set; }
        public SqliteKolumna END_DATE { get; internal set; }
        public SqliteKolumna TYPE { get; internal set; }
        public SqliteKolumna PRICE { get; internal set; }
        public SqliteKolumna DISCOUNT { get; internal set; }
        public SqliteKolumna REQ_CLIENT_CARD { get; internal set; }
        public SqliteKolumna REQ_APP_MOB { get; internal set; }
        public SqliteKolumna LIMIT_OF_USE { get; internal set; }
        public SqliteKolumna INDIVIDUAL { get; internal set; }
    }
}
