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
}
