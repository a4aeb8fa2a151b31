/*
 * Declares six SqliteKolumna columns with internal setters. CS_ID shares its name with
 * COMBINED_SHOPPING, and PRICE and DISCOUNT recur there too.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class COMBINED_SHOPPING_PRODUCTS : SqliteTabela
    {
        public SqliteKolumna CS_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
        public SqliteKolumna PRICE { get; internal set; }
        public SqliteKolumna QUANTITY { get; internal set; }
        public SqliteKolumna DISCOUNT { get; internal set; }
        public SqliteKolumna DESCRIPTION { get; internal set; }
    }
}
