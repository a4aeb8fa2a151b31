/*
 * Declares eleven SqliteKolumna columns with internal setters and no TabelaZrodlowa names.
 * PROM_CP_ID recurs in PROMOTION_CODE_PRIZE_PRODUCTS, and ACTION_CP_ID recurs in
 * ACTION_CODE_PRIZE.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PROMOTION_CODE_PRIZE : SqliteTabela
    {
        public SqliteKolumna PROM_CP_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna START_DATE { get; internal set; }
        public SqliteKolumna END_DATE { get; internal set; }
        /// <summary>
        /// AMOUNT_DISCOUNT and PERCENT_DISCOUNT are separate columns. DAYS_OF_THE_WEEK is spelled
        /// differently from DAYS_OF_WEEK_HH in PRICES.
        /// </summary>
        public SqliteKolumna AMOUNT_DISCOUNT { get; internal set; }
        public SqliteKolumna PERCENT_DISCOUNT { get; internal set; }
        public SqliteKolumna TYPE { get; internal set; }
        public SqliteKolumna RECEIPT_MIN_AMOUNT { get; internal set; }
        public SqliteKolumna DAYS_OF_THE_WEEK { get; internal set; }
        public SqliteKolumna ACTION_CP_ID { get; internal set; }
        public SqliteKolumna ALL_PRODUCTS { get; internal set; }
    }
}
