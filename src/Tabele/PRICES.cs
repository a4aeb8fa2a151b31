/*
 * Declares the twenty-nine SqliteKolumna columns of a SqliteTabela subclass, with setters internal
 * to this assembly. Sixteen of them carry a TabelaZrodlowa name that differs from the property
 * name, and the rest carry none. Attributes are metadata, so a pairing matters only to code that
 * reads it through reflection.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PRICES : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "ID_TOWARU_INT")]
        public SqliteKolumna PRODUCT_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "CENA")]
        public SqliteKolumna GROSS_SALE_PRICE { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "KOD_KRESKOWY")]
        public SqliteKolumna BARCODE { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "ID_NUMERU")]
        public SqliteKolumna NUMBER_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "RODZAJ_PARTII")]
        public SqliteKolumna TYPE_OF_PARTY { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "CENA_Z_KARTA")]
        public SqliteKolumna GROSS_SALE_PRICE_WCC { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "CENA_GODZINOWA")]
        public SqliteKolumna GROSS_SALE_PRICE_HH { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "GODZ_OD")]
        public SqliteKolumna HH_TIME_FROM { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "GODZ_DO")]
        public SqliteKolumna HH_TIME_TO { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "RABAT_PROCENT")]
        public SqliteKolumna PERCENT_DISCOUNT_HH { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "DNI_TYGODNIA")]
        public SqliteKolumna DAYS_OF_WEEK_HH { get; internal set; }
        /// <summary>
        /// DATE_FROM and DATE_TO have no TabelaZrodlowa name, unlike the hour bounds HH_TIME_FROM
        /// and HH_TIME_TO, which are paired above with GODZ_OD and GODZ_DO.
        /// </summary>
        public SqliteKolumna DATE_FROM { get; internal set; }
        public SqliteKolumna DATE_TO { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "WART_PARAG_MIN")]
        public SqliteKolumna MIN_TOTAL_AMOUNT { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NR_SERII")]
        public SqliteKolumna NUMBER_SERIAL { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "ROK_NUMERU")]
        public SqliteKolumna NUMBER_YEAR { get; internal set; }
        /// <summary>
        /// PP_ID is paired with ID_PROMOCJI_CENOWEJ. PP_POZ_ID below has no attribute and shares
        /// its name with PRICE_PROMOTIONS_CLIENTS.PP_POZ_ID.
        /// </summary>
        [TabelaZrodlowa(NazwaKolumny = "ID_PROMOCJI_CENOWEJ")]
        public SqliteKolumna PP_ID { get; internal set; }
        /// <summary>
        /// None of the ten properties from here through PP_POZ_ID carries a TabelaZrodlowa name.
        /// </summary>
        public SqliteKolumna GROSS_SELL_PRICE_APP_MOB { get; internal set; }
        public SqliteKolumna LIMIT_OF_USE { get; internal set; }
        public SqliteKolumna MAX_SELL_PRICE { get; internal set; }
        public SqliteKolumna MIN_SELL_PRICE { get; internal set; }
        public SqliteKolumna GROSS_SALE_PRICE_SL { get; internal set; }
        public SqliteKolumna GROSS_SALE_PRICE_PP { get; internal set; }
        public SqliteKolumna REQ_APP_MOB { get; internal set; }
        public SqliteKolumna REQ_CLIENT_CARD { get; internal set; }
        public SqliteKolumna INDIVIDUAL { get; internal set; }
        public SqliteKolumna PP_POZ_ID { get; internal set; }
        /// <summary>
        /// BARCODE_TYPE also exists in PRODUCTS without an attribute. Here it is paired with
        /// TYP_KODU, so the two classes differ on it.
        /// </summary>
        [TabelaZrodlowa(NazwaKolumny = "TYP_KODU")]
        public SqliteKolumna BARCODE_TYPE { get; internal set; }
        public SqliteKolumna DEFAULT_PRICE { get; internal set; }
    }
}
