/*
 * Keeps one helper per spirometry trial type, FVC, VC or MVV, each created on first request from
 * the dependency injector and tagged with its trial type. Each helper owns a lazily created list
 * of trial column view models, and AllTrialColumnViewModels joins the lists of the helpers created
 * so far. ReloadAndCalculateBest passes the helper's trial type to the spirometry unit of work to
 * recompute a session's interpretation. Unless told not to, it then raises three app events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DrataRa.Helpers.Result
{
    class SpirometryTableHelper
    {
        private static SpirometryTableHelper _fvcInstance;
        private static SpirometryTableHelper _vcInstance;
        private static SpirometryTableHelper _mvvInstance;

        /// <summary>
        /// Any other trial type returns null, so callers have to check the result; the three
        /// instances live for the process and are never replaced here.
        /// </summary>
        internal static SpirometryTableHelper GetInstance(BradeRio.TrialTypeCode trialType)
        {
            switch (trialType)
            {
                case BradeRio.TrialTypeCode.FVC:
                    {
                        if (_fvcInstance == null)
                        {
                            _fvcInstance = DrataRaDependencyInjector.Instance.Resolve<SpirometryTableHelper>();
                            _fvcInstance.TrialType = BradeRio.TrialTypeCode.FVC;
                        }
                        return _fvcInstance;
                    }

                case BradeRio.TrialTypeCode.VC:
                    {
                        if (_vcInstance == null)
                        {
                            _vcInstance = DrataRaDependencyInjector.Instance.Resolve<SpirometryTableHelper>();
                            _vcInstance.TrialType = BradeRio.TrialTypeCode.VC;
                        }
                        return _vcInstance;
                    }

                case BradeRio.TrialTypeCode.MVV:
                    {
                        if (_mvvInstance == null)
                        {
                            _mvvInstance = DrataRaDependencyInjector.Instance.Resolve<SpirometryTableHelper>();
                            _mvvInstance.TrialType = BradeRio.TrialTypeCode.MVV;
                        }
                        return _mvvInstance;
                    }
                default:
                    return null;
            }
        }

        private List<ViewModels.TrialColumnViewModel> _trialColumnViewModels;

        /// <summary>
        /// Builds a new list on each read in FVC, VC, MVV order, skipping helpers not yet created;
        /// the view models themselves are shared, not copied.
        /// </summary>
        internal static List<ViewModels.TrialColumnViewModel> AllTrialColumnViewModels
        {
            get
            {
                List<ViewModels.TrialColumnViewModel> result = new List<ViewModels.TrialColumnViewModel>();
                if (_fvcInstance != null)
                {
                    result.AddRange(_fvcInstance.TrialColumnViewModels);
                }
                if (_vcInstance != null)
                {
                    result.AddRange(_vcInstance.TrialColumnViewModels);
                }
                if (_mvvInstance != null)
                {
                    result.AddRange(_mvvInstance.TrialColumnViewModels);
                }
                return result;
            }

        }

        BradeRio.TrialTypeCode TrialType { get; set; }

        /// <summary>
        /// Creates the list on first read and keeps it. After ResetHelper the next read starts a
        /// new empty list, while lists handed out earlier keep their old contents.
        /// </summary>
        internal List<ViewModels.TrialColumnViewModel> TrialColumnViewModels
        {
            get
            {
                var result = _trialColumnViewModels ?? new List<ViewModels.TrialColumnViewModel>();
                this._trialColumnViewModels = result;
                return result;
            }
        }

        internal void ResetHelper()
        {
            _trialColumnViewModels = null;
        }

        internal async Task ReloadAndCalculateBest(
            int sessionId,
            ViewModels.TrialColumnViewModel bestViewModel = null,
            bool resetBestOrder = false,
            bool notifyChanges = true)
        {

            // bestViewModel?.Id passes null when no best trial is given. The fixed true and false
            // literals and TrialType are passed by position, so their order has to match the
            // method's parameters.
            await DrataRa.Services.UnitsOfWork.SpirometryUnitOfWorkInstanceManager.Instance.
                RecalculateSessionInterpretation(
                sessionId,
                false,
                bestViewModel?.Id,
                resetBestOrder,
                true,
                false,
                TrialType,
                true);

            // With notifyChanges false only the recalculation happens, and no listener is told
            // about it.
            if (notifyChanges)
            {
                // Events fire in this order: the AMS recalculation request first, then the
                // best-test change, then the trials change, each with a null payload.
                AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>.
                    NotifyEventChanged(DrataRa.Enums.DesertEvent.RequestCalculateAms, null);
                AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>.
                NotifyEventChanged(DrataRa.Enums.DesertEvent.ResultBestTestChanged, null);
                AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>.
                NotifyEventChanged(DrataRa.Enums.DesertEvent.ResultTrialsChanged, null);
            }
        }

    }
}
