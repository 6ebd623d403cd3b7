/*
 * Lists the statistic table's four columns, with implicit values 0 to 3.
 */
namespace SingleFeeder
{
    public enum TblStatisticColumn
    {
        id_statistic,
        lastchangeuser_id,
        creationdate,
        lastchange
    }
}
