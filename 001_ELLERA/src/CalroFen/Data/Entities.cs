/*
 * Entity Framework Core mappings of a SQL Server patient database's tables. Each property maps to
 * a column of the same name, except TITLE1. Only PATIENT and TITLE are linked by a navigation. The
 * other int id columns (DOCUMENTID, DOCUMENTPAGEID, INTERNALID) declare no relationship, so EF
 * joins nothing across them and queries must match them by hand. TOBACCO and DOCUMENTSTORE have no
 * key, so they can be read but not saved.
 */
namespace CalroFen.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Microsoft.EntityFrameworkCore;

    [Table("PATIENTS")]
    public class PATIENT
    {
        /// <summary>
        /// DatabaseGeneratedOption.None makes EF send INTERNALID on insert instead of reading it
        /// back from the database. A new PATIENT therefore needs its id set before saving; left
        /// unset, it is inserted as 0.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int INTERNALID { get; set; }
        public string FIRSTNAME { get; set; }
        public string MIDDLENAME { get; set; }
        public string SURNAME { get; set; }
        /// <summary>
        /// Nullable, so a patient can have no title; TITLE then loads as null.
        /// </summary>
        public int? TITLECODE { get; set; }
        /// <summary>
        /// Ties the TITLE navigation to TITLECODE, whose value is matched against TITLE.TITLECODE,
        /// the key of the TITLES table.
        /// </summary>
        [ForeignKey(nameof(TITLECODE))]
        public TITLE TITLE { get; set; }
        public string ADDRESS1 { get; set; }
        public string CITY { get; set; }
        public string POSTCODE { get; set; }
        public string HOMEPHONE { get; set; }
        public string WORKPHONE { get; set; }
        public string MOBILEPHONE { get; set; }
        /// <summary>
        /// Nullable, so a missing birth date reads as null rather than a default date.
        /// </summary>
        public DateTime? DOB { get; set; }
        public int SEXCODE { get; set; }
        public int ETHNICCODE { get; set; }
    }

    [Table("TITLES")]
    public class TITLE
    {
        /// <summary>
        /// As with PATIENT.INTERNALID, codes are supplied by the caller, not generated by the
        /// database.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int TITLECODE { get; set; }
        /// <summary>
        /// Mapped to the column TITLE under another name, because a C# member may not share the
        /// name of the type that declares it.
        /// </summary>
        [Column("TITLE")]
        public string TITLE1 { get; set; }
    }

    [Table("OBSERVATIONS")]
    public class OBSERVATION
    {
        /// <summary>
        /// A single int key with no DatabaseGenerated option is, by EF Core convention on SQL
        /// Server, generated on add. RECORDID is left 0 when inserting and is filled in from the
        /// database after SaveChanges.
        /// </summary>
        [Key]
        public int RECORDID { get; set; }
        public int RECORDSTATUS { get; set; }
        public int INTERNALID { get; set; }
        public int USERID { get; set; }
        public DateTime? OBSDATE { get; set; }
        public int OBSTIME { get; set; }
        public string DATANAME { get; set; }
        public int DATACODE { get; set; }
        public string DATAVALUE { get; set; }
        public int MODIFIER { get; set; }
        public DateTime? CREATED { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime? UPDATED { get; set; }
        public int UPDATEDBY { get; set; }
    }

    [Table("PARAMETERS")]
    public class PARAMETER
    {
        /// <summary>
        /// Generated on add by the same convention as OBSERVATION.RECORDID.
        /// </summary>
        [Key]
        public int RECORDID { get; set; }
        public int RECORDSTATUS { get; set; }
        public int INTERNALID { get; set; }
        public int USERID { get; set; }
        public DateTime? DATADATE { get; set; }
        public int DATATIME { get; set; }
        public string DATANAME { get; set; }
        public int DATACODE { get; set; }
        public string DATAVALUE { get; set; }
        public DateTime? CREATED { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime? UPDATED { get; set; }
        public int UPDATEDBY { get; set; }
    }

    /// <summary>
    /// Keyless: EF Core can query these rows but does not track them, so they cannot be inserted,
    /// updated or deleted through SaveChanges.
    /// </summary>
    [Table("TOBACCO"), Keyless]
    public class TOBACCO
    {
        public int INTERNALID { get; set; }
        public int SMOKINGCODE { get; set; }
    }

    /// <summary>
    /// Keyless like TOBACCO, so it is read-only through EF.
    /// </summary>
    [Table("DOCUMENTSTORE"), Keyless]
    public class DOCUMENTSTORE
    {
        public int CURRENTSTORE { get; set; }
    }

    [Table("CORRESPONDENCEIN")]
    public class CORRESPONDENCEIN
    {
        [Key]
        public int DOCUMENTID { get; set; }
        public int RECORDSTATUS { get; set; }
        public int STORED { get; set; }
        public int ORIGIN { get; set; }
        public int INTERNALID { get; set; }
        public int USERID { get; set; }
        public DateTime? CORRESPONDENCEDATE { get; set; }
        public int CONTACTID { get; set; }
        public string CONTACTNAME { get; set; }
        public string CATEGORY { get; set; }
        public string SUBJECT { get; set; }
        public string DETAIL { get; set; }
        public int CONFIDENTIALFLAG { get; set; }
        public string USERREFERENCE { get; set; }
        public int CHECKEDBY { get; set; }
        public int NOTATION { get; set; }
        public int ACTION { get; set; }
        public string COMMENT { get; set; }
        public DateTime? CREATED { get; set; }
        public int ACTIONED { get; set; }
        public int CLINICALIMAGE { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime? UPDATED { get; set; }
        public int UPDATEDBY { get; set; }
    }

    [Table("DOCUMENTPAGES")]
    public class DOCUMENTPAGE
    {
        [Key]
        public int DOCUMENTPAGEID { get; set; }
        /// <summary>
        /// A plain int with no navigation or foreign key, so EF neither checks it nor loads the
        /// matching CORRESPONDENCEIN.
        /// </summary>
        public int DOCUMENTID { get; set; }
        public int PAGENUMBER { get; set; }
        public string PAGESETTINGS { get; set; }
        public DateTime? CREATED { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime? UPDATED { get; set; }
        public int UPDATEDBY { get; set; }
    }

    [Table("DOCUMENTS")]
    public class DOCUMENT
    {
        [Key]
        public int RECORDID { get; set; }
        /// <summary>
        /// A plain int, like DOCUMENTPAGE.DOCUMENTID; nothing in the model ties it to a
        /// DOCUMENTPAGE row.
        /// </summary>
        public int DOCUMENTPAGEID { get; set; }
        public string DOCTYPE { get; set; }
        public int LOCATION { get; set; }
        public string FILENAME { get; set; }
        public int COMPRESSION { get; set; }
        /// <summary>
        /// Mapped as a plain byte array, so querying DOCUMENT entities loads every row's full
        /// content into memory unless the query projects it away.
        /// </summary>
        public byte[] CONTENT { get; set; }
        public DateTime? CREATED { get; set; }
        public int CREATEDBY { get; set; }
        public DateTime? UPDATED { get; set; }
        public int UPDATEDBY { get; set; }
    }
}
