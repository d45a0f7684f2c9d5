/*
 * Holds a titled notification of a given type, which can point at another object by id and
 * LinkedObjectType.
 */
using SyviVia.Enums;
using BradeRio;

namespace SyviVia.AdditionalModels
{
    public class Notification : BaseModel
    {
        public Notification(string title, string description, NotificationType notificationType)
        {
            Title = title;
            Description = description;
            NotificationType = notificationType;
        }

        /// <summary>
        /// Runs the three-argument constructor first and then sets the link. Without this overload,
        /// LinkedObjectId stays 0 and LinkedObjectType stays Unknown.
        /// </summary>
        public Notification(string title, string description, NotificationType notificationType, int linkedObjectId, LinkedObjectType linkedObjectType) : this(title, description, notificationType)
        {
            LinkedObjectId = linkedObjectId;
            LinkedObjectType = linkedObjectType;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public int LinkedObjectId { get; set; }
        public LinkedObjectType LinkedObjectType { get; set; }
        public NotificationType NotificationType { get; set; }
    }
}
