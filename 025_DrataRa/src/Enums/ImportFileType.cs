/*
 * Kinds of input file an import can be asked to handle.
 */
namespace DrataRa.Enums;

public enum ImportFileType
{
	VALNEVIA_MIRX,
	MIRSPIRO_DB,
	WSP_LEGACY_DB,
	NDD_XML,
	OTHER_FILES,
	HL7,
	TurbineDatFile,
}
