/*
 * Runs interpretation over every session of an archive on a background thread and reports progress
 * and completion back on the caller's synchronization context. It also describes which best trials
 * a caller forces, resets or leaves unspecified for each spirometry test type. VeldaTiaService
 * walks Archive.Sessions in order and interprets spirometry and oximetry sessions. It then checks
 * trials that have no status and sends a progress percentage through the context captured when the
 * run started. StopInterpretation sets a flag that is checked before each session, and a stopped
 * run sends no completion. ForcedBestTrialConfiguration keeps six slots, each holding a shared
 * sentinel (unspecified), null (reset) or a trial (forced), and its query methods read these three
 * states.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradeRio;
using VeldaTia.Spirometry;
using VeldaTia.Oximetry;

namespace VeldaTia
{
    /// <summary>
    /// Payload of the completion event; when VeldaTiaService raises it, it carries the archive,
    /// that archive's session count as NumOfRecords, and a null Exception.
    /// </summary>
    public class ArchiveInterpretedArgs : EventArgs
    {
        public ArchiveInterpretedArgs(Archive archive, int numOfRecords, Exception e)
        {
            Archive = archive;
            NumOfRecords = numOfRecords;
            Exception = e;
        }

        public Archive Archive { get; private set; }
        public int NumOfRecords { get; private set; }
        public Exception Exception { get; private set; }
    }
    public class VeldaTiaService
    {
        /// <summary>
        /// The handlers are subscribed to the events and also stored, so that
        /// CalculateArchiveInterpretation can detach exactly these handlers when a run ends; after
        /// one run neither handler is called again unless it is added back.
        /// </summary>
        public VeldaTiaService(Archive archive, EventHandler<int> onProgressEvent, 
            EventHandler<ArchiveInterpretedArgs> onCompleteEvent, VeldaTiaConfiguration configuration)
        {
            Archive = archive;

            this.OnInterpretationInProgress += onProgressEvent;
            this.OnArchiveInterpretationComplete += onCompleteEvent;

            OnProgressEvent = onProgressEvent;
            OnCompleteEvent = onCompleteEvent;
            InterpretationConfiguration = configuration;
        }

        /// <summary>
        /// Captured from the calling thread when a run starts. When it is null, as on a thread
        /// without a context, the run still interprets every session but raises no progress or
        /// completion events.
        /// </summary>
        private SynchronizationContext SyncContext { get; set; }
        protected Archive Archive { get; set; }

        protected event EventHandler<int> OnInterpretationInProgress;
        protected event EventHandler<ArchiveInterpretedArgs> OnArchiveInterpretationComplete;

        private EventHandler<int> OnProgressEvent { get; set; }
        private EventHandler<ArchiveInterpretedArgs> OnCompleteEvent { get; set; }

        private VeldaTiaConfiguration InterpretationConfiguration { get; }
        /// <summary>
        /// Set by StopInterpretation and never cleared, so once this instance is stopped, any later
        /// run breaks before its first session and raises no completion.
        /// </summary>
        private bool Stopped { get; set; } = false;

        /// <summary>
        /// Starts a dedicated thread and returns at once; the flag is boxed as the thread's start
        /// argument, which is why CalculateArchiveInterpretation takes an object.
        /// </summary>
        public void GetSessionsInterpretation(bool shouldCalculatePredicted = true)
        {
            SyncContext = SynchronizationContext.Current;

            Thread archiveInterpretationThread = new Thread(CalculateArchiveInterpretation);
            archiveInterpretationThread.Start(shouldCalculatePredicted);
        }

        /// <summary>
        /// Does the same work on a thread-pool thread; the returned task finishes only after the
        /// whole run, including the synchronous Send calls for progress and completion.
        /// </summary>
        public async Task GetSessionsInterpretationAsync(bool shouldCalculatePredicted = true)
        {
            SyncContext = SynchronizationContext.Current;

            await Task.Run(() =>
            {
                CalculateArchiveInterpretation(shouldCalculatePredicted);
            });
        }

        /// <summary>
        /// Only requests a stop: the session being interpreted finishes, then the loop breaks
        /// before the next one.
        /// </summary>
        public void StopInterpretation()
        {
            Stopped = true;
        }

        /// <summary>
        /// The argument must be a boxed bool, because it is cast back below.
        /// </summary>
        private void CalculateArchiveInterpretation(object shouldCalculatePredicted)
        {
            var sessions = Archive.Sessions;

            for (int i = 0; i < sessions.Count; i++)
            {
                if (Stopped)
                {
                    break;
                }

                var session = sessions[i];
                
                if (session is SessionSpiro spiroSession)
                {
                    // A spirometry session with no trial carrying any parameter is not
                    // interpreted, but its trials still go through the status check and progress
                    // is still reported.
                    if (session.Trials.Any(t => t.Parameters.Count > 0))
                    {
                        spiroSession.CalculateSessionInterpretation((bool)shouldCalculatePredicted, InterpretationConfiguration);
                    }
                }
                else if (session is SessionOxi oxiSession)
                {
                    oxiSession.CalculateSessionInterpretation();

                    // Each trial of the Oximetry type must be a TrialOxi, or the cast below
                    // throws.
                    foreach (Trial t in session.Trials.FindAll(t => t.TrialType == TrialTypeCode.Oximetry))
                    {
                        // The value is discarded; the read is kept only for what the getter itself
                        // does, so removing it would drop that work.
                        _ = ((TrialOxi)t).ParametersCompressed;
                    }
                }

                // Trials whose Status is still null get IsTrialStatusValid called; its result is
                // not used here.
                foreach (Trial trial in session.Trials)
                {
                    if (!trial.Status.HasValue)
                    {
                        trial.IsTrialStatusValid();
                    }
                }

                // Progress uses the zero-based index, so with 4 sessions the values sent are 0,
                // 25, 50 and 75; 100 never comes through this path, and the end is signalled by
                // completion instead. Send blocks this worker until the handler has run on the
                // captured context.
                int progress = GetLocalProgress(i, sessions.Count);
                SyncContext?.Send(InterpretationInProgress, progress);
            }

            // Completion is raised only for a run that was not stopped, and this includes a run
            // over an archive with no sessions.
            if (!Stopped)
            {
                SyncContext?.Send(InterpretationComplete, null);
            }

            // Handlers are detached whether or not the run was stopped; this runs on the worker
            // thread, not through the context.
            OnInterpretationInProgress -= OnProgressEvent;
            OnArchiveInterpretationComplete -= OnCompleteEvent;
        }

        private void InterpretationInProgress(object state)
        {
            OnInterpretationInProgress?.Invoke(this, (int)state);
        }

        private void InterpretationComplete(object state)
        {
            // NumOfRecords is the total session count, not the number of sessions actually
            // interpreted.
            OnArchiveInterpretationComplete?.Invoke(this, new ArchiveInterpretedArgs(Archive, Archive.Sessions.Count, null));
        }

        /// <summary>
        /// Returns an integer percentage truncated toward zero, e.g. 2 of 3 gives 66. The only
        /// caller runs inside the loop, so final is never zero here.
        /// </summary>
        private int GetLocalProgress(int current, int final)
        {
            double current_double = current;
            double final_double = final;
            return (int)((current_double / final_double) * 100);
        }
    }

    /// <summary>
    /// Every slot setter is private, so the state is fixed by the constructor that is chosen.
    /// </summary>
    public class ForcedBestTrialConfiguration
    {
         /// <summary>
         /// A shared sentinel compared by reference: a slot holding this exact instance is
         /// unspecified, while a different empty TrialSpiro would count as a forced trial.
         /// </summary>
         private static readonly TrialSpiro DEFAULT_VALUE = new TrialSpiro();

        public TrialSpiro FvcPre { get; private set; } = DEFAULT_VALUE;
        public TrialSpiro FvcPost { get; private set; } = DEFAULT_VALUE;
        public TrialSpiro VcPre { get; private set; } = DEFAULT_VALUE;
        public TrialSpiro VcPost { get; private set; } = DEFAULT_VALUE;
        public TrialSpiro MvvPre { get; private set; } = DEFAULT_VALUE;
        public TrialSpiro MvvPost { get; private set; } = DEFAULT_VALUE;


        /// <summary>
        /// With false every slot stays the sentinel; with true every slot becomes null, meaning
        /// reset all.
        /// </summary>
        public ForcedBestTrialConfiguration(bool resetAllBest = false)
        {
            if (resetAllBest)
            {
                GetForcedBestTrialConfiguration(null, null, null, null, null, null);
            }
        }

        /// <summary>
        /// Resets both Pre and Post of the given type and leaves the other four slots unspecified;
        /// a spirometry code other than FVC, VC or MVV passes the check but changes nothing.
        /// </summary>
        public ForcedBestTrialConfiguration(TrialTypeCode trialTypeCode)
        {
            if (trialTypeCode.GetSessionType() != SessionType.Spirometry)
            {
                throw new ArgumentException("Trial type is not of spirometry type.", nameof(trialTypeCode));
            }
            
            switch(trialTypeCode)
            {
                case TrialTypeCode.FVC: FvcPost = FvcPre = null; break;
                case TrialTypeCode.VC: VcPost = VcPre = null; break;
                case TrialTypeCode.MVV: MvvPost = MvvPre = null; break;
            }
        }

        /// <summary>
        /// Runs the single-type constructor first, so the main type's pair is reset, then sets the
        /// dependent type's pair to the passed trials, where null means reset. Example: (FVC, VC,
        /// vcPre, null) gives FVC Pre and Post null, VcPre forced, VcPost reset and MVV
        /// unspecified.
        /// </summary>
        public ForcedBestTrialConfiguration(TrialTypeCode trialTypeCode, TrialTypeCode dependentTrialTypeCode, TrialSpiro dependentPreTrial, TrialSpiro dependentPostTrial) 
            : this (trialTypeCode)
        {
            if (dependentTrialTypeCode.GetSessionType() != SessionType.Spirometry)
            {
                throw new ArgumentException("Dependent trial type is not of spirometry type.", nameof(dependentTrialTypeCode));
            }
            if (trialTypeCode == dependentTrialTypeCode)
            {
                throw new ArgumentException("Passed trial codes cannot be equal.", $"{nameof(trialTypeCode)}, {nameof(dependentTrialTypeCode)}");
            }
            if (dependentPreTrial != null && dependentPreTrial.TrialType != dependentTrialTypeCode)
            {
                throw new ArgumentException("Dependent PRE trial has wrong trial type.", nameof(dependentTrialTypeCode));
            }
            if (dependentPostTrial != null && dependentPostTrial.TrialType != dependentTrialTypeCode)
            {
                throw new ArgumentException("Dependent POST trial has wrong trial type.", nameof(dependentTrialTypeCode));
            }

            switch(dependentTrialTypeCode)
            {
                case TrialTypeCode.FVC:
                    FvcPre  = dependentPreTrial;
                    FvcPost = dependentPostTrial;
                    break;
                case TrialTypeCode.VC: 
                    VcPre   = dependentPreTrial;
                    VcPost  = dependentPostTrial;
                    break;
                case TrialTypeCode.MVV: 
                    MvvPre  = dependentPreTrial;
                    MvvPost = dependentPostTrial;
                    break;
            }
        }

        /// <summary>
        /// Null is rejected with an ArgumentException. The trial goes into the one slot that
        /// matches its type and pre/post code; a trial matching none leaves all six slots
        /// unspecified.
        /// </summary>
        public ForcedBestTrialConfiguration(TrialSpiro forcedBestTrial)
        {
            if (forcedBestTrial == null)
            {
                throw new ArgumentException("Passed trial cannot be null.", nameof(forcedBestTrial));
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.FVC && forcedBestTrial.PrePostTrial == PrePostTrialCode.Pre)
            {
                FvcPre = forcedBestTrial;
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.FVC && forcedBestTrial.PrePostTrial == PrePostTrialCode.Post)
            {
                FvcPost = forcedBestTrial;
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.VC && forcedBestTrial.PrePostTrial == PrePostTrialCode.Pre)
            {
                VcPre = forcedBestTrial;
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.VC && forcedBestTrial.PrePostTrial == PrePostTrialCode.Post)
            {
                VcPost = forcedBestTrial;
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.MVV && forcedBestTrial.PrePostTrial == PrePostTrialCode.Pre)
            {
                MvvPre = forcedBestTrial;
            }
            if (forcedBestTrial.TrialType == TrialTypeCode.MVV && forcedBestTrial.PrePostTrial == PrePostTrialCode.Post)
            {
                MvvPost = forcedBestTrial;
            }
        }

        /// <summary>
        /// Chains to the single-trial constructor, so mainForcedBestTrials must be non-null. The
        /// dependent slot is chosen from the two codes, not from the trial, so passing a null
        /// dependent trial resets that slot.
        /// </summary>
        public ForcedBestTrialConfiguration(TrialSpiro mainForcedBestTrials, TrialTypeCode dependentTrialTypeCode, 
            PrePostTrialCode prePostTrialCode, TrialSpiro dependentForcedTrial)
            : this (mainForcedBestTrials)
        {
            if (dependentForcedTrial != null && mainForcedBestTrials.TrialType == dependentForcedTrial.TrialType)
            {
                throw new ArgumentException("Trials are of the same type.");
            }
            if (dependentForcedTrial != null)
            {
                if (dependentForcedTrial.TrialType != dependentTrialTypeCode || dependentForcedTrial.PrePostTrial != prePostTrialCode)
                {
                    throw new ArgumentException("Dependent trial has wrong trial type or pre-post code.", 
                        $"{nameof(dependentTrialTypeCode)}, {nameof(prePostTrialCode)}");
                }
            }
            if (dependentTrialTypeCode == TrialTypeCode.FVC && prePostTrialCode == PrePostTrialCode.Pre)
            {
                FvcPre = dependentForcedTrial;
            }
            if (dependentTrialTypeCode == TrialTypeCode.FVC && prePostTrialCode == PrePostTrialCode.Post)
            {
                FvcPost = dependentForcedTrial;
            }
            if (dependentTrialTypeCode == TrialTypeCode.VC && prePostTrialCode == PrePostTrialCode.Pre)
            {
                VcPre = dependentForcedTrial;
            }
            if (dependentTrialTypeCode == TrialTypeCode.VC && prePostTrialCode == PrePostTrialCode.Post)
            {
                VcPost = dependentForcedTrial;
            }
            if (dependentTrialTypeCode == TrialTypeCode.MVV && prePostTrialCode == PrePostTrialCode.Pre)
            {
                MvvPre = dependentForcedTrial;
            }
            if (dependentTrialTypeCode == TrialTypeCode.MVV && prePostTrialCode == PrePostTrialCode.Post)
            {
                MvvPost = dependentForcedTrial;
            }
        }

        /// <summary>
        /// Each slot becomes either the validated trial or null and none keeps the sentinel, so
        /// IsAllDefault is false for objects built this way.
        /// </summary>
        public ForcedBestTrialConfiguration(TrialSpiro fvcPre, TrialSpiro fvcPost, TrialSpiro vcPre, TrialSpiro vcPost,
            TrialSpiro mvvPre, TrialSpiro mvvPost)
        {
            GetForcedBestTrialConfiguration(fvcPre, fvcPost, vcPre ,vcPost, mvvPre, mvvPost);
        }

        private void GetForcedBestTrialConfiguration(TrialSpiro fvcPre, TrialSpiro fvcPost, TrialSpiro vcPre, 
            TrialSpiro vcPost, TrialSpiro mvvPre, TrialSpiro mvvPost)
        {
            FvcPre  = GetBestTrialValue(fvcPre, PrePostTrialCode.Pre, TrialTypeCode.FVC, nameof(fvcPre));
            FvcPost = GetBestTrialValue(fvcPost, PrePostTrialCode.Post, TrialTypeCode.FVC, nameof(fvcPost));
            VcPre   = GetBestTrialValue(vcPre, PrePostTrialCode.Pre, TrialTypeCode.VC, nameof(vcPre));
            VcPost  = GetBestTrialValue(vcPost, PrePostTrialCode.Post, TrialTypeCode.VC, nameof(vcPost));
            MvvPre  = GetBestTrialValue(mvvPre, PrePostTrialCode.Pre, TrialTypeCode.MVV, nameof(mvvPre));
            MvvPost = GetBestTrialValue(mvvPost, PrePostTrialCode.Post, TrialTypeCode.MVV, nameof(mvvPost));
        }

        internal bool IsFvcPreSet()
        {
            return IsTrialSet(FvcPre);
        }

        internal bool IsFvcPostSet()
        {
            return IsTrialSet(FvcPost);
        }

        internal bool IsVcPreSet()
        {
            return IsTrialSet(VcPre);
        }

        internal bool IsVcPostSet()
        {
            return IsTrialSet(VcPost);
        }

        internal bool IsMvvPreSet()
        {
            return IsTrialSet(MvvPre);
        }

        internal bool IsMvvPostSet()
        {
            return IsTrialSet(MvvPost);
        }

        /// <summary>
        /// True only for a real trial: both the sentinel and null count as not set.
        /// </summary>
        private bool IsTrialSet(TrialSpiro trial)
        {
            return !ReferenceEquals(trial, DEFAULT_VALUE) && trial != null;
        }

        internal bool IsFvcPreToBeConsidered()
        {
            return IsTrialToBeConsidered(FvcPre);
        }

        internal bool IsFvcPostToBeConsidered()
        {
            return IsTrialToBeConsidered(FvcPost);
        }

        internal bool IsVcPreToBeConsidered()
        {
            return IsTrialToBeConsidered(VcPre);
        }

        internal bool IsVcPostToBeConsidered()
        {
            return IsTrialToBeConsidered(VcPost);
        }

        internal bool IsMvvPreToBeConsidered()
        {
            return IsTrialToBeConsidered(MvvPre);
        }

        internal bool IsMvvPostToBeConsidered()
        {
            return IsTrialToBeConsidered(MvvPost);
        }

        /// <summary>
        /// An unspecified slot counts only when all six are unspecified, as from new
        /// ForcedBestTrialConfiguration(); a null or forced slot always counts.
        /// </summary>
        private bool IsTrialToBeConsidered(TrialSpiro trial)
        {
            return !ReferenceEquals(trial, DEFAULT_VALUE) || IsAllDefault();
        }

        internal bool IsFvcPreToReset()
        {
            return IsTrialToReset(FvcPre);
        }

        internal bool IsFvcPostToReset()
        {
            return IsTrialToReset(FvcPost);
        }

        internal bool IsVcPreToReset()
        {
            return IsTrialToReset(VcPre);
        }

        internal bool IsVcPostToReset()
        {
            return IsTrialToReset(VcPost);
        }

        internal bool IsMvvPreToReset()
        {
            return IsTrialToReset(MvvPre);
        }

        internal bool IsMvvPostToReset()
        {
            return IsTrialToReset(MvvPost);
        }

        /// <summary>
        /// Only null means reset; the sentinel does not.
        /// </summary>
        private bool IsTrialToReset(TrialSpiro trial)
        {
            return trial == null;
        }

        internal int? GetFvcPreId()
        {
            return GetTrialId(FvcPre);
        }

        internal int? GetFvcPostId()
        {
            return GetTrialId(FvcPost);
        }

        internal int? GetVcPreId()
        {
            return GetTrialId(VcPre);
        }

        internal int? GetVcPostId()
        {
            return GetTrialId(VcPost);
        }

        internal int? GetMvvPreId()
        {
            return GetTrialId(MvvPre);
        }

        internal int? GetMvvPostId()
        {
            return GetTrialId(MvvPost);
        }

        /// <summary>
        /// Returns null for both unspecified and reset slots, so the id alone cannot tell these
        /// apart; the ToReset queries can.
        /// </summary>
        private int? GetTrialId(TrialSpiro trial)
        {
            int? id = null;
            if (IsTrialSet(trial))
            {
                id = trial.Id;
            }
            return id;
        }

        /// <summary>
        /// True only when every slot is null, as from the resetAllBest true constructor or the
        /// six-argument one given all nulls.
        /// </summary>
        internal bool IsResetAll()
        {
            return FvcPre == null && FvcPost == null && VcPre == null && VcPost == null && MvvPre == null && MvvPost == null;
        }
        
        private bool IsAllDefault()
        {
            return  ReferenceEquals(FvcPre, DEFAULT_VALUE) && ReferenceEquals(FvcPost, DEFAULT_VALUE) && 
                    ReferenceEquals(VcPre, DEFAULT_VALUE) && ReferenceEquals(VcPost, DEFAULT_VALUE) && 
                    ReferenceEquals(MvvPre, DEFAULT_VALUE) && ReferenceEquals(MvvPost, DEFAULT_VALUE);
        }

        /// <summary>
        /// Null passes through as a reset. A trial of another type or pre/post code throws with the
        /// parameter name, which shows which argument was wrong.
        /// </summary>
        private TrialSpiro GetBestTrialValue(TrialSpiro trial, PrePostTrialCode prePostTrialCode, TrialTypeCode trialTypeCode, string parameter)
        {
            if (trial == null)
            {
                return null;
            }
            if (trial.TrialType != trialTypeCode || trial.PrePostTrial != prePostTrialCode)
            {
                throw new ArgumentException($"Passed trial is of wrong type", parameter);
            }
            return trial;
        }
    }
}
