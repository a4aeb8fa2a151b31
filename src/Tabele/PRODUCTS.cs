/*
 * Declares twenty-six SqliteKolumna columns of a SqliteTabela subclass with internal setters. Only
 * PRODUCT_TYPE_ID carries a TabelaZrodlowa name.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PRODUCTS : SqliteTabela
    {
        /// <summary>
        /// PRODUCT_ID is a column name shared with PRICES, MESSAGES_PRODUCTS, PRODUCTS_RELATED,
        /// COMBINED_SHOPPING_PRODUCTS, COMBINED_SHOPPING_PRIZE_PRODUCTS and
        /// PROMOTION_CODE_PRIZE_PRODUCTS.
        /// </summary>
        public SqliteKolumna PRODUCT_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna FISCAL_NAME { get; internal set; }
        public SqliteKolumna TYPE { get; internal set; }
        /// <summary>
        /// MU_ID and TR_ID have no attribute here, while the same properties in D_MEASURE_UNITS and
        /// D_TAX_RATES are paired with SYMBOL_JED and ID_STAWKI_VAT.
        /// </summary>
        public SqliteKolumna MU_ID { get; internal set; }
        public SqliteKolumna TR_ID { get; internal set; }
        public SqliteKolumna SCALE { get; internal set; }
        public SqliteKolumna DISCOUNT_ALLOWED { get; internal set; }
        public SqliteKolumna PACKAGE_ID { get; internal set; }
        public SqliteKolumna FRACTIONAL_QUANTITY { get; internal set; }
        public SqliteKolumna BARCODE_TYPE { get; internal set; }
        /// <summary>
        /// The paired name GROUP_ID is the same text as the MESSAGES_GROUPS.GROUP_ID property,
        /// although this property is named PRODUCT_TYPE_ID.
        /// </summary>
        [TabelaZrodlowa(NazwaKolumny = "GROUP_ID")]
        public SqliteKolumna PRODUCT_TYPE_ID { get; internal set; }
        public SqliteKolumna SEARCH_NAME { get; internal set; }
        public SqliteKolumna MULTIPACK { get; internal set; }
        public SqliteKolumna SECURED { get; internal set; }
        public SqliteKolumna AGE_PROTECTED { get; internal set; }
        public SqliteKolumna GROUP_NAME { get; internal set; }
        public SqliteKolumna ALWAYS_ASK_FOR_QUANTITY { get; internal set; }
        public SqliteKolumna PAYBACK_PROMO { get; internal set; }
        public SqliteKolumna PAYBACK_POINTS { get; internal set; }
        public SqliteKolumna CARBON { get; internal set; }
        public SqliteKolumna WEIGHT { get; internal set; }
        public SqliteKolumna INCLUDE_VALUE_FOR_MESSAGES { get; internal set; }
        public SqliteKolumna SYMBOL { get; internal set; }
        public SqliteKolumna OPEN_SELL_PRICE { get; internal set; }
        public SqliteKolumna PACKAGE_TYPE { get; internal set; }
    }
}
