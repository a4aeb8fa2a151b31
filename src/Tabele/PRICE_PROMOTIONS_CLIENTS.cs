/*
 * Declares PP_POZ_ID and CLIENT_ID as SqliteKolumna columns. PP_POZ_ID also appears in PRICES.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class PRICE_PROMOTIONS_CLIENTS : SqliteTabela
    {
        public SqliteKolumna PP_POZ_ID { get; internal set; }
        public SqliteKolumna CLIENT_ID { get; internal set; }
    }
}
