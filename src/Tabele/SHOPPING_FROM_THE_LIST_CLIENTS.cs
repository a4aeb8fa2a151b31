/*
 * Declares four SQLite tables for shopping-from-list data. SqliteTabela turns each SqliteKolumna
 * property into a column of its INSERT. None of these properties carries TabelaZrodlowa, so every
 * value is read from the row column with the same name.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    /// <summary>
    /// The class name becomes the target table name in InsertCommand, so renaming it changes which
    /// table is written.
    /// </summary>
    public class SHOPPING_FROM_THE_LIST_ITEMS : SqliteTabela
    {
        public SqliteKolumna SFTL_LIST_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
        public SqliteKolumna PRICE { get; internal set; }
        public SqliteKolumna GROSS_SALE_PRICE { get; internal set; }
        public SqliteKolumna BARCODE { get; internal set; }
    }

    public class SHOPPING_FROM_THE_LIST_PRIZES : SqliteTabela
    {
        public SqliteKolumna SFTL_PRIZE_ID { get; internal set; }
        public SqliteKolumna SFTL_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
    }

    /// <summary>
    /// The OCURENCE spelling is used as written, both in the INSERT and when reading the row, so
    /// the SQLite table and the source row must use it too.
    /// </summary>
    public class SHOPPING_FROM_THE_LIST_ITEMS_OCURENCE : SqliteTabela
    {
        public SqliteKolumna SFTLIO_ID { get; internal set; }
        public SqliteKolumna SFTL_ID { get; internal set; }
        public SqliteKolumna PRODUCT_ID { get; internal set; }
        public SqliteKolumna PRICE { get; internal set; }
        public SqliteKolumna GROSS_SALE_PRICE { get; internal set; }
        public SqliteKolumna DISCOUNT_VALUE { get; internal set; }
        public SqliteKolumna BARCODE { get; internal set; }
        public SqliteKolumna OCURENCE { get; internal set; }
    }

    public class SHOPPING_FROM_THE_LIST_CLIENTS : SqliteTabela
    {
        public SqliteKolumna SFTL_ID { get; internal set; }
        public SqliteKolumna CLIENT_ID { get; internal set; }
    }
}
