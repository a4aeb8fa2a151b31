/*
 * Declares seven SqliteKolumna columns with internal setters. CSP_ID reappears in
 * COMBINED_SHOPPING_PRIZE_PRODUCTS, and ACTION_CP_ID reappears in ACTION_CODE_PRIZE and
 * PROMOTION_CODE_PRIZE.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class COMBINED_SHOPPING_PRIZE : SqliteTabela
    {
        public SqliteKolumna CSP_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna START_DATE { get; internal set; }
        public SqliteKolumna END_DATE { get; internal set; }
        public SqliteKolumna TYPE { get; internal set; }
        public SqliteKolumna RECEIPT_MIN_AMOUNT { get; internal set; }
        public SqliteKolumna ACTION_CP_ID { get; internal set; }
    }
}
