/*
 * Data model for a numbered step with a text description.
 */
using System;

namespace BradeRio;

[Serializable]
public class PostStep : BaseModel
{
    public PostStep()
    {
    }

    public int StepNumber { get; set; }

    public String Description { get; set; }
}
