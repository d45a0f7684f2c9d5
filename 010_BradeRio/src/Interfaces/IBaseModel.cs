/*
 * Shared model shape: an int Id, a Deleted flag, a creation date, and creator, last editor and
 * remover ids.
 */
#nullable disable
namespace BradeRio.Interfaces;
using System;

public interface IBaseModel 
{
    public int Id { get; set; }

    public Boolean Deleted { get; set; }
    public DateTime CreationDate { get; set; }
    public int LastEditorId { get; set; }
    public int CreatorId { get; set; }
    public int RemoverId { get; set; }
}
