/*
 * Backs a consent pop-up that sends one spirometry session to the Omnidoc service. Initialize
 * stores the session, and the consent checkbox is flipped through OnChangeCheckBoxCommand.
 * SendOmnidocRequestCommand raises SendingOmnidocRequest while the call runs, then publishes the
 * service result as an application event for other view models to handle. When the parameterless
 * constructor was used there is no service, and the event is still raised with a null result.
 */
using System;
using DrataRa.Services;
using DrataRa.Services.Omnidoc.Interfaces;
using BradeRio;
using DrataRa.Enums;
namespace DrataRa.ViewModels
{
    public class OmnidocConsentViewModel : DesertViewModel
    {
        public OmnidocConsentViewModel() { }
        public OmnidocConsentViewModel(IOmnidocService omnidocService)
        {
            _omnidocService = omnidocService;
        }
        private readonly IOmnidocService _omnidocService;
        /// <summary>
        /// Must be called before SendOmnidocRequestCommand runs, because the send reads
        /// _model.Patient and passes _model itself.
        /// </summary>
        public void Initialize(SessionSpiro session)
        {
            _model = session;
        }
        private SessionSpiro _model;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                ChangeProperty(ref _isChecked, value, nameof(IsChecked));
            }
        }
        private bool _isChecked = false;

        public bool SendingOmnidocRequest
        {
            get
            {
                return _sendingOmnidocRequest;
            }
            set
            {
                ChangeProperty(ref _sendingOmnidocRequest, value, nameof(SendingOmnidocRequest));
            }
        }
        private bool _sendingOmnidocRequest = false;

        /// <summary>
        /// Each read of a command property builds a new SimpleCommand, so bindings get a fresh
        /// instance every time they query it.
        /// </summary>
        public SimpleCommand CloseCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup(); 
        });
        public SimpleCommand OnChangeCheckBoxCommand => new SimpleCommand(() =>
        {
            IsChecked = !IsChecked;
        });

        public SimpleCommand SendOmnidocRequestCommand => new SimpleCommand(
            async () =>
            {
               SendingOmnidocRequest = true;
               // With no service the result is null and no request is made. The busy flag still
               // goes true and then false, and the event below still fires with null.
               var successfulRequest = _omnidocService == null ? null : await _omnidocService.SendSessionAsync(_model.Patient, _model);
               SendingOmnidocRequest = false;
               AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(Enums.DesertEvent.OmnidocSendSessionWebApiResponse, successfulRequest);
            });
    }
}
