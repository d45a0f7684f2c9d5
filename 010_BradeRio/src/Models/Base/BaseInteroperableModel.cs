/*
 * Abstract serializable base that adds an interoperability id and an optional sharing date to
 * BaseModel.
 */
using System;

namespace BradeRio.Models.Base
{
    [Serializable]
    public abstract class BaseInteroperableModel: BaseModel
    {
        protected BaseInteroperableModel()
        {
        }

        public string InteroperabilityId { get; set; }
        public DateTime? SharingDate { get; set; }
    }
}
