/*
 * A help entry with title, description, solution text and a category.
 */
namespace DrataRa.Models.ValneviaSpiroNet;

public class HelpItem
{
    public string Title { get; set; }
    public string Description { get; set; }
    public string Solution { get; set; }
    public string Category { get; set; }
}
