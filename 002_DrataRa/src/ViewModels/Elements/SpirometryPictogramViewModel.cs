/*
 * Prepares the summary values of one spirometry session for display: pre and post interpretations,
 * z-scores for FVC, FEV1 and FEV1/FVC, variability, and BTPS and temperature of a recent trial. It
 * also shows the predicted-value provider, a combined quality-grade string and the bronchodilation
 * result. All values are computed once in InitializeProperties, which runs only when a session is
 * passed and returns early when trials or details are missing, so later values keep their
 * defaults. Notes mirrors the session's MedicalReport and is saved when a NotesChanged event
 * arrives. In France, a stored second opinion is also loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyviVia.AdditionalModels;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.PatientList;
using DrataRa.Views;

namespace DrataRa.ViewModels.Elements;

public class SpirometryPictogramViewModel : DesertViewModel<SessionSpiro>
{
	private string _notes = string.Empty;

	/// <summary>
	/// Set in InitializeProperties when any undeleted trial is an FVC trial. It gates both
	/// interpretations and every value computed after the trial lookup.
	/// </summary>
	private bool _hasAtLeastOneFvcTrial;

	private double? _zScoreFev1Pre;

	private double? _zScoreFev1Post;

	private double? _zScoreFvcPre;

	private double? _zScoreFvcPost;

	private double? _zScoreFev1FvcPre;

	private double? _zScoreFev1FvcPost;

	private string _secondOpinionText;

	private bool _isSecondOpinionTextVisible;

	private Decimals _temperature;

	private Decimals _btps;

	private Decimals _fev1;

	private Decimals _fvc;

	/// <summary>
	/// Keeps "-" when the session has no trials or no SpirometryDetails, because those cases return
	/// before Theorists is assigned.
	/// </summary>
	private string _theorists = "-";

	private string _qualityGrade;

	private string _bronchoDilationResult;

	private SelectedPatientFromTestListViewModel _selectedPatientInfo;

	public SimpleCommand ViewQualityGradeCommand => new SimpleCommand((Action)ViewQualityGrade);

	/// <summary>
	/// Computed from the model on each read. It is empty when there is no session or no FVC trial,
	/// and it raises no change notification.
	/// </summary>
	public string Interpretation
	{
		get
		{
			if (!_hasAtLeastOneFvcTrial || base.Model == null)
			{
				return string.Empty;
			}
			return AppResources.PRE + ": " + base.Model.SpirometryDetails.InterpretationPre.ToCustomString();
		}
	}

	public string InterpretationPost
	{
		get
		{
			// Also empty unless IsPost reports post-bronchodilator FVC results.
			if (base.Model == null || !_hasAtLeastOneFvcTrial || !base.Model.IsPost(TrialTypeCode.FVC))
			{
				return string.Empty;
			}
			return AppResources.POST + ": " + base.Model.SpirometryDetails.InterpretationPostBd.ToCustomString();
		}
	}

	public double? ZScoreFEV1Pre
	{
		get
		{
			return _zScoreFev1Pre;
		}
		set
		{
			ChangeProperty(ref _zScoreFev1Pre, value, "ZScoreFEV1Pre");
		}
	}

	public double? ZScoreFEV1Post
	{
		get
		{
			return _zScoreFev1Post;
		}
		set
		{
			ChangeProperty(ref _zScoreFev1Post, value, "ZScoreFEV1Post");
		}
	}

	public double? ZScoreFVCPre
	{
		get
		{
			return _zScoreFvcPre;
		}
		set
		{
			ChangeProperty(ref _zScoreFvcPre, value, "ZScoreFVCPre");
		}
	}

	public double? ZScoreFVCPost
	{
		get
		{
			return _zScoreFvcPost;
		}
		set
		{
			ChangeProperty(ref _zScoreFvcPost, value, "ZScoreFVCPost");
		}
	}

	public double? ZScoreFEV1FVCPre
	{
		get
		{
			return _zScoreFev1FvcPre;
		}
		set
		{
			ChangeProperty(ref _zScoreFev1FvcPre, value, "ZScoreFEV1FVCPre");
		}
	}

	public double? ZScoreFEV1FVCPost
	{
		get
		{
			return _zScoreFev1FvcPost;
		}
		set
		{
			ChangeProperty(ref _zScoreFev1FvcPost, value, "ZScoreFEV1FVCPost");
		}
	}

	public string Notes
	{
		get
		{
			return _notes;
		}
		// Setting Notes also writes the text into the session's MedicalReport, so the model holds
		// what the view shows; no property-changed event is raised.
		set
		{
			_notes = value;
			if (base.Model != null)
			{
				base.Model.MedicalReport = value;
			}
		}
	}

	public string SecondOpinionText
	{
		get
		{
			return _secondOpinionText;
		}
		set
		{
			_secondOpinionText = value;
		}
	}

	public bool IsSecondOpinionTextVisible
	{
		get
		{
			return _isSecondOpinionTextVisible;
		}
		set
		{
			_isSecondOpinionTextVisible = value;
		}
	}

	public Decimals Temperature
	{
		get
		{
			return _temperature;
		}
		set
		{
			ChangeProperty(ref _temperature, value, "Temperature");
		}
	}

	public Decimals BTPS
	{
		get
		{
			return _btps;
		}
		set
		{
			ChangeProperty(ref _btps, value, "BTPS");
		}
	}

	public Decimals Fev1
	{
		get
		{
			return _fev1;
		}
		set
		{
			ChangeProperty(ref _fev1, value, "Fev1");
		}
	}

	public Decimals Fvc
	{
		get
		{
			return _fvc;
		}
		set
		{
			ChangeProperty(ref _fvc, value, "Fvc");
		}
	}

	public string Theorists
	{
		get
		{
			return _theorists;
		}
		set
		{
			ChangeProperty(ref _theorists, value, "Theorists");
		}
	}

	public string QualityGrade
	{
		get
		{
			return _qualityGrade;
		}
		set
		{
			ChangeProperty(ref _qualityGrade, value, "QualityGrade");
		}
	}

	public string BronchoDilationResult
	{
		get
		{
			return _bronchoDilationResult;
		}
		set
		{
			ChangeProperty(ref _bronchoDilationResult, value, "BronchoDilationResult");
		}
	}

	public SelectedPatientFromTestListViewModel SelectedPatientInfo
	{
		get
		{
			return _selectedPatientInfo;
		}
		set
		{
			ChangeProperty(ref _selectedPatientInfo, value, "SelectedPatientInfo");
		}
	}

	/// <summary>
	/// With a null session nothing is initialized and Model stays null, which the interpretation
	/// getters and OnEventChanged check for.
	/// </summary>
	public SpirometryPictogramViewModel(SessionSpiro session = null, bool isTestViewing = true)
		: base(session)
	{
		if (session != null)
		{
			InitializeProperties();
		}
	}

	protected void InitializeProperties()
	{
		// A null MedicalReport becomes an empty string, which the Notes setter also writes back
		// into the model.
		Notes = base.Model.MedicalReport ?? string.Empty;
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.NotesChanged, this);
		// Second opinions are looked up only for the France culture, and the unit of work is
		// disposed when the block ends. Visibility is set on the backing field, so no change event
		// is raised for it.
		if (CultureConfiguration.IsInFrance())
		{
			using ISecondOpinionUnitOfWork secondOpinionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>();
			SecondOpinion secondOpinionBySessionId = secondOpinionUnitOfWork.GetSecondOpinionBySessionId(base.Model.Id);
			if (secondOpinionBySessionId != null)
			{
				SecondOpinionText += secondOpinionBySessionId.SecondOpinionText;
				_isSecondOpinionTextVisible = true;
			}
		}
		// Takes the undeleted trials newest first and casts them to TrialSpiro; every such trial
		// must be a TrialSpiro, or Cast throws.
		List<TrialSpiro> source = base.Model.GetUndeletedTrials().OrderByDescending((Trial t) => t.DateAndTime).Cast<TrialSpiro>()
			.ToList();
		// Same rule as the grade helper in QualityGradeViewModel: returns the enum name of the
		// grade, or "-" when the code is 0 or hide is true.
		string GetGrade(QualityControlGradeCode qualityCode, bool hide)
		{
			if (!(qualityCode == 0 | hide))
			{
				return qualityCode.ToString();
			}
			return "-";
		}

		// With no trials, the method returns and every display value keeps its default.
		if (!source.Any())
		{
			return;
		}
		TrialSpiro latestFvcTrial = source.FirstOrDefault((TrialSpiro t) => t.TrialType == TrialTypeCode.FVC);
		_hasAtLeastOneFvcTrial = latestFvcTrial != null;
		// BTPS and temperature come from the newest FVC trial, or from the newest trial of any
		// type when there is no FVC trial.
		TrialSpiro shownTrial = ((!_hasAtLeastOneFvcTrial) ? source.First() : latestFvcTrial);
		// BTPS reaches decimal through its string form, and temperature carries both Celsius and
		// Fahrenheit.
		BTPS = new Decimals(DecimalToTextType.BTPS, decimal.Parse(shownTrial.Btps.ToString()));
		Temperature = new Decimals(DecimalToTextType.Temperature, (decimal)shownTrial.TempCelsius, (decimal)shownTrial.TempFahrenheit);
		SpirometryDetails spirometryDetails = base.Model.SpirometryDetails;
		// Without details, only BTPS and temperature are shown.
		if (spirometryDetails == null)
		{
			return;
		}
		Theorists = spirometryDetails.PrimaryPredictedProvider.ToCustomString();
		// Theorists is set before this check, so it appears even without an FVC trial; every value
		// below needs one.
		if (!_hasAtLeastOneFvcTrial)
		{
			return;
		}
		// A variability of -1.0 yields a null Decimals. Otherwise the absolute and percentage
		// values travel together, so 0.12 and 3.5 become Decimals(Fev1, 0.12m, 3.5m).
		Fev1 = ((spirometryDetails.VariabilityFev1 != -1.0) ? new Decimals(DecimalToTextType.Fev1, decimal.Parse(spirometryDetails.VariabilityFev1.ToString()), decimal.Parse(spirometryDetails.VariabilityFev1Perc.ToString())) : null);
		Fvc = ((spirometryDetails.VariabilityFvc != -1.0) ? new Decimals(DecimalToTextType.Fvc, decimal.Parse(spirometryDetails.VariabilityFvc.ToString()), decimal.Parse(spirometryDetails.VariabilityFvcPerc.ToString())) : null);
		bool isPre = base.Model.IsPre(TrialTypeCode.FVC);
		bool isPost = base.Model.IsPost(TrialTypeCode.FVC);
		// Each z-score is null when its parameter is missing. SingleOrDefault throws if two
		// entries share the same code.
		if (isPre && spirometryDetails.BestAndPredictedValues != null)
		{
			ZScoreFVCPre = spirometryDetails.BestAndPredictedValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FVC)?.zScoreValue;
			ZScoreFEV1Pre = spirometryDetails.BestAndPredictedValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FEV1)?.zScoreValue;
			ZScoreFEV1FVCPre = spirometryDetails.BestAndPredictedValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FEV1FVC)?.zScoreValue;
		}
		if (isPost && spirometryDetails.BestPostValues != null)
		{
			ZScoreFVCPost = spirometryDetails.BestPostValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FVC)?.zScoreValue;
			ZScoreFEV1Post = spirometryDetails.BestPostValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FEV1)?.zScoreValue;
			ZScoreFEV1FVCPost = spirometryDetails.BestPostValues.SingleOrDefault((ParameterSpiro x) => x.Code == ParameterCode.FEV1FVC)?.zScoreValue;
		}
		// Versions other than ATS_2021 give "pre / post", for example "X / -" when there are no
		// post results. ATS_2021 gives four parts, in the order FVC pre, FEV1 pre, FVC post, FEV1
		// post.
		if (spirometryDetails.QualityControlGradeVersion != QualityControlGradeVersion.ATS_2021)
		{
			QualityGrade = ((spirometryDetails.ATS2005QualityControlGradePRE != 0 && isPre) ? spirometryDetails.ATS2005QualityControlGradePRE.ToCustomString() : "-");
			QualityGrade += " / ";
			QualityGrade += ((spirometryDetails.ATS2005QualityControlGradePOST != 0 && isPost) ? spirometryDetails.ATS2005QualityControlGradePOST.ToCustomString() : "-");
		}
		else
		{
			string fvcPreGrade = GetGrade(spirometryDetails.FvcQualityControlGrade, !isPre);
			string fev1PreGrade = GetGrade(spirometryDetails.Fev1QualityControlGrade, !isPre);
			string fvcPostGrade = GetGrade(spirometryDetails.FvcQualityControlGradePOST, !isPost);
			string fev1PostGrade = GetGrade(spirometryDetails.Fev1QualityControlGradePOST, !isPost);
			QualityGrade = $"{fvcPreGrade} / {fev1PreGrade} / {fvcPostGrade} / {fev1PostGrade}";
		}
		// Empty when there are no post results.
		BronchoDilationResult = (isPost ? spirometryDetails.BronchoDilatationAnalysis.ToCustomString() : string.Empty);
	}

	/// <summary>
	/// Handles only NotesChanged: the current Notes text is saved as the session's medical report
	/// through a unit of work that is disposed after the call. Without a session, nothing is saved.
	/// </summary>
	public override async void OnEventChanged(DesertEvent appEvent, object parameter)
	{
		base.OnEventChanged(appEvent, parameter);
		if (appEvent != DesertEvent.NotesChanged)
		{
			return;
		}
		int? sessionId = base.Model?.Id;
		if (sessionId.HasValue)
		{
			using ISessionUnitOfWork sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
			sessionUnitOfWork.UpdateMedicalReport(base.Model.Id, Notes);
		}
	}

	/// <summary>
	/// Opens the quality-grade control for the same session as a centered popup.
	/// </summary>
	private void ViewQualityGrade()
	{
		PopupUtility.PushPopup(new QualityGradeUserControl(base.Model), PopupType.CENTER_WINDOW);
	}
}
