/*
 * Describes one version of a spirometer record layout and decodes values from raw bytes. A
 * Protocol is built with only a version byte. Every field layout is attached afterwards through
 * the internal ProtocolItem properties, and each property just stores and returns its own private
 * field, so one that no caller assigned still holds its default value. The GetIntValue overloads
 * turn 2, 3 or 4 raw bytes into an int under a chosen Endianness. GetRecordType maps an INFOREC
 * value to a RecordType by device type and family, and the is...Test methods read single bits of
 * an FLTEST value.
 */
using System;

namespace SymeTro
{
    /// <summary>
    /// Provides methods and data for parsing Spirometer data.
    /// </summary>
    public class Protocol
    {
        /// <summary>
        /// Slots for the classification of the record being parsed. Nothing in this class assigns
        /// or reads them; GetRecordType returns its result instead of storing it in RecordType.
        /// </summary>
        internal RecordType RecordType;
        internal RecordTestType RecordTestType;

        /// <summary>
        /// Version byte given to the constructor. The Version property can replace it later, so it
        /// is not fixed for the object's life.
        /// </summary>
        private byte _version;
        /// <summary>
        /// Backing stores for the header and patient items. Each is reached only through an
        /// internal property below, usually of the same name (STEP_TIME is reached through
        /// step_time). A field stays at its default until a caller sets it, and the getter itself
        /// raises no error for an item that this protocol version never defines.
        /// </summary>
        private ProtocolItem _PUNTA_ARCHIVIO;
        private ProtocolItem _OFFSET_ARC;
        private ProtocolItem _flag_ARCHIVIO;
        private ProtocolItem _temperature;
        private ProtocolItem _step_FV_base_A;
        private ProtocolItem _STEP_TIME;
        private ProtocolItem _ampli_FLUSSO_A;
        private ProtocolItem _NEXTREC;
        private ProtocolItem _PREVIOUSREC;
        private ProtocolItem _PREREC;
        private ProtocolItem _PROGREC;
        private ProtocolItem _PROGPRE;
        private ProtocolItem _INFOREC;
        private ProtocolItem _DATAVISIT_g;
        private ProtocolItem _DATAVISIT_m;
        private ProtocolItem _DATAVISIT_a;
        private ProtocolItem _ORE_TEST;
        private ProtocolItem _MIN_TEST;
        private ProtocolItem _SEC_TEST;
        private ProtocolItem _ORE_TEST_SVC;
        private ProtocolItem _MIN_TEST_SVC;
        private ProtocolItem _SEC_TEST_SVC;
        private ProtocolItem _ETNIC_VAL;
        private ProtocolItem _sesso;
        private ProtocolItem _eta;
        private ProtocolItem _DATA_NASC_g;
        private ProtocolItem _DATA_NASC_m;
        private ProtocolItem _DATA_NASC_a;
        private ProtocolItem _statura;
        private ProtocolItem _peso;
        private ProtocolItem _etnic_arc;
        private ProtocolItem _cod_ID_VALNEVIA;
        private ProtocolItem _cod_ID;
        private ProtocolItem _cod_ID_2;
        private ProtocolItem _cod_ID_PC;
        private ProtocolItem _flag_REC;
        private ProtocolItem _SINTOMI;
        private ProtocolItem _RISPOSTE;
        private ProtocolItem _FW_ver;
        private ProtocolItem _MMRC_DISPNEA;
        private ProtocolItem _cognome;
        private ProtocolItem _nome;
        private ProtocolItem _FUMO;
        private ProtocolItem _FREE;
        private ProtocolItem _CALIB_PRESSURE;
        private ProtocolItem _SIGARETTE;
        private ProtocolItem _FARMACO;
        private ProtocolItem _FREE_2;
        private ProtocolItem _CALIB_TEMPERATURE;
        private ProtocolItem _CALIB_HUMIDITY;
        private ProtocolItem _TIMEPOST;
        private ProtocolItem _unit_format;
        private ProtocolItem _autore;
        private ProtocolItem _Note_1;
        private ProtocolItem _Note_2;
        private ProtocolItem _Note_3;
        private ProtocolItem _Note_4;
        private ProtocolItem _Note_5;
        private ProtocolItem _oxygen;
        private ProtocolItem _dispnea;
        private ProtocolItem _fatigue;
        private ProtocolItem _mt_percorsi;
        private ProtocolItem _bp_minima_iniziale;
        private ProtocolItem _bp_minima_finale;
        private ProtocolItem _bp_massima_iniziale;
        private ProtocolItem _bp_massima_finale;
        private ProtocolItem _CORR_FVC;
        private ProtocolItem _CORR_FIVC;

        /// <summary>
        /// Items for the block after the header. As with every group here, declaration order and
        /// blank lines carry no meaning to the code, since no method iterates over these fields or
        /// depends on their order.
        /// </summary>
        private ProtocolItem _AAMMGG;
        private ProtocolItem _OOMM;
        private ProtocolItem _TurbineType;
        private ProtocolItem _ExecutedTests;
        private ProtocolItem _TurbineBatch;
        private ProtocolItem _DeltaFlow;
        private ProtocolItem _TurbineSerialNumber;
        private ProtocolItem _ExpirationTagCorrection;
        private ProtocolItem _InspirationTagCorrection;
        private ProtocolItem _CalibrationTagDate;
        private ProtocolItem _CalibrationTagHour;
        private ProtocolItem _DataCal_g;
        private ProtocolItem _DataCal_m;
        private ProtocolItem _DataCal_a;
        private ProtocolItem _ORECAL;
        private ProtocolItem _MINCAL;
        private ProtocolItem _FLTEST;
        private ProtocolItem _FLTEST_2;
        private ProtocolItem _QUALITY;
        private ProtocolItem _VARIABILITY;

        /// <summary>
        /// Items backing the properties from FVC to VEXT; this class holds only the items, never
        /// decoded parameter values.
        /// </summary>
        private ProtocolItem _FVC;
        private ProtocolItem _FEV1;
        private ProtocolItem _FEV1PEF;
        private ProtocolItem _PEF;
        private ProtocolItem _FEF75;
        private ProtocolItem _FEF2575;
        private ProtocolItem _FET;
        private ProtocolItem _PEFF;
        private ProtocolItem _FVVC;
        private ProtocolItem _FVV1;
        private ProtocolItem _FEV1pcnt;
        private ProtocolItem _FEV6;
        private ProtocolItem _FEV6p;
        private ProtocolItem _T0_EXP;
        private ProtocolItem _FEV6_FVC;
        private ProtocolItem _FEF25;
        private ProtocolItem _FEF50;
        private ProtocolItem _VEXT;

        private ProtocolItem _FIVC;
        private ProtocolItem _FIV1;
        private ProtocolItem _FIV1pcnt;
        private ProtocolItem _PIF;
        private ProtocolItem _IT;
        private ProtocolItem _ELA;

        private ProtocolItem _FVVC2;
        private ProtocolItem _FVV12;
        private ProtocolItem _PEFF2;
        private ProtocolItem _FVV6;
        private ProtocolItem _FVV62;
        private ProtocolItem _VCC2;

        private ProtocolItem _FEV3;
        private ProtocolItem _FEV3p;
        private ProtocolItem _DTPEF;
        private ProtocolItem _VEXTp;
        private ProtocolItem _TPEF;
        private ProtocolItem _PEFTIME;

        /// <summary>
        /// _FEF075p is the store behind the property FEV075p, so searching for the property name
        /// will not find the field under the same spelling.
        /// </summary>
        private ProtocolItem _FEV05;
        private ProtocolItem _FEV05p;
        private ProtocolItem _FEV075;
        private ProtocolItem _FEF075p;
        private ProtocolItem _FEV2;
        private ProtocolItem _FEV2p;
        private ProtocolItem _FEF7585;
        private ProtocolItem _FIF25;
        private ProtocolItem _FIF50;
        private ProtocolItem _FIF75;
        private ProtocolItem _R50;
        private ProtocolItem _EI;
        private ProtocolItem _RFEV;

        private ProtocolItem _PAR_10;
        private ProtocolItem _PAR_11;
        private ProtocolItem _PAR_12;
        private ProtocolItem _PAR_13;
        private ProtocolItem _FEF0212;

        private ProtocolItem _MvvCALC;

        private ProtocolItem _EVC;
        private ProtocolItem _IVC;
        private ProtocolItem _IC;
        private ProtocolItem _VCC;
        private ProtocolItem _SIT;
        private ProtocolItem _SET;
        private ProtocolItem _IRV;
        private ProtocolItem _ERV;
        private ProtocolItem _TV;
        private ProtocolItem _MV;
        private ProtocolItem _RR;
        private ProtocolItem _TI;
        private ProtocolItem _TE;
        private ProtocolItem _VTTI;
        private ProtocolItem _TETI;
        private ProtocolItem _MVV;
        private ProtocolItem _PAR_14;
        /// <summary>
        /// _NUMVC and _NUMMVV are exposed as NUM_VC and NUM_MVV, with an underscore the fields
        /// lack; the other counters here keep their field names.
        /// </summary>
        private ProtocolItem _NUMVT;
        private ProtocolItem _NUMVC;
        private ProtocolItem _NUMMVV;
        private ProtocolItem _PAR_VC;
        private ProtocolItem _PAR_MVV;
        private ProtocolItem _PAR_LOOP1;
        private ProtocolItem _PAR_LOOP2;
        private ProtocolItem _PAR_LOOP3;
        private ProtocolItem _NUM_LOOP;
        private ProtocolItem _NUM_LOOP1;
        private ProtocolItem _NUM_LOOP2;
        private ProtocolItem _NUM_LOOP3;
        private ProtocolItem _NUMEXP;
        private ProtocolItem _NUMINS;
        private ProtocolItem _CURVE_FVC_EX;
        private ProtocolItem _CURVE_FVC_IN;
        private ProtocolItem _CURVE_VT;
        private ProtocolItem _CURVE_VC;

        /// <summary>
        /// These back the properties of the same names from NUM_OSS to CURVE_OSS, except
        /// _movimento, which is exposed as MOVIMENTO.
        /// </summary>
        private ProtocolItem _NUM_OSS;
        private ProtocolItem _STEP_T_OSS;
        private ProtocolItem _FIBR_ATRIALE;
        private ProtocolItem _FREE1;
        private ProtocolItem _INFO_OSSI;
        private ProtocolItem _PASSI;
        private ProtocolItem _DURATA_TEST;
        private ProtocolItem _TEMPO_ANALISI;
        private ProtocolItem _SPO2_MEDIA;
        private ProtocolItem _BPM_MEDIA;
        private ProtocolItem _T88;
        private ProtocolItem _T89;
        private ProtocolItem _T90;
        private ProtocolItem _T40;
        private ProtocolItem _T120;
        private ProtocolItem _NOD89;
        private ProtocolItem _ODI;
        private ProtocolItem _AUC;
        private ProtocolItem _movimento;

        private ProtocolItem _CURVE_OSS;

        /// <summary>
        /// Stores behind the last two ProtocolItem properties of the class, PAR_FVC and PAR_OXI.
        /// </summary>
        private ProtocolItem _PAR_FVC;
        private ProtocolItem _PAR_OXI;

        /// <summary>
        /// Sets only the version. StructureID, StructureVersion, StructureLength and every
        /// ProtocolItem are left at their defaults, so a caller has to fill them in before the
        /// object can describe a record.
        /// </summary>
        internal Protocol(byte version)
        {
            _version = version;
        }

        /// <summary>
        /// Read-write, so the version can be changed after construction. Nothing else in the class
        /// reacts to a change, and items already assigned stay as they were.
        /// </summary>
        internal byte Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Auto-properties with no checks; all three start at zero until assigned. StructureLength
        /// is a long, so it can hold lengths beyond int range.
        /// </summary>
        internal byte StructureID { get; set; }
        internal byte StructureVersion { get; set; }
        internal long StructureLength { get; set; }

        /// <summary>
        /// Reads len bytes starting at offset and hands them to the overload for that width. Only
        /// len 2, 3 and 4 are handled. Any other length, including 0 and 1, returns 0 without
        /// touching the buffer, so a zero result cannot tell a real zero from an unsupported width.
        /// The bytes are indexed with no range check, so offset + len past the end of buffer raises
        /// IndexOutOfRangeException, and a null buffer raises NullReferenceException.
        /// </summary>
        internal int GetIntValue(byte[] buffer, int offset, int len, BradeRio.Endianness endianess)
        {
            // Each case overwrites the locals it passes on, so these starting zeros never reach a
            // result.
            byte FirstByte = 0;
            byte SecondByte = 0;
            byte ThirdByte = 0;
            byte FourthByte = 0;
            // Widths 2 and 3 always give a non-negative result; only width 4 can come out
            // negative, as the four-byte overload explains.
            switch (len)
            {
                case 2:
                    FirstByte = buffer[offset];
                    SecondByte = buffer[offset + 1];
                    return GetIntValue(FirstByte, SecondByte, endianess);

                case 3:
                    FirstByte = buffer[offset];
                    SecondByte = buffer[offset + 1];
                    ThirdByte = buffer[offset + 2];
                    return GetIntValue(FirstByte, SecondByte, ThirdByte, endianess);

                case 4:
                    FirstByte = buffer[offset];
                    SecondByte = buffer[offset + 1];
                    ThirdByte = buffer[offset + 2];
                    FourthByte = buffer[offset + 3];
                    return GetIntValue(FirstByte, SecondByte, ThirdByte, FourthByte, endianess);
            }

            // Reached for every len other than 2, 3 or 4, negative values included.
            return 0;
        }

        /// <summary>
        /// Combines two bytes into a value from 0 to 65535. Under BigEndian the first byte is the
        /// low one: 0x12, 0x34 gives 0x34 * 256 + 0x12 = 13330. Under LittleEndian the first byte
        /// is the high one, so the same bytes give 0x1234 = 4660. Any other Endianness value,
        /// LittleEndianSwapped included, takes the LittleEndian arrangement through the line after
        /// the switch.
        /// </summary>
        internal int GetIntValue(byte FirstByte, byte SecondByte, BradeRio.Endianness endianess)
        {
            switch (endianess)
            {
                case BradeRio.Endianness.BigEndian:
                    return SecondByte * 256 + FirstByte;
                case BradeRio.Endianness.LittleEndian:
                    return FirstByte * 256 + SecondByte;
            }

            return FirstByte * 256 + SecondByte;
        }

        /// <summary>
        /// Combines three bytes into a value from 0 to 16777215. Bytes 01 02 03 give 3 * 65536 + 2
        /// * 256 + 1 = 197121 under BigEndian and 0x010203 = 66051 under LittleEndian. As in the
        /// two-byte form, every other Endianness value falls through to the LittleEndian
        /// arrangement.
        /// </summary>
        internal int GetIntValue(byte FirstByte, byte SecondByte, byte ThirdByte, BradeRio.Endianness endianess)
        {
            switch (endianess)
            {
                case BradeRio.Endianness.BigEndian:
                    return ThirdByte * 65536 + SecondByte * 256 + FirstByte;
                case BradeRio.Endianness.LittleEndian:
                    return FirstByte * 65536 + SecondByte * 256 + ThirdByte;
            }

            return FirstByte * 65536 + SecondByte * 256 + ThirdByte;
        }

        /// <summary>
        /// Combines four bytes into an int, and is the only overload with a LittleEndianSwapped
        /// case. For bytes 01 02 03 04, BigEndian gives 0x04030201 = 67305985 and LittleEndian
        /// gives 0x01020304 = 16909060. LittleEndianSwapped takes the bytes in the order third,
        /// fourth, first, second, giving 0x03040102 = 50594050. The arithmetic is done in int, so
        /// when the byte multiplied by 16777216 is 0x80 or more the sum passes int.MaxValue. In the
        /// default unchecked context it then wraps to a negative number, and in a checked context
        /// it throws OverflowException.
        /// </summary>
        internal int GetIntValue(byte FirstByte, byte SecondByte, byte ThirdByte, byte FourthByte, BradeRio.Endianness endianess)
        {
            switch (endianess)
            {
                case BradeRio.Endianness.BigEndian:
                    return FourthByte * 16777216 + ThirdByte * 65536 + SecondByte * 256 + FirstByte;
                case BradeRio.Endianness.LittleEndian:
                    return FirstByte * 16777216 + SecondByte * 65536 + ThirdByte * 256 + FourthByte;
                case BradeRio.Endianness.LittleEndianSwapped:
                    return ThirdByte * 16777216 + FourthByte * 65536 + FirstByte * 256 + SecondByte;
            }

            return FirstByte * 16777216 + SecondByte * 65536 + ThirdByte * 256 + FourthByte;
        }

        /// <summary>
        /// Plain accessors over the fields declared above. Each setter stores the given item as is
        /// and each getter returns it, with no validation or lazy creation, and the order of set
        /// and get inside each block has no effect.
        /// </summary>
        internal ProtocolItem PUNTA_ARCHIVIO
        {
            set { _PUNTA_ARCHIVIO = value; }
            get { return _PUNTA_ARCHIVIO; }
        }

        internal ProtocolItem OFFSET_ARC
        {
            set { _OFFSET_ARC = value; }
            get { return _OFFSET_ARC; }
        }

        internal ProtocolItem flag_ARCHIVIO
        {
            set { _flag_ARCHIVIO = value; }
            get { return _flag_ARCHIVIO; }
        }

        internal ProtocolItem temperature
        {
            set { _temperature = value; }
            get { return _temperature; }
        }

        internal ProtocolItem step_FV_base_A
        {
            set { _step_FV_base_A = value; }
            get { return _step_FV_base_A; }
        }

        /// <summary>
        /// The property is spelled step_time while its field is _STEP_TIME.
        /// </summary>
        internal ProtocolItem step_time
        {
            set { _STEP_TIME = value; }
            get { return _STEP_TIME; }
        }

        internal ProtocolItem ampli_FLUSSO_A
        {
            set { _ampli_FLUSSO_A = value; }
            get { return _ampli_FLUSSO_A; }
        }

        internal ProtocolItem NEXTREC
        {
            set { _NEXTREC = value; }
            get { return _NEXTREC; }
        }

        internal ProtocolItem PREVIOUSREC
        {
            set { _PREVIOUSREC = value; }
            get { return _PREVIOUSREC; }
        }

        internal ProtocolItem PROGREC
        {
            set { _PROGREC = value; }
            get { return _PROGREC; }
        }

        internal ProtocolItem PREREC
        {
            set { _PREREC = value; }
            get { return _PREREC; }
        }

        internal ProtocolItem PROGPRE
        {
            set { _PROGPRE = value; }
            get { return _PROGPRE; }
        }

        internal ProtocolItem INFOREC
        {
            set { _INFOREC = value; }
            get { return _INFOREC; }
        }

        /// <summary>
        /// The _g, _m and _a parts are three separate items; nothing in this class combines them
        /// into one value, and the same holds for DATA_NASC and DataCal below.
        /// </summary>
        internal ProtocolItem DATAVISIT_g
        {
            set { _DATAVISIT_g = value; }
            get { return _DATAVISIT_g; }
        }

        internal ProtocolItem DATAVISIT_m
        {
            set { _DATAVISIT_m = value; }
            get { return _DATAVISIT_m; }
        }

        internal ProtocolItem DATAVISIT_a
        {
            set { _DATAVISIT_a = value; }
            get { return _DATAVISIT_a; }
        }

        /// <summary>
        /// Hours, minutes and seconds are separate items here too, with a second set carrying the
        /// _SVC suffix; the class neither pairs nor checks them.
        /// </summary>
        internal ProtocolItem ORE_TEST
        {
            set { _ORE_TEST = value; }
            get { return _ORE_TEST; }
        }

        internal ProtocolItem MIN_TEST
        {
            set { _MIN_TEST = value; }
            get { return _MIN_TEST; }
        }

        internal ProtocolItem SEC_TEST
        {
            set { _SEC_TEST = value; }
            get { return _SEC_TEST; }
        }

        internal ProtocolItem ORE_TEST_SVC
        {
            set { _ORE_TEST_SVC = value; }
            get { return _ORE_TEST_SVC; }
        }

        internal ProtocolItem MIN_TEST_SVC
        {
            set { _MIN_TEST_SVC = value; }
            get { return _MIN_TEST_SVC; }
        }

        internal ProtocolItem SEC_TEST_SVC
        {
            set { _SEC_TEST_SVC = value; }
            get { return _SEC_TEST_SVC; }
        }

        internal ProtocolItem ETNIC_VAL
        {
            set { _ETNIC_VAL = value; }
            get { return _ETNIC_VAL; }
        }

        internal ProtocolItem sesso
        {
            set { _sesso = value; }
            get { return _sesso; }
        }

        internal ProtocolItem eta
        {
            set { _eta = value; }
            get { return _eta; }
        }

        internal ProtocolItem DATA_NASC_g
        {
            set { _DATA_NASC_g = value; }
            get { return _DATA_NASC_g; }
        }

        internal ProtocolItem DATA_NASC_m
        {
            set { _DATA_NASC_m = value; }
            get { return _DATA_NASC_m; }
        }

        internal ProtocolItem DATA_NASC_a
        {
            set { _DATA_NASC_a = value; }
            get { return _DATA_NASC_a; }
        }

        internal ProtocolItem statura
        {
            set { _statura = value; }
            get { return _statura; }
        }

        internal ProtocolItem peso
        {
            set { _peso = value; }
            get { return _peso; }
        }

        internal ProtocolItem etnic_arc
        {
            set { _etnic_arc = value; }
            get { return _etnic_arc; }
        }

        internal ProtocolItem cod_ID_VALNEVIA
        {
            set { _cod_ID_VALNEVIA = value; }
            get { return _cod_ID_VALNEVIA; }
        }

        internal ProtocolItem cod_ID
        {
            set { _cod_ID = value; }
            get { return _cod_ID; }
        }

        internal ProtocolItem cod_ID_2
        {
            set { _cod_ID_2 = value; }
            get { return _cod_ID_2; }
        }

        internal ProtocolItem cod_ID_PC
        {
            set { _cod_ID_PC = value; }
            get { return _cod_ID_PC; }
        }

        internal ProtocolItem flag_REC
        {
            set { _flag_REC = value; }
            get { return _flag_REC; }
        }

        internal ProtocolItem SINTOMI
        {
            set { _SINTOMI = value; }
            get { return _SINTOMI; }
        }

        internal ProtocolItem RISPOSTE
        {
            set { _RISPOSTE = value; }
            get { return _RISPOSTE; }
        }

        internal ProtocolItem FW_ver
        {
            set { _FW_ver = value; }
            get { return _FW_ver; }
        }

        internal ProtocolItem MMRC_DISPNEA
        {
            set { _MMRC_DISPNEA = value; }
            get { return _MMRC_DISPNEA; }
        }

        internal ProtocolItem cognome
        {
            set { _cognome = value; }
            get { return _cognome; }
        }

        internal ProtocolItem nome
        {
            set { _nome = value; }
            get { return _nome; }
        }

        internal ProtocolItem FUMO
        {
            set { _FUMO = value; }
            get { return _FUMO; }
        }

        internal ProtocolItem CALIB_PRESSURE
        {
            set { _CALIB_PRESSURE = value; }
            get { return _CALIB_PRESSURE; }
        }

        internal ProtocolItem CALIB_TEMPERATURE
        {
            set { _CALIB_TEMPERATURE = value; }
            get { return _CALIB_TEMPERATURE; }
        }

        internal ProtocolItem CALIB_HUMIDITY
        {
            set { _CALIB_HUMIDITY = value; }
            get { return _CALIB_HUMIDITY; }
        }

        internal ProtocolItem SIGARETTE
        {
            set { _SIGARETTE = value; }
            get { return _SIGARETTE; }
        }

        internal ProtocolItem FARMACO
        {
            set { _FARMACO = value; }
            get { return _FARMACO; }
        }

        internal ProtocolItem TIMEPOST
        {
            set { _TIMEPOST = value; }
            get { return _TIMEPOST; }
        }

        internal ProtocolItem unit_format
        {
            set { _unit_format = value; }
            get { return _unit_format; }
        }

        internal ProtocolItem autore
        {
            set { _autore = value; }
            get { return _autore; }
        }

        internal ProtocolItem Note_1
        {
            set { _Note_1 = value; }
            get { return _Note_1; }
        }

        internal ProtocolItem Note_2
        {
            set { _Note_2 = value; }
            get { return _Note_2; }
        }

        internal ProtocolItem Note_3
        {
            set { _Note_3 = value; }
            get { return _Note_3; }
        }

        internal ProtocolItem Note_4
        {
            set { _Note_4 = value; }
            get { return _Note_4; }
        }

        internal ProtocolItem Note_5
        {
            set { _Note_5 = value; }
            get { return _Note_5; }
        }

        /// <summary>
        /// Upper-case accessors over the lower-case fields _oxygen, _dispnea, _fatigue,
        /// _mt_percorsi and the four _bp_ fields; this is the one place where case differs between
        /// field and property in a whole run.
        /// </summary>
        internal ProtocolItem OXYGEN
        {
            set { _oxygen = value; }
            get { return _oxygen; }
        }

        internal ProtocolItem DISPNEA
        {
            set { _dispnea = value; }
            get { return _dispnea; }
        }

        internal ProtocolItem FATIGUE
        {
            set { _fatigue = value; }
            get { return _fatigue; }
        }

        internal ProtocolItem MT_PERCORSI
        {
            set { _mt_percorsi = value; }
            get { return _mt_percorsi; }
        }

        internal ProtocolItem BP_MINIMA_INIZIALE
        {
            set { _bp_minima_iniziale = value; }
            get { return _bp_minima_iniziale; }
        }

        internal ProtocolItem BP_MINIMA_FINALE
        {
            set { _bp_minima_finale = value; }
            get { return _bp_minima_finale; }
        }

        internal ProtocolItem BP_MASSIMA_INIZIALE
        {
            set { _bp_massima_iniziale = value; }
            get { return _bp_massima_iniziale; }
        }

        internal ProtocolItem BP_MASSIMA_FINALE
        {
            set { _bp_massima_finale = value; }
            get { return _bp_massima_finale; }
        }

        internal ProtocolItem CORR_FVC
        {
            set { _CORR_FVC = value; }
            get { return _CORR_FVC; }
        }

        internal ProtocolItem CORR_FIVC
        {
            set { _CORR_FIVC = value; }
            get { return _CORR_FIVC; }
        }

        internal ProtocolItem AAMMGG
        {
            set { _AAMMGG = value; }
            get { return _AAMMGG; }
        }

        internal ProtocolItem OOMM
        {
            set { _OOMM = value; }
            get { return _OOMM; }
        }

        internal ProtocolItem TurbineType
        {
            set { _TurbineType = value; }
            get { return _TurbineType; }
        }

        internal ProtocolItem ExecutedTests
        {
            set { _ExecutedTests = value; }
            get { return _ExecutedTests; }
        }

        internal ProtocolItem TurbineBatch
        {
            set { _TurbineBatch = value; }
            get { return _TurbineBatch; }
        }

        internal ProtocolItem DeltaFlow
        {
            set { _DeltaFlow = value; }
            get { return _DeltaFlow; }
        }

        internal ProtocolItem TurbineSerialNumber
        {
            set { _TurbineSerialNumber = value; }
            get { return _TurbineSerialNumber; }
        }

        internal ProtocolItem ExpirationTagCorrection
        {
            set { _ExpirationTagCorrection = value; }
            get { return _ExpirationTagCorrection; }
        }

        internal ProtocolItem InspirationTagCorrection
        {
            set { _InspirationTagCorrection = value; }
            get { return _InspirationTagCorrection; }
        }

        internal ProtocolItem CalibrationTagDate
        {
            set { _CalibrationTagDate = value; }
            get { return _CalibrationTagDate; }
        }

        internal ProtocolItem CalibrationTagHour
        {
            set { _CalibrationTagHour = value; }
            get { return _CalibrationTagHour; }
        }

        internal ProtocolItem DataCal_g
        {
            set { _DataCal_g = value; }
            get { return _DataCal_g; }
        }

        internal ProtocolItem DataCal_m
        {
            set { _DataCal_m = value; }
            get { return _DataCal_m; }
        }

        internal ProtocolItem DataCal_a
        {
            set { _DataCal_a = value; }
            get { return _DataCal_a; }
        }

        /// <summary>
        /// ORE_CAL and MIN_CAL store into _ORECAL and _MINCAL, whose names lack the underscore.
        /// </summary>
        internal ProtocolItem ORE_CAL
        {
            set { _ORECAL = value; }
            get { return _ORECAL; }
        }

        internal ProtocolItem MIN_CAL
        {
            set { _MINCAL = value; }
            get { return _MINCAL; }
        }

        /// <summary>
        /// FLTEST and FLTEST_2 are separate items. The bit tests at the end of the class take an
        /// already decoded int rather than reading either item.
        /// </summary>
        internal ProtocolItem FLTEST
        {
            set { _FLTEST = value; }
            get { return _FLTEST; }
        }

        internal ProtocolItem FLTEST_2
        {
            set { _FLTEST_2 = value; }
            get { return _FLTEST_2; }
        }

        internal ProtocolItem QUALITY
        {
            set { _QUALITY = value; }
            get { return _QUALITY; }
        }

        internal ProtocolItem VARIABILITY
        {
            set { _VARIABILITY = value; }
            get { return _VARIABILITY; }
        }

        /// <summary>
        /// Parameter items from here on are stored exactly like the header ones; the class keeps no
        /// values of its own for them.
        /// </summary>
        internal ProtocolItem FVC
        {
            set { _FVC = value; }
            get { return _FVC; }
        }

        internal ProtocolItem FEV1
        {
            set { _FEV1 = value; }
            get { return _FEV1; }
        }

        internal ProtocolItem FEV1PEF
        {
            set { _FEV1PEF = value; }
            get { return _FEV1PEF; }
        }

        internal ProtocolItem PEF
        {
            set { _PEF = value; }
            get { return _PEF; }
        }

        internal ProtocolItem FEF75
        {
            set { _FEF75 = value; }
            get { return _FEF75; }
        }

        internal ProtocolItem FEF2575
        {
            set { _FEF2575 = value; }
            get { return _FEF2575; }
        }

        internal ProtocolItem FET
        {
            set { _FET = value; }
            get { return _FET; }
        }

        internal ProtocolItem PEFF
        {
            set { _PEFF = value; }
            get { return _PEFF; }
        }

        internal ProtocolItem FVVC
        {
            set { _FVVC = value; }
            get { return _FVVC; }
        }

        internal ProtocolItem FVV1
        {
            set { _FVV1 = value; }
            get { return _FVV1; }
        }

        internal ProtocolItem FEV1pcnt
        {
            set { _FEV1pcnt = value; }
            get { return _FEV1pcnt; }
        }

        internal ProtocolItem FEV6
        {
            set { _FEV6 = value; }
            get { return _FEV6; }
        }

        internal ProtocolItem FEV6p
        {
            set { _FEV6p = value; }
            get { return _FEV6p; }
        }

        internal ProtocolItem FEV6_FVC
        {
            set { _FEV6_FVC = value; }
            get { return _FEV6_FVC; }
        }

        internal ProtocolItem T0_EXP
        {
            set { _T0_EXP = value; }
            get { return _T0_EXP; }
        }

        internal ProtocolItem FEF25
        {
            set { _FEF25 = value; }
            get { return _FEF25; }
        }

        internal ProtocolItem FEF50
        {
            set { _FEF50 = value; }
            get { return _FEF50; }
        }

        internal ProtocolItem VEXT
        {
            set { _VEXT = value; }
            get { return _VEXT; }
        }

        internal ProtocolItem FIVC
        {
            set { _FIVC = value; }
            get { return _FIVC; }
        }

        internal ProtocolItem FIV1
        {
            set { _FIV1 = value; }
            get { return _FIV1; }
        }

        internal ProtocolItem FIV1pcnt
        {
            set { _FIV1pcnt = value; }
            get { return _FIV1pcnt; }
        }

        internal ProtocolItem PIF
        {
            set { _PIF = value; }
            get { return _PIF; }
        }

        internal ProtocolItem IT
        {
            set { _IT = value; }
            get { return _IT; }
        }

        internal ProtocolItem ELA
        {
            set { _ELA = value; }
            get { return _ELA; }
        }

        internal ProtocolItem FVVC2
        {
            set { _FVVC2 = value; }
            get { return _FVVC2; }
        }

        internal ProtocolItem FVV12
        {
            set { _FVV12 = value; }
            get { return _FVV12; }
        }

        internal ProtocolItem PEFF2
        {
            set { _PEFF2 = value; }
            get { return _PEFF2; }
        }

        internal ProtocolItem FVV6
        {
            set { _FVV6 = value; }
            get { return _FVV6; }
        }

        internal ProtocolItem FVV62
        {
            set { _FVV62 = value; }
            get { return _FVV62; }
        }

        internal ProtocolItem VCC2
        {
            set { _VCC2 = value; }
            get { return _VCC2; }
        }

        internal ProtocolItem FEV3
        {
            set { _FEV3 = value; }
            get { return _FEV3; }
        }

        internal ProtocolItem FEV3p
        {
            set { _FEV3p = value; }
            get { return _FEV3p; }
        }

        internal ProtocolItem DTPEF
        {
            set { _DTPEF = value; }
            get { return _DTPEF; }
        }

        internal ProtocolItem VEXTp
        {
            set { _VEXTp = value; }
            get { return _VEXTp; }
        }

        internal ProtocolItem TPEF
        {
            set { _TPEF = value; }
            get { return _TPEF; }
        }

        internal ProtocolItem PEFTIME
        {
            set { _PEFTIME = value; }
            get { return _PEFTIME; }
        }

        internal ProtocolItem FEV05
        {
            set { _FEV05 = value; }
            get { return _FEV05; }
        }

        internal ProtocolItem FEV05p
        {
            set { _FEV05p = value; }
            get { return _FEV05p; }
        }

        internal ProtocolItem FEV075
        {
            set { _FEV075 = value; }
            get { return _FEV075; }
        }

        /// <summary>
        /// Stores into _FEF075p, so the field and property names differ in more than case.
        /// </summary>
        internal ProtocolItem FEV075p
        {
            set { _FEF075p = value; }
            get { return _FEF075p; }
        }

        internal ProtocolItem FEV2
        {
            set { _FEV2 = value; }
            get { return _FEV2; }
        }

        internal ProtocolItem FEV2p
        {
            set { _FEV2p = value; }
            get { return _FEV2p; }
        }

        internal ProtocolItem FEF7585
        {
            set { _FEF7585 = value; }
            get { return _FEF7585; }
        }

        internal ProtocolItem FIF25
        {
            set { _FIF25 = value; }
            get { return _FIF25; }
        }

        internal ProtocolItem FIF50
        {
            set { _FIF50 = value; }
            get { return _FIF50; }
        }

        internal ProtocolItem FIF75
        {
            set { _FIF75 = value; }
            get { return _FIF75; }
        }

        internal ProtocolItem R50
        {
            set { _R50 = value; }
            get { return _R50; }
        }

        internal ProtocolItem EI
        {
            set { _EI = value; }
            get { return _EI; }
        }

        internal ProtocolItem RFEV
        {
            set { _RFEV = value; }
            get { return _RFEV; }
        }

        internal ProtocolItem FEF0212
        {
            set { _FEF0212 = value; }
            get { return _FEF0212; }
        }

        internal ProtocolItem MvvCALC
        {
            set { _MvvCALC = value; }
            get { return _MvvCALC; }
        }

        internal ProtocolItem EVC
        {
            set { _EVC = value; }
            get { return _EVC; }
        }

        internal ProtocolItem IVC
        {
            set { _IVC = value; }
            get { return _IVC; }
        }

        internal ProtocolItem IC
        {
            set { _IC = value; }
            get { return _IC; }
        }

        internal ProtocolItem VCC
        {
            set { _VCC = value; }
            get { return _VCC; }
        }

        internal ProtocolItem SET
        {
            set { _SET = value; }
            get { return _SET; }
        }

        internal ProtocolItem SIT
        {
            set { _SIT = value; }
            get { return _SIT; }
        }

        internal ProtocolItem IRV
        {
            set { _IRV = value; }
            get { return _IRV; }
        }

        internal ProtocolItem ERV
        {
            set { _ERV = value; }
            get { return _ERV; }
        }

        internal ProtocolItem TV
        {
            set { _TV = value; }
            get { return _TV; }
        }

        internal ProtocolItem MV
        {
            set { _MV = value; }
            get { return _MV; }
        }

        internal ProtocolItem RR
        {
            set { _RR = value; }
            get { return _RR; }
        }

        internal ProtocolItem TI
        {
            set { _TI = value; }
            get { return _TI; }
        }

        internal ProtocolItem TE
        {
            set { _TE = value; }
            get { return _TE; }
        }

        internal ProtocolItem VTTI
        {
            set { _VTTI = value; }
            get { return _VTTI; }
        }

        internal ProtocolItem TETI
        {
            set { _TETI = value; }
            get { return _TETI; }
        }

        internal ProtocolItem MVV
        {
            set { _MVV = value; }
            get { return _MVV; }
        }

        internal ProtocolItem PAR_14
        {
            set { _PAR_14 = value; }
            get { return _PAR_14; }
        }

        internal ProtocolItem NUMVT
        {
            set { _NUMVT = value; }
            get { return _NUMVT; }
        }

        internal ProtocolItem NUM_LOOP
        {
            set { _NUM_LOOP = value; }
            get { return _NUM_LOOP; }
        }
        internal ProtocolItem NUMEXP
        {
            set { _NUMEXP = value; }
            get { return _NUMEXP; }
        }

        internal ProtocolItem NUMINS
        {
            set { _NUMINS = value; }
            get { return _NUMINS; }
        }

        /// <summary>
        /// The CURVE_ items are stored like any other item; this class reads no samples from them.
        /// </summary>
        internal ProtocolItem CURVE_FVC_EX
        {
            set { _CURVE_FVC_EX = value; }
            get { return _CURVE_FVC_EX; }
        }

        internal ProtocolItem CURVE_FVC_IN
        {
            set { _CURVE_FVC_IN = value; }
            get { return _CURVE_FVC_IN; }
        }

        internal ProtocolItem CURVE_VT
        {
            set { _CURVE_VT = value; }
            get { return _CURVE_VT; }
        }

        internal ProtocolItem CURVE_VC
        {
            set { _CURVE_VC = value; }
            get { return _CURVE_VC; }
        }

        /// <summary>
        /// NUM_VC and NUM_MVV store into _NUMVC and _NUMMVV.
        /// </summary>
        internal ProtocolItem NUM_VC
        {
            set { _NUMVC = value; }
            get { return _NUMVC; }
        }

        internal ProtocolItem NUM_MVV
        {
            set { _NUMMVV = value; }
            get { return _NUMMVV; }
        }

        internal ProtocolItem NUM_LOOP1
        {
            set { _NUM_LOOP1 = value; }
            get { return _NUM_LOOP1; }
        }

        internal ProtocolItem NUM_LOOP2
        {
            set { _NUM_LOOP2 = value; }
            get { return _NUM_LOOP2; }
        }

        internal ProtocolItem NUM_LOOP3
        {
            set { _NUM_LOOP3 = value; }
            get { return _NUM_LOOP3; }
        }

        internal ProtocolItem PAR_VC
        {
            set { _PAR_VC = value; }
            get { return _PAR_VC; }
        }

        internal ProtocolItem PAR_MVV
        {
            set { _PAR_MVV = value; }
            get { return _PAR_MVV; }
        }

        internal ProtocolItem PAR_LOOP1
        {
            set { _PAR_LOOP1 = value; }
            get { return _PAR_LOOP1; }
        }

        internal ProtocolItem PAR_LOOP2
        {
            set { _PAR_LOOP2 = value; }
            get { return _PAR_LOOP2; }
        }

        internal ProtocolItem PAR_LOOP3
        {
            set { _PAR_LOOP3 = value; }
            get { return _PAR_LOOP3; }
        }

        internal ProtocolItem NUM_OSS
        {
            set { _NUM_OSS = value; }
            get { return _NUM_OSS; }
        }

        internal ProtocolItem STEP_T_OSS
        {
            set { _STEP_T_OSS = value; }
            get { return _STEP_T_OSS; }
        }

        internal ProtocolItem FIBR_ATRIALE
        {
            set { _FIBR_ATRIALE = value; }
            get { return _FIBR_ATRIALE; }
        }

        internal ProtocolItem FREE1
        {
            set { _FREE1 = value; }
            get { return _FREE1; }
        }

        internal ProtocolItem INFO_OSSI
        {
            set { _INFO_OSSI = value; }
            get { return _INFO_OSSI; }
        }

        internal ProtocolItem PASSI
        {
            set { _PASSI = value; }
            get { return _PASSI; }
        }

        internal ProtocolItem DURATA_TEST
        {
            set { _DURATA_TEST = value; }
            get { return _DURATA_TEST; }
        }

        internal ProtocolItem TEMPO_ANALISI
        {
            set { _TEMPO_ANALISI = value; }
            get { return _TEMPO_ANALISI; }
        }

        internal ProtocolItem SPO2_MEDIA
        {
            set { _SPO2_MEDIA = value; }
            get { return _SPO2_MEDIA; }
        }

        internal ProtocolItem BPM_MEDIA
        {
            set { _BPM_MEDIA = value; }
            get { return _BPM_MEDIA; }
        }

        internal ProtocolItem T88
        {
            set { _T88 = value; }
            get { return _T88; }
        }

        internal ProtocolItem T89
        {
            set { _T89 = value; }
            get { return _T89; }
        }

        internal ProtocolItem T90
        {
            set { _T90 = value; }
            get { return _T90; }
        }

        internal ProtocolItem T40
        {
            set { _T40 = value; }
            get { return _T40; }
        }

        internal ProtocolItem T120
        {
            set { _T120 = value; }
            get { return _T120; }
        }

        internal ProtocolItem NOD89
        {
            set { _NOD89 = value; }
            get { return _NOD89; }
        }

        internal ProtocolItem ODI
        {
            set { _ODI = value; }
            get { return _ODI; }
        }

        internal ProtocolItem AUC
        {
            set { _AUC = value; }
            get { return _AUC; }
        }

        /// <summary>
        /// Stores into the lower-case field _movimento.
        /// </summary>
        internal ProtocolItem MOVIMENTO
        {
            set { _movimento = value; }
            get { return _movimento; }
        }

        internal ProtocolItem CURVE_OSS
        {
            set { _CURVE_OSS = value; }
            get { return _CURVE_OSS; }
        }

        /// <summary>
        /// Plain stores like the rest; the FLTEST helpers below consult neither these nor any other
        /// item.
        /// </summary>
        internal ProtocolItem PAR_FVC
        {
            set { _PAR_FVC = value; }
            get { return _PAR_FVC; }
        }

        internal ProtocolItem PAR_OXI
        {
            set { _PAR_OXI = value; }
            get { return _PAR_OXI; }
        }

        /// <summary>
        /// Classifies an INFOREC value. The device type is checked first, so a Spida5 or SpidaWeb
        /// uses its own table even when deviceFamily says EasyOne; otherwise the EasyOne family or
        /// an EasyOneConnect uses the second table. Both tables match the full inforec, not the
        /// masked value. A value neither table knows, or any value from another device, falls to
        /// the shared rule: SubRecord when the low 15 bits equal 1, otherwise MainRecord. For
        /// example, 0x8001 (32769) matches no table but masks to 1, so it is a SubRecord on every
        /// device.
        /// </summary>
        internal RecordType GetRecordType(int inforec, BradeRio.DeviceFamily deviceFamily, BradeRio.DeviceType deviceType)
        {
            // get last 15 bits of INFOREC
            int inforec15 = inforec & 0x7FFF; //32767

            // Spida5
            if (deviceType == BradeRio.DeviceType.Spida5 || deviceType == BradeRio.DeviceType.SpidaWeb)
            {
                // Values with no case here, such as 3 or 4, leave the switch and reach the masked
                // check below. On Spida5 a 4 therefore becomes a MainRecord, not Symptoms.
                switch (inforec)
                {
                    // 0 is a MainRecord on every branch, whether through these tables or through
                    // the masked rule.
                    case 0:
                        return RecordType.MainRecord;
                    // 1 and 17 both give SubRecord here; on any other device 17 would be a
                    // MainRecord, since 17 masked is still 17.
                    case 1:
                    case 17: 
                        return RecordType.SubRecord;
                    // TurbineCheck, PatientInfo and QuickTest are returned only on this branch; no
                    // other table or the fallback produces them.
                    case 2: 
                        return RecordType.TurbineCheck;
                    case 8: 
                        return RecordType.PatientInfo;
                    case 16: 
                        return RecordType.QuickTest;
                }
            }
            // Easyone family
            else if (deviceFamily == BradeRio.DeviceFamily.EasyOne || deviceType == BradeRio.DeviceType.EasyOneConnect)
            {
                // Here 0, 2 and 3 all map to MainRecord, so on these devices a 2 is not a
                // TurbineCheck as on Spida5. Values 8 and 16 fall through to MainRecord instead of
                // PatientInfo or QuickTest.
                switch (inforec)
                {
                    case 0:
                    case 2:
                    case 3:
                        return RecordType.MainRecord;
                    // Only an exact 1 matches here; 0x8001 misses this case but still becomes a
                    // SubRecord through the masked check below.
                    case 1:
                        return RecordType.SubRecord;
                    // Symptoms is reachable only on this branch; neither the Spida5 table nor the
                    // fallback returns it.
                    case 4: 
                        return RecordType.Symptoms;
                }
            }

            // SPIROPRO or any other device: look at last 15 bits of INFOREC
            if (inforec15 == 1) 
                return RecordType.SubRecord;

            // No condition, it is a MainRecord!
            return RecordType.MainRecord;
        }

        /// <summary>
        /// Tests only bit 5 of FLTEST, with the bit index as ParserUtils.IsBitSetTo1 counts it. Any
        /// FLTEST with that bit clear, including 0, counts as spirometry whatever its other bits
        /// say.
        /// </summary>
        internal bool isSpirometryRecord(int FLTEST, Protocol currProtocol)
        {
            if (ParserUtils.IsBitSetTo1(FLTEST, 5))
            {
                // This is a VO2max record
                return false;
            }
            else
            {
                // This is a spirometry record
                return true;
            }
        }

        /// <summary>
        /// True when bit 3 of FLTEST is set. The test-type checks are independent, so one FLTEST
        /// can pass isFVCTest, isVCTest and isMVVTest at once. None of them looks at bit 5, so they
        /// can report a test type even for a value that isSpirometryRecord rejects.
        /// </summary>
        internal bool isFVCTest(int FLTEST, Protocol currProtocol)
        {
            if (ParserUtils.IsBitSetTo1(FLTEST, 3))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as isFVCTest, on bit 1; an FLTEST of 0 fails all three test-type checks.
        /// </summary>
        internal bool isVCTest(int FLTEST, Protocol currProtocol)
        {
            if (ParserUtils.IsBitSetTo1(FLTEST, 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern again, on bit 2. The result depends only on that bit, so the other flags
        /// neither block nor imply it.
        /// </summary>
        internal bool isMVVTest(int FLTEST, Protocol currProtocol)
        {
            if (ParserUtils.IsBitSetTo1(FLTEST, 2))
            {
                return true;
            }
            return false;
        }
    }
}
