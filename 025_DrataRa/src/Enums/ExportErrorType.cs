/*
 * Export outcome: no error, or an error at export or record level.
 */
namespace DrataRa.Enums;

public enum ExportErrorType
{
	None,
	ExportBasedError,
	ExportRecordBasedError,
}
