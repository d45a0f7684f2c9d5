/*
 * Base for the persisted entities. It holds the key, a soft-delete flag and audit ids. The
 * constructor sets CreationDate to local time and copies the static CreatorUserId, so that value
 * must be set before entities are created.
 */
using System;
using BradeRio.Interfaces;

namespace BradeRio
{
    [Serializable]
    public abstract class BaseModel : IBaseModel
    {
        public BaseModel()
        {
            CreationDate = DateTime.Now;
            CreatorId = CreatorUserId;
        }

        public int Id { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreationDate { get; set; }
        public int LastEditorId { get; set; }
        public int CreatorId { get; set; }
        public int RemoverId { get; set; }

        public static int CreatorUserId { get; set; } 
    }
}
