/*
 * Maps the binary layout of this device family's USB archive records and of its last-test area
 * onto a Protocol object, in two passes for each area. The structure pass walks a running byte
 * offset and gives the protocol's fields offset-and-length items, taking a few lengths from sample
 * counts stored in the buffer itself. The values pass then reads integers and raw byte slices at
 * those positions, so the structure pass must run first, on the same buffer and endianness. The
 * structure pass also records main versus sub record and spirometry versus oximetry, and the
 * values pass branches on these. A position table names the slots of the FVC and VC parameter
 * arrays.
 */
using System;
using BradeRio;
namespace SymeTro
{
	/// <summary>
	/// Layout for one model of the family: record parsing goes through the four overrides below and
	/// the parameter code table, and ThisDevice's type and family pick the optional fields.
	/// </summary>
	internal class VALNEVIASpirolabPlus : ValneviaSpirolabFamily
	{
		/// <summary>
		/// Keeps no state of its own; the device info and communication type go straight to the
		/// family base class.
		/// </summary>
		public VALNEVIASpirolabPlus(DeviceInfo currDevice, CommunicationType communicationType)
			: base(currDevice, communicationType)
		{
		}

		/// <summary>
		/// Builds the field map of one archive record starting at recordOffset, without storing any
		/// values. Fields follow one another with no gaps except the explicit skips, so every
		/// CreateProtocolItem call and every skip must keep its byte count, or all later offsets
		/// shift. Archive is read only where the layout itself depends on stored data: the info
		/// word, the test flag word and the curve sample counts. GetUsbArchiveRawValues must
		/// follow, on the same buffer.
		/// </summary>
		internal override void GetUsbArchiveRecordStructure(int recordOffset, Byte[] Archive, Protocol currProtocol, Endianness currEndianess)
		{
			// Running cursor; CreateProtocolItem takes it by ref and carries it past each field it
			// reserves.
			int localoffset = recordOffset;

			uint CurrVer = currProtocol.Version;
			uint CurrStrucVer = currProtocol.StructureVersion;

			// Record HEADER
			currProtocol.NEXTREC = ParserUtils.CreateProtocolItem(ref localoffset, 4);
			currProtocol.PREVIOUSREC = ParserUtils.CreateProtocolItem(ref localoffset, 4);
			currProtocol.PROGREC = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.PROGPRE = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			// INFOREC is the two-byte word that decides the record type below, and it is read
			// straight from Archive during this pass.
			currProtocol.INFOREC = ParserUtils.CreateProtocolItem(ref localoffset, 2);

			// Ambient temperature value
			currProtocol.temperature = ParserUtils.CreateProtocolItem(ref localoffset, 2);

			// Registration date of the record
			currProtocol.DATAVISIT_g = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.DATAVISIT_m = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.DATAVISIT_a = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.ORE_TEST = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.MIN_TEST = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.SEC_TEST = ParserUtils.CreateProtocolItem(ref localoffset, 2);

			// The record type must be known while the layout is built, because main and sub
			// records continue with different fields. The two INFOREC bytes are combined according
			// to currEndianess and interpreted together with the device family and type, and the
			// result stays on the protocol for the values pass.
			currProtocol.RecordType = currProtocol.GetRecordType(currProtocol.GetIntValue(Archive[currProtocol.INFOREC.offset], Archive[currProtocol.INFOREC.offset + 1], currEndianess), ThisDevice.Family,
				ThisDevice.TypeId);

			// Main records carry the full patient and device block; a record classified as neither
			// main nor sub goes straight from the header to the test info words.
			if (currProtocol.RecordType == RecordType.MainRecord)
			{
				localoffset += 2; //skip the size in bytes of field ARCHIVIO

				// patient's etnic origin
				currProtocol.ETNIC_VAL = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's gender
				currProtocol.sesso = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's age
				currProtocol.eta = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's birthday
				currProtocol.DATA_NASC_g = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.DATA_NASC_m = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.DATA_NASC_a = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's height and weight
				currProtocol.statura = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.peso = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's archive  etnic origin
				currProtocol.etnic_arc = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's VALNEVIA internal identification code (0...99999)
				currProtocol.cod_ID_VALNEVIA = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's external identification code (10 chars max.)
				currProtocol.cod_ID = ParserUtils.CreateProtocolItem(ref localoffset, 32);

				// patient's internal identification code (0...999999)
				currProtocol.flag_REC = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// skil the local_time value
				localoffset += 8;

				// Bits set if the answers to the questions are OK
				currProtocol.RISPOSTE = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// skil the country value and firmware version values
				localoffset += 8;

				currProtocol.FW_ver = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// patient's surname and name, as 40 chars string  (seem unaligned)
				currProtocol.cognome = ParserUtils.CreateProtocolItem(ref localoffset, 28);
				// cod_ID, cognome and nome are reserved as raw blocks of 32, 28 and 28 bytes,
				// which the values pass copies without converting them.
				currProtocol.nome = ParserUtils.CreateProtocolItem(ref localoffset, 28);

				// skip year of birth if device is Spirolab and null character padded
				if ((ThisDevice.TypeId == DeviceType.typeSpirolab)
					|| (ThisDevice.TypeId == DeviceType.typeSpirolabXS)
					|| (ThisDevice.TypeId == DeviceType.typePiccolo)
					|| (ThisDevice.TypeId == DeviceType.typePiccoloXS))
				{
					// Four older models keep a 60-byte block here and all others keep 120 bytes.
					// Nothing is read from it, but the count decides where FUMO and everything
					// after it lands: a SpirolabPlus record advances 120 bytes, so its FUMO starts
					// 60 bytes later than on a Spirolab.
					localoffset += 60;
				}
				else
				{
					localoffset += 120;
				}

				// smokes? (0=not recorded; 1=No; 3=yes)
				currProtocol.FUMO = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Both branches advance the cursor by 2 bytes, so SIGARETTE sits at the same place
				// for every model; only SpirolabPlus gets a CALIB_PRESSURE item, and only for that
				// type does the values pass read it.
				if (ThisDevice.TypeId == DeviceType.typeSpirolabPlus)
				{
					// resource area reserved for calibration pressure value
					currProtocol.CALIB_PRESSURE = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				}
				else
				{
					// resource area reserved
					localoffset += 2;
				}


				// Type of echograph (1=CMS600B; 2=Biopac; 3= Spirolab II)
				currProtocol.SIGARETTE = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Eventual drugs assumed before test (0=none; 1=bronchodilators)
				currProtocol.FARMACO = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Same rule as for pressure: 4 bytes either way, with items only for SpirolabPlus,
				// so the QUEST skips and TIMEPOST keep one position for all models.
				if (ThisDevice.TypeId == DeviceType.typeSpirolabPlus)
				{
					// resource area reserved for calibration temperature and humidity value
					currProtocol.CALIB_TEMPERATURE = ParserUtils.CreateProtocolItem(ref localoffset, 2);
					currProtocol.CALIB_HUMIDITY = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				}
				else
				{
					// resource area reserved
					localoffset += 4;
				}

				// skip QUEST: tipo_predetto
				localoffset += 2;
				// skip QUEST: tipo_ref
				localoffset += 2;
				// skip QUEST: tess_mater
				localoffset += 2;

				// time after bronchodilating therapy intake (minutes)
				currProtocol.TIMEPOST = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// metric units formatting (0=ours; 1=US)
				currProtocol.unit_format = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// name of perfomer
				currProtocol.autore = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// correction for +/- 6% on FVC value (0=disabled; 1=enabled)
				currProtocol.CORR_FVC = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// correction for +/- 6% on FIVC value (0=disabled; 1=enabled)
				currProtocol.CORR_FIVC = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Project and Device ID values
				currProtocol.AAMMGG = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				// AAMMGG and OOMM are read for every main record; the turbine block after them is
				// always laid out, but its values are read only for the Consumer family.
				currProtocol.OOMM = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Turbine type
				currProtocol.TurbineType = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Number of tests executed with this turbine
				currProtocol.ExecutedTests = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Turbine batch
				currProtocol.TurbineBatch = ParserUtils.CreateProtocolItem(ref localoffset, 6);

				// Delta flow in L/mm
				currProtocol.DeltaFlow = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Turbine serial number
				currProtocol.TurbineSerialNumber = ParserUtils.CreateProtocolItem(ref localoffset, 6);

				// Expiration tag correction factor
				currProtocol.ExpirationTagCorrection = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Inspiration tag correction factor
				currProtocol.InspirationTagCorrection = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Calibration date
				currProtocol.CalibrationTagDate = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// Calibration hour
				currProtocol.CalibrationTagHour = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			}
			else if (currProtocol.RecordType == RecordType.SubRecord)
			{
				// A sub record replaces the whole patient block with these three two-byte fields,
				// so its test info words start 6 bytes after the header.
				currProtocol.FARMACO = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.TIMEPOST = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.flag_REC = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			}

			// save info test
			currProtocol.FLTEST = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			// The four test info words follow in every record type; FLTEST decides below whether
			// the rest of the record is spirometry or oximetry.
			currProtocol.FLTEST_2 = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.QUALITY = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.VARIABILITY = ParserUtils.CreateProtocolItem(ref localoffset, 2);

			// The FLTEST word is read from Archive now because the remaining layout differs by
			// test type. Any record that isSpirometryRecord rejects is laid out as oximetry, since
			// there is no third branch.
			if (currProtocol.isSpirometryRecord(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol))
			{
				currProtocol.RecordTestType = RecordTestType.Spirometry;
				// spirometry parameters array (Value bytes)
				currProtocol.PAR_FVC = new ProtocolItem(localoffset, 102);
				// PAR_FVC and PAR_VC are windows placed without moving the cursor: PAR_FVC covers
				// 102 bytes from the current position and PAR_VC the next 30. The best-result
				// items below are reserved over the same bytes, so they overlap these windows
				// instead of following them. 102 bytes hold 51 two-byte slots and 30 bytes hold
				// 15, which matches the highest FVC and VC positions in GetParameterCode.
				currProtocol.PAR_VC = new ProtocolItem(localoffset + 102, 30);

				// best results of test (they will be set at the end of saving)
				currProtocol.FVC = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.FEV1 = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.PEF = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 4; // skip FEV1F_25_75 and FEV1_perc_FVC
				currProtocol.FET = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 52; // skip FET_25_75, FIVC, MefTIME, PIF, PIFExpiryTime, MEP

				currProtocol.PEFTIME = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 70; // skip: xpert_name, institute_name, brand_device, rec_PEFtime, model_of_device, spirometer_serial_number, 
								   // software version, calibration_syringe, calibration_hour, calibration_date, proerozione, disclaimer,
								   // spirometer_type

				// numbers of samples of all curves
				currProtocol.NUMEXP = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.NUMINS = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.NUMVT = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				// These four counts size the blocks that follow and are read from Archive during
				// this pass, so an unexpected count moves every later curve offset.
				currProtocol.NUM_MVV = ParserUtils.CreateProtocolItem(ref localoffset, 2);

				// curves of FVC
				int curveSize = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
				// Curves hold two bytes per sample and sit back to back right after NUM_MVV:
				// expiratory first, then inspiratory, then tidal. For example, NUMEXP = 300,
				// NUMINS = 120 and NUMVT = 0 give a 600-byte expiratory curve, a 240-byte
				// inspiratory curve starting 600 bytes later, and an empty tidal item at its end.
				// A zero count gives a zero-length item, which the values pass skips.
				currProtocol.CURVE_FVC_EX = new ProtocolItem(localoffset, curveSize);

				curveSize = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
				currProtocol.CURVE_FVC_IN = new ProtocolItem(currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length, curveSize);

				curveSize = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
				currProtocol.CURVE_VT = new ProtocolItem(currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length, curveSize);

				// parameters  of MVVT test
				curveSize = 16; // setted with a trick because the MVVT parameter array contains: num samples (5) x 3 bytes + 2 results x 2 bytes (result MVVT value, lenght)
				// Only the second byte of NUM_MVV is used, whatever the endianness, and each unit
				// stands for 16 bytes: a second byte of 3 gives a 48-byte PAR_MVV. The values pass
				// stores this same byte as NUM_MVV's value.
				curveSize *= Archive[currProtocol.NUM_MVV.offset + 1];
				// PAR_MVV follows the tidal curve, so its offset depends on all three curve
				// lengths.
				currProtocol.PAR_MVV = new ProtocolItem(currProtocol.CURVE_VT.offset + currProtocol.CURVE_VT.Length, curveSize);
			}
			else
			{
				currProtocol.RecordTestType = RecordTestType.Oximetry;

				// NUM_OSS is a four-byte sample count read during this pass. The oximetry curve
				// starts right after the 10 skipped bytes and takes four bytes per sample, so 1000
				// samples give a 4000-byte CURVE_OSS.
				currProtocol.NUM_OSS = ParserUtils.CreateProtocolItem(ref localoffset, 4);
				currProtocol.STEP_T_OSS = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.FIBR_ATRIALE = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 2; // skip DESAT_RATE
				currProtocol.INFO_OSSI = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 2; // skip S_T90
				currProtocol.DURATA_TEST = ParserUtils.CreateProtocolItem(ref localoffset, 4);
				currProtocol.TEMPO_ANALISI = ParserUtils.CreateProtocolItem(ref localoffset, 4);
				// PAR_OXI is a 30-byte parameter block that the values pass hands to
				// GetFormattedParameterArray with the Oximetry trial type.
				currProtocol.PAR_OXI = ParserUtils.CreateProtocolItem(ref localoffset, 30);
				localoffset += 10; // skip OXI params: (3 bytes)ArtefactiPulse_1_3 + Lunghezza_di_banda2_After (4 bytes) +  TipoEchogr_supplementaryTest (2 bytes)

				// oximetry curve Value length
				int curveSize = 4 * currProtocol.GetIntValue(Archive, currProtocol.NUM_OSS.offset, currProtocol.NUM_OSS.Length, currEndianess);

				// curves of OXI
				currProtocol.CURVE_OSS = new ProtocolItem(localoffset, curveSize);
			}
		}

		/// <summary>
		/// Fills in values for the items laid out by GetUsbArchiveRecordStructure, so it must run
		/// after that method on the same archive. It branches on the RecordType and RecordTestType
		/// stored there rather than re-reading the type words, and it does not touch items of
		/// blocks that the record's type does not use. Integers go through GetIntValue with
		/// currEndianess; identifiers, names, curves and the MVV block are copied as raw bytes.
		/// </summary>
		internal override void GetUsbArchiveRawValues(Byte[] currArchive, Protocol currProtocol, Endianness currEndianess)
		{
			uint CurrVer = currProtocol.Version;
			uint CurrStrucVer = currProtocol.StructureVersion;

			// Ambient temperature value
			currProtocol.temperature.Value = currProtocol.GetIntValue(currArchive, currProtocol.temperature.offset, currProtocol.temperature.Length, currEndianess);

			// Registration date of the record
			currProtocol.DATAVISIT_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_g.offset, currProtocol.DATAVISIT_g.Length, currEndianess);
			currProtocol.DATAVISIT_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_m.offset, currProtocol.DATAVISIT_m.Length, currEndianess);
			currProtocol.DATAVISIT_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_a.offset, currProtocol.DATAVISIT_a.Length, currEndianess);
			currProtocol.ORE_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.ORE_TEST.offset, currProtocol.ORE_TEST.Length, currEndianess);
			currProtocol.MIN_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.MIN_TEST.offset, currProtocol.MIN_TEST.Length, currEndianess);
			currProtocol.SEC_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.SEC_TEST.offset, currProtocol.SEC_TEST.Length, currEndianess);

			// Only main records have the patient block; RecordType comes from the structure pass.
			if (currProtocol.RecordType == RecordType.MainRecord)
			{
				// patient's etnic origin
				currProtocol.ETNIC_VAL.Value = currProtocol.GetIntValue(currArchive, currProtocol.ETNIC_VAL.offset, currProtocol.ETNIC_VAL.Length, currEndianess);

				// patient's gender
				currProtocol.sesso.Value = currProtocol.GetIntValue(currArchive, currProtocol.sesso.offset, currProtocol.sesso.Length, currEndianess);

				// patient's age
				currProtocol.eta.Value = currProtocol.GetIntValue(currArchive, currProtocol.eta.offset, currProtocol.eta.Length, currEndianess);

				// patient's birthday
				currProtocol.DATA_NASC_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_g.offset, currProtocol.DATA_NASC_g.Length, currEndianess);
				currProtocol.DATA_NASC_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_m.offset, currProtocol.DATA_NASC_m.Length, currEndianess);
				currProtocol.DATA_NASC_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_a.offset, currProtocol.DATA_NASC_a.Length, currEndianess);

				// patient's height and weight
				var patientHeight = currProtocol.GetIntValue(currArchive, currProtocol.statura.offset, currProtocol.statura.Length, currEndianess);
				// A zero height or weight is replaced by a default: a stored height of 0 becomes
				// 180 while 165 stays 165, and a weight of 0 becomes 70. Any nonzero value passes
				// through unchanged.
				currProtocol.statura.Value = (patientHeight == 0) ? 180 : patientHeight; // if 0 then fixed on default height value
				var patientWeight = currProtocol.GetIntValue(currArchive, currProtocol.peso.offset, currProtocol.peso.Length, currEndianess);
				currProtocol.peso.Value = (patientWeight == 0) ? 70 : patientWeight; // if 0 then fixed on default weight value

				// patient's archive  etnic origin
				currProtocol.etnic_arc.Value = currProtocol.GetIntValue(currArchive, currProtocol.etnic_arc.offset, currProtocol.etnic_arc.Length, currEndianess);

				// patient's VALNEVIA internal identification code (0...99999)
				currProtocol.cod_ID_VALNEVIA.Value = currProtocol.GetIntValue(currArchive, currProtocol.cod_ID_VALNEVIA.offset, currProtocol.cod_ID_VALNEVIA.Length, currEndianess);

				// patient's external identification code (10 chars max.)
				currProtocol.cod_ID.BinaryStream = new Byte[currProtocol.cod_ID.Length];
				// cod_ID is kept as its 32 raw bytes with no decoding or trimming here, and the
				// same holds for the 28-byte surname and name below.
				Array.Copy(currArchive, currProtocol.cod_ID.offset, currProtocol.cod_ID.BinaryStream, 0, currProtocol.cod_ID.Length);

				// patient's internal identification code (0...999999)
				currProtocol.flag_REC.Value = currProtocol.GetIntValue(currArchive, currProtocol.flag_REC.offset, currProtocol.flag_REC.Length, currEndianess);

				// firmware version
				currProtocol.FW_ver.Value = currProtocol.GetIntValue(currArchive, currProtocol.FW_ver.offset, currProtocol.FW_ver.Length, currEndianess);

				// patient's surname and name, as 40 chars string  (seem unaligned)
				currProtocol.cognome.BinaryStream = new Byte[currProtocol.cognome.Length];
				Array.Copy(currArchive, currProtocol.cognome.offset, currProtocol.cognome.BinaryStream, 0, currProtocol.cognome.Length);

				currProtocol.nome.BinaryStream = new Byte[currProtocol.nome.Length];
				Array.Copy(currArchive, currProtocol.nome.offset, currProtocol.nome.BinaryStream, 0, currProtocol.nome.Length);

				// smokes? (0=not recorded; 1=No; 3=yes)
				currProtocol.FUMO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FUMO.offset, currProtocol.FUMO.Length, currEndianess);

				// Type of echograph (1=CMS600B; 2=Biopac; 3= Spirolab II)
				currProtocol.SIGARETTE.Value = currProtocol.GetIntValue(currArchive, currProtocol.SIGARETTE.offset, currProtocol.SIGARETTE.Length, currEndianess);

				// metric units formatting (0=ours; 1=US)
				currProtocol.unit_format.Value = currProtocol.GetIntValue(currArchive, currProtocol.unit_format.offset, currProtocol.unit_format.Length, currEndianess);

				// name of perfomer
				currProtocol.autore.Value = currProtocol.GetIntValue(currArchive, currProtocol.autore.offset, currProtocol.autore.Length, currEndianess);

				// correction for +/- 6% on FVC value (0=disabled; 1=enabled)
				currProtocol.CORR_FVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FVC.offset, currProtocol.CORR_FVC.Length, currEndianess);

				// correction for +/- 6% on FIVC value (0=disabled; 1=enabled)
				currProtocol.CORR_FIVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FIVC.offset, currProtocol.CORR_FIVC.Length, currEndianess);

				// Project and Device ID values
				currProtocol.AAMMGG.Value = currProtocol.GetIntValue(currArchive, currProtocol.AAMMGG.offset, currProtocol.AAMMGG.Length, currEndianess);
				currProtocol.OOMM.Value = currProtocol.GetIntValue(currArchive, currProtocol.OOMM.offset, currProtocol.OOMM.Length, currEndianess);

				// The turbine and calibration-tag items are laid out for every main record, but
				// this method sets their values only for Consumer family devices.
				if (ThisDevice.Family == DeviceFamily.Consumer)
				{
					// Turbine type
					currProtocol.TurbineType.Value = currProtocol.GetIntValue(currArchive, currProtocol.TurbineType.offset, currProtocol.TurbineType.Length, currEndianess);

					// Number of tests executed with this turbine
					currProtocol.ExecutedTests.Value = currProtocol.GetIntValue(currArchive, currProtocol.ExecutedTests.offset, currProtocol.ExecutedTests.Length, currEndianess);

					// Turbine batch
					currProtocol.TurbineBatch.Value = currProtocol.GetIntValue(currArchive, currProtocol.TurbineBatch.offset, currProtocol.TurbineBatch.Length, currEndianess);

					// Delta flow in L/mm
					currProtocol.DeltaFlow.Value = currProtocol.GetIntValue(currArchive, currProtocol.DeltaFlow.offset, currProtocol.DeltaFlow.Length, currEndianess);

					// Turbine serial number
					currProtocol.TurbineSerialNumber.Value = currProtocol.GetIntValue(currArchive, currProtocol.TurbineSerialNumber.offset, currProtocol.TurbineSerialNumber.Length, currEndianess);

					// Expiration tag correction factor
					currProtocol.ExpirationTagCorrection.Value = currProtocol.GetIntValue(currArchive, currProtocol.ExpirationTagCorrection.offset, currProtocol.ExpirationTagCorrection.Length, currEndianess);

					// Inspiration tag correction factor
					currProtocol.InspirationTagCorrection.Value = currProtocol.GetIntValue(currArchive, currProtocol.InspirationTagCorrection.offset, currProtocol.InspirationTagCorrection.Length, currEndianess);

					// Calibration date
					currProtocol.CalibrationTagDate.Value = currProtocol.GetIntValue(currArchive, currProtocol.CalibrationTagDate.offset, currProtocol.CalibrationTagDate.Length, currEndianess);

					// Calibration hour
					currProtocol.CalibrationTagHour.Value = currProtocol.GetIntValue(currArchive, currProtocol.CalibrationTagHour.offset, currProtocol.CalibrationTagHour.Length, currEndianess);
				}

				// resource area reserved for calibration values
				if (ThisDevice.TypeId == DeviceType.typeSpirolabPlus)
				{
					// resource area reserved for calibration temperature value
					currProtocol.CALIB_TEMPERATURE.Value = currProtocol.GetIntValue(currArchive, currProtocol.CALIB_TEMPERATURE.offset, currProtocol.CALIB_TEMPERATURE.Length, currEndianess);

					// resource area reserved for calibration pressure value
					currProtocol.CALIB_PRESSURE.Value = currProtocol.GetIntValue(currArchive, currProtocol.CALIB_PRESSURE.offset, currProtocol.CALIB_PRESSURE.Length, currEndianess);

					// resource area reserved for calibration humidity value
					currProtocol.CALIB_HUMIDITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.CALIB_HUMIDITY.offset, currProtocol.CALIB_HUMIDITY.Length, currEndianess);

					// adjust value if not valid
					if(currProtocol.CALIB_TEMPERATURE.Value == 0xff)
					{
						// A stored temperature of 255 (0xff) is taken as not valid and becomes 0,
						// as is humidity below; pressure uses 65535 (0xffff) the same way. Any
						// other value, including a real 0, is kept as read.
						currProtocol.CALIB_TEMPERATURE.Value = 0;
					}
					if (currProtocol.CALIB_HUMIDITY.Value == 0xff)
					{
						currProtocol.CALIB_HUMIDITY.Value = 0;
					}
					if (currProtocol.CALIB_PRESSURE.Value == 0xffff)
					{
						currProtocol.CALIB_PRESSURE.Value = 0;
					}
				}
			}

			// Eventual drugs assumed before test (0=none; 1=bronchodilators)
			currProtocol.FARMACO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FARMACO.offset, currProtocol.FARMACO.Length, currEndianess);

			// time after bronchodilating therapy intake (minutes)
			currProtocol.TIMEPOST.Value = currProtocol.GetIntValue(currArchive, currProtocol.TIMEPOST.offset, currProtocol.TIMEPOST.Length, currEndianess);

			// save info test
			currProtocol.FLTEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST.offset, currProtocol.FLTEST.Length, currEndianess);
			// FARMACO, TIMEPOST and these test info words are read for every record type, because
			// both the main and the sub layout reserve them.
			currProtocol.FLTEST_2.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST_2.offset, currProtocol.FLTEST_2.Length, currEndianess);
			currProtocol.QUALITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.QUALITY.offset, currProtocol.QUALITY.Length, currEndianess);
			currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.VARIABILITY.offset, currProtocol.VARIABILITY.Length, currEndianess);

			// The spirometry branch is chosen by the test type stored in the structure pass, not
			// by FLTEST as read here.
			if (currProtocol.RecordTestType == RecordTestType.Spirometry)
			{
				// spirometry parameters array (skipping some parameters values)
				currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_FVC.offset, currProtocol.PAR_FVC.Length, currEndianess, TrialTypeCode.FVC);
				// Both arrays are built by GetFormattedParameterArray rather than copied; the
				// trial type passed in is FVC for the 102-byte window and VC for the 30-byte one.
				currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_VC.offset, currProtocol.PAR_VC.Length, currEndianess, TrialTypeCode.VC);

				// numbers of samples of all curves
				currProtocol.NUMEXP.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
				currProtocol.NUMINS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
				currProtocol.NUMVT.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
				// Only the second byte of NUM_MVV is kept, the same byte that sized PAR_MVV in the
				// structure pass.
				currProtocol.NUM_MVV.Value = currArchive[currProtocol.NUM_MVV.offset + 1];

				// FVC tests get all three curves copied into their own items, and each copy is
				// guarded by a length check, so an empty curve leaves its BinaryStream untouched.
				// A spirometry test that is neither FVC nor VC gets no curves, only its parameter
				// arrays and the MVV block.
				if (currProtocol.isFVCTest(currProtocol.FLTEST.Value, currProtocol))
				{
					// curves in result
					if (currProtocol.CURVE_FVC_EX.Length > 0)
					{
						currProtocol.CURVE_FVC_EX.BinaryStream = new Byte[currProtocol.CURVE_FVC_EX.Length];
						Array.Copy(currArchive, currProtocol.CURVE_FVC_EX.offset, currProtocol.CURVE_FVC_EX.BinaryStream, 0, currProtocol.CURVE_FVC_EX.Length);
					}
					if (currProtocol.CURVE_FVC_IN.Length > 0)
					{
						currProtocol.CURVE_FVC_IN.BinaryStream = new Byte[currProtocol.CURVE_FVC_IN.Length];
						Array.Copy(currArchive, currProtocol.CURVE_FVC_IN.offset, currProtocol.CURVE_FVC_IN.BinaryStream, 0, currProtocol.CURVE_FVC_IN.Length);
					}
					if (currProtocol.CURVE_VT.Length > 0)
					{
						currProtocol.CURVE_VT.BinaryStream = new Byte[currProtocol.CURVE_VT.Length];
						Array.Copy(currArchive, currProtocol.CURVE_VT.offset, currProtocol.CURVE_VT.BinaryStream, 0, currProtocol.CURVE_VT.Length);
					}
				}
				else if (currProtocol.isVCTest(currProtocol.FLTEST.Value, currProtocol))
				{
					// curves in result
					var IN = currProtocol.CURVE_FVC_EX.Length != 0 ? currProtocol.CURVE_FVC_EX : currProtocol.CURVE_FVC_IN;
					// A VC test keeps one curve: the expiratory slot if it is non-empty, otherwise
					// the inspiratory one. Its bytes are stored in CURVE_VT's BinaryStream, while
					// CURVE_VT's own offset and length stay as laid out. For example, NUMEXP = 0
					// and NUMINS = 200 copy the 400 inspiratory bytes.
					if (IN.Length > 0)
					{
						currProtocol.CURVE_VT.BinaryStream = new Byte[IN.Length];
						Array.Copy(currArchive, IN.offset, currProtocol.CURVE_VT.BinaryStream, 0, IN.Length);
					}
				}

				// MVVT parameters array
				if (currProtocol.PAR_MVV.Length > 0)
				{
					// The MVV block is copied raw for any spirometry record whose NUM_MVV second
					// byte is nonzero, whatever the kind of test.
					currProtocol.PAR_MVV.BinaryStream = new Byte[currProtocol.PAR_MVV.Length];
					Array.Copy(currArchive, currProtocol.PAR_MVV.offset, currProtocol.PAR_MVV.BinaryStream, 0, currProtocol.PAR_MVV.Length);
				}
			}
			// The structure pass sets exactly one of the two test types, so after it has run only
			// one of these two branches applies.
			if (currProtocol.RecordTestType == RecordTestType.Oximetry)
			{
				currProtocol.NUM_OSS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUM_OSS.offset, currProtocol.NUM_OSS.Length, currEndianess);
				// The stored step is scaled by 0.1 and truncated toward zero by the int cast: a
				// raw 25 gives 2, and any raw value from 0 to 9 gives 0.
				currProtocol.STEP_T_OSS.Value = (int)(0.1 * currProtocol.GetIntValue(currArchive, currProtocol.STEP_T_OSS.offset, currProtocol.STEP_T_OSS.Length, currEndianess));
				currProtocol.FIBR_ATRIALE.Value = currProtocol.GetIntValue(currArchive, currProtocol.FIBR_ATRIALE.offset, currProtocol.FIBR_ATRIALE.Length, currEndianess);
				currProtocol.INFO_OSSI.Value = currProtocol.GetIntValue(currArchive, currProtocol.INFO_OSSI.offset, currProtocol.INFO_OSSI.Length, currEndianess);
				currProtocol.DURATA_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.DURATA_TEST.offset, currProtocol.DURATA_TEST.Length, currEndianess);
				currProtocol.TEMPO_ANALISI.Value = currProtocol.GetIntValue(currArchive, currProtocol.TEMPO_ANALISI.offset, currProtocol.TEMPO_ANALISI.Length, currEndianess);

				// PAR_OXI is rebuilt like the spirometry arrays, with the Oximetry trial type.
				currProtocol.PAR_OXI.BinaryStream = GetFormattedParameterArray(
					1,
					currArchive,
					currProtocol.PAR_OXI.offset,
					currProtocol.PAR_OXI.Length,
					currEndianess,
					TrialTypeCode.Oximetry);

				// The curve is copied only when NUM_OSS was nonzero, at four bytes per sample.
				if (currProtocol.CURVE_OSS.Length > 0)
				{
					currProtocol.CURVE_OSS.BinaryStream = new Byte[currProtocol.CURVE_OSS.Length];
					Array.Copy(currArchive, currProtocol.CURVE_OSS.offset, currProtocol.CURVE_OSS.BinaryStream, 0, currProtocol.CURVE_OSS.Length);
				}
			}
		}

		/// <summary>
		/// Lays out the last-test area, a separate buffer read from offset 0, with its own header
		/// of four two-byte fields before the test info words. It does not classify record type or
		/// test type: the area is always laid out as spirometry, and the curve items are reassigned
		/// only when FLTEST marks an FVC test. GetUsbAreaLastValues must follow, on the same
		/// buffer.
		/// </summary>
		internal override void GetUsbAreaLastStructure(Protocol currProtocol, Byte[] archive, Endianness currEndianess)
		{
			int localoffset = 0;

			uint CurrVer = currProtocol.Version;
			uint CurrStrucVer = currProtocol.StructureVersion;

			// Ambient temperature value
			currProtocol.temperature = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.step_FV_base_A = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.step_time = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.ampli_FLUSSO_A = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.FLTEST = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.FLTEST_2 = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.QUALITY = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.VARIABILITY = ParserUtils.CreateProtocolItem(ref localoffset, 2);

			// spirometry parameters array (Value bytes)
			currProtocol.PAR_FVC = new ProtocolItem(localoffset, 102);
			currProtocol.PAR_VC = new ProtocolItem(localoffset + 102, 30);
			// Here PAR_MVV is a fixed two-byte window 132 bytes past the parameter start, right
			// after PAR_VC. Archive records instead size it from NUM_MVV and place it after the
			// curves.
			currProtocol.PAR_MVV = new ProtocolItem(localoffset + 102 + 30, 2);

			// best results of test (they will be set at the end of saving)
			currProtocol.FVC = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.FEV1 = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			currProtocol.PEF = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			localoffset += 4; // skip FEV1F_25_75 and FEV1_perc_FVC
			currProtocol.FET = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			localoffset += 52; // skip FET_25_75, FIVC, MefTIME, PIF, PIFExpiryTime, MEP

			currProtocol.PEFTIME = ParserUtils.CreateProtocolItem(ref localoffset, 2);
			localoffset += 70; // skip: xpert_name, institute_name, brand_device, rec_PEFtime, model_of_device, spirometer_serial_number, 
							   // software version, calibration_syringe, calibration_hour, calibration_date, proerozione, disclaimer,
							   // spirometer_type

			// numbers of samples of all curves
			if (currProtocol.isFVCTest(currProtocol.GetIntValue(archive[currProtocol.FLTEST.offset], archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol))
			{
				// Only FVC tests give the counts and curves new items; otherwise these items keep
				// what they held before this call, and the values pass also reads them only for
				// FVC tests.
				currProtocol.NUMEXP = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.NUMINS = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				currProtocol.NUMVT = ParserUtils.CreateProtocolItem(ref localoffset, 2);
				localoffset += 2; // skip NUM_MVV

				// curves of FVC
				int curveSize = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
				// Curves take two bytes per sample and lie one after another from the end of the
				// skipped NUM_MVV slot, as in archive records: 250 expiratory samples put the
				// inspiratory curve 500 bytes after the start of CURVE_FVC_EX.
				currProtocol.CURVE_FVC_EX = new ProtocolItem(localoffset, curveSize);

				curveSize = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
				currProtocol.CURVE_FVC_IN = new ProtocolItem(currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length, curveSize);

				curveSize = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
				currProtocol.CURVE_VT = new ProtocolItem(currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length, curveSize);
			}
		}

		/// <summary>
		/// Reads values at the positions laid out by GetUsbAreaLastStructure, so that method must
		/// run first on the same buffer. Most two-byte fields are read through the byte-pair
		/// overload of GetIntValue, which takes exactly the two bytes at the item's offset. All
		/// three parameter windows go through GetFormattedParameterArray, including the two-byte
		/// MVV window.
		/// </summary>
		internal override void GetUsbAreaLastValues(Byte[] buffer, Protocol currProtocol, Endianness currEndianess)
		{
			uint CurrVer = currProtocol.Version;
			uint CurrStrucVer = currProtocol.StructureVersion;

			// Ambient temperature value
			currProtocol.temperature.Value = currProtocol.GetIntValue(buffer[currProtocol.temperature.offset], buffer[currProtocol.temperature.offset + 1], currEndianess);
			currProtocol.step_FV_base_A.Value = currProtocol.GetIntValue(buffer[currProtocol.step_FV_base_A.offset], buffer[currProtocol.step_FV_base_A.offset + 1], currEndianess);
			currProtocol.step_time.Value = currProtocol.GetIntValue(buffer[currProtocol.step_time.offset], buffer[currProtocol.step_time.offset + 1], currEndianess);
			currProtocol.ampli_FLUSSO_A.Value = currProtocol.GetIntValue(buffer[currProtocol.ampli_FLUSSO_A.offset], buffer[currProtocol.ampli_FLUSSO_A.offset + 1], currEndianess);
			currProtocol.FLTEST.Value = currProtocol.GetIntValue(buffer[currProtocol.FLTEST.offset], buffer[currProtocol.FLTEST.offset + 1], currEndianess);
			currProtocol.FLTEST_2.Value = currProtocol.GetIntValue(buffer[currProtocol.FLTEST_2.offset], buffer[currProtocol.FLTEST_2.offset + 1], currEndianess);
			currProtocol.QUALITY.Value = currProtocol.GetIntValue(buffer[currProtocol.QUALITY.offset], buffer[currProtocol.QUALITY.offset + 1], currEndianess);
			currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(buffer[currProtocol.VARIABILITY.offset], buffer[currProtocol.VARIABILITY.offset + 1], currEndianess);

			// spirometry parameters array (skipping some parameters values)
			currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_FVC.offset, currProtocol.PAR_FVC.Length, currEndianess, TrialTypeCode.FVC);
			currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_VC.offset, currProtocol.PAR_VC.Length, currEndianess, TrialTypeCode.VC);
			currProtocol.PAR_MVV.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_MVV.offset, currProtocol.PAR_MVV.Length, currEndianess, TrialTypeCode.MVV);

			// best results of test
			currProtocol.FVC.Value = currProtocol.GetIntValue(buffer[currProtocol.FVC.offset], buffer[currProtocol.FVC.offset + 1], currEndianess);
			currProtocol.FEV1.Value = currProtocol.GetIntValue(buffer[currProtocol.FEV1.offset], buffer[currProtocol.FEV1.offset + 1], currEndianess);
			currProtocol.PEF.Value = currProtocol.GetIntValue(buffer[currProtocol.PEF.offset], buffer[currProtocol.PEF.offset + 1], currEndianess);
			// PEFTIME uses the length-based overload instead, reading the item's own two-byte
			// span.
			currProtocol.PEFTIME.Value = currProtocol.GetIntValue(buffer, currProtocol.PEFTIME.offset, currProtocol.PEFTIME.Length, currEndianess);

			// numbers of samples of all curves
			if (currProtocol.isFVCTest(currProtocol.FLTEST.Value, currProtocol))
			{
				// Counts and curves are read only for FVC tests, which is the same condition under
				// which the structure pass laid them out.
				currProtocol.NUMEXP.Value = currProtocol.GetIntValue(buffer, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
				currProtocol.NUMINS.Value = currProtocol.GetIntValue(buffer, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);

				// curves in result
				if (currProtocol.CURVE_FVC_EX.Length > 0)
				{
					currProtocol.CURVE_FVC_EX.BinaryStream = new Byte[currProtocol.CURVE_FVC_EX.Length];
					Array.Copy(buffer, currProtocol.CURVE_FVC_EX.offset, currProtocol.CURVE_FVC_EX.BinaryStream, 0, currProtocol.CURVE_FVC_EX.Length);
				}
				if (currProtocol.CURVE_FVC_IN.Length > 0)
				{
					currProtocol.CURVE_FVC_IN.BinaryStream = new Byte[currProtocol.CURVE_FVC_IN.Length];
					Array.Copy(buffer, currProtocol.CURVE_FVC_IN.offset, currProtocol.CURVE_FVC_IN.BinaryStream, 0, currProtocol.CURVE_FVC_IN.Length);
				}
				if (currProtocol.CURVE_VT.Length > 0)
				{
					currProtocol.CURVE_VT.BinaryStream = new Byte[currProtocol.CURVE_VT.Length];
					Array.Copy(buffer, currProtocol.CURVE_VT.offset, currProtocol.CURVE_VT.BinaryStream, 0, currProtocol.CURVE_VT.Length);
				}
			}
		}

		/// <summary>
		/// Names the parameter held at a slot position of a trial's parameter array and reports its
		/// byte width through ParameterLength; the tables start at position 1. Every FVC and VC
		/// slot is two bytes wide, which fits the 102-byte and 30-byte windows laid out above as 51
		/// and 15 slots. A position with no entry gives UNKNOWN, while ParameterLength is still set
		/// to 2 for these two trial types.
		/// </summary>
		protected override ParameterCode GetParameterCode(BradeRio.TrialTypeCode Ttype, int PositionInArray, ref byte ParameterLength)
		{
			switch (Ttype)
			{
				case BradeRio.TrialTypeCode.FVC: // FVC
					ParameterLength = 2;

					switch (PositionInArray)
					{
						case 1:
							return ParameterCode.FVC;
						case 2:
							return ParameterCode.FIVC;
						case 3:
							return ParameterCode.FEV1;
						case 4:
							return ParameterCode.FEV1VC;
						case 5:
							return ParameterCode.PEF;
						case 6:
							return ParameterCode.PEFTIME;
						case 7:
							return ParameterCode.FEF2575;
						case 8:
							return ParameterCode.EV025;
						case 9:
							return ParameterCode.EV075;
						case 10:
							return ParameterCode.EV100;
						case 11:
							return ParameterCode.FET;
						case 12:
							return ParameterCode.MEF75;
						case 13:
							return ParameterCode.ERRORCODE;
						case 14:
							return ParameterCode.PIF;
						case 15:
							return ParameterCode.VOLUMEPIF;
						case 16:
							return ParameterCode.TIMEPIF;
						case 17:
							return ParameterCode.MEP;
						case 18:
							return ParameterCode.PESOPREDETTO;
						case 19:
							return ParameterCode.FEF05;
						case 20:
							return ParameterCode.FEF200;
						case 21:
							return ParameterCode.FEF2575vsFVC;
						case 22:
							return ParameterCode.FEF50vsERVFET;
						case 23:
							return ParameterCode.FEF25vsERV;
						case 24:
							return ParameterCode.tdPEFFEF2575;
						case 25:
							return ParameterCode.tENDFEV6;
						case 26:
							return ParameterCode.tmEV050_200;
						case 27:
							return ParameterCode.tmEV_50_95;
						case 28:
							return ParameterCode.PEFVisualCheck;
						case 29:
							return ParameterCode.FEF25_75_1secafterPEF;
						case 30:
							return ParameterCode.tPEFFET;
						// Positions 31 and 32 have no entry and fall through to UNKNOWN.
						case 33:
							return ParameterCode.MEF05;
						case 34:
							return ParameterCode.MEF10;
						case 35:
							return ParameterCode.MEF15;
						case 36:
							return ParameterCode.MEF20;
						case 37:
							return ParameterCode.MEF25;
						case 38:
							return ParameterCode.MEF30;
						case 39:
							return ParameterCode.MEF40;
						case 40:
							return ParameterCode.MEF50;
						case 41:
							return ParameterCode.MEF60;
						case 42:
							return ParameterCode.MEF65;
						case 43:
							return ParameterCode.MEF70;
						case 44:
							return ParameterCode.MEF80;
						case 45:
							return ParameterCode.EV050;
						case 46:
							return ParameterCode.tmEV050;
						// Positions 47 to 49 have no entry either; 50 and 51 close the table, so
						// 51 is the last named slot in the 102-byte FVC window.
						case 50:
							return ParameterCode.VALNEVIA_TWELVE_REPRODUCE_QUALITY_VALUE;
						case 51:
							return ParameterCode.FET_CONFIRM;
						default:
							return ParameterCode.UNKNOWN;
					}

				case BradeRio.TrialTypeCode.VC: // VC
					// VC slots are two bytes wide as well, and the 15 named positions fill the
					// 30-byte PAR_VC window exactly.
					ParameterLength = 2;

					switch (PositionInArray)
					{
						case 1:
							return ParameterCode.VC;
						case 2:
							return ParameterCode.ERV;
						case 3:
							return ParameterCode.IRV;
						case 4:
							return ParameterCode.ETV;
						case 5:
							return ParameterCode.TIMEIN;
						case 6:
							return ParameterCode.TIMEOUT;
						case 7:
							return ParameterCode.PESOPREDETTO_VC;
						case 8:
							return ParameterCode.IC;
						case 9:
							return ParameterCode.RR;
						case 10:
							return ParameterCode.VE;
						case 11:
							return ParameterCode.qIN10;
						case 12:
							return ParameterCode.vIN10;
						case 13:
							return ParameterCode.qOUT10;
						case 14:
							return ParameterCode.vOUT10;
						case 15:
							return ParameterCode.TvEv;
						default:
							return ParameterCode.UNKNOWN;
					}
				// MVV and oximetry lookups go to the base implementation unchanged, together with
				// ParameterLength.
				case BradeRio.TrialTypeCode.MVV:
				case BradeRio.TrialTypeCode.Oximetry:
					return base.GetParameterCode(Ttype, PositionInArray, ref ParameterLength);
				// Any other trial type gives UNKNOWN and leaves ParameterLength as the caller
				// passed it.
				default:
					return ParameterCode.UNKNOWN;
			}
		}
	}
}
