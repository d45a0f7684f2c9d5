/*
 * Links one patient to one element of type T, through a paired id and object property for each.
 */
namespace BradeRio.Interfaces;

public interface IPatientElement<T> : IBaseModel
{
    int PatientId { get; set; }
    public Patient Patient { get; set; }
    int ElementId { get; set; }
    public T Element { get; set; }
}
