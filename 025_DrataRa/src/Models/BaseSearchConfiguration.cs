/*
 * Shared search settings: sort direction, filters, and search text stored upper-cased, with null
 * kept null.
 */
namespace DrataRa.Models;

public class BaseSearchConfiguration
{
	public bool IsAscendingOrder { get; set; } = true;

	private string _textSearch;
	public string TextSearch
	{
		get => _textSearch;
		set => _textSearch = value?.ToUpper();
	}
	public FiltersConfiguration Filters { get; set; }
}
