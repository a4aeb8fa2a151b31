/*
 * Declares three SqliteKolumna columns whose setters are public, unlike the other table classes,
 * so code outside the assembly can assign them.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PRODUCTS_RELATED : SqliteTabela
    {
        public SqliteKolumna PRODUCT_ID { get; set; }
        public SqliteKolumna PRODUCT_RELATED { get; set; }
        public SqliteKolumna QUANTITY { get; set; }
    }
}
