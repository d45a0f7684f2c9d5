/*
 * Chooses an XML reader for a given XML type; only NDD builds one, an XmlNDD opened on the given
 * path, while the other listed types return null.
 */
namespace ZalvaZa
{
    public class ImportXmlManager
    {
        public ImportXmlManager()
        {
        }

        public ZalvaZa.Xml.iXml GetXml(XmlType XMLType, string XMLPath)
        {
            switch (XMLType)
            {
                case XmlType.LegacyWinspiroPRO:
                    return null;
                case XmlType.NDD:
                    try
                    {
                        return new ZalvaZa.Xml.XmlNDD(XMLPath);
                    }
                    catch (System.Exception e) { throw e; }
                case XmlType.Cosmed:
                    return null;
                case XmlType.MicroMedical:
                    return null;
                case XmlType.MidMark:
                    return null;
            }
            // Reached by enum values outside the switch, so callers must expect null here too.
            return null;
        }
    }
}
