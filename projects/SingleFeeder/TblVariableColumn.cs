/*
 * Numbers the variables table columns, with name as 0 and id_variables as 1.
 */
namespace SingleFeeder
{
    public enum TblVariableColumn
    {
        name = 0,
        id_variables = 1
    }
}
