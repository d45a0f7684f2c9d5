/*
 * Post-trial kind; NA = 255 lies outside the 0–1 range of the other two members.
 */
namespace BradeRio;

public enum PostTrialCode
{
    PostBronchodilator = 0,
    PostBronchorestrictor = 1,
    NA = 255,
}
