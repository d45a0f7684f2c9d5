/*
 * Parses a raw archive taken from a file and, when an interpretation configuration is given, hands
 * the parsed archive on to interpretation. The whole job raises one progress stream and one
 * completion event. GetArchive wires the parser's events to private handlers, the parse-complete
 * handler either finishes the job or starts interpretation, and the interpretation callbacks
 * finish it. The progress weights live in an instance field, so each instance reads the split set by
 * its own most recent GetArchive call.
 */
using BradeRio;
using SeltaVel;
using VeldaTia;
using SymeTro;
using System;

namespace MidaVik
{
    public class ValneviaVirtualDevice
    {
        public event EventHandler<GetArchiveProgressArgs> OnGetArchiveProgress;
        public event EventHandler<GetArchiveCompleteArgs> OnGetArchiveComplete;
        private ArchiveDownloadSettings currSettings;
        private VeldaTiaConfiguration InterpretationConfiguration { get; set; }

        public DeviceInfo DeviceInfoFromfile { get; set; }

        internal byte[] RawArchiveFromFile { get; set; }
        private ParserFile ParserFile { get; set; }
        private VeldaTiaService InterpretationService { get; set; }

        public void GetArchive(VeldaTiaConfiguration interpretationConfiguration)
        {
            InterpretationConfiguration = interpretationConfiguration;
            try
            {
                ParserFile = new ParserFile(DeviceInfoFromfile);

                // Subscribed before ParseArchive starts so that no early progress or completion
                // notice is missed.
                ParserFile.OnArchiveParsingComplete += OnArchiveParsingComplete;
                ParserFile.OnArchiveParsingProgress += OnArchiveParsingProgress;

                // With no interpretation, parsing is given the whole progress bar; otherwise the
                // arguments split the bar 15 to 85 between parsing and interpretation.
                if (interpretationConfiguration == null)
                {
                    currSettings = new ArchiveDownloadSettings(0, 100, 0);
                }
                else
                {
                    currSettings = new ArchiveDownloadSettings(0, 15, 85);
                }

                ParserFile.ParseArchive(RawArchiveFromFile);
            }
            catch (Exception e)
            {
                // Failures while creating or starting the parser go to ValneviaExceptionHandler,
                // and this catch raises no OnGetArchiveComplete.
                ValneviaExceptionHandler.ManageException(e, true, true);
            }
        }

        public void StopArchiveParsing()
        {
            // The null-conditionals cover calls made before GetArchive or before interpretation
            // has started. Unhooking afterwards keeps late parser callbacks from raising events.
            ParserFile?.StopArchiveParsing();
            InterpretationService?.StopInterpretation();
            
            if (ParserFile != null)
            {
                ParserFile.OnArchiveParsingComplete -= OnArchiveParsingComplete;
                ParserFile.OnArchiveParsingProgress -= OnArchiveParsingProgress;
            }
        }

        private void OnArchiveParsingProgress(object sender, ArchiveParsingProgressArgs e)
        {
            var progress = ArchiveDownloadSettings.GetGlobalProgressVal(e.Value, currSettings.ParsingTimeInPercentage, 0);
            OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(progress));
        }

        private void OnArchiveParsingComplete(object sender, ArchiveParsingCompleteArgs e)
        {
            // A missing or empty archive ends the job at once with zero records and skips
            // interpretation, even when a configuration was given.
            if (e.Archive == null || e.Archive.Sessions.Count == 0)
            {
                OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, 0, e.Exception));
            }
            else if (InterpretationConfiguration != null)
            {
                ArchiveParsingCompleteArgs ParsingArgs = new ArchiveParsingCompleteArgs(e.Archive, e.NumOfRecords, e.Exception);
                InterpretationService = new VeldaTiaService(ParsingArgs.Archive, OnInterpretationProgress, OnInterpretationComplete, InterpretationConfiguration);
                // In this branch completion is reported later by OnInterpretationComplete, not
                // here.
                InterpretationService.GetSessionsInterpretation(true);
            }
            else
            {
                OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, e.NumOfRecords, e.Exception));
            }

            // Unhooked after every outcome so this parser cannot call back into this instance
            // again.
            if (ParserFile != null)
            {
                ParserFile.OnArchiveParsingComplete -= OnArchiveParsingComplete;
                ParserFile.OnArchiveParsingProgress -= OnArchiveParsingProgress;
            }
        }

        private void OnInterpretationComplete(object sender, ArchiveInterpretedArgs e)
        {
            OnGetArchiveComplete?.Invoke(this, new GetArchiveCompleteArgs(e.Archive, e.NumOfRecords, e.Exception));
        }

        private void OnInterpretationProgress(object sender, int progress)
        {
            // Interpretation progress is scaled into the finalize share and offset past the
            // download and parsing shares, so the bar continues from where parsing stopped.
            var global = ArchiveDownloadSettings.GetGlobalProgressVal(progress, currSettings.FinalizeParsingTimeInPercentage, currSettings.DownloadTimeInPercentage + currSettings.ParsingTimeInPercentage);
            OnGetArchiveProgress?.Invoke(this, new GetArchiveProgressArgs(global));
        }
    }
}
