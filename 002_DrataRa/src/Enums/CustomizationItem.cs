namespace DrataRa.Enums
{
	/// <summary>
    /// Allows the user to activate or deactivate these functionalities from settings
	/// </summary>
	public enum CustomizationItem
	{
        /* Home, patients, bookmark icons and test chronology */
        /* Patients, add/edit, secondary information section */
        /* Patients, add/edit, smoker packet years field */
        /* Patients, add/edit, symptoms field */
        /* Bronco challenge button */
        /* Test results, FVC only toggle button */
        /* Top menu bar, calibration button */
        /* Top menu bar, device button */
        /* Hamburger menu, interoperability */
        /* Hamburger menu, switch net/local version */
        /* Hamburger menu, backup data */
        /* Hamburger menu, restore data */
        /* Hamburger menu, import data */
        /* Hamburger menu, export data */
        /* Hamburger menu, help */
        /* Hamburger menu, feedback */
        /* Hamburger menu, recover patient */
        /* Hamburger menu, check updates */
        /* Hamburgee menu, About */
        /* Hamburger menu, Mir Spiro assistance */
        /* Hamburger menu, Second Opinion, ArtiQ, license and artiq questionnary, if these are unchecked, is removed */
        HomePatientsTestChronology, 
        PatientsAddEditSecondaryInformation,
        PatientsAddEditSmokerPacketYears,
        PatientsAddEditSymptoms,
        BronchoChallengeButton,
        ResultsFvcOnlyCalculated,
		MenuCalibration,
        MenuDevice, 
        HamburgerInteroperability,
        HamburgerSwitchNetLocalVersion,
        HamburgerBackupData,
        HamburgerRestoreData,
        HamburgerImportData,
        HamburgerExportData,
        HamburgerHelp,
        HamburgerFeedback,
        HamburgerRecoveryPatientsSessions,
        HamburgerCheckUpdates,
        HamburgerAbout,
        HamburgerMirAssistance,
        HamburgerHasSecondOpinion,
        HamburgerArtiq,
        /* In Settings */
        SettingsGeneralUnit,
        SettingsGeneralDefaultActions,
        SettingsGeneralAutomaticUpdates,
        SettingsPrintOptions,
        SettingsInterpretation,
        SettingsTestTurbine,
        SettingsTestIncentive,
        SettingsDefaultValues,
        SettingsUsers,
        SettingsCalibration,
        SettingsCalibrationTurbine,
        SettingsDeviceInfo,
        SettingsPrintPrintoutConfiguration,
        /* Right Menu in test page */
        RightMenuFvc,
        RightMenuMvv,
        RightMenuOxi,
        RightMenuSvc,

        // further values the code names
        HamburgerValneviaAssistance
    }
}
