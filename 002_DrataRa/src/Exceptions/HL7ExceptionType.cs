namespace DrataRa.Exceptions;

public enum HL7ExceptionType
{
    /* this should be at the beginning since conceptually it is a file requirement */
    MISSING_PID_LINE, /* necessary to obtain all the patient information */

    INVALID_PID_LINE_STRUCTURE,
    INVALID_PATIENT_ID,
    INVALID_BIRTH_DATE,
    INVALID_NAME_AND_SURNAME, /* at least first name should be provided */
    INVALID_GENDER_CODE,
    INVALID_ETHNIC_CODE,

    
    /* these exceptions are not relevant for the current version: they should be non blocking exceptions for the current structure */
    INVALID_HEIGHT_OR_WEIGHT /* this is actually critical since they are used to predicted post-bronchodilator values */
}
