/*
 * Records, for one trial, whether and when it was imported, plus a home-care flag.
 */
using System;
using BradeRio.Models.Base;

namespace BradeRio.JoinTables
{
	public class ImportInfo : BaseModel
	{
		public Trial Trial { get; set; }
		public bool ImportedTrial { get; set; }
		public DateTime? ImportDate { get; set; }
		public bool HomeCare { get; set; }
	}
}
