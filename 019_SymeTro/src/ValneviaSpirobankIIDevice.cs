/*
 * Maps and reads binary test records for the Spirobank II family, both from the USB archive and
 * from the last-test areas received over USB or BLE. GetUsbArchiveRecordStructure reads the
 * record-type and test-flag words and fills the shared Protocol with offset and length descriptors
 * (ProtocolItem). GetUsbArchiveRawValues then reads values at those descriptors from the same
 * archive, so the two must run in that order on the same bytes. GetUsbAreaLastStructure and
 * GetBleAreaLastStructure set fixed last-test layouts, and GetBleAreaLastValue reads BLE buffers
 * into them and rebuilds the curves. GetFormattedParameterArray packs parameter blocks into a
 * code, length and value stream using position tables, and ParseUsbArchiveOximetryRecord repacks
 * an oximetry curve behind a 60-byte header.
 */
using System;
using System.Collections.Generic;
using BradeRio;
using static SymeTro.ParserUtils;

namespace SymeTro
{
    /// <summary>
    /// Archive content of devices of Spirobank II family
    /// </summary>
    internal static class ValneviaSpirobankIIDevice
    {
        /// <summary>
        /// Sets every ProtocolItem of one archive record at absolute positions, recordOffset plus
        /// the field offset, and reads only two words from Archive to choose a layout. The INFOREC
        /// word selects main or sub record, and the FLTEST word selects spirometry or oximetry. A
        /// sub record has no patient block, so its test fields start at 36 instead of 160. Every
        /// later spirometry or oximetry offset in a sub record is exactly 124 bytes lower than in a
        /// main record. Items this layout does not use are left as they were on currProtocol.
        /// </summary>
        internal static void GetUsbArchiveRecordStructure(int recordOffset, byte[] Archive, Protocol currProtocol, Endianness currEndianess)
        {
            /*
            0       U32     NEXTREC Prossimo record
            4       U16     PROGREC Progressivo del record attuale
            6       U16     PROGPRE NON MI ricordo a cosa serve visto che e' uguale a PROGREC! HELP!
            8       U16     INFOREC tipo di record (main,sub .... vedi sotto)
            10      U16     TEMPERAT    temperatura
            12      U16     DATAVISIT_g
            14      U16     DATAVISIT_m
            16      U16     DATAVISIT_a
            18      U16     ORE_TEST
            20      U16     MIN_TEST
            22      U16     SEC_TEST    ora/minuti/secondi del test
            26      U16     ETNIC_VAL   razza del paziente vedi sotto
            28      U16     sesso  sesso del paziente vedi sotto 
            30      U16     eta    eta del paziente
            32      U16     DATA_NASC_g
            34      U16     DATA_NASC_m
            36      U16     DATA_NASC_a data di nascita paziente
            38      U16     statura  statura paziente
            40      U16     peso  peso paziente
            42      U16     etnic_arc      razza della norma usata
            44      U16     cod_ID codcie paziente (ID in decimale)
            46      C[15]   cod_ID_PC  codice identificativo paziente  (ID stringa da 20)
            66      U16     flag_REC   flag indicante se il record non è da scaricare!!
            68      U16     SINTOMI tosse,cata... assente vedi sotto
            76      U16     RISPOSTE (0 no, 1 si)
            86      U16     MMRC_DISPNEA (ma non esiste una scelta 0??)
            88      C[15]   cognome   cognome paziente 
            108     C[15]   nome   nome paziente
            128     U16     FUMO ex fumatore = 0
            132     U16     SIGARETTE  (10 15 20 25 30) ovvero 10 15 20 25 >... (255 è assente)
            134     U16     FARMACO       prima o dopo    (mettere prima,dopo)
            138     U16     TIMEPOST  minuti dopo la somministrazione farmaco
            140     U16     unit_format anche qui default valore 3= MEDIO
            142     U16     autore  personale
            144     U16     CORR_FVC HONO FOSSERO 200 400 600 quali sono 6 8 10 ????
            146     U16     CORR_FIVC
            148     U16     AAMMGG
            150     U16     OOMM
            152     U16     FLTEST (spiro)  usiamo FLTEST, essendo per lo spiro legato alla parte Spiro,
                            per l'Oss si usa FLTEST/2   solo quello che faccio io per ora
            154     U16     FLTEST_2
            156     U16     QUALITY
            158     U16     VARIABILITY     le stringhe sono al max da 20
            */

            currProtocol.NEXTREC = new ProtocolItem(recordOffset, 4);
            // PROGREC and PROGPRE are two-byte words placed right after the four-byte NEXTREC.
            currProtocol.PROGREC = new ProtocolItem(4 + recordOffset, 2);
            currProtocol.PROGPRE = new ProtocolItem(6 + recordOffset, 2);
            // INFOREC must be set before the branch below, because the branch reads its two bytes
            // from Archive to decide the record type.
            currProtocol.INFOREC = new ProtocolItem(8 + recordOffset, 2);

            // altri parametri solo al main record
            if (currProtocol.GetRecordType(currProtocol.GetIntValue(Archive[currProtocol.INFOREC.offset], Archive[currProtocol.INFOREC.offset + 1], currEndianess), DeviceFamily.SpirobankII, DeviceType.SpirobankII) == RecordType.MainRecord)
            {
                // GetUsbArchiveRawValues checks this RecordType to decide whether to read the
                // patient fields, so it must match the layout chosen here.
                currProtocol.RecordType = RecordType.MainRecord;

                // The main record maps the time fields from 10 to 22. Offsets 24 and 25 get no
                // item. In a sub record those same bytes hold FARMACO.
                currProtocol.temperature = new ProtocolItem(10 + recordOffset, 2);
                currProtocol.DATAVISIT_g = new ProtocolItem(12 + recordOffset, 2);
                currProtocol.DATAVISIT_m = new ProtocolItem(14 + recordOffset, 2);
                currProtocol.DATAVISIT_a = new ProtocolItem(16 + recordOffset, 2);
                currProtocol.ORE_TEST = new ProtocolItem(18 + recordOffset, 2);
                currProtocol.MIN_TEST = new ProtocolItem(20 + recordOffset, 2);
                currProtocol.SEC_TEST = new ProtocolItem(22 + recordOffset, 2);
                currProtocol.ETNIC_VAL = new ProtocolItem(26 + recordOffset, 2);
                currProtocol.sesso = new ProtocolItem(28 + recordOffset, 2);
                currProtocol.eta = new ProtocolItem(30 + recordOffset, 2);
                currProtocol.DATA_NASC_g = new ProtocolItem(32 + recordOffset, 2);
                currProtocol.DATA_NASC_m = new ProtocolItem(34 + recordOffset, 2);
                currProtocol.DATA_NASC_a = new ProtocolItem(36 + recordOffset, 2);
                currProtocol.statura = new ProtocolItem(38 + recordOffset, 2);
                currProtocol.peso = new ProtocolItem(40 + recordOffset, 2);
                currProtocol.etnic_arc = new ProtocolItem(42 + recordOffset, 2);
                currProtocol.cod_ID = new ProtocolItem(44 + recordOffset, 2);
                // cod_ID_PC is taken as 20 raw bytes, from 46 through 65. It ends just before
                // flag_REC at 66.
                currProtocol.cod_ID_PC = new ProtocolItem(46 + recordOffset, 20);
                currProtocol.flag_REC = new ProtocolItem(66 + recordOffset, 2);
                // SINTOMI is given 8 bytes, from 68 through 75. The next mapped field, RISPOSTE,
                // starts at 76.
                currProtocol.SINTOMI = new ProtocolItem(68 + recordOffset, 8);
                currProtocol.RISPOSTE = new ProtocolItem(76 + recordOffset, 2);
                currProtocol.MMRC_DISPNEA = new ProtocolItem(86 + recordOffset, 2);
                // cognome and nome take 20 bytes each, covering 88 to 107 and 108 to 127. FUMO
                // follows at 128.
                currProtocol.cognome = new ProtocolItem(88 + recordOffset, 20);
                currProtocol.nome = new ProtocolItem(108 + recordOffset, 20);
                currProtocol.FUMO = new ProtocolItem(128 + recordOffset, 2);
                currProtocol.SIGARETTE = new ProtocolItem(132 + recordOffset, 2);
                currProtocol.FARMACO = new ProtocolItem(134 + recordOffset, 2);
                currProtocol.TIMEPOST = new ProtocolItem(138 + recordOffset, 2);
                currProtocol.unit_format = new ProtocolItem(140 + recordOffset, 2);
                currProtocol.autore = new ProtocolItem(142 + recordOffset, 2);
                currProtocol.CORR_FVC = new ProtocolItem(144 + recordOffset, 2);
                currProtocol.CORR_FIVC = new ProtocolItem(146 + recordOffset, 2);
                // AAMMGG and OOMM are mapped only for main records. GetUsbArchiveRawValues reads
                // them only when RecordType is MainRecord.
                currProtocol.AAMMGG = new ProtocolItem(148 + recordOffset, 2);
                currProtocol.OOMM = new ProtocolItem(150 + recordOffset, 2);
                currProtocol.FLTEST = new ProtocolItem(152 + recordOffset, 2);
                currProtocol.FLTEST_2 = new ProtocolItem(154 + recordOffset, 2);
                currProtocol.QUALITY = new ProtocolItem(156 + recordOffset, 2);
                currProtocol.VARIABILITY = new ProtocolItem(158 + recordOffset, 2);

                // The FLTEST word just mapped at 152 is read from Archive here. That is why FLTEST
                // has to be set before this test. The method never sets a third test type:
                // anything isSpirometryRecord rejects is laid out as oximetry.
                if (currProtocol.isSpirometryRecord(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol))
                {
                    // These three calls get the same FLTEST word together with currProtocol. They
                    // run only for main spirometry records. The sub-record branch does not make
                    // them.
                    currProtocol.isFVCTest(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol);
                    currProtocol.isVCTest(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol);
                    currProtocol.isMVVTest(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol);

                    // GetUsbArchiveRawValues uses RecordTestType to choose which block of values
                    // and curves to read.
                    currProtocol.RecordTestType = RecordTestType.Spirometry;
                    // The parameter blocks follow one another: PAR_FVC covers 160 to 253 (94
                    // bytes, 47 two-byte positions in the USB FVC table). PAR_VC covers 254 to 279
                    // (26 bytes, the 13 USB VC positions). PAR_MVV covers 280 to 281.
                    currProtocol.PAR_FVC = new ProtocolItem(160 + recordOffset, 94);
                    currProtocol.PAR_VC = new ProtocolItem(254 + recordOffset, 26);
                    currProtocol.PAR_MVV = new ProtocolItem(280 + recordOffset, 2);
                    // These single-value items overlap the PAR_FVC block. The same bytes are read
                    // both as separate integers and inside the packed parameter array.
                    currProtocol.FVC = new ProtocolItem(160 + recordOffset, 2);
                    currProtocol.FEV1 = new ProtocolItem(162 + recordOffset, 2);
                    currProtocol.PEF = new ProtocolItem(164 + recordOffset, 2);
                    currProtocol.FET = new ProtocolItem(170 + recordOffset, 2);
                    currProtocol.VEXT = new ProtocolItem(190 + recordOffset, 2);
                    currProtocol.PEFTIME = new ProtocolItem(220 + recordOffset, 2);

                    // NUMVT, NUMEXP and NUMINS are sample counts. The curve lengths below are
                    // twice these counts, because each sample is a two-byte word.
                    currProtocol.NUMVT = new ProtocolItem(284 + recordOffset, 2);
                    currProtocol.NUMEXP = new ProtocolItem(288 + recordOffset, 2);
                    currProtocol.NUMINS = new ProtocolItem(290 + recordOffset, 2);

                    // The curves are chained. For example, NUMEXP = 100 gives 200 bytes at 292 to
                    // 491, so CURVE_FVC_IN starts at 492, and CURVE_VT starts right after the
                    // inspiratory bytes. A count of 0 gives a zero-length item at the running
                    // offset.
                    int expCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
                    currProtocol.CURVE_FVC_EX = new ProtocolItem(292 + recordOffset, expCurveLength);
                    int insCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
                    currProtocol.CURVE_FVC_IN = new ProtocolItem(currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length, insCurveLength);
                    int vtCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
                    currProtocol.CURVE_VT = new ProtocolItem(currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length, vtCurveLength);
                }
                else
                {
                    // Oximetry layout: fixed fields from 160, then the parameter block, then the
                    // sample curve.
                    currProtocol.RecordTestType = RecordTestType.Oximetry;

                    // NUM_OSS is a four-byte count. Each oximetry sample takes 4 bytes in
                    // CURVE_OSS, which is why oxyCurveLength below multiplies by 4.
                    currProtocol.NUM_OSS = new ProtocolItem(160 + recordOffset, 4);
                    currProtocol.STEP_T_OSS = new ProtocolItem(164 + recordOffset, 2);
                    currProtocol.FIBR_ATRIALE = new ProtocolItem(166 + recordOffset, 2);
                    currProtocol.FREE1 = new ProtocolItem(168 + recordOffset, 2);
                    currProtocol.INFO_OSSI = new ProtocolItem(170 + recordOffset, 2);

                    currProtocol.DURATA_TEST = new ProtocolItem(174 + recordOffset, 4);
                    currProtocol.TEMPO_ANALISI = new ProtocolItem(178 + recordOffset, 4);

                    // PAR_OXI holds exactly the ten oximetry table positions: 2 + 2 + 5 × 4 + 2 +
                    // 2 + 2 = 30 bytes, from 182 to 211. Bytes 212 to 221 get no item, and the
                    // curve starts at 222.
                    currProtocol.PAR_OXI = new ProtocolItem(182 + recordOffset, 30);

                    // For example, NUM_OSS = 300 gives a 1200-byte CURVE_OSS from 222 to 1421 past
                    // recordOffset. ParseUsbArchiveOximetryRecord later walks this curve in 4-byte
                    // steps.
                    int oxyCurveLength = 4 * currProtocol.GetIntValue(Archive, currProtocol.NUM_OSS.offset, currProtocol.NUM_OSS.Length, currEndianess);
                    currProtocol.CURVE_OSS = new ProtocolItem(222 + recordOffset, oxyCurveLength);
                }

            }
            else
            {
                // A sub record keeps the same header and time fields as a main record. Patient
                // data, unit and correction fields get no new items.
                currProtocol.RecordType = RecordType.SubRecord;
                currProtocol.temperature = new ProtocolItem(10 + recordOffset, 2);
                currProtocol.DATAVISIT_g = new ProtocolItem(12 + recordOffset, 2);
                currProtocol.DATAVISIT_m = new ProtocolItem(14 + recordOffset, 2);
                currProtocol.DATAVISIT_a = new ProtocolItem(16 + recordOffset, 2);
                currProtocol.ORE_TEST = new ProtocolItem(18 + recordOffset, 2);
                currProtocol.MIN_TEST = new ProtocolItem(20 + recordOffset, 2);
                currProtocol.SEC_TEST = new ProtocolItem(22 + recordOffset, 2);
                // FARMACO and TIMEPOST sit at 24 and 26 here, not at 134 and 138.
                // GetUsbArchiveRawValues reads them for both record types from whatever offsets
                // were set.
                currProtocol.FARMACO = new ProtocolItem(24 + recordOffset, 2);
                currProtocol.TIMEPOST = new ProtocolItem(26 + recordOffset, 2);
                currProtocol.FLTEST = new ProtocolItem(28 + recordOffset, 2);
                currProtocol.FLTEST_2 = new ProtocolItem(30 + recordOffset, 2);
                currProtocol.QUALITY = new ProtocolItem(32 + recordOffset, 2);
                currProtocol.VARIABILITY = new ProtocolItem(34 + recordOffset, 2);

                // The FLTEST word is read from the sub-record offset 28 that was just set.
                if (currProtocol.isSpirometryRecord(currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset], Archive[currProtocol.FLTEST.offset + 1], currEndianess), currProtocol))
                {
                    currProtocol.RecordTestType = RecordTestType.Spirometry;
                    // Same block sizes as the main-record spirometry layout, shifted down by 124
                    // bytes. For example, PAR_VC moves from 254 to 130 and PAR_MVV from 280 to
                    // 156.
                    currProtocol.PAR_FVC = new ProtocolItem(36 + recordOffset, 94);
                    currProtocol.PAR_VC = new ProtocolItem(130 + recordOffset, 26);
                    currProtocol.PAR_MVV = new ProtocolItem(156 + recordOffset, 2);
                    currProtocol.FVC = new ProtocolItem(36 + recordOffset, 2);
                    currProtocol.FEV1 = new ProtocolItem(38 + recordOffset, 2);
                    currProtocol.PEF = new ProtocolItem(40 + recordOffset, 2);
                    currProtocol.FET = new ProtocolItem(46 + recordOffset, 2);
                    currProtocol.VEXT = new ProtocolItem(66 + recordOffset, 2);
                    currProtocol.PEFTIME = new ProtocolItem(96 + recordOffset, 2);

                    // Counts at 160, 164 and 166 correspond to 284, 288 and 290 in the main
                    // layout. The curve chain then starts at 168.
                    currProtocol.NUMVT = new ProtocolItem(160 + recordOffset, 2);
                    currProtocol.NUMEXP = new ProtocolItem(164 + recordOffset, 2);
                    currProtocol.NUMINS = new ProtocolItem(166 + recordOffset, 2);

                    // Curve lengths are again two bytes per counted sample. Each curve begins
                    // where the previous one ends.
                    int expCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
                    currProtocol.CURVE_FVC_EX = new ProtocolItem(168 + recordOffset, expCurveLength);
                    int insCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
                    currProtocol.CURVE_FVC_IN = new ProtocolItem(currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length, insCurveLength);
                    int vtCurveLength = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
                    currProtocol.CURVE_VT = new ProtocolItem(currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length, vtCurveLength);
                }
                else
                {
                    // Sub-record oximetry layout: the main-record oximetry offsets minus 124, with
                    // the curve at 98.
                    currProtocol.RecordTestType = RecordTestType.Oximetry;
                    
                    currProtocol.NUM_OSS = new ProtocolItem(36 + recordOffset, 4);
                    currProtocol.STEP_T_OSS = new ProtocolItem(40 + recordOffset, 2);
                    currProtocol.FIBR_ATRIALE = new ProtocolItem(42 + recordOffset, 2);
                    currProtocol.FREE1 = new ProtocolItem(44 + recordOffset, 2);
                    currProtocol.INFO_OSSI = new ProtocolItem(46 + recordOffset, 2);

                    currProtocol.DURATA_TEST = new ProtocolItem(50 + recordOffset, 4);
                    currProtocol.TEMPO_ANALISI = new ProtocolItem(54 + recordOffset, 4);

                    currProtocol.PAR_OXI = new ProtocolItem(58 + recordOffset, 30);

                    int oxyCurveLength = 4 * currProtocol.GetIntValue(Archive, currProtocol.NUM_OSS.offset, currProtocol.NUM_OSS.Length, currEndianess);
                    // CURVE_OSS length is four bytes per NUM_OSS sample, as in the main record.
                    currProtocol.CURVE_OSS = new ProtocolItem(98 + recordOffset, oxyCurveLength);
                }

            }
        }

        /// <summary>
        /// Reads values at the offsets set by GetUsbArchiveRecordStructure, which must have run
        /// first on the same currArchive and currProtocol. Numeric fields go to Value through
        /// GetIntValue with each item's length. Text and curve fields are copied as raw bytes into
        /// BinaryStream. Parameter blocks are repacked by GetFormattedParameterArray. Items the
        /// current layout skipped are not read and keep their earlier contents.
        /// </summary>
        internal static void GetUsbArchiveRawValues(byte[] currArchive, Protocol currProtocol, Endianness currEndianess)
        {
            // The header time fields exist in both record types, so they are read before any
            // record-type check.
            currProtocol.temperature.Value = currProtocol.GetIntValue(currArchive, currProtocol.temperature.offset, currProtocol.temperature.Length, currEndianess);
            currProtocol.DATAVISIT_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_g.offset, currProtocol.DATAVISIT_g.Length, currEndianess);
            currProtocol.DATAVISIT_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_m.offset, currProtocol.DATAVISIT_m.Length, currEndianess);
            currProtocol.DATAVISIT_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_a.offset, currProtocol.DATAVISIT_a.Length, currEndianess);
            currProtocol.ORE_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.ORE_TEST.offset, currProtocol.ORE_TEST.Length, currEndianess);
            currProtocol.MIN_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.MIN_TEST.offset, currProtocol.MIN_TEST.Length, currEndianess);
            currProtocol.SEC_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.SEC_TEST.offset, currProtocol.SEC_TEST.Length, currEndianess);

            // Patient fields have items only in main records. A sub record skips them and leaves
            // their earlier Values untouched.
            if (currProtocol.RecordType == RecordType.MainRecord)
            {
                currProtocol.ETNIC_VAL.Value = currProtocol.GetIntValue(currArchive, currProtocol.ETNIC_VAL.offset, currProtocol.ETNIC_VAL.Length, currEndianess);
                currProtocol.sesso.Value = currProtocol.GetIntValue(currArchive, currProtocol.sesso.offset, currProtocol.sesso.Length, currEndianess);
                currProtocol.eta.Value = currProtocol.GetIntValue(currArchive, currProtocol.eta.offset, currProtocol.eta.Length, currEndianess);
                currProtocol.DATA_NASC_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_g.offset, currProtocol.DATA_NASC_g.Length, currEndianess);
                currProtocol.DATA_NASC_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_m.offset, currProtocol.DATA_NASC_m.Length, currEndianess);
                currProtocol.DATA_NASC_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_a.offset, currProtocol.DATA_NASC_a.Length, currEndianess);
                int statura = currProtocol.GetIntValue(currArchive, currProtocol.statura.offset, currProtocol.statura.Length, currEndianess);
                // A stored height of 0 is replaced by 180, and any other value is kept. For
                // example, 0 becomes 180 and 172 stays 172.
                currProtocol.statura.Value = statura == 0 ? 180 : statura;
                int peso = currProtocol.GetIntValue(currArchive, currProtocol.peso.offset, currProtocol.peso.Length, currEndianess);
                // Likewise, a stored weight of 0 becomes 70.
                currProtocol.peso.Value = peso == 0 ? 70 : peso;
                currProtocol.etnic_arc.Value = currProtocol.GetIntValue(currArchive, currProtocol.etnic_arc.offset, currProtocol.etnic_arc.Length, currEndianess);
                currProtocol.cod_ID.Value = currProtocol.GetIntValue(currArchive, currProtocol.cod_ID.offset, currProtocol.cod_ID.Length, currEndianess);
                // The ID and name fields are copied byte for byte into fresh arrays of the item
                // length (20). No text decoding is done here.
                currProtocol.cod_ID_PC.BinaryStream = new byte[currProtocol.cod_ID_PC.Length];
                Array.Copy(currArchive, currProtocol.cod_ID_PC.offset, currProtocol.cod_ID_PC.BinaryStream, 0, currProtocol.cod_ID_PC.Length);
                currProtocol.flag_REC.Value = currProtocol.GetIntValue(currArchive, currProtocol.flag_REC.offset, currProtocol.flag_REC.Length, currEndianess);
                currProtocol.SINTOMI.Value = currProtocol.GetIntValue(currArchive, currProtocol.SINTOMI.offset, currProtocol.SINTOMI.Length, currEndianess);
                currProtocol.RISPOSTE.Value = currProtocol.GetIntValue(currArchive, currProtocol.RISPOSTE.offset, currProtocol.RISPOSTE.Length, currEndianess);
                currProtocol.MMRC_DISPNEA.Value = currProtocol.GetIntValue(currArchive, currProtocol.MMRC_DISPNEA.offset, currProtocol.MMRC_DISPNEA.Length, currEndianess);
                currProtocol.cognome.BinaryStream = new byte[currProtocol.cognome.Length];
                Array.Copy(currArchive, currProtocol.cognome.offset, currProtocol.cognome.BinaryStream, 0, currProtocol.cognome.Length);
                currProtocol.nome.BinaryStream = new byte[currProtocol.nome.Length];
                Array.Copy(currArchive, currProtocol.nome.offset, currProtocol.nome.BinaryStream, 0, currProtocol.nome.Length);
                currProtocol.FUMO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FUMO.offset, currProtocol.FUMO.Length, currEndianess);
                currProtocol.SIGARETTE.Value = currProtocol.GetIntValue(currArchive, currProtocol.SIGARETTE.offset, currProtocol.SIGARETTE.Length, currEndianess);
            }

            // FARMACO and TIMEPOST are read for both record types. Only their offsets differ, as
            // set by the structure method.
            currProtocol.FARMACO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FARMACO.offset, currProtocol.FARMACO.Length, currEndianess);
            currProtocol.TIMEPOST.Value = currProtocol.GetIntValue(currArchive, currProtocol.TIMEPOST.offset, currProtocol.TIMEPOST.Length, currEndianess);

            // The unit, author, correction and AAMMGG/OOMM fields are again main-record only.
            if (currProtocol.RecordType == RecordType.MainRecord)
            {
                currProtocol.unit_format.Value = currProtocol.GetIntValue(currArchive, currProtocol.unit_format.offset, currProtocol.unit_format.Length, currEndianess);
                currProtocol.autore.Value = currProtocol.GetIntValue(currArchive, currProtocol.autore.offset, currProtocol.autore.Length, currEndianess);
                currProtocol.CORR_FVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FVC.offset, currProtocol.CORR_FVC.Length, currEndianess);
                currProtocol.CORR_FIVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FIVC.offset, currProtocol.CORR_FIVC.Length, currEndianess);
                currProtocol.AAMMGG.Value = currProtocol.GetIntValue(currArchive, currProtocol.AAMMGG.offset, currProtocol.AAMMGG.Length, currEndianess);
                currProtocol.OOMM.Value = currProtocol.GetIntValue(currArchive, currProtocol.OOMM.offset, currProtocol.OOMM.Length, currEndianess);
            }

            // FLTEST, FLTEST_2, QUALITY and VARIABILITY have items in both layouts, so they are
            // read unconditionally.
            currProtocol.FLTEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST.offset, currProtocol.FLTEST.Length, currEndianess);
            currProtocol.FLTEST_2.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST_2.offset, currProtocol.FLTEST_2.Length, currEndianess);
            currProtocol.QUALITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.QUALITY.offset, currProtocol.QUALITY.Length, currEndianess);
            currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.VARIABILITY.offset, currProtocol.VARIABILITY.Length, currEndianess);

            if (currProtocol.RecordTestType == RecordTestType.Spirometry)
            {
                // All three blocks are packed with version byte 1 and the USB position tables
                // (isBLE left false). The result is stored as BinaryStream, not as a single Value.
                currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_FVC.offset, currProtocol.PAR_FVC.Length, currEndianess, TrialTypeCode.FVC);
                currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_VC.offset, currProtocol.PAR_VC.Length, currEndianess, TrialTypeCode.VC);
                currProtocol.PAR_MVV.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_MVV.offset, currProtocol.PAR_MVV.Length, currEndianess, TrialTypeCode.MVV);

                // These reads repeat bytes already inside PAR_FVC, as plain integers.
                currProtocol.FVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.FVC.offset, currProtocol.FVC.Length, currEndianess);
                currProtocol.FEV1.Value = currProtocol.GetIntValue(currArchive, currProtocol.FEV1.offset, currProtocol.FEV1.Length, currEndianess);
                currProtocol.PEF.Value = currProtocol.GetIntValue(currArchive, currProtocol.PEF.offset, currProtocol.PEF.Length, currEndianess);
                currProtocol.FET.Value = currProtocol.GetIntValue(currArchive, currProtocol.FET.offset, currProtocol.FET.Length, currEndianess);
                currProtocol.VEXT.Value = currProtocol.GetIntValue(currArchive, currProtocol.VEXT.offset, currProtocol.VEXT.Length, currEndianess);
                currProtocol.PEFTIME.Value = currProtocol.GetIntValue(currArchive, currProtocol.PEFTIME.offset, currProtocol.PEFTIME.Length, currEndianess);

                currProtocol.NUMVT.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
                currProtocol.NUMEXP.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
                currProtocol.NUMINS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);

                // A curve is copied only when its count gave a positive length. A zero count
                // leaves that BinaryStream as it was.
                if (currProtocol.CURVE_FVC_EX.Length > 0)
                {
                    currProtocol.CURVE_FVC_EX.BinaryStream = new byte[currProtocol.CURVE_FVC_EX.Length];
                    Array.Copy(currArchive, currProtocol.CURVE_FVC_EX.offset, currProtocol.CURVE_FVC_EX.BinaryStream, 0, currProtocol.CURVE_FVC_EX.Length);
                }

                if (currProtocol.CURVE_FVC_IN.Length > 0)
                {
                    currProtocol.CURVE_FVC_IN.BinaryStream = new byte[currProtocol.CURVE_FVC_IN.Length];
                    Array.Copy(currArchive, currProtocol.CURVE_FVC_IN.offset, currProtocol.CURVE_FVC_IN.BinaryStream, 0, currProtocol.CURVE_FVC_IN.Length);
                }

                if (currProtocol.CURVE_VT.Length > 0)
                {
                    currProtocol.CURVE_VT.BinaryStream = new byte[currProtocol.CURVE_VT.Length];
                    Array.Copy(currArchive, currProtocol.CURVE_VT.offset, currProtocol.CURVE_VT.BinaryStream, 0, currProtocol.CURVE_VT.Length);
                }
            }

            // This is a separate check rather than an else. Every record typed by
            // GetUsbArchiveRecordStructure is one of the two kinds, so exactly one block runs.
            if (currProtocol.RecordTestType == RecordTestType.Oximetry)
            {
                currProtocol.NUM_OSS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUM_OSS.offset, currProtocol.NUM_OSS.Length, currEndianess);
                currProtocol.STEP_T_OSS.Value = currProtocol.GetIntValue(currArchive, currProtocol.STEP_T_OSS.offset, currProtocol.STEP_T_OSS.Length, currEndianess);
                currProtocol.FIBR_ATRIALE.Value = currProtocol.GetIntValue(currArchive, currProtocol.FIBR_ATRIALE.offset, currProtocol.FIBR_ATRIALE.Length, currEndianess);
                currProtocol.FREE1.Value = currProtocol.GetIntValue(currArchive, currProtocol.FREE1.offset, currProtocol.FREE1.Length, currEndianess);
                currProtocol.INFO_OSSI.Value = currProtocol.GetIntValue(currArchive, currProtocol.INFO_OSSI.offset, currProtocol.INFO_OSSI.Length, currEndianess);
                currProtocol.DURATA_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.DURATA_TEST.offset, currProtocol.DURATA_TEST.Length, currEndianess);
                currProtocol.TEMPO_ANALISI.Value = currProtocol.GetIntValue(currArchive, currProtocol.TEMPO_ANALISI.offset, currProtocol.TEMPO_ANALISI.Length, currEndianess);

                
                // PAR_OXI is packed with the USB oximetry table, whose mixed 2- and 4-byte entries
                // fill its 30 bytes exactly.
                currProtocol.PAR_OXI.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_OXI.offset, currProtocol.PAR_OXI.Length, currEndianess, TrialTypeCode.Oximetry);

                // CURVE_OSS is copied only when NUM_OSS was non-zero.
                // ParseUsbArchiveOximetryRecord reads from this BinaryStream.
                if (currProtocol.CURVE_OSS.Length > 0)
                {
                    currProtocol.CURVE_OSS.BinaryStream = new byte[currProtocol.CURVE_OSS.Length];
                    Array.Copy(currArchive, currProtocol.CURVE_OSS.offset, currProtocol.CURVE_OSS.BinaryStream, 0, currProtocol.CURVE_OSS.Length);
                }
            }

        }

        /// <summary>
        /// Lays out the USB last-test area at fixed offsets from 0, with no record header. It reads
        /// archive only for the three curve counts. It does not set RecordType or RecordTestType.
        /// </summary>
        internal static void GetUsbAreaLastStructure(Protocol currProtocol, byte[] archive, Endianness currEndianess)
        {
            currProtocol.temperature = new ProtocolItem(0, 2);
            currProtocol.step_FV_base_A = new ProtocolItem(2, 2);
            currProtocol.ampli_FLUSSO_A = new ProtocolItem(4, 2);
            currProtocol.FLTEST = new ProtocolItem(6, 2);
            currProtocol.FLTEST_2 = new ProtocolItem(8, 2);
            currProtocol.QUALITY = new ProtocolItem(10, 2);
            currProtocol.VARIABILITY = new ProtocolItem(12, 2);
            // PAR_FVC covers 14 to 107, PAR_VC 108 to 133 and PAR_MVV 134 to 135. These are the
            // same block sizes as in the archive records. The single-value items inside PAR_FVC
            // overlap it.
            currProtocol.PAR_FVC = new ProtocolItem(14, 94);
            currProtocol.FVC = new ProtocolItem(14, 2);
            currProtocol.FEV1 = new ProtocolItem(16, 2);
            currProtocol.PEF = new ProtocolItem(18, 2);
            currProtocol.FET = new ProtocolItem(24, 2);
            currProtocol.VEXT = new ProtocolItem(44, 2);
            currProtocol.PEFTIME = new ProtocolItem(74, 2);
            currProtocol.PAR_VC = new ProtocolItem(108, 26);
            currProtocol.PAR_MVV = new ProtocolItem(134, 2);

            // Bytes 136 and 137 get no item. NUM_LOOP sits between NUMVT and NUMEXP, and its value
            // does not affect the curve lengths.
            currProtocol.NUMVT = new ProtocolItem(138, 2);
            currProtocol.NUM_LOOP = new ProtocolItem(140, 2);
            currProtocol.NUMEXP = new ProtocolItem(142, 2);
            currProtocol.NUMINS = new ProtocolItem(144, 2);

            // Curves start at 146, each two bytes per sample. For example, NUMEXP = 50 gives 146
            // to 245, so CURVE_FVC_IN starts at 246.
            int expCurveLength = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMEXP.offset, currProtocol.NUMEXP.Length, currEndianess);
            currProtocol.CURVE_FVC_EX = new ProtocolItem(146, expCurveLength);
            int insCurveLength = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMINS.offset, currProtocol.NUMINS.Length, currEndianess);
            currProtocol.CURVE_FVC_IN = new ProtocolItem(currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length, insCurveLength);
            int vtCurveLength = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
            currProtocol.CURVE_VT = new ProtocolItem(currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length, vtCurveLength);
        }

        /// <summary>
        /// Sets fixed BLE layouts per test type. All offsets are relative to the start of the info
        /// buffer that GetBleAreaLastValue later reads. FVC, VC and MVV get items. Oximetry and Dms
        /// get none, and three other types throw.
        /// </summary>
        internal static void GetBleAreaLastStructure(Protocol currProtocol, TestType testType, DeviceInfo deviceInfo)
        {
            switch (testType)
            {
                case TestType.FVC:
                                       
                    // In theory we shouldn't correct the record length no more, but this will be
                    // performed in the last fw 5.18 update.
                    int curveRecordGarbage = 0;
                    // StructureVersion sets extra trailing bytes on the FVC parameter block: 13
                    // adds 6 and 16 adds 8. Any other version adds none.
                    if (currProtocol.StructureVersion == 13)
                    {
                        curveRecordGarbage = 6;
                    }
                    else if(currProtocol.StructureVersion == 16)
                    {
                        curveRecordGarbage = 8;
                    } 
                    
                    // The resulting block is 60, 66 or 68 bytes. With the 34 two-byte positions of
                    // the BLE FVC table, 60 bytes packs positions 1 to 30, 66 packs 1 to 33, and
                    // 68 packs all 34.
                    int fvcParametersLength = 60+curveRecordGarbage;

                    ///Versione 5.17 BLE
                    currProtocol.temperature = new ProtocolItem(0 , 2);           
                    currProtocol.step_FV_base_A = new ProtocolItem(2 , 2);     
                    currProtocol.ampli_FLUSSO_A = new ProtocolItem(4 , 2);  
                    currProtocol.FLTEST = new ProtocolItem(6 , 2);  
                    currProtocol.QUALITY = new ProtocolItem(8 , 2);             
                    currProtocol.VARIABILITY = new ProtocolItem(10 , 2);               
                    // PAR_FVC starts at 12, and the single-value items from FVC onward overlap it
                    // in two-byte steps.
                    currProtocol.PAR_FVC = new ProtocolItem(12 , fvcParametersLength);  
                    currProtocol.FVC = new ProtocolItem(12 , 2);               
                    currProtocol.FEV1 = new ProtocolItem(14 , 2);                  
                    currProtocol.PEF = new ProtocolItem(16 , 2);                 
                    currProtocol.FEF75 = new ProtocolItem(18 , 2);               
                    currProtocol.FEF2575 = new ProtocolItem(20 , 2);           
                    currProtocol.FET = new ProtocolItem(22 , 2);                
                    currProtocol.FEV1pcnt = new ProtocolItem(24 , 2);         
                    currProtocol.FEV6 = new ProtocolItem(26 , 2);               
                    currProtocol.FEV6p = new ProtocolItem(28 , 2);                 
                    currProtocol.FEV6_FVC = new ProtocolItem(30 , 2);          
                    currProtocol.FEF25 = new ProtocolItem(32 , 2);              
                    currProtocol.FEF50 = new ProtocolItem(34 , 2);              
                    currProtocol.VEXT = new ProtocolItem(36 , 2); 
                    currProtocol.FIVC = new ProtocolItem(38 , 2);               
                    currProtocol.FIV1 = new ProtocolItem(40 , 2);              
                    currProtocol.FIV1pcnt = new ProtocolItem(42, 2);          
                    currProtocol.PIF = new ProtocolItem(44 , 2);                
                    currProtocol.FEV3 = new ProtocolItem(46 , 2);                
                    currProtocol.FEV3p = new ProtocolItem(48 , 2);       
                    currProtocol.PEFTIME = new ProtocolItem(50 , 2);               
                    currProtocol.FEV05 = new ProtocolItem(52 , 2);          
                    currProtocol.FEV075p = new ProtocolItem(54 , 2);          
                    currProtocol.FEV2 = new ProtocolItem(56 , 2);                
                    currProtocol.FEV2p = new ProtocolItem(58 , 2);             
                    currProtocol.FEF7585 = new ProtocolItem(60 , 2);              
                    currProtocol.FIF25 = new ProtocolItem(62 , 2);                
                    currProtocol.FIF50 = new ProtocolItem(64 , 2);                
                    currProtocol.FIF75 = new ProtocolItem(66 , 2);                      
                    currProtocol.R50 = new ProtocolItem(68 , 2);            
                    currProtocol.FEV1PEF = new ProtocolItem(70 , 2);            
                    currProtocol.MvvCALC = new ProtocolItem(72 , 2);                      
                    currProtocol.FEF0212 = new ProtocolItem(74 , 2);                  
                    break;     

                case TestType.VC:
                    // BLE protocol Version1 has a 28-byte VC block, which holds all 14 BLE VC
                    // positions, followed by a QUALITY word at 28.
                    if (ParserUtils.IsInCurrentBleProtocol(currProtocol.StructureVersion, BleProtocolVersion.Version1))
                    {
                        currProtocol.PAR_VC = new ProtocolItem(0, 28);
                        currProtocol.QUALITY = new ProtocolItem(28, 2);
                    }
                    else
                    {
                        // Other versions use 24 bytes, so only the first 12 BLE VC positions are
                        // packed. QUALITY gets no item here.
                        currProtocol.PAR_VC = new ProtocolItem(0 , 24);
                    }
                    break;

                case TestType.MVV:
                    currProtocol.PAR_MVV = new ProtocolItem(0 , 2);
                    break;

                // These three types have no BLE layout and raise ArgumentException.
                case TestType.Undefined:
                case TestType.SixMinuteWalk:
                case TestType.LastInvalid:
                    throw new ArgumentException("Test type not supported");

                // Oximetry and Dms leave the Protocol items unchanged.
                case TestType.Oximetry:
                case TestType.Dms:
                    break;
            }
        }

        /// <summary>
        /// Reads a BLE last test. bufferInfo holds the fixed fields and parameters at the offsets
        /// set by GetBleAreaLastStructure, which must run first. bufferPoints holds the raw curve
        /// words followed by a trailer. FVC splits the points into three curves, and VC and MVV
        /// only pack their parameter blocks.
        /// </summary>
        internal static void GetBleAreaLastValue(byte[] bufferInfo, byte[] bufferPoints, Protocol currProtocol, Endianness currEndianess, TestType testType)
        {
            // Any exception is swallowed, including an index out of range or a division by zero
            // below. Items set before the failure keep their new values, and the rest keep their
            // old ones.
            try
            {
                switch (testType)
                {
                    case TestType.FVC:
                        currProtocol.temperature.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.temperature.offset],
                                                                   bufferInfo[currProtocol.temperature.offset + 1], currEndianess);
                        currProtocol.step_FV_base_A.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.step_FV_base_A.offset],
                                                                      bufferInfo[currProtocol.step_FV_base_A.offset + 1], currEndianess);
                        currProtocol.ampli_FLUSSO_A.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.ampli_FLUSSO_A.offset],
                                                                      bufferInfo[currProtocol.ampli_FLUSSO_A.offset + 1], currEndianess);
                        currProtocol.FLTEST.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.FLTEST.offset],
                                                              bufferInfo[currProtocol.FLTEST.offset + 1], currEndianess);
                        currProtocol.QUALITY.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.QUALITY.offset],
                                                               bufferInfo[currProtocol.QUALITY.offset + 1], currEndianess);
                        currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.VARIABILITY.offset],
                                                                   bufferInfo[currProtocol.VARIABILITY.offset + 1], currEndianess);

                        // BLE packing uses the BLE position table, and the isBLE pass may append
                        // VCex and VCFV1 entries.
                        currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, bufferInfo, currProtocol.PAR_FVC.offset, currProtocol.PAR_FVC.Length, currEndianess, TrialTypeCode.FVC, true);

                        #region Evaluate FVC curves
                        // listaVCex gathers raw words placed before ins_start and ends up in
                        // CURVE_VT. listaFVex and listaFVin collect scaled expiratory and
                        // inspiratory flow-volume samples.
                        List<byte> listaVCex = new List<byte>();
                        List<byte> listaFVex = new List<byte>();
                        List<byte> listaFVin = new List<byte>();

                        // Analysing received buffer for spirometry test
                        int ins_start = currProtocol.GetIntValue(bufferPoints, bufferPoints.Length - 5, 2, currEndianess);

                        // ins_start is the two-byte word at Length − 5, a byte index into
                        // bufferPoints. The loop stops at Length − 7, so the last six bytes,
                        // trailer included, are never taken as samples.
                        for (int x = 0; x <= bufferPoints.Length - 7; x=x+2)
                        {
                            int val = currProtocol.GetIntValue(bufferPoints, x, 2, currEndianess);
                            // The loop lands on ins_start only when it is even, and then only
                            // once. If it is odd, no words are skipped and no separator is added.
                            if (x == ins_start)
                            {
                                // At ins_start the loop jumps ahead by VARIABILITY.Value words and
                                // rereads val there. For example, VARIABILITY = 3 skips 6 bytes.
                                x = x + (currProtocol.VARIABILITY.Value * 2);
                                val = currProtocol.GetIntValue(bufferPoints, x, 2, currEndianess);

                                // Adding separator for EX and IN spirometry curves
                                listaFVex.Add(0);
                                listaFVex.Add(0);
                                
                            }
                            // Every word before ins_start is copied unscaled into listaVCex.
                            if (x < ins_start)
                            {
                                listaVCex.AddRange(new byte[] { bufferPoints[x], bufferPoints[(x + 1)] });
                            }
                            else if (val > 32767) // Inspiratory block
                            {
                                // Words above 32767 are taken as negative inspiratory flow: 65536
                                // − val gives the magnitude. For example, 65036 becomes 500.
                                val = 65536 - val;
                                // The scale factor is ampli_FLUSSO_A / 100 in integer division.
                                // For example, 250 gives 2, so 500 becomes 250. Any ampli_FLUSSO_A
                                // below 100 makes the divisor 0, which throws and is swallowed by
                                // the catch.
                                val = val / (currProtocol.ampli_FLUSSO_A.Value / 100);
                                listaFVin.AddRange(val.GetBytesForSize(2));
                            }
                            else if (listaFVin.Count == 0) // In case of not received inspiratory curve
                            {
                                // Non-negative words go to the expiratory list only until the
                                // first inspiratory word arrives. Later non-negative words are
                                // dropped.
                                val = val / (currProtocol.ampli_FLUSSO_A.Value / 100);
                                listaFVex.AddRange(val.GetBytesForSize(2));
                            }
                        }

                        // The curve items use offset 0 and the full list length, so Array.Copy
                        // copies each list whole. Empty lists leave BinaryStream unset.
                        currProtocol.CURVE_FVC_EX = new ProtocolItem(0, listaFVex.Count);
                        if (currProtocol.CURVE_FVC_EX.Length > 0)
                        {
                            currProtocol.CURVE_FVC_EX.BinaryStream = new byte[listaFVex.Count];
                            var list = listaFVex.ToArray();
                            Array.Copy(list,
                                currProtocol.CURVE_FVC_EX.offset, 
                                currProtocol.CURVE_FVC_EX.BinaryStream, 
                                0, 
                                currProtocol.CURVE_FVC_EX.Length);
                        }

                        currProtocol.CURVE_FVC_IN = new ProtocolItem(0, listaFVin.Count);
                        if (currProtocol.CURVE_FVC_IN.Length > 0)
                        {
                            currProtocol.CURVE_FVC_IN.BinaryStream = new byte[listaFVin.Count];
                            var list = listaFVin.ToArray();
                            Array.Copy(list,
                                currProtocol.CURVE_FVC_IN.offset, 
                                currProtocol.CURVE_FVC_IN.BinaryStream, 
                                0, 
                                currProtocol.CURVE_FVC_IN.Length);
                        }

                        // CURVE_VT receives the unscaled bytes gathered before ins_start.
                        currProtocol.CURVE_VT = new ProtocolItem(0, listaVCex.Count);
                        if (currProtocol.CURVE_VT.Length > 0)
                        {
                            currProtocol.CURVE_VT.BinaryStream = new byte[currProtocol.CURVE_VT.Length];
                            var list = listaVCex.ToArray();
                            Array.Copy(list, 
                                currProtocol.CURVE_VT.offset, 
                                currProtocol.CURVE_VT.BinaryStream, 
                                0, 
                                currProtocol.CURVE_VT.Length);
                        }
                        #endregion

                        break;

                    case TestType.VC:
                        // QUALITY is read only under Version1, the only case where
                        // GetBleAreaLastStructure gave it an item.
                        if (ParserUtils.IsInCurrentBleProtocol(currProtocol.StructureVersion, BleProtocolVersion.Version1))
                        {
                            currProtocol.QUALITY.Value = currProtocol.GetIntValue(bufferInfo[currProtocol.QUALITY.offset],
                                                                   bufferInfo[currProtocol.QUALITY.offset + 1], currEndianess);
                        }

                        // VC packing uses the block length chosen by protocol version: 28 bytes
                        // yields 14 entries and 24 bytes yields 12.
                        currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, bufferInfo, currProtocol.PAR_VC.offset,
                                                                   currProtocol.PAR_VC.Length, currEndianess, TrialTypeCode.VC, true);
                        break;
                    case TestType.MVV:
                        currProtocol.PAR_MVV.BinaryStream = GetFormattedParameterArray(1, bufferInfo, currProtocol.PAR_MVV.offset,
                                                                      currProtocol.PAR_MVV.Length, currEndianess, TrialTypeCode.MVV, true);
                        break;

                    // These types read nothing from the buffers.
                    case TestType.Oximetry:
                    case TestType.Dms:
                    case TestType.Undefined:
                    case TestType.SixMinuteWalk:
                    case TestType.LastInvalid:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Builds a stream of one version byte followed, for each table position, by code, 0,
        /// length and the value bytes. Positions are numbered from 1, and each adds that position's
        /// table length to the read position. The loop ends once position reaches StartPosition +
        /// ArrayLength. For example, the 26-byte USB VC block gives 13 entries and 1 + 13 × 5 = 66
        /// output bytes. The do-while makes at least one pass, even when ArrayLength is 0.
        /// </summary>
        internal static byte[] GetFormattedParameterArray(byte CompressedParamsProtocolVersion, byte[] archive, int StartPosition, int ArrayLength, Endianness activeEndianess, TrialTypeCode trialType, bool isBLE = false)
        {
            List<byte> compressedParams = new List<byte>();
            // The first output byte is the version passed in. Every caller in this class passes 1.
            compressedParams.Add(CompressedParamsProtocolVersion);

            int Increment = 0;

            byte Length = 0;//parameter Length

            byte[] values;

            int position = StartPosition;

            do
            {
                // Increment is the 1-based table position, so the first pass asks for position 1.
                Increment++;
                ParameterCode ActualCode;
                if (!isBLE)
                {
                    // The table call also sets Length through ref. Length is declared outside the
                    // loop, so a table branch that does not assign it leaves the previous value in
                    // place.
                    ActualCode = GetParameterCode(trialType, Increment, ref Length);
                }
                else
                {
                    ActualCode = GetParameterCodeBLE(trialType, Increment, ref Length);
                }

                // the compressed format holds a code in one byte: a code past it would stand for another parameter
                if (ActualCode != ParameterCode.NoParam && (int)ActualCode <= byte.MaxValue)
                {
                    // Value bytes are copied from archive at the current position. Reading past
                    // the array end throws.
                    values = new byte[Length];
                    Array.Copy(archive, position, values, 0, Length);
                    compressedParams.Add((byte)ActualCode);
                    compressedParams.Add(0);//1? byte parametro superiore
                    compressedParams.Add(Length);//2? byte lunghezza parametro
                    // Big-endian values are reversed before packing, so the same logical value
                    // yields the same bytes for either source order.
                    if (activeEndianess == Endianness.BigEndian)
                    {
                        Array.Reverse(values);
                    }

                    compressedParams.AddRange(values);
                }
                // Position moves by Length even for skipped positions. That keeps later entries
                // aligned, for example across the four NoParam slots of the USB FVC table.
                position += Length;
            } while (position < StartPosition + ArrayLength);

            #region BleProtocolV1 Correction
            // BLE FVC blocks may get two extra entries appended after the packed table.
            if (isBLE)
            {
                // When ParametersCheck reports VCex for the packed list, a VCex entry with a
                // two-byte zero value is added.
                if (trialType == TrialTypeCode.FVC && ParametersCheck(compressedParams, ParameterCode.VCex) == true)
                {
                    byte[] vcex = { (byte)ParameterCode.VCex, 0, 2, 0, 0 };
                    compressedParams.AddRange(vcex);
                }

                // When ParametersCheck reports VCFV1, an entry holding the sum of the first two
                // packed values is added.
                if (trialType == TrialTypeCode.FVC && ParametersCheck(compressedParams, ParameterCode.VCFV1) == true)
                {
                    // Index 4 is the value of the first entry: version byte 0, then code, 0 and
                    // length at 1 to 3. Index 9 is the value of the second entry, five bytes
                    // later. These indexes hold values only when table positions 1 and 2 were both
                    // packed with length 2.
                    List<byte> fev1 = compressedParams.GetRange(4, 2);
                    List<byte> fvc = compressedParams.GetRange(9, 2);
                    // Each pair is read high byte first. For example, bytes {0x01, 0x2C} = 300 and
                    // {0x00, 0xC8} = 200 give 500.
                    int vcfv1Sum = (fev1[0] << 8 | fev1[1]) + (fvc[0] << 8 | fvc[1]);
                    // The sum is written as two bytes, high then low. For example, 500 becomes
                    // {0x01, 0xF4}. A sum above 65535 loses its upper bits.
                    byte[] VCFV1 = { (byte)ParameterCode.VCFV1, 0, 2, (byte)(vcfv1Sum >> 8), (byte)vcfv1Sum };
                    compressedParams.AddRange(VCFV1);
                }
            }
            #endregion

            return compressedParams.ToArray();
        }

        /// <summary>
        /// The USB position table. It maps a 1-based position within a parameter block to a code
        /// and sets ParameterLength. FVC, VC and MVV entries are all 2 bytes. Oximetry mixes 2- and
        /// 4-byte entries. A position past the table, or a trial type not listed, returns NoParam.
        /// </summary>
        private static ParameterCode GetParameterCode(TrialTypeCode Ttype, int PositionInArray, ref byte ParameterLength)
        {
            switch (Ttype)
            {
                // The 94-byte USB FVC block reaches only positions 1 to 47. The table entries from
                // 48 onward match the VC and MVV codes.
                case TrialTypeCode.FVC:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.FVC;
                        case 2: return ParameterCode.FEV1;
                        case 3: return ParameterCode.PEF;
                        case 4: return ParameterCode.FEV1FVC;
                        case 5: return ParameterCode.FET2;
                        case 6: return ParameterCode.FEF75;
                        case 7: return ParameterCode.FEF2575;
                        case 8: return ParameterCode.FET;
                        case 9: return ParameterCode.FEV1APEF;
                        case 10: return ParameterCode.FEV6;
                        case 11: return ParameterCode.PIFVEXT;
                        case 12: return ParameterCode.FEF25;
                        case 13: return ParameterCode.FEV1PEF;
                        case 14: return ParameterCode.FEF5075;
                        case 15: return ParameterCode.FEV6FVC;
                        case 16: return ParameterCode.FEF50;
                        case 17: return ParameterCode.FIF75;
                        case 18: return ParameterCode.FIVC;
                        case 19: return ParameterCode.FIV1;
                        case 20: return ParameterCode.FIV1FIVC;
                        case 21: return ParameterCode.FEF7585;
                        case 22: return ParameterCode.VCex;
                        case 23: return ParameterCode.FEF0212;
                        case 24: return ParameterCode.FEV3;
                        case 25: return ParameterCode.PIF;
                        case 26: return ParameterCode.FEV05;
                        case 27: return ParameterCode.FIF25;
                        case 28: return ParameterCode.FIF50;
                        case 29: return ParameterCode.PER;
                        case 30: return ParameterCode.FEV1_LLN;
                        case 31: return ParameterCode.FVC_LLN;
                        case 32: return ParameterCode.FEV1FVC_LLN;
                        case 33: return ParameterCode.R50_LLN;
                        case 34: return ParameterCode.FEV1_ULN;
                        case 35: return ParameterCode.FVC_ULN;
                        case 36: return ParameterCode.FEV1FVC_ULN;
                        case 37: return ParameterCode.R50_ULN;
                        case 38: return ParameterCode.FEV1V;
                        case 39: return ParameterCode.FEV1VP;
                        case 40: return ParameterCode.FEV1FVCV;
                        case 41: return ParameterCode.R50_V;
                        case 42: return ParameterCode.AVEBEV;
                        // Positions 43 to 46 are NoParam. They are not packed, but still consume
                        // two bytes each.
                        case 43: return ParameterCode.NoParam;
                        case 44: return ParameterCode.NoParam;
                        case 45: return ParameterCode.NoParam;
                        case 46: return ParameterCode.NoParam;
                        case 47: return ParameterCode.VCFVC;
                        case 48: return ParameterCode.MaxVolX;
                        case 49: return ParameterCode.AvTidalX;
                        case 50: return ParameterCode.VRVol;
                        case 51: return ParameterCode.VRVolPred;
                        case 52: return ParameterCode.VRPred;
                        case 53: return ParameterCode.VE;
                        case 54: return ParameterCode.VEPred;
                        case 55: return ParameterCode.VEPredP;
                        case 56: return ParameterCode.VC;
                        case 57: return ParameterCode.VCLLN;
                        case 58: return ParameterCode.VCP;
                        case 59: return ParameterCode.VCULN;
                        case 60: return ParameterCode.VCAVEBEV;
                        case 61: return ParameterCode.MVV;
                        case 62: return ParameterCode.NoParam;
                        default: return ParameterCode.NoParam;
                    }
                case TrialTypeCode.VC:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.MaxVolX;
                        case 2: return ParameterCode.AvTidalX;
                        case 3: return ParameterCode.VRVol;
                        case 4: return ParameterCode.VRVolPred;
                        case 5: return ParameterCode.VRPred;
                        case 6: return ParameterCode.VE;
                        case 7: return ParameterCode.VEPred;
                        case 8: return ParameterCode.VEPredP;
                        case 9: return ParameterCode.VC;
                        case 10: return ParameterCode.VCLLN;
                        case 11: return ParameterCode.VCP;
                        case 12: return ParameterCode.VCULN;
                        case 13: return ParameterCode.VCAVEBEV;
                        default: return ParameterCode.NoParam;
                    }
                // MVV has a single two-byte position.
                case TrialTypeCode.MVV:
                    ParameterLength = 2;
                    if (PositionInArray == 1) return ParameterCode.MVV;
                    else return ParameterCode.NoParam;
                // The oximetry sizes add up to the 30-byte PAR_OXI block: positions 3 to 7 take 4
                // bytes and the rest take 2.
                case TrialTypeCode.Oximetry:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.O2satPerc;
                        case 2: return ParameterCode.Ox_HRmax;
                        // ParameterLength is overwritten to 4 before returning. That assignment is
                        // what advances the read position by 4 for these entries.
                        case 3: ParameterLength = 4; return ParameterCode.PaO2_max;
                        case 4: ParameterLength = 4; return ParameterCode.PaO2res_max;
                        case 5: ParameterLength = 4; return ParameterCode.CO2_max;
                        case 6: ParameterLength = 4; return ParameterCode.CO2res_max;
                        case 7: ParameterLength = 4; return ParameterCode.Ox_HRmedia;
                        case 8: return ParameterCode.Ox_HRmin;
                        case 9: return ParameterCode.max_HR;
                        case 10: return ParameterCode.O2satPerc_76;
                        default: return ParameterCode.NoParam;
                    }
                default: return ParameterCode.NoParam;
            }
        }

        /// <summary>
        /// The BLE position table follows the same rules as GetParameterCode, with its own shorter
        /// FVC and VC orderings. The oximetry and MVV entries are identical.
        /// </summary>
        private static ParameterCode GetParameterCodeBLE(TrialTypeCode Ttype, int PositionInArray, ref byte ParameterLength)
        {
            switch (Ttype)
            {
                // There are 34 FVC positions at 2 bytes each, 68 bytes in all. How many are packed
                // depends on the 60-, 66- or 68-byte PAR_FVC length set by
                // GetBleAreaLastStructure.
                case TrialTypeCode.FVC:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.FVC;
                        case 2: return ParameterCode.FEV1;
                        case 3: return ParameterCode.PEF;
                        case 4: return ParameterCode.FEV1FVC;
                        case 5: return ParameterCode.FET2;
                        case 6: return ParameterCode.FEF75;
                        case 7: return ParameterCode.FEV6;
                        case 8: return ParameterCode.PIFVEXT;
                        case 9: return ParameterCode.FEF25;
                        case 10: return ParameterCode.FEV1PEF;
                        case 11: return ParameterCode.FEF5075;
                        case 12: return ParameterCode.FEV6FVC;
                        case 13: return ParameterCode.FEF50;
                        case 14: return ParameterCode.FIF75;
                        case 15: return ParameterCode.FIVC;
                        case 16: return ParameterCode.FIV1;
                        case 17: return ParameterCode.FIV1FIVC;
                        case 18: return ParameterCode.PER;
                        case 19: return ParameterCode.FEV1_LLN;
                        case 20: return ParameterCode.FVC_LLN;
                        case 21: return ParameterCode.FEV1FVC_LLN;
                        case 22: return ParameterCode.R50_LLN;
                        case 23: return ParameterCode.FEV1_ULN;
                        case 24: return ParameterCode.FVC_ULN;
                        case 25: return ParameterCode.FEV1FVC_ULN;
                        case 26: return ParameterCode.R50_ULN;
                        case 27: return ParameterCode.FEV1V;
                        case 28: return ParameterCode.FEV1VP;
                        case 29: return ParameterCode.FEV1FVCV;
                        case 30: return ParameterCode.R50_V;
                        case 31: return ParameterCode.AVEBEV;
                        case 32: return ParameterCode.FEV075PERCENT;
                        case 33: return ParameterCode.VCFVC;
                        case 34: return ParameterCode.ValTest;
                        default: return ParameterCode.NoParam;
                    }

                // There are 14 VC positions at 2 bytes each. The 28-byte Version1 block packs all
                // of them, and the 24-byte block packs positions 1 to 12.
                case TrialTypeCode.VC:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.MaxVolX;
                        case 2: return ParameterCode.AvTidalX;
                        case 3: return ParameterCode.VRVol;
                        // Unlike the USB VC table, there is no VRVolPred position here, so every
                        // later code sits one position earlier.
                        case 4: return ParameterCode.VRPred;
                        case 5: return ParameterCode.VE;
                        case 6: return ParameterCode.VEPred;
                        case 7: return ParameterCode.VEPredP;
                        case 8: return ParameterCode.VC;
                        case 9: return ParameterCode.VCLLN;
                        case 10: return ParameterCode.VCP;
                        case 11: return ParameterCode.VCULN;
                        case 12: return ParameterCode.HGT;
                        case 13: return ParameterCode.BEH;
                        case 14: return ParameterCode.BEHTYP;
                        default: return ParameterCode.NoParam;
                    }

                case TrialTypeCode.MVV:
                    ParameterLength = 2;
                    if (PositionInArray == 1) return ParameterCode.MVV;
                    else return ParameterCode.NoParam;
                case TrialTypeCode.Oximetry:
                    ParameterLength = 2;
                    switch (PositionInArray)
                    {
                        case 1: return ParameterCode.O2satPerc;
                        case 2: return ParameterCode.Ox_HRmax;
                        case 3: ParameterLength = 4; return ParameterCode.PaO2_max;
                        case 4: ParameterLength = 4; return ParameterCode.PaO2res_max;
                        case 5: ParameterLength = 4; return ParameterCode.CO2_max;
                        case 6: ParameterLength = 4; return ParameterCode.CO2res_max;
                        case 7: ParameterLength = 4; return ParameterCode.Ox_HRmedia;
                        case 8: return ParameterCode.Ox_HRmin;
                        case 9: return ParameterCode.max_HR;
                        case 10: return ParameterCode.O2satPerc_76;
                        default: return ParameterCode.NoParam;
                    }
                default: return ParameterCode.NoParam;
            }
        }

        /// <summary>
        /// Repacks CURVE_OSS into one array: a 60-byte header, then the saturation, pulse and
        /// perfusion blocks in that order. It expects GetUsbArchiveRawValues to have filled
        /// CURVE_OSS.BinaryStream. With a zero length the loop does not run and only the header is
        /// built.
        /// </summary>
        internal static byte[] ParseUsbArchiveOximetryRecord(Protocol currProtocol)
        {
            List<byte> SatVal = new List<byte>();
            List<byte> puls = new List<byte>();
            List<byte> perf = new List<byte>();
            // CURVE_OSS.Length is 4 × NUM_OSS, so each pass reads one whole 4-byte sample.
            for (int cnt = 0; cnt < currProtocol.CURVE_OSS.Length; cnt = cnt + 4)
            {
                // Byte 0 of each sample becomes one saturation byte.
                SatVal.Add(currProtocol.CURVE_OSS.BinaryStream[cnt]);

                // Each sample yields two pulse bytes: 1 or 0 depending on the top bit of byte 2,
                // then byte 1. For example, the sample {95, 72, 0x80, 0x30} adds 95 to the
                // saturation block, then 1 and 72 to the pulse block, and 3 to the perfusion
                // block.
                byte byte1 = currProtocol.CURVE_OSS.BinaryStream[cnt + 2];
                if ((byte1 & 128) == 0) puls.Add(0); else puls.Add(1);
                puls.Add(currProtocol.CURVE_OSS.BinaryStream[cnt + 1]);

                byte byte2 = currProtocol.CURVE_OSS.BinaryStream[cnt + 3];
                // Perfusion keeps only the high nibble of byte 3. For example, 0x30 becomes 3.
                perf.Add((byte)(byte2 >> 4));
            }

            List<byte> lista = new List<byte>();
            // The header opens with two fixed bytes, 1 and 5.
            lista.Add(1); //ossiprot
            lista.Add(5); //m_Protocol

            // Next come STEP_T_OSS and a fixed value, two bytes each, then count and offset pairs
            // of three bytes each.
            lista.AddRange(currProtocol.STEP_T_OSS.Value.GetBytesForSize(2));
            lista.AddRange(10573.GetBytesForSize(2));

            // Header sizes add up to 60: 2 + 4 + 6 + 6 + 6 + 6 + 30. The saturation block
            // therefore starts right at offset 60.
            lista.AddRange(SatVal.Count.GetBytesForSize(3));
            // Creiamo un offset grande 60
            int offset = 60;
            // An empty block has its offset written as 0 instead of 60.
            if (SatVal.Count > 0)
            {
                lista.AddRange(offset.GetBytesForSize(3));
            }
            else
            {
                lista.AddRange(0.GetBytesForSize(3));
            }


            lista.AddRange(puls.Count.GetBytesForSize(3));
            // The pulse block follows the saturation bytes. For example, 100 samples give 100
            // saturation bytes and 200 pulse bytes, so the offsets are 60 and 160.
            int offset2 = offset + SatVal.Count;
            if (puls.Count > 0)
            {
                lista.AddRange(offset2.GetBytesForSize(3));
            }
            else
            {
                lista.AddRange(0.GetBytesForSize(3));
            }

            // Six zero bytes fill the fields between the pulse pair and the perfusion pair.
            lista.Add(0); //pressAMB low
            lista.Add(0); //pressAMB high
            lista.Add(0); //PI low
            lista.Add(0); //PI high
            lista.Add(0); //CVOX high
            lista.Add(0); //CVOX low

            // The perfusion offset is written even when the block is empty. For 100 samples it is
            // 60 + 100 + 200 = 360.
            lista.AddRange(perf.Count.GetBytesForSize(3));
            int offset3 = offset + SatVal.Count + puls.Count;
            lista.AddRange(offset3.GetBytesForSize(3));

            // Thirty zero bytes complete the 60-byte header.
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //vObstOSA_V4
            lista.Add(0); //vObstOSA_V4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4
            lista.Add(0); //d_v4

            // The blocks are appended in the same order their offsets were computed. For 100
            // samples the array is 60 + 100 + 200 + 100 = 460 bytes.
            lista.AddRange(SatVal);
            lista.AddRange(puls);
            lista.AddRange(perf);

            // The caller gets a new array. CURVE_OSS itself is not changed.
            return lista.ToArray();
        }
    }
}
