/*
 * Backs a feedback popup where the user rates one to five stars and types a message, then sends
 * both to the web API. Loading the view records the time of the request and increments a stored
 * count of automatic requests, kept in feedbackAskings. A failed send takes that increment back,
 * and a successful one overwrites the count. Star clicks pass through a one-slot semaphore, so
 * each click finishes its delayed image swaps before the next one starts. Sending also turns on
 * the improvement-program flag in the license config file.
 */
using System;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using ValneviaUtilities;
using SyviVia.Enums;
using DrataRa.Services;
using DrataRa.Helpers;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Views;
using ResourcesUtility = DrataRa.Views.ResourcesUtility;
using IxvaNia.V1;
using DrataRa.Models.Device;
using DrataRa.Interfaces.Services;
using DrataRa.Utilities;

namespace DrataRa.ViewModels.Feedback {
	internal class FeedbackViewModel : DesertViewModel {
		#region private properties
		/// <summary>
		/// OnViewLoaded increments this field and SendFeedback decrements it after a failed send.
		/// Both save it only while it does not exceed
		/// MiscellaneousVariables.AutomaticFeedbackRequests.
		/// </summary>
		private int feedbackAskings;
		private string sendFeedbackText = AppResources.SendFeedback.ToUpper();
		private bool isSendButtonEnabled;
		private bool isLoading;
		private bool messageSent;
		private string feedbackText = "";
		private int feedbackRating;
		/// <summary>
		/// Read once when the view model is built, with throwIfNotExists set. It is true while the
		/// config file's ParticipatesToImprovementProgram flag is false.
		/// </summary>
		private bool improveProgramTextVisible = !ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(throwIfNotExists: true).ParticipatesToImprovementProgram;
		private ImageSource ratingImage1;
		private ImageSource ratingImage2;
		private ImageSource ratingImage3;
		private ImageSource ratingImage4;
		private ImageSource ratingImage5;
		/// <summary>
		/// Initial and maximum count are both 1, so only one RatingClick updates images at a time
		/// and later clicks wait their turn.
		/// </summary>
		private readonly SemaphoreSlim ratingClickGate = new SemaphoreSlim(1, 1);
		#endregion
		#region Commands
		public SimpleCommand ConfirmCommand => new SimpleCommand(SendFeedback);
		public SimpleCommand CancelCommand => new SimpleCommand(CloseFeedback);
		public RelayCommand RatingClickCommand => new RelayCommand(RatingClick);
		#endregion
		#region public properties
		public string SendFeedbackText {
			get => sendFeedbackText;
			set => ChangeProperty(ref sendFeedbackText, value);
		}
		public string CloseFeedbackText => AppResources.Close.ToUpper();
		public bool IsConfirmEnabled {
			get => isSendButtonEnabled;
			set => ChangeProperty(ref isSendButtonEnabled, value);
		}
		public string FeedBackText {
			get => feedbackText;
			set {
				ChangeProperty(ref feedbackText, value);
				// Any non-empty text enables the send button, and clearing the text disables it
				// again whatever the rating.
				IsConfirmEnabled = !String.IsNullOrEmpty(feedbackText);
			}
		}
		public bool ImproveProgramTextVisible {
			get => improveProgramTextVisible;
			set => ChangeProperty(ref improveProgramTextVisible, value);
		}
		public bool IsLoading {
			get => isLoading;
			set => ChangeProperty(ref isLoading, value);
		}
		public bool MessageSent {
			get => messageSent;
			set => ChangeProperty(ref messageSent, value);
		}
		public int FeedbackRating {
			get => feedbackRating;
			set => ChangeProperty(ref feedbackRating, value);
		}
		public ImageSource RatingImage1 {
			get => ratingImage1;
			set => ChangeProperty(ref ratingImage1, value);
		}
		public ImageSource RatingImage2 {
			get => ratingImage2;
			set => ChangeProperty(ref ratingImage2, value);
		}
		public ImageSource RatingImage3 {
			get => ratingImage3;
			set => ChangeProperty(ref ratingImage3, value);
		}
		public ImageSource RatingImage4 {
			get => ratingImage4;
			set => ChangeProperty(ref ratingImage4, value);
		}
		public ImageSource RatingImage5 {
			get => ratingImage5;
			set => ChangeProperty(ref ratingImage5, value);
		}
		#endregion
		#region public methods

		/// <summary>
		/// This method is a trigger which is executed when the View which belongs to this ViewModel has been
		/// loaded.
		/// </summary>
		public override async void OnViewLoaded() {
			base.OnViewLoaded();
			#region feedback variables operations
			await SettingService.UpdateSettingAsyncTask(SettingKey.FeedbackLastRequest, true, DateTime.Now);
			feedbackAskings = SettingService.GetSingleInteger(SettingKey.FeedbackNumberOfAutomaticRequests);
			feedbackAskings++;
			// Example with a limit of 3: a stored count of 2 becomes 3 and is saved. A stored
			// count of 3 becomes 4, the write is skipped, and the stored value stays 3.
			if (MiscellaneousVariables.AutomaticFeedbackRequests >= feedbackAskings)
				await SettingService.UpdateSettingAsyncTask(SettingKey.FeedbackNumberOfAutomaticRequests, true, feedbackAskings);
			#endregion
			ResetRatingImages();
		}
		#endregion

		#region private methods
		private void ResetRatingImages() {
			RatingImage1 = ResourcesUtility.GetResource<ImageSource>("rating_1");
			RatingImage2 = ResourcesUtility.GetResource<ImageSource>("rating_2");
			RatingImage3 = ResourcesUtility.GetResource<ImageSource>("rating_3");
			RatingImage4 = ResourcesUtility.GetResource<ImageSource>("rating_4");
			RatingImage5 = ResourcesUtility.GetResource<ImageSource>("rating_5");
		}

		private void CloseFeedback() {
			PopupUtility.ClosePopup();
		}


		private async void SendFeedback() {
			if (MessageSent) {
				CloseFeedback();
				return;
			}
			// A rating alone or text alone is enough to send; only when both are missing is the
			// user warned and nothing is sent.
			if (String.IsNullOrEmpty(FeedBackText) && FeedbackRating == 0) {
				ValneviaMessageBox.Instance.ShowModal(AppResources.EmptyFeedBackText);
				return;
			}

			IsLoading = true;

			// Checks if the user is participating at the improvement program
			ValneviaSpiroProLicenseConfigFile file = ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(throwIfNotExists: true);
			// Sending feedback enrolls the user. The file is rewritten only when the flag is still
			// false.
			if (!file.ParticipatesToImprovementProgram) {
				file.ParticipatesToImprovementProgram = true;
				await file.WriteFileToDefaultPathAsync();
			}

			// A null message is sent as a single space, together with the current rating, which is
			// 0 when no star was clicked.
			FeedbackResponse response = await DrataRaWebApiService.Instance.SendFeedback(MainUserControlEnum.Patients, FeedBackText ?? " ", FeedbackRating);
			IOutcomeService infoService = DrataRaDependencyInjector.Instance.Resolve<IOutcomeService>();
			// A null response and a response carrying an Error both count as failure. With no
			// response at all, the failure text falls back to a fixed message.
			if (response == null || response?.Error != null) {
				PopupUtility.ClosePopup();
				infoService.ShowFailure(AppResources.ErrorFeedbackSending, (response == null ? "Undefined HTTP Error" : response.Error));
				feedbackAskings--;
				if (MiscellaneousVariables.AutomaticFeedbackRequests >= feedbackAskings)
					await SettingService.UpdateSettingAsyncTask(SettingKey.FeedbackNumberOfAutomaticRequests, true, feedbackAskings);
			} else {
				PopupUtility.ClosePopup();
				infoService.ShowSuccess(AppResources.FeedBack, AppResources.Thank_You_For_Your_Feedback);
				// On success the stored count is overwritten with the fixed value 3 instead of the
				// incremented one.
				await SettingService.UpdateSettingAsyncTask(SettingKey.FeedbackNumberOfAutomaticRequests, true, 3);
			}
		}

		/// <summary>
		/// The argument is the clicked star as a string. A non-string argument converts to 0 and
		/// empties every star. A non-numeric string throws before the gate is taken.
		/// </summary>
		private async void RatingClick(object obj) {
			if (obj == null)
				return;
			int newRating = Convert.ToInt32(obj as string);
			await ratingClickGate.WaitAsync();

			// Comparisons use the old rating, because FeedbackRating changes only at the end.
			// Stars fill upward 100 ms apart; going from 2 to 4 fills star 3 and then star 4,
			// about 200 ms in all.
			if (newRating > FeedbackRating) {
				if (newRating >= 1 && FeedbackRating < 1) {
					await Task.Delay(100);
					RatingImage1 = ResourcesUtility.GetResource<ImageSource>("rating_1_full");
				}
				if (newRating >= 2 && FeedbackRating < 2) {
					await Task.Delay(100);
					RatingImage2 = ResourcesUtility.GetResource<ImageSource>("rating_2_full");
				}
				if (newRating >= 3 && FeedbackRating < 3) {
					await Task.Delay(100);
					RatingImage3 = ResourcesUtility.GetResource<ImageSource>("rating_3_full");
				}
				if (newRating >= 4 && FeedbackRating < 4) {
					await Task.Delay(100);
					RatingImage4 = ResourcesUtility.GetResource<ImageSource>("rating_4_full");
				}
				if (newRating >= 5 && FeedbackRating < 5) {
					await Task.Delay(100);
					RatingImage5 = ResourcesUtility.GetResource<ImageSource>("rating_5_full");
				}
			} else {
				// Lowering the rating empties stars from the top down; going from 4 to 1 empties
				// stars 4, 3 and 2. Clicking the current rating matches no condition here, so no
				// image changes.
				if (newRating < 5 && FeedbackRating >= 5) {
					await Task.Delay(100);
					RatingImage5 = ResourcesUtility.GetResource<ImageSource>("rating_5");
				}
				if (newRating < 4 && FeedbackRating >= 4) {
					await Task.Delay(100);
					RatingImage4 = ResourcesUtility.GetResource<ImageSource>("rating_4");
				}
				if (newRating < 3 && FeedbackRating >= 3) {
					await Task.Delay(100);
					RatingImage3 = ResourcesUtility.GetResource<ImageSource>("rating_3");
				}
				if (newRating < 2 && FeedbackRating >= 2) {
					await Task.Delay(100);
					RatingImage2 = ResourcesUtility.GetResource<ImageSource>("rating_2");
				}
				if (newRating < 1 && FeedbackRating >= 1) {
					await Task.Delay(100);
					RatingImage1 = ResourcesUtility.GetResource<ImageSource>("rating_1");
				}
			}

			// The rating is stored only after every image change, and then the gate is released
			// for the next waiting click.
			FeedbackRating = newRating;
			ratingClickGate.Release();
		}

		#endregion
	}




}
