/*
 * Imports an NDD XML file into an Archive on a worker thread and reports back through the caller's
 * SynchronizationContext. StartImport captures the context and starts the worker. The worker
 * strips Code tags, builds an NDDImporter, adds sessions then patients, and reports progress at 5,
 * 20, 60 and 70. StopImport sets a flag polled after each stage and forwards the stop to the
 * importer. Completion reports StoppedByUser, StoppedByError with the exception, or
 * CompleteSuccefully.
 */
using System;
using System.Collections.Generic;
using BradeRio;
using System.Threading;
using ZalvaZa.Services;
using System.IO;
using SymeTro.Utility;

namespace ZalvaZa.Xml
{
    public class XmlNDD : iXml
    {
        /// <summary>
        /// Send is synchronous, so the worker waits until each handler returns.
        /// </summary>
        private SynchronizationContext mContext;


        private string _XMLPath;

        public event EventHandler<GetArchiveFromXmlProgressArgs> OnGetArchiveFromXmlProgress;



        public event EventHandler<GetArchiveFromXmlCompleteArgs> OnGetArchiveFromXmlComplete;

        /// <summary>
        /// Polled only between stages, so a stop takes effect at the next checkpoint.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// Created on the worker; StopImport reaches it only once it exists.
        /// </summary>
        private NDDImporter dbImporter;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="XMLPath">must be a valid path of the XML file</param>
        internal XmlNDD(string XMLPath){
            _XMLPath = XMLPath;        
        }

        public void StartImport()
        {
            // StartImport must run where SynchronizationContext.Current is set, because every
            // event goes through it.
            mContext = SynchronizationContext.Current;
            Thread workerThread = new Thread(ParseXMLOnOtherThread);
            workerThread.Start();
        }

        public void StopImport()
        {
            this.stopped = true;
            this.dbImporter?.StopImport();
        }


        private void ParseXMLOnOtherThread(object parameter)
        {
            Archive archive = new Archive();
            Exception exception = null;

            try {

                // Inner text is kept, so <Code>X</Code> becomes plain X inside the enclosing
                // element.
                String xml = File.ReadAllText(_XMLPath);
                xml = xml.Replace("<Code>", "");
                xml = xml.Replace("</Code>", "");
                xml = xml.Replace("<Code />", "");
                dbImporter = new NDDImporter(xml);

                archive = dbImporter.DefineUniqueCriteria(archive);

                UpdateProgress(5);
                // Stops report the partly filled archive with a null exception.
                if (stopped)
                {
                    SendEvent(archive, exception, ImportStatus.StoppedByUser);
                    return;
                }

                int countFromSource;
                IEnumerable<BradeRio.Patient> patients = dbImporter.ConvertToPatients(out countFromSource);
                UpdateProgress(20);
                if (stopped)
                {
                    SendEvent(archive, exception, ImportStatus.StoppedByUser);
                    return;
                }

                IEnumerable<BradeRio.Session> sessions = dbImporter.ConvertToSessions(out countFromSource);
                UpdateProgress(60);
                if (stopped)
                {
                    SendEvent(archive, exception, ImportStatus.StoppedByUser);
                    return;
                }
                // Sessions are added before patients.
                sessions.ForEach(s => archive.AddSession(s));
                patients.ForEach(p => archive.AddPatient(p));

                UpdateProgress(70);
                if (stopped)
                {
                    SendEvent(archive, exception, ImportStatus.StoppedByUser);
                    return;
                }

            }catch(Exception e) {
                exception = e;
                SendEvent(archive, exception, ImportStatus.StoppedByError);
                return;
            }

            SendEvent(archive, exception, ImportStatus.CompleteSuccefully);
        }

        private void SendEvent(Archive archive, Exception exception, ImportStatus status)
        {
            mContext.Send(Raise_OnDatabaseImportComplete, new GetArchiveFromXmlCompleteArgs(archive, exception,status));
            return;
        }

        void UpdateProgress(int value)
        {
            mContext.Send(Raise_DatabaseImportProgress, new GetArchiveFromXmlProgressArgs(value));
        }

        void Raise_DatabaseImportProgress(Object DatabaseProgress)
        {
            OnGetArchiveFromXmlProgress?.Invoke(this, (GetArchiveFromXmlProgressArgs)DatabaseProgress);
        }

        void Raise_OnDatabaseImportComplete(object archiveArg)
        {
            // Unlike progress, completion is raised with a null sender.
            OnGetArchiveFromXmlComplete?.Invoke(null, (GetArchiveFromXmlCompleteArgs)archiveArg);
        }

    }
}
