/*
 * Contract for XML archive importers: subscribe to progress and completion, call StartImport, and
 * use StopImport to request a stop.
 */
using System;

namespace ZalvaZa.Xml
{
    public interface iXml
    {
        event EventHandler<GetArchiveFromXmlProgressArgs> OnGetArchiveFromXmlProgress;

        event EventHandler<GetArchiveFromXmlCompleteArgs> OnGetArchiveFromXmlComplete;

        public void StartImport();
        public void StopImport();
    }
}
