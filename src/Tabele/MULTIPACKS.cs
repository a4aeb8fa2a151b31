/*
 * Declares three SqliteKolumna columns, with PRODUCT_ID_MASTER and PRODUCT_ID_DETAIL as two
 * separate product columns.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class MULTIPACKS : SqliteTabela
    {
        public SqliteKolumna PRODUCT_ID_MASTER { get; internal set; }
        public SqliteKolumna PRODUCT_ID_DETAIL { get; internal set; }
        public SqliteKolumna QUANTITY { get; internal set; }
    }
}
