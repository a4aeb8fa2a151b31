/*
 * Declares three SqliteKolumna columns with internal setters. PROM_CP_ID shares its name with
 * PROMOTION_CODE_PRIZE.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PROMOTION_CODE_PRIZE_PRODUCTS : SqliteTabela
    {
        public SqliteKolumna PROM_CPP_ID { get; internal set; }
        public SqliteKolumna PROM_CP_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
    }
}
