using System;

namespace DrataRa.ViewModels.Activation
{
    /// <summary>
    /// The activation window's choices: insert an activation code or activate offline. Either choice closes the
    /// window without activating; ActivationManager then opens the matching window, which alone can activate.
    /// </summary>
    internal class ActivationViewModel : DesertViewModel
    {
        private bool _needToInsertCode;
        private bool _needToActivateOffline;

        public ActivationViewModel(bool isFirstUser, bool isLogAgainUser)
        {
            IsFirstUser = isFirstUser;
            IsLogAgainUser = isLogAgainUser;
        }

        public event Action<bool> OnClosingView;

        public bool IsFirstUser { get; }

        public bool IsLogAgainUser { get; }

        public bool NeedToInsertCode
        {
            get => _needToInsertCode;
            private set => ChangeProperty(ref _needToInsertCode, value);
        }

        public bool NeedToActivateOffline
        {
            get => _needToActivateOffline;
            private set => ChangeProperty(ref _needToActivateOffline, value);
        }

        public SimpleCommand InsertCodeCommand => new(() =>
        {
            NeedToInsertCode = true;
            OnClosingView?.Invoke(false);
        });

        public SimpleCommand OfflineActivationCommand => new(() =>
        {
            NeedToActivateOffline = true;
            OnClosingView?.Invoke(false);
        });

        public SimpleCommand CloseCommand => new(() => OnClosingView?.Invoke(false));
    }
}
