namespace DrataRa.Enums;

public enum DesertEvent : int
{
	MAIN_WINDOW_SIZE_CHANGED,
	MAIN_WINDOW_FULLSCREEN,
	MAIN_WINDOW_NORMAL,

	LOADING, // Notifica del tipo di "caricamento" in corso

	PATIENT_VIEW_SELECTED,
	NAME_ORDERING_CHANGED,
	CREATION_DATE_ORDERING_CHANGED,
	LAST_SESSION_ORDERING_CHANGED,

	TEST_VIEW_SELECTED,
	FILTERS_CHANGED,
	DELETE_PATIENT,
	RELOAD_LIST,
	RESET_PATIENT_AND_TEST_LIST, // Notifica per resettare le proprietà di tutte le ListElementViewModel
	CLEAR_SEARCH_FIELD,
	GLOBAL_SELECTED_SESSION_CHANGED,
	RETURN_TO_PATIENT_LIST_AFTER_IMPORT,
	UPDATE_PATIENT_DETAILS,
	UPDATE_SELECTED_PATIENT_LIST_ELEMENT, // Notifica per aggiornare il Patient Cognome Nome dell'elemento selezionato
	UPDATE_PATIENT_LIST_ELEMENT,          // Notifica per aggiornare il Patient Cognome Nome degli elementi non selezionati
	DELETE_SESSION_FROM_LIST, // Notifica per cancellare una determinata sessione dalla UI
	PATIENT_SELECTION_CHANGED,
	NEW_PATIENT_CREATED,
	PATIENT_MODIFIED,
	APPLY_BLUR, // Applica un effetto blur ad un componente
	REMOVE_BLUR, // Rimuove l'effetto blur da un componente

	CHANGED_CURRENT_SESSION_TO_SHOW,
	NOTES_CHANGED, // Notifica per indicare che le note sono state aggiornate
	CONDITIONS_CHANGED, // Notifica per indicare che le condizioni sono state aggiornate
	TEXTUAL_SEARCHING, // Notifica per lanciare la ricerca testuale
	SUGGESTIONS_SEARCHING, // Notifica per lanciare la ricerca dei suggerimenti (su tecnici e medici)

	POST_SELECTED,       // Notifica per indicare che l'utente ha selezionato una POST
	BRONCHOCHALL_SELECTED,       // Notifica per indicare che l'utente ha selezionato un BRONCHOCHALL
	PRE_SELECTION,       // Notifica per indicare che l'utente ha selezionato o deselezionato una PRE (può essere nessuna selezionata)
	PRE_SELECTED,        // Notifica per indicare che l'utente ha selezionato una PRE
	TEST_STATUS_CHANGED, // Notifica per indicare all'utente che un test è stato salvato o modificato

	TURBINE_CHANGED, // Messaggio per la conferma della rilevazione di una diversa turbina rispetto a quella inizialmente selezionata dall'utente
	DEVICE_DISCONNECTED,
	DEVICE_CONNECTED,
	NEW_DEVICE_CONNECTED,

	// Messaggi riguardanti la connessione BLE
	BLE_DEVICE_DISCOVERED,
	BLE_DISCOVERY_COMPLETED,
	BLE_STATE_CHANGED,
	BLE_CONNECTION_ERROR,

	//Messaggi riguardanti la connessione Classic BT
	CLASSIC_BT_DEVICE_DISCOVERED,
	CLASSIC_BT_DISCOVERY_COMPLETED,
	CLASSIC_BT_STATE_CHANGED,
	CLASSIC_BT_CONNECTION_ERROR,

	MANUAL_DOWNLOAD, // Notifica per il download del manuale (dalla Main view o da una Ended Session view)

	INCENTIVE_WINDOW_CHANGED, // Notifica l'aggiornamento dello stato della finestrella incentivante per l'utente

	OPEN_REALTIME_TEST_WINDOW,
	OPEN_RESULTS_WINDOW,

	TRIAL_SAVED, // Notifica che comunica che c'è una nuova manovra spirometrica salvata a database TRIAL
	ADD_WHITE_COLS_SPIRO_TABLE,
	RELOAD_TABLE,

	TOGGLE_TRIAL_ENABLEMENT,
	TRIAL_ENABLEMENT_STATE_CHANGED,

	SET_TRIAL_AS_BEST,
	DELETE_TRIAL,
	TRIAL_DELETED,       // Notifica per comunicare alla SpirometryPage che una trial è stata cancellata e deve per forza chiudere l'eventuale form per l'editing
	GET_TRIAL_RAW_DATA,  // Notifica per ottenere i dati raw della trial selezionata
	RELOAD_CHARTS,       // Notifica per forzare il ricaricamento i dati non-raw dei charts

	CUSTOMIZE_SPIRO_PARAMETER_BUTTONS_MOVE,
	CUSTOMIZE_SPIRO_PARAMETER_DND_MOVE,

	BRONCHODILATOR_SELECTED, // Notifica per comunicare la selezione del Broncho dialtor desiderato

	BC_AGENT_SELECTED,   // Notifica per comunicare la selezione del Broncho Agent desiderato
	BC_DOSAGE_SELECTED,  // Notifica per comunicare la selezione della Broncho Dosage desiderata

	INTERPRETATION_RECALCULATED,

	PRINT_STREAM_CREATED,

	RESET_MAIN_LIST_SCROLLVIEWER_POSITION,
	DELETE_SESSION, // Notifica inviata a partire da spirometry page, usata per pilotare il messaggio ad hoc e la cancellazione di tutta la sessione relativa
	DEVICE_LIST_FORCE_GOTO_TOP,

	//MainContent loading
	MAIN_CONTENT_LOADING,
	SETTINGS_CONTENT_LOADING,
	SETTINGS_CONENT_CHANGED_FROM_OUTSIDE_SETTINGS,
	CHANGE_MAIN_CONTENT,
	MENU_ENABLING_STATE,

	IS_CALIBRATION_IN_PROGRESS_CHANGED,

	IS_CALIBRATION_BTPS_CHANGED,

	IS_RFID_DATA_CHANGED,

	KEYBOARD_KEY_PRESSED, // Notifica per comunicare che c'è stata una pressione su una lettera della tastiera sul ListElementViewModel selezionato la sessione

	PRINT_BUTTON_ENABLEMENT, // Notifica per comunicare l'abilitazione o meno del pulsante di stampa all'interno della finestra dei risultati

	OPEN_PRINT_PREVIEW, // Notifica per comunicare che l'utente ha cliccato sul bottone di apertura anteprima di stampa

	VIEW_ALL_PATIENT_TEST_SELECTED,

	NEW_SETUP_FILE_ALREADY_DOWNLOADED, // Notifica per avvisare sulla non disponibilità di un nuovo aggiornamento
	SETUP_FILE_DOWNLOADING_FAILED, // Notifica per avvisare sulla non disponibilità di un nuovo aggiornamento
	NEW_SETUP_FROM_WEB_READY, // Notifica per avvisare sulla disponibilità di un nuovo aggiornamento
	NO_DISK_SPACE_TO_DOWNLOAD_UPDATES, // Notifica per avvisare sulla non disponibilità di uno spazio sufficiente su disco per scaricare la nuova versione

	APP_CONFIGURATION_CHANGED, // Comunica l'aggiornamento dei parametri di informazione, accesso e fruizione dell'App

	MAIN_CONTENT_CHANGED, // Comunica che il contnuto principale dell'App è stata cambiata (Spirometria, impostazioni o work suite)

	MIRSPIRO_VERSION_CHANGED, // Comunica che la versione del MIRSPIRO è variata

	FVC_CRONOLOGY_OPEN, // Comunica l'apertura della vista dedicata alla FVC

	RESET_DATABASE_CHANGE_TRACKER, //Notifica per comunicare che le modifiche effettuate e registrate fin'ora possono essere resettate / cancellate

	NOTIFICATION_CENTER_CHANGE_VISIBILITY, // Notifica per comunicare al LoadingUC di cambiare visibilità
	NOTIFICATION_CENTER_VISIBILITY_CHANGED,
	NOTIFICATION_CENTER_REMOVE_NOTIFICATION,
	NOTIFICATION_CENTER_NEW_NOTIFICATION,
	NOTIFICATION_CENTER_UPDATE_ARRIVAL_TIME,

	SENT_SECOND_OPINION, // Notifica per comunicare al NotificationCenter di controllare nel database lo stato di tutte le seconde opinioni precedentemente inviate potenzialmente non ultimate
	SENT_OMNIDOC_REQUEST,

	DONT_REMOVE_THE_SPINNER, // Notifica per comunicare al ssMainContent di non rimuovere lo spinner in caso di necessità

	FIRMWARE_PASSWORD_INSERTED, // Notifica per comunicare che l'utente ha inserito una password firmware per FVC al massimo flusso (1000 L/min)

	HL7_PASSWORD_TO_SET, // Notifica per comunicare all'HL7ExportUC la password che l'utente ha inserito nel form
	DDS_PASSWORD_TO_SET, // Notifica per comunicare al DDSExportUC la password che l'utente ha inserito nel form

	KEY_DOWN_ON_PATIENT_SEARCH_LIST, // Notifica la pressione di un tasto direzionale sulla ListBox dei risultati della ricerca. Si utilizza questa strada per permettere void la virtualizzazione e consentire un utilizzo smooth anche con il tastino della rotella

	RECOVERY_LIST_ELEMENT_SELECTION_STATE_CHANGED,

	STEP1_FEV1_FALL, //Notifica la caduta a zero del flusso FEV1 durante l'esecuzione di una manovra in modalità Step1 Classic

	NEW_MANUAL_AVAILABLE_FOR_DOWNLOAD, //Informa riguardo la disponibilità di un nuovo manuale
	NEW_FIRMWARE_AVAILABLE_FOR_DOWNLOAD, //Informa riguardo la disponibilità di un nuovo firmware

	SPIROMETRY_TURBINE_INFO_RELOAD, //Informa la spirometria di un eventuale cambio di turbina da parte dell utente

	ADD_PATIENTS_TO_WORKLIST,
	ADD_PATIENTS_TO_WORKLIST_FROM_MANAGER,
	PATIENT_ADDED_TO_WORKLIST_FROM_HOME,
	UPDATE_PATIENT_INFO_IN_SPIROMETRY,

	PATIENT_SEARCH_BY_DATE_CHANGED,
	USER_CHANGED,

	MIRSPIRONET_LICENSE_UPDATED,

	SESSION_INTERRUPTED_FOR_PATIENT_SAFETY, //Notifica per comunicare all'Oximetry Controller di deselezionare automaticamente la sessione corrente in quanto si è collegato un misuratore di spirometria

	CALIBRATION_CHANGE_PHASE, //Notifica per comunicare all'Oximetry Controller il cambio di fase della calibrazione dello sfigmo (es: dalla fase 1 alla fase 2)

	OXI_CUSTOM_PHASE_MODIFIED, //Notifica per comunicare all'Oximetry Controller che l'utente ha modificato una fase di misurazione custom, sarà compito del controller comparare le modifiche apportate prima di salvarle

	CONTINUE_SENDING_ARTIQ_SESSION, //Notifica per comunicare all'onboard manager di continuare l'invio di sessioni artIQ alle sessioni bloccate

	// further events the screens and services raise
	ADD_SESSION_SHOW_TURBINE_COMPATIBILITY,
	APPLICATION_KEYDOWN,
	APP_CLOSING,
	ActivateProVersion,
	ActiveClinicalTrial,
	AddPatientFromPatients,
	AllDevicesDiscovered,
	AllTestsOpen,
	AppearanceBannerChanged,
	ApplicationKeyDownSpaceBar,
	ApplyGlobalPatient,
	Archive,
	ArtiQConsentPopupAccepted,
	ArtiQHasToSendARequest,
	BACK_BUTTON_CLICK,
	BEST_CHANGED,
	BLE_BOARD_CONNECTED,
	BLE_BOARD_CONNECTION_ERROR,
	BLE_BOARD_DISCONNECTED,
	BLE_BOARD_SELECTED,
	BLE_INIT_ERROR,
	BLE_INIT_OK,
	BT_ADAPTER_SEARCH_COMPLETE,
	BT_BOARD_CONNECTION_ERROR,
	BT_DEVICE_DISCOVER_COMPLETE,
	BT_DEVICE_SELECTED,
	BestStarCheckBoxStateChanged,
	BluetoothStateOnOff,
	BtpsReceived,
	ButtonPressed,
	CALIBRATION_BACKGROUND_IMAGE,
	CALIBRATION_COMPLETED,
	CALIBRATION_FLOW_ACTIVITY_RESULT,
	CHANGED_MAIN_MENU,
	CHANGE_VIEW,
	CHECK_NOTIFICATIONS,
	CLOSE_POPUP,
	CTRL_SHIFT_X_PRESSED,
	CUSTOM_FILE_OBJECT_CHANGED,
	CU_TESTER_BTPS_RESULT,
	CalibrationBtpsChanged,
	CalibrationDeviceChanged,
	CalibrationInProcess,
	CancelImportArchive,
	ChangeSelectedPatient,
	ChangeSpiroSessionToBroncoChall,
	ChangeSpiroSessionToPost,
	ChangeSpiroSessionToPre,
	ChartDataUpdate,
	ChartDataUpdateStateChanged,
	CheckIncentiveVisibility,
	Clear,
	ClearModifyTextbox,
	ClearPatientList,
	ClearSearchTextField,
	CloseGenericPopup,
	CloseNotificationCenter,
	CloseRespiratoryTest,
	ComboboxLocalizationRefresh,
	ComponentStatusChanged,
	ConfigToolPrinterChanged,
	ConfigToolVisibilitymChanged,
	CreateNewTriageOrder,
	CustomPhaseChanged,
	DATE_FILTER_CHANGED,
	DDSUrlSend,
	DEVICE_LOCKED,
	Delete,
	DocumentIdOrderEvent,
	ENABLE_NEXT_PATIENT_BUTTON,
	ESCAPE_KEY_PRESSED,
	EditPatientFromPatients,
	EsiSessionEnd,
	ExecutionDateOrderEvent,
	FILTERS_CLICKED,
	Filter,
	FilterApplied,
	FilterByDate,
	FinishedTrial,
	FocusDetails,
	FocusIn,
	ForceUpdatePatientList,
	GO_TO_MENU_ITEM,
	HELP_COMMAND,
	HelpRequested,
	HostSizeChanged,
	INTERPRETATION_TRIAL_SELECTION_CHANGED,
	IS_NEW_MEASUREMENT_SELECTED,
	IS_SPIROMETRY_PRINT_AVAILABLE,
	IgnoreLastEventForDisconnectedDevicePopupClosing,
	InactiveClinicalTrial,
	IncentiveWindowOpened,
	InteroperabilityConnectionChanged,
	IsPopupVisibleChanged,
	IsSpirometryResultTableLoadingChanged,
	KEY_DOWN,
	KEY_PRESS,
	LEFT_MENU_ITEM_SELECTED,
	LOADING_STARTED,
	LOG_OUT_ENABLE,
	LanguageChanged,
	ListElementHasBeenSelected,
	ListItemDragAndDrop,
	LoadMainPatientTrials,
	LoadMorePatients,
	LoadPatientDetails,
	LoadPatientFromSession,
	LoadPatientListFromAdd,
	LoadPatientListFromModify,
	LoadPatientListFromModifyFailed,
	LoginSuccess,
	MAIN_MENU_CLICK_CONTENT,
	MENU_BUTTON_VALIDATE_CHANGED,
	MainEnabled,
	MasterShowLoadingControl,
	MeasurementUnitChanged,
	MedicalReport,
	ModifiedField,
	ModifyTestnardMainPanel,
	MoveParameterTo,
	NAVIGATE_TO_HISTORY,
	NAVIGATION_BUTTONS_CHANGED,
	NEW_MENU_ITEM_SELECTED,
	NEW_SOFTWARE_UPDATES,
	NOTIFICATION,
	NOTIFICATION_CENTER_LOST_FOCUS,
	NewArchiveAdded,
	NoFileDownloadCompleted,
	NotifyUserForAvailableUpdates,
	ON_KEY_DOWN,
	ON_PRINT_CLICKED,
	OPEN_ARCHIVE,
	OPEN_NOTIFICATIONS_POPUP,
	OPEN_TEST_LIST,
	ORDERING_BY_ASC,
	ORDERING_BY_DESC,
	OXIMETRY_SIGNAL_CHANGED,
	OmnidocHasToSendARequest,
	OmnidocSendSessionWebApiResponse,
	OnChangeTrialAcceptabilityEvent,
	OpenSpO2AvailabilityMenu,
	OxiPatientChanged,
	OxyMasterActive,
	PATIENT_CHANGED,
	PATIENT_HAS_BEEN_UPDATED,
	PATIENT_ID_CHANGED,
	PATIENT_SURNAME_CHANGED,
	PRINT_BUTTON_CLICK,
	PRINT_COMMAND,
	PasteOneItem,
	PatientDeletionOngoing,
	PatientInfoUpdated,
	PatientListChanged,
	PatientListManualPatientFilterChanged,
	PatientListSearchByClinicalTrial,
	PatientListSearchByCode,
	PatientListSearchByComment,
	PatientListSearchByGroup,
	PatientListSearchByNameOrSurname,
	PatientSaved,
	PatientSelected,
	PatientsAppReload,
	PdfPreview,
	PopupClosing,
	PreviewKeyDown,
	PrintEnabled,
	PrintSelectedPatient,
	PrintSettingsOpened,
	REALTIME_EXAM_MOVEMENT_STARTED,
	REALTIME_LOADING_STARTED,
	REFRESH_WORKLIST_PATIENTS,
	REPORT_SESSIONS_UPDATE,
	RESET_FVC_USER_CONTROL,
	RESET_LINEAR_GRAPH,
	RESET_SEARCH_BOX,
	RESET_SPIROMETRY_USER_CONTROL,
	RESULT_HAS_BEEN_REMOVED,
	RFIDConfigModified,
	RFID_SENSOR_TEST_INCREMENTED,
	RefreshOximetryChartAfterRemoval,
	RefreshPatientAndSessionsInformation,
	RefreshPatientList,
	RefreshView,
	RefrshPatientData,
	RelatedSessionsRefresh,
	ReleaseVersionUpdated,
	ReloadResults,
	RemoveUpdatePopUp,
	ReportSaved,
	RequestCalculateAms,
	ResponsiveDropDownSuggestionListChanged,
	ResultBestTestChanged,
	ResultStatusChanged,
	ResultTrialsChanged,
	ResultsSpirometryLoaded,
	ResultsTableRefreshed,
	ResultsTableTrialAdded,
	ResultsTableUpdated,
	ResultsTableUpdatedFinished,
	RevertButtonsChanges,
	SELECTED_BC_AGENT_DOSE_HAS_BEEN_UPDATED,
	SELECTED_PATIENT_CHANGED,
	SELECTED_POST_STEP_CHANGED,
	SELECT_MENU_ITEM,
	SELECT_PATIENT_DETAILS,
	SESSION_DATA_COMPLETED,
	SESSION_MANAGEMENT_NEW_SESSIONSPIRO_BUTTON,
	SESSION_MANAGEMENT_OPEN_SESSIONSPIRO_BUTTON,
	SESSION_MANAGEMENT_SHOW_BRONCOCHALL_SESSION,
	SET_BRONCO_CHALLENGE,
	SET_POST_BD,
	SET_PRE_BD,
	SHOW_ARCHIVE,
	SHOW_BREATHING_QUALITY_CONTROL,
	SHOW_LOADING_INDICATOR,
	SHOW_MAIN_PATIENT_INFO_VIEW,
	SHOW_NAVBAR,
	SHOW_RAW_DATA,
	SOFTWARE_UPDATES_DOWNLOADED,
	SOInterpretationSaved,
	SORTING_CHANGED,
	SPIRAL_SIGNAL_CHANGED,
	SPIROMETRY_DATA_TRANSFORM_CHANGED,
	SPIROMETRY_TRIAL_HAS_BEEN_UPDATED,
	START_PERFORM_CALIBRATION,
	SUGGESTED_PATIENT_CLICK,
	SaveGlobalTest,
	ScrollTopNotificationCenter,
	Search,
	SecondOpinionError,
	SecondOpinionSending,
	SecondOpinionSent,
	SelectActivePatient,
	SelectedDeviceInfoChanged,
	SelectedSessionChanged,
	SessionAssignToAnotherPatient,
	SessionChanged,
	SessionDisableStatusChanged,
	SessionsUpdateFromExperimental,
	SetInteroperabilityPassword,
	ShowFullTestList,
	ShowPatientList,
	SnackBarMessage,
	Spi_FET_PlateauReached,
	SpirometryProcessStarted,
	SpirometryResultsRefreshed,
	StartNewTest,
	StartTheSpiro,
	SubscribeToDeviceCallbackCalibration2,
	TAKE_SCREENSHOT,
	TESTSESSION_DOWNLOAD_COMPLETED,
	TESTSESSION_DOWNLOAD_STARTED,
	TESTSESSION_OPENED,
	TEST_CONDITION_CHANGED,
	TEST_DOWNLOADED,
	TEST_IN_EXECUTION_CHANGED,
	TEST_IN_PROGRESS,
	TRIAL_CHANGED,
	TRIAL_LAST_STATUS_CHANGE,
	TRIAL_LIST_HAS_BEEN_UPDATED,
	TRIAL_MANIPULATION_OK,
	TRIAL_SELECTION_CHANGED,
	TRIAL_SPEECH_CHANGED,
	TableColumnWidthRecalculated,
	TableWidthChanged,
	TechnicianRoleChanged,
	TestDeleted,
	TestFinished,
	TestInStatusChanged,
	TestListSelectionChanged,
	TestListTrialApproved,
	TestNotInProcess,
	TestSelectionChanged,
	TrialManipulationFullSessionChartResize,
	TrialManipulationSaveOximetrySessionPerformed,
	TrialSelectionChanged,
	TrialsListManipulation,
	UPDATE_BTPS,
	UPDATE_WINDOW_TITLE,
	UnSubscribeToDeviceCallbackCalibration2,
	UnitChanged,
	UnloadContent,
	UpdateParentUserControl,
	UpdatePatientViewModel,
	UpdateSelectedDosageParam,
	UpdateSelectedPostStep,
	UpdateVersionDownloaded,
	UpdatesDownloadSucceded,
	UrlSend,
	VISUAL_TEST_CONDITION_CHANGED,
	ViewLoading,
	WaitForSaveProcess,
	WorkListPatientsAdded,
	WorklistAssignmentSelectionChanged,
	WorklistChanged,
	WorksheetPreparePrinterInterface,
	deviceConnect_ASYNC,
	deviceDisconnect_ASYNC,
	keyDown,
	RemoveFlowVolumeChartTransientTrace,

	// other names of the events above
	AddPatientsToWorkList = ADD_PATIENTS_TO_WORKLIST,
	AppConfigurationUpdated = APP_CONFIGURATION_CHANGED,
	AvailableNewFirmware = NEW_FIRMWARE_AVAILABLE_FOR_DOWNLOAD,
	AvailableNewManual = NEW_MANUAL_AVAILABLE_FOR_DOWNLOAD,
	BLE_DISCOVER_COMPLETE = BLE_DISCOVERY_COMPLETED,
	BleDeviceConnectionError = BLE_CONNECTION_ERROR,
	BleDeviceDiscovered = BLE_DEVICE_DISCOVERED,
	BluetoothDeviceConnectionError = CLASSIC_BT_CONNECTION_ERROR,
	CHANGED_NOTES = NOTES_CHANGED,
	CHANGE_MAIN_USER_CONTROL = CHANGE_MAIN_CONTENT,
	ChangedFilters = FILTERS_CHANGED,
	ClassicBtDeviceDiscovered = CLASSIC_BT_DEVICE_DISCOVERED,
	ClassicBtDeviceDiscoveringCompleted = CLASSIC_BT_DISCOVERY_COMPLETED,
	ConditionsChanged = CONDITIONS_CHANGED,
	ConnectedDevice = DEVICE_CONNECTED,
	DEVICE_DISCONNECTION = DEVICE_DISCONNECTED,
	DeletePatient = DELETE_PATIENT,
	DeleteTrialClicked = DELETE_TRIAL,
	DeviceConnected = DEVICE_CONNECTED,
	DeviceDisconnected = DEVICE_DISCONNECTED,
	EnableChanged = TRIAL_ENABLEMENT_STATE_CHANGED,
	FvcCronologyOpen = FVC_CRONOLOGY_OPEN,
	GetRawData = GET_TRIAL_RAW_DATA,
	KEY_PRESSED = KEYBOARD_KEY_PRESSED,
	KeyPressed = KEYBOARD_KEY_PRESSED,
	MeasureDevicesConnection = DEVICE_CONNECTED,
	MesureDevicesDisconnection = DEVICE_DISCONNECTED,
	NEW_FTP_FIRMWARE_AVAILABLE = NEW_FIRMWARE_AVAILABLE_FOR_DOWNLOAD,
	NEW_FTP_MANUAL_AVAILABLE = NEW_MANUAL_AVAILABLE_FOR_DOWNLOAD,
	NEW_NOTIFICATION_RECEIVED = NOTIFICATION_CENTER_NEW_NOTIFICATION,
	NOTIFICATION_CENTER_ON_OFF = NOTIFICATION_CENTER_CHANGE_VISIBILITY,
	NotEnoughMemorySpace = NO_DISK_SPACE_TO_DOWNLOAD_UPDATES,
	NotesChanged = NOTES_CHANGED,
	PATIENT_LIST_SELECTION_CHANGED = PATIENT_SELECTION_CHANGED,
	PRINT_AVAILABLE_CHANGED = PRINT_BUTTON_ENABLEMENT,
	PatientListSelectionChanged = PATIENT_SELECTION_CHANGED,
	PatientSelectionChanged = PATIENT_SELECTION_CHANGED,
	REMOVE_NOTIFICATION = NOTIFICATION_CENTER_REMOVE_NOTIFICATION,
	SELECTED_BC_AGENT_CHANGED = BC_AGENT_SELECTED,
	SOFTWARE_UPDATES_NOT_ENOUGH_SPACE = NO_DISK_SPACE_TO_DOWNLOAD_UPDATES,
	SOFTWARE_UPDATE_DOWNLOADING_ERROR = SETUP_FILE_DOWNLOADING_FAILED,
	SPIROMETRY_TEST_INTERRUPTED_FOR_PATIENT_SAFETY = SESSION_INTERRUPTED_FOR_PATIENT_SAFETY,
	STREAM_CREATED = PRINT_STREAM_CREATED,
	SelectedBcAgentChanged = BC_AGENT_SELECTED,
	SessionInterruptedForPatientSafety = SESSION_INTERRUPTED_FOR_PATIENT_SAFETY,
	SessionNoteChanged = NOTES_CHANGED,
	Session_ConditionsChanged = CONDITIONS_CHANGED,
	Session_NotesChanged = NOTES_CHANGED,
	ShowPrintPreview = OPEN_PRINT_PREVIEW,
	TRIAL_HAS_BEEN_REMOVED = TRIAL_DELETED,
	TrialDisableStatusChanged = TRIAL_ENABLEMENT_STATE_CHANGED,
	UpdatesDownloadFailed = SETUP_FILE_DOWNLOADING_FAILED
}
