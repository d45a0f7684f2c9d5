namespace DrataRa.Enums;

//This enum defines the patient details UI elements that can be obscured or not
public enum PatientDetailsUIElement
{
	CODE,
	LAST_NAME,
	FIRST_NAME,
	DATE_OF_BIRTH,
	GENDER,
	ETHNICITY,
	HEIGHT_CM,
	HEIGHT_FEET,
	HEIGHT_INCHES,
	WEIGHT
}
