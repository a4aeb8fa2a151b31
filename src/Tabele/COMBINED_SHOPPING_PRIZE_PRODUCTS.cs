/*
 * Declares four SqliteKolumna columns with internal setters, naming each type with global:: in
 * place of a using directive. The types resolved are the same.
 */
namespace EksportPOSNet.Tabele
{
    public class COMBINED_SHOPPING_PRIZE_PRODUCTS : global::EksportPOSNet.Klasy.SqliteTabela
    {
        public global::EksportPOSNet.Klasy.SqliteKolumna CSPP_ID { get; internal set; }
        public global::EksportPOSNet.Klasy.SqliteKolumna CSP_ID { get; internal set; }
        public global::EksportPOSNet.Klasy.SqliteKolumna PRODUCT_ID { get; internal set; }
        public global::EksportPOSNet.Klasy.SqliteKolumna QUANTITY { get; internal set; }
    }
}
