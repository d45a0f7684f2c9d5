/*
 * Static helpers for temp files, message boxes, input checks, a password decoder, and database
 * reads and writes. ImportClinicalImage runs in a fixed order: validate the file, add a
 * correspondence row and then a page row in the patient database, then zip the file and store its
 * bytes as a document row in the separate documents database, keyed to that page. Each save opens
 * its own context and treats a generated id above zero as success, so an id of zero at any stage
 * skips the later stages. Save failures are rethrown as new exceptions whose message names the
 * failed step and appends the cause's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Ionic.Zip;
using System.Text;
using CalroFen.Data;
using ELLERA.Properties;

namespace ELLERA
{
    internal class Util
    {
        /// <summary>
        /// Every path handed out by AddTempFile, both the placeholder created by GetTempFileName
        /// and its renamed-extension twin, so DeleteAllTempFiles can remove both; static, so it
        /// lives for the whole process.
        /// </summary>
        private static readonly List<string> m_TempFiles = new List<string>();
        /// <summary>
        /// Appended to the messages shown by ValidateFile, ValidateInt and ValidateDecimal.
        /// </summary>
        internal static readonly string contactMsg = "Please contact your device manufacturer for support pertaining to this error.";

        /// <summary>
        /// GetTempFileName creates an empty .tmp file on disk; the returned path only swaps its
        /// extension and is not created here. Both are recorded so cleanup removes the empty .tmp
        /// as well as whatever the caller writes. Extension may be passed with or without a leading
        /// dot, since Path.ChangeExtension accepts both.
        /// </summary>
        internal static string AddTempFile(string Extension)
        {
            string TempFileName = Path.GetTempFileName();
            m_TempFiles.Add(TempFileName);
            string NewTempFile = Path.ChangeExtension(TempFileName, Extension);
            m_TempFiles.Add(NewTempFile);
            return NewTempFile;
        }

        /// <summary>
        /// Best-effort cleanup: each delete is wrapped on its own so a locked file does not stop
        /// the rest of the list from being processed.
        /// </summary>
        internal static void DeleteAllTempFiles()
        {
            foreach (string TempFile in m_TempFiles)
            {
                try
                {
                    File.Delete(TempFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// Joins the non-empty values with single spaces after trimming each, e.g. {" Mr", null,
        /// "Smith "} builds " Mr Smith" and returns "Mr Smith".
        /// </summary>
        internal static string ConcatStringWithSpaces(string[] StringValues)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string str in StringValues)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    builder.Append(" ");
                    builder.Append(str.Trim());
                }
            }
            // Removes the space added before the first value; an empty array or one with only null
            // or empty entries returns an empty string.
            return builder.ToString().Trim();
        }

        /// <summary>
        /// OK-only box titled with the shared resource caption, with the caller's choice of icon.
        /// </summary>
        internal static void ShowMsg(string Msg, MessageBoxIcon Icon)
        {
            MessageBox.Show(Msg, Resources.MsgCaption, MessageBoxButtons.OK, Icon);
        }

        /// <summary>
        /// Same caption as ShowMsg, always with the stop (Hand) icon.
        /// </summary>
        internal static void ShowValidationError(string Msg)
        {
            MessageBox.Show(Msg, Resources.MsgCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Reads the whole file in one ReadBytes call sized from the stream length, cast to int, so
        /// the file must fit in a single array; opened read-only.
        /// </summary>
        internal static byte[] ConvertFileToByteArray(string FileName)
        {
            byte[] fileData = new byte[0];

            using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader binaryReader = new BinaryReader(fs))
                {
                    fileData = binaryReader.ReadBytes((int)fs.Length);
                    binaryReader.Close();
                }
                fs.Close();
            }
            return fileData;
        }

        /// <summary>
        /// Returns true only when the final document row gets a record id. Returns false without
        /// touching any database when ValidateFile refuses the file (missing, over 20,000,000
        /// bytes, or over 5,000,000 and the user answers No). testType becomes the correspondence
        /// category and comment fills both DETAIL and COMMENT.
        /// </summary>
        internal static bool ImportClinicalImage(string file, int InternalId, int UserId, DateTime testDate, string testType, string comment, string subject)
        {
            bool ret = false;

            if (ValidateFile(file))
            {
                int pageId = 0;
                using (PatientEntities context = new PatientEntities())
                {
                    //GetNextCorresponsenceInStoreNumber
                    var documentStore = (from d in context.DOCUMENTSTOREs where d.CURRENTSTORE > 0 orderby d.CURRENTSTORE descending select d).FirstOrDefault();
                    // Takes the highest positive CURRENTSTORE as the store number, or 1 when no
                    // row has one; e.g. stores 2 and 5 give 5.
                    int currentStore = (documentStore == null) ? 1 : documentStore.CURRENTSTORE;

                    int documentId = 0;

                    // Save clinical image meta data to Correspondence In table
                    try
                    {
                        CORRESPONDENCEIN cin = new CORRESPONDENCEIN();
                        // DOCUMENTID starts at 0; the value read back after SaveChanges is what
                        // links the page row, and if it stays 0 the page and document steps are
                        // skipped.
                        cin.DOCUMENTID = 0;
                        cin.RECORDSTATUS = 1;
                        cin.STORED = currentStore;
                        cin.ORIGIN = 1;
                        cin.INTERNALID = InternalId;
                        cin.USERID = UserId;
                        cin.CORRESPONDENCEDATE = testDate;
                        cin.CONTACTID = 0;
                        cin.CONTACTNAME = string.Empty;
                        cin.CATEGORY = testType;
                        cin.SUBJECT = subject;
                        cin.DETAIL = comment;
                        cin.CONFIDENTIALFLAG = 0;
                        cin.USERREFERENCE = string.Empty;
                        cin.CHECKEDBY = 0;
                        cin.NOTATION = 0;
                        cin.ACTION = 0;
                        cin.COMMENT = comment;
                        // CREATED and UPDATED take the test date here, whereas the page and
                        // document rows below are stamped with DateTime.Now.
                        cin.CREATED = testDate;
                        cin.ACTIONED = 0;
                        cin.CLINICALIMAGE = 1;
                        cin.CREATEDBY = UserId;
                        cin.UPDATED = testDate;
                        cin.UPDATEDBY = UserId;
                        context.CORRESPONDENCEINs.Add(cin);
                        context.SaveChanges();
                        documentId = cin.DOCUMENTID;
                    }
                    catch (Exception eSavingCorrespondenceIn)
                    {
                        // Only the cause's message text is carried; the original exception is not
                        // attached as InnerException.
                        throw new Exception("Error saving clinical image to Correspondence In. " + eSavingCorrespondenceIn.Message);
                    }

                    // Save clinical image meta data to DoucmentPages table 
                    try
                    {
                        // With no correspondence id there is nothing to attach a page to, so
                        // pageId stays 0, no document is stored and the method returns false.
                        if (documentId > 0)
                        {
                            DOCUMENTPAGE dp = new DOCUMENTPAGE();
                            dp.DOCUMENTPAGEID = 0;
                            dp.DOCUMENTID = documentId;
                            // A single image is always stored as page 1 of its document.
                            dp.PAGENUMBER = 1;
                            dp.PAGESETTINGS = string.Empty;
                            dp.CREATED = DateTime.Now;
                            dp.CREATEDBY = UserId;
                            dp.UPDATED = DateTime.Now;
                            dp.UPDATEDBY = UserId;
                            context.DOCUMENTPAGES.Add(dp);
                            context.SaveChanges();

                            // pageId is the only link from the binary row, which lives in another
                            // database, back to this page.
                            pageId = dp.DOCUMENTPAGEID;
                        }
                    }
                    catch (Exception eSavingDocumentPages)
                    {
                        throw new Exception("Error saving clinical image to DoucmentPages. " + eSavingDocumentPages.Message);
                    }
                }

                try
                {
                    if (pageId > 0)
                    {
                        // GetTempFileName is used only to reserve a unique name: the empty .tmp it
                        // creates is deleted and the same name with .zip is used for the archive.
                        string tmpFileName = System.IO.Path.GetTempFileName();
                        string zipFileName = tmpFileName.Replace(".tmp", ".zip");
                        File.Delete(tmpFileName);
                        // The image is zipped before being read back as bytes; COMPRESSION = 1
                        // records that CONTENT holds the zip, not the raw file.
                        ZipFiles(file, zipFileName);

                        DOCUMENT d = new DOCUMENT();
                        d.RECORDID = 0;
                        d.DOCUMENTPAGEID = pageId;
                        // DOCTYPE is the source extension without its dot, e.g.
                        // "C:\scan\chest.jpg" gives "jpg".
                        d.DOCTYPE = System.IO.Path.GetExtension(file).TrimStart('.');
                        d.LOCATION = 1;
                        // FILENAME keeps the full source path, not the temporary zip name.
                        d.FILENAME = file;
                        d.COMPRESSION = 1;
                        // The bytes are read before the zip is deleted, since CONTENT needs them
                        // in memory.
                        d.CONTENT = ReadBinary(zipFileName);
                        File.Delete(zipFileName);
                        d.CREATED = DateTime.Now;
                        d.CREATEDBY = UserId;
                        d.UPDATED = DateTime.Now;
                        d.UPDATEDBY = UserId;

                        // Save clinical image binary to ELLERADocuments database
                        using (DocumentsEntities context = new DocumentsEntities())
                        {
                            // The correspondence and page rows were already saved through the
                            // other context, so a failure here leaves them in place without a
                            // document.
                            context.DOCUMENTS.Add(d);
                            context.SaveChanges();
                            // Success is judged by a generated record id above zero.
                            ret = d.RECORDID > 0;
                        }
                    }
                }
                catch (Exception eSavingELLERADocuments)
                {
                    throw new Exception("Error saving clinical image to ELLERADocuments database. " + eSavingELLERADocuments.Message);
                }
            }           
            return ret;
        }

        /// <summary>
        /// Checks existence and size and tells the user why when it refuses. Limits are in bytes:
        /// above 20,000,000 is refused outright, above 5,000,000 up to 20,000,000 needs a Yes, and
        /// 5,000,000 or less passes silently.
        /// </summary>
        internal static bool ValidateFile(string file)
        {
            bool ret = false;
            
            if (File.Exists(file))
            {
                FileInfo fi = new FileInfo(file);
                if (fi.Length > 20000000)
                    MessageBox.Show("The file is greater than 20MB in size!\n Files of this size can't be imported! \n" + contactMsg, "Import document", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else if (fi.Length > 5000000)
                {
                    // E.g. a 7,500,000-byte file reaches this prompt and is accepted only on Yes;
                    // any other answer leaves ret false.
                    if (MessageBox.Show("The file is greater than 5MB in size!\n Are you sure you wish to import it? \n" + contactMsg, "Import document", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        ret = true;
                }
                else
                    ret = true;
            }
            else
                MessageBox.Show("File '" + file + "' does not exist. \n" + contactMsg, "Import document", MessageBoxButtons.OK, MessageBoxIcon.Error);

            return ret;
        }

        /// <summary>
        /// Accepts a string of at most length characters that Convert.ToInt16 can parse, so the
        /// value must also lie within -32768 to 32767: ValidateInt("40000", 5) passes the length
        /// check but fails to parse. An empty string fails with a FormatException; value must not
        /// be null because Length is read first.
        /// </summary>
        internal static bool ValidateInt(string value, int length)
        {
            bool isValid = false;

            if (value.Length <= length)
            {
                try
                {
                    // The parsed number is discarded; only whether parsing throws matters.
                    int result = Convert.ToInt16(value);
                    isValid = true;
                }
                catch { }
            }
            // Every rejection, whether too long or unparsable, shows the same generic message.
            if (!isValid)
                MessageBox.Show("Invalid data! \n" + contactMsg, "Data entry", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                     
            return isValid;
        }

        /// <summary>
        /// Same pattern with Convert.ToDecimal, which parses using the current culture, so the
        /// decimal separator follows regional settings. length counts every character, sign and
        /// separator included: "120.5" has length 5.
        /// </summary>
        internal static bool ValidateDecimal(string value, int length)
        {
            bool isValid = false;

            if (value.Length <= length)
            {
                try
                {
                    decimal result = Convert.ToDecimal(value);
                    isValid = true;
                }
                catch { }
            }

            if (!isValid)
                MessageBox.Show("Invalid data! \n" + contactMsg, "Data entry", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            return isValid;
        }

        /// <summary>
        /// Reads the whole file into memory; FileMode.Open without an access argument opens for
        /// read and write, so the file must be writable. Used for the zip built in
        /// ImportClinicalImage.
        /// </summary>
        internal static byte[] ReadBinary(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open);
            BinaryReader br = new BinaryReader(fs);
            byte[] imageBytes = br.ReadBytes((int)fs.Length);
            br.Close();
            fs.Close();
            return imageBytes;
        }

        /// <summary>
        /// Wraps one file into a new zip at ZipFileSavePath using DotNetZip; the using block
        /// disposes the archive after Save writes it.
        /// </summary>
        internal static void ZipFiles(string FileToZip, string ZipFileSavePath)
        {
            using (ZipFile zip = new ZipFile())
            {
                // Note - path (folder) not defined ("")
                zip.AddFile(FileToZip, "");
                zip.Save(ZipFileSavePath);
            }
        }

        internal static bool Login(string password, string text)
        {
            // Only text is upper-cased, so the decoded value must already be in upper case to
            // match; e.g. an entry "abc" is compared as "ABC".
            return (Decrypt(password) == text.ToUpper());
        }

        /// <summary>
        /// Decodes text byte by byte: each byte is XORed with a key character, taken in order from
        /// the first, and with a byte drawn from a 16-bit keystream state n and R that is updated
        /// after every byte. Output characters are appended to result in input order.
        /// </summary>
        internal static string Decrypt(string text)
        {
            var key = "DECRYPTION_KEY_PLACEHOLDER";
            string result = string.Empty;

            // The input is encoded with the system default code page into a fixed 10-byte buffer,
            // so the loop always runs ten times and unused bytes stay zero; input needing more
            // than ten bytes makes GetBytes throw.
            byte[] t = new byte[10];
            System.Text.Encoding.Default.GetBytes(text, 0, text.Length, t, 0);
            char[] k = key.ToCharArray();

            UInt16 n, R, MyR;
            byte a, b, c;
            int lent, lenk, j, i;
            byte res = 0;

            int lTextIn = 0;
            if (t != null)
                lTextIn = t.Length;
            lenk = key.Length;

            if (lTextIn < 2 & lenk < 2) return string.Empty;

            // Fixed starting state, so the same input always decodes to the same output.
            n = 13164;
            R = 0xAAAA;
            j = 1;
            for (i = 0; i < lTextIn; ++i)
            {
                if (j >= lenk) j = 0;
                a = t[i];
                b = (byte)k[j - 1];
                c = (byte)(a ^ b);
                // Folds the high byte of n into its low byte before the rotation.
                n = (UInt16)(n ^ (n >> 8));
                MyR = (UInt16)(n & 15);
                // The shift loops below rotate n right by its low four bits: shifting a UInt16
                // left sixteen times yields zero, so a count of 0 leaves n unchanged.
                UInt16 e = n;
                for (lent = 1; lent <= MyR; lent++)
                    e >>= 1;
                UInt16 d = n;
                for (lent = 1; lent <= 16 - MyR; lent++)
                    d <<= 1;
                n = (UInt16)(e | d);
                n = (UInt16)(n ^ R);
                // Addition wraps modulo 65536 because of the UInt16 cast.
                n = (UInt16)(n + 16);
                // MyR becomes an even number from 2 to 32, and the loop decrements it twice per
                // pass, so R is stirred 1 to 16 times; e.g. n & 30 = 6 gives MyR = 8 and four
                // passes.
                MyR = (UInt16)(n & 30);
                MyR = (UInt16)(MyR + 2);
                while (MyR > 0)
                {
                    --MyR;
                    // Rotates R right by the current counter's low four bits, using the same
                    // shift-loop rotation as for n.
                    UInt16 i1 = (UInt16)(MyR & 15);
                    UInt16 e1 = R;
                    for (lent = 1; lent <= i1; lent++)
                        e1 >>= 1;
                    UInt16 d1 = R;
                    for (lent = 1; lent <= 16 - i1; lent++)
                        d1 <<= 1;
                    R = (UInt16)(e1 | d1);
                    // Swaps the bytes of R and inverts the byte that moves down; the UInt16 cast
                    // drops bits shifted above bit 15.
                    R = (UInt16)((R << 8) | (byte)((R >> 8) ^ 0xFF));
                    // Rotates R left by one bit across all sixteen bits.
                    R = (UInt16)((R << 1) | (R >> 15));
                    R = (UInt16)(R ^ 0xAAAA);
                    res = (byte)(R & 0xFF);
                    // Rotates the low byte left by one within eight bits: subtracting 255 folds
                    // the carry into bit 0, e.g. 0x81 becomes 0x03.
                    e1 = (UInt16)(res << 1);
                    if (e1 > 255) e1 -= 255;
                    d1 = (UInt16)(res >> 7);
                    res = (byte)(e1 | d1);
                    R = (UInt16)((R & 0xFF00) | res);
                    --MyR;
                }
                // Only the keystream byte from the last stirring pass is used for this character.
                result += (char)(c ^ res);
                ++j;
            }
            // Trailing whitespace in the decoded output is removed before comparison.
            return result.TrimEnd();
        }

        /// <summary>
        /// Inserts one OBSERVATION row stamped with testDate: OBSDATE holds the date part and
        /// OBSTIME the whole seconds since midnight, e.g. 14:30:15.9 gives 52215. CREATED and
        /// UPDATED also take testDate, not the current time. Any failure, including building the
        /// context, comes back as SaveException with the cause's message appended; the result is
        /// true only when a record id above zero was assigned.
        /// </summary>
        internal static bool SaveObservation(int InternalId, int UserId, DateTime testDate, string dataName, int dataCode, string dataValue, int modifier)
        {
            int recordId = 0;

            try
            {
                OBSERVATION obs = new OBSERVATION();

                obs.RECORDID = 0;
                obs.RECORDSTATUS = 1;
                obs.INTERNALID = InternalId;
                obs.USERID = UserId;
                obs.OBSDATE = testDate.Date;
                obs.OBSTIME = (int)testDate.TimeOfDay.TotalSeconds;
                obs.DATANAME = dataName;
                obs.DATACODE = dataCode;
                obs.DATAVALUE = dataValue;
                obs.MODIFIER = modifier;
                obs.CREATED = testDate;
                obs.CREATEDBY = UserId;
                obs.UPDATED = testDate;
                obs.UPDATEDBY = UserId;

                using (PatientEntities context = new PatientEntities())
                {
                    context.OBSERVATIONS.Add(obs);
                    context.SaveChanges();
                    recordId = obs.RECORDID;
                }
            }
            catch (Exception e)
            {
                throw new SaveException("Error saving observations into the database. " + e.Message);
            }

            return recordId > 0;
        }

        /// <summary>
        /// Same pattern as SaveObservation, but writes a PARAMETERS row with DATADATE and DATATIME
        /// and has no modifier.
        /// </summary>
        internal static bool SaveParameter(int InternalId, int UserId, DateTime testDate, string dataName, int dataCode, string dataValue)
        {
            int recordId = 0;

            try
            {
                PARAMETER parameter = new PARAMETER();

                parameter.RECORDID = 0;
                parameter.RECORDSTATUS = 1;
                parameter.INTERNALID = InternalId;
                parameter.USERID = UserId;
                parameter.DATADATE = testDate.Date;
                parameter.DATATIME = (int)testDate.TimeOfDay.TotalSeconds;
                parameter.DATANAME = dataName;
                parameter.DATACODE = dataCode;
                parameter.DATAVALUE = dataValue;
                parameter.CREATED = testDate;
                parameter.CREATEDBY = UserId;
                parameter.UPDATED = testDate;
                parameter.UPDATEDBY = UserId;

                using (PatientEntities context = new PatientEntities())
                {
                    context.PARAMETERS.Add(parameter);
                    context.SaveChanges();
                    recordId = parameter.RECORDID;
                }
            }
            catch (Exception e)
            {
                throw new SaveException("Error saving Parameters - " + e.Message);
            }

            return recordId > 0;
        }

        /// <summary>
        /// Builds a Patient from the PATIENTS row with the given internal id, the latest height and
        /// weight observations and the tobacco record. If no row matches, the new Patient is
        /// returned with its defaults, not null. patient.Name, Address and ContactInfo must already
        /// be non-null on a new Patient for the assignments below to work.
        /// </summary>
        internal static IPatient PopulatePatient(int patientId)
        {
            IPatient patient = new Patient();
            
            using (PatientEntities context = new PatientEntities())
            {
                var pat = (from p in context.PATIENTS where p.INTERNALID == patientId select p).FirstOrDefault();

                if (pat != null)
                {
                    // Text columns are copied only when not null, with trailing spaces trimmed; a
                    // null column leaves the Patient's default.
                    if (pat.FIRSTNAME != null)
                        patient.Name.First = pat.FIRSTNAME.TrimEnd();
                    if (pat.MIDDLENAME != null)
                        patient.Name.Middle = pat.MIDDLENAME.TrimEnd();
                    if (pat.SURNAME != null)
                        patient.Name.Last = pat.SURNAME.TrimEnd();
                    // TITLE is a related row; its TITLE1 text is the title used.
                    if (pat.TITLE != null)
                        patient.Name.Title = pat.TITLE.TITLE1.TrimEnd();
                    if (pat.ADDRESS1 != null)
                        patient.Address.Street = pat.ADDRESS1.TrimEnd();
                    if (pat.CITY != null)
                        patient.Address.City = pat.CITY.TrimEnd();
                    if (pat.POSTCODE != null)
                        patient.Address.Postcode = pat.POSTCODE.TrimEnd();
                    if (pat.HOMEPHONE != null)
                        patient.ContactInfo.Phone = pat.HOMEPHONE.TrimEnd();
                    if (pat.WORKPHONE != null)
                        patient.ContactInfo.Work = pat.WORKPHONE.TrimEnd();
                    if (pat.MOBILEPHONE != null)
                        patient.ContactInfo.Mobile = pat.MOBILEPHONE.TrimEnd();

                    patient.InternalId = pat.INTERNALID;
                    // A null DOB leaves the Patient's default date.
                    if (pat.DOB.HasValue)
                        patient.DOB = pat.DOB.Value;
                    // Codes are cast straight to the enums with no range check, so an unknown code
                    // becomes an unnamed enum value.
                    patient.Gender = (Gender)pat.SEXCODE;
                    patient.Ethnicity = (Ethnicity)pat.ETHNICCODE;

                    //DataName - HEIGHT, DataCode - 7
                    var height = (from o in context.OBSERVATIONS where o.INTERNALID == patientId && o.DATACODE == 7 orderby o.OBSDATE.Value descending select o).FirstOrDefault();
                    // The observation with the newest OBSDATE wins; DATAVALUE is text, and
                    // Convert.ToDecimal parses it with the current culture and throws on
                    // non-numeric text.
                    if (height != null) 
                        patient.Height = Convert.ToDecimal(height.DATAVALUE);

                    //DataName - WEIGHT, DataCode - 8
                    var weight = (from o in context.OBSERVATIONS where o.INTERNALID == patientId && o.DATACODE == 8 orderby o.OBSDATE.Value descending select o).FirstOrDefault();
                    // Same newest-date rule and parsing as height.
                    if (weight != null) 
                        patient.Weight = Convert.ToDecimal(weight.DATAVALUE);

                    // SingleOrDefault throws if the patient has more than one TOBACCO row, so at
                    // most one per patient is expected.
                    var smoking = (from t in context.TOBACCO where t.INTERNALID == patientId select t).SingleOrDefault();
                    if (smoking != null) 
                        patient.Smoking = (Smoking)smoking.SMOKINGCODE;
                }
            }

            return patient;
        }
    }
}
