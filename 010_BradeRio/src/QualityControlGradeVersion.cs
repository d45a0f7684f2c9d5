/*
 * Grading rule versions with implicit values 0–3, so reordering the members renumbers them.
 */
namespace BradeRio;

    public enum QualityControlGradeVersion
    {
        ATS_ERS_2005,
        ATS_2017,
        ATS_2019,
        ATS_2021
    }
