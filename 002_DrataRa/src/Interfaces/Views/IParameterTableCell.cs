/*
 * Gives the read-only row and column position of a cell in a parameter table.
 */
namespace DrataRa.Interfaces.Views
{
    public interface IParameterTableCell
    {
        int Row { get; }
        int Column { get; }
    }
}
