/*
 * Declares MESSAGE_ID and PRODUCT_ID as SqliteKolumna columns with internal setters.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class MESSAGES_PRODUCTS : SqliteTabela
    {
        public SqliteKolumna MESSAGE_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
    }
}
