/*
 * Test search settings plus an optional patient id.
 */
namespace DrataRa.Models;

public class TestSearchConfiguration : BaseSearchConfiguration
{
	public int? PatientId { get; set; }
}
