/*
 * Gathers fixed SQL names as string constants under two comment headings: two with the POSBT_
 * prefix and nineteen with ICEX_. Each value is const, so the literal is copied into every use at
 * compile time, and a rename here takes effect only once those uses are rebuilt.
 */
namespace EksportPOSNet
{
    internal abstract class SQLProceduryEksportu
    {
        //Model BT
        public const string BLOKADY = "POSBT_BLOKADA";
        public const string ZAPISZ_PLIK_BT = "POSBT_ZAPISZ_EKSPORT_PLIK";
        //Model ICE
        public const string TMP_TOWARY_UZUP = "ICEX_TMP_TOWARY_UZUP";
        public const string OZNACZ_WYEKSPORTOWANE_DANE = "ICEX_OZNACZ_WYEKSPORTOWANE_DANE";
        public const string TOWARY = "ICEX_TOWARY";
        public const string OPERACJE_KASOWE = "ICEX_SL_OPERACJE_KASOWE";
        public const string SL_JEDNOSTEK = "ICEX_JEDNOSTKI";
        public const string SL_FORMY_PLATNOSCI = "ICEX_FORMY_PLATNOSCI";
        public const string SL_VAT = "ICEX_STAWKI_VAT";
        public const string UZYTKOWNICY = "ICEX_UZYTKOWNICY";
        public const string UZYTKOWNICY_PRAWA = "ICEX_UPRAWNIENIA";
        /// <summary>
        /// A constant's name does not always match its value. This one adds an _EXT suffix, and
        /// KOMUNIKATY holds ICEX_MESSAGES, so search by the value string when tracing a call.
        /// </summary>
        public const string CENY_TOWAROW = "ICEX_CENY_TOWAROW_EXT";
        public const string ZAKUPY_LACZONE = "ICEX_ZAKUPY_LACZONE";
        public const string KARTY_STALEGO_KLIENTA = "ICEX_KARTY_STALEGO_KLIENTA";
        public const string ZAKUPY_WG_LIST = "ICEX_ZAKUPY_WG_LIST";
        public const string WIELOPAKI = "ICEX_WIELOPAKI";
        public const string KOMUNIKATY = "ICEX_MESSAGES";
        public const string ZAKUPY_LACZONE_NAGRODY = "ICEX_ZAKUPY_LACZONE_NAGRODY";
        public const string AKCJE_KODY_NAGRODY = "ICEX_AKCJE_KODY_NAGRODY";
        public const string POS_PROMO_Z_KODAMI = "ICEX_POS_PROMO_Z_KODAMI";
        public const string CONFIG_DATA = "ICEX_CONFIG_DATA";
    }
}
