using BradeRio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace SymeTro;

internal class ValneviaSpirodocFamily : ValneviaDeviceFamily
{
    private SynchronizationContext? mContext;
    private int ArchiveLen;
    private int OXI_TIME_STEP_SEC = 1;

    public ValneviaSpirodocFamily(DeviceInfo currDevice, CommunicationType communicationType)
    {
        CommunicationType = communicationType;
        if (currDevice.Endianness == Endianness.Unknown)
            currDevice.Endianness = Endianness.BigEndian;
        ThisDevice = currDevice;
    }

    public override event EventHandler<ArchiveSessionParsedArgs>? OnArchiveSessionParsed;
    public override event EventHandler<ArchiveParsingProgressArgs>? OnArchiveParsingProgress;
    public override event EventHandler<ArchiveParsingCompleteArgs>? OnArchiveParsingComplete;
    public override CommunicationType CommunicationType { get; }

    public override void ParseArchive(byte[] archive)
    {
        base.ParseArchive(archive);
        mContext = SynchronizationContext.Current ?? new SynchronizationContext();

        var parsingThread = new Thread(ParseArchiveOnOtherThread);
        parsingThread.Start(archive);
    }

    private void ParseArchiveOnOtherThread(object? o)
    {
        var currProtocol = new Protocol(ThisDevice.Protocol);

        var residualRawArchive = (byte[])o;

        var finalArray = new List<byte>();
        // devo cercare di capire se il primo byte di intestazione è 0,1,2,3,4,5...
        // se è 0 il contenuto del bif è la finalArray
        // se è 1 prendo il contenuto e lo inserisco nella finalArray

        if (CommunicationType == CommunicationType.BluetoothLowEnergy)
        {
            finalArray.AddRange(residualRawArchive);
            currProtocol.StructureVersion = ThisDevice.Protocol;
        }
        else
        {
            switch (currProtocol.Version)
            {
                case 0:
                    finalArray.AddRange(residualRawArchive);
                    currProtocol.StructureID = 3;

                    if (ThisDevice.TypeId == DeviceType.MS40_ST || ThisDevice.TypeId == DeviceType.MS50U)
                    {
                        currProtocol.StructureVersion = 2;
                    }
                    else
                    {
                        currProtocol.StructureVersion = 1;
                    }

                    currProtocol.StructureLength = -1;
                    break;
                case 1:
                    var bifContent = new byte[residualRawArchive.Length - 8];
                    currProtocol.StructureID = residualRawArchive[1];
                    currProtocol.StructureVersion = residualRawArchive[2];
                    currProtocol.StructureLength = currProtocol.GetIntValue(residualRawArchive[4], residualRawArchive[5],
                        residualRawArchive[6], residualRawArchive[7], ThisDevice.Endianness);
                    Array.Copy(residualRawArchive, 8, bifContent, 0, bifContent.Length);

                    finalArray.AddRange(bifContent);
                    break;
            }
        }

        var usableArchive = finalArray.ToArray();

        switch (CommunicationType)
        {
            case CommunicationType.USB:
            case CommunicationType.ClassicBluetooth:
            case CommunicationType.FromFile:
                {
                    GetUsbArchiveHeaderStructure(currProtocol);

                    var RecordsOffsetList = new List<int>();
                    ArchiveLen = GetUsbArchiveRecordPointers(usableArchive, currProtocol, ThisDevice.Endianness, ref RecordsOffsetList);

                    if (ArchiveLen <= 0)
                    {
                        // 26.03.2018 - Non ci sono record visite
                        mContext.Send(Raise_OnArchiveParsingComplete, null);
                    }
                    else
                    {
                        ParseUsbArchiveRecordsValues(RecordsOffsetList, usableArchive, currProtocol, ThisDevice.Endianness, PatientToLink);
                    }
                    break;
                }
        }
    }

    private void GetUsbArchiveHeaderStructure(Protocol currProtocol)
    {
        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        currProtocol.PUNTA_ARCHIVIO = new ProtocolItem(0, 2);
        currProtocol.OFFSET_ARC = new ProtocolItem(2, 2);
        currProtocol.flag_ARCHIVIO = new ProtocolItem(4, 2);
        currProtocol.step_FV_base_A = new ProtocolItem(6, 2);
        currProtocol.ampli_FLUSSO_A = new ProtocolItem(8, 2);
    }

    private int GetUsbArchiveRecordPointers(byte[] Archive, Protocol currProtocol, Endianness currEndianess,
    ref List<int> ListOfOffsets)
    {
        int OFFSET_REC_ARC = 0;
        int offset = 0;
        int lastRecordPointer = 0;
        var EndOfRecords = false;

        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        //Per la porta USB non ho bisogno di conoscere la struttura per trovare la fine dell'archivio

        offset = currProtocol.GetIntValue(Archive[currProtocol.PUNTA_ARCHIVIO.offset],
            Archive[currProtocol.PUNTA_ARCHIVIO.offset + 1], currEndianess);
        offset -= 3;

        // Leggo offset del primo record
        lastRecordPointer = offset;
        ListOfOffsets.Add(lastRecordPointer);

        do
        {
            if (lastRecordPointer < 0 || lastRecordPointer > Archive.Length - 4)
            {
                // il puntatore esce dall'archivio: nessun altro record leggibile
                EndOfRecords = true;

                if (ListOfOffsets.Count > 0) ListOfOffsets.RemoveAt(ListOfOffsets.Count - 1);
            }
            //Controllo se il prossimo e' FF FF FF FF - Fine archivio
            else if (Archive[lastRecordPointer] == 255 & Archive[lastRecordPointer + 1] == 255 &
                Archive[lastRecordPointer + 2] == 255 & Archive[lastRecordPointer + 3] == 255)
            {
                EndOfRecords = true;

                // Lo tolgo perché quest evento mi indica solo la fine degli archivi!!
                if (ListOfOffsets.Count > 0) ListOfOffsets.RemoveAt(ListOfOffsets.Count - 1);
            }
            else
            {
                var currOffsetPointer = currProtocol.GetIntValue(Archive[lastRecordPointer],
                    Archive[lastRecordPointer + 1], Archive[lastRecordPointer + 2], Archive[lastRecordPointer + 3],
                    currEndianess);
                offset = 2 * currOffsetPointer;

                // il nuovo puntatore è relativo alla lunghezza del record precedente
                var nextRecordPointer = lastRecordPointer + offset - OFFSET_REC_ARC;

                if (nextRecordPointer <= lastRecordPointer)
                {
                    // il puntatore non avanza: fine dei record leggibili
                    EndOfRecords = true;
                }
                else
                {
                    lastRecordPointer = nextRecordPointer;
                    OFFSET_REC_ARC = offset;

                    ListOfOffsets.Add(lastRecordPointer);
                }
            }
        } while (!EndOfRecords);

        return ListOfOffsets.Count;
    }

    private void ParseUsbArchiveRecordsValues(List<int> ListOfRecordsOffset, byte[] currArchive, Protocol currProtocol,
        Endianness currEndianess, Patient currPatient)
    {
        var archive = new Archive();
        Trial? NewTrial = null;
        Patient? NewPatient = null;
        var preDose = PrePostTrialCode.Pre;

        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        currProtocol.PUNTA_ARCHIVIO.Value = currProtocol.GetIntValue(currArchive,
            currProtocol.PUNTA_ARCHIVIO.offset, currProtocol.PUNTA_ARCHIVIO.Length, currEndianess);
        currProtocol.OFFSET_ARC.Value = currProtocol.GetIntValue(currArchive, currProtocol.OFFSET_ARC.offset,
            currProtocol.OFFSET_ARC.Length, currEndianess);
        currProtocol.flag_ARCHIVIO.Value = currProtocol.GetIntValue(currArchive,
            currProtocol.flag_ARCHIVIO.offset, currProtocol.flag_ARCHIVIO.Length, currEndianess);
        currProtocol.step_FV_base_A.Value = currProtocol.GetIntValue(currArchive,
            currProtocol.step_FV_base_A.offset, currProtocol.step_FV_base_A.Length, currEndianess);
        currProtocol.ampli_FLUSSO_A.Value = currProtocol.GetIntValue(currArchive,
            currProtocol.ampli_FLUSSO_A.offset, currProtocol.ampli_FLUSSO_A.Length, currEndianess);

        for (var n = 0; n < ListOfRecordsOffset.Count; n++)
        {
            if (_stopped) return;

            GetUsbArchiveRecordStructure(ListOfRecordsOffset[n], currArchive, currProtocol, currEndianess);

            if (currProtocol.RecordType != RecordType.Symptoms)
            {
                GetUsbArchiveRawValues(currArchive, currProtocol, currEndianess);

                // ==> Valori sesso, data di nascita, etnico, codice id del paziente
                var pnome = currProtocol.nome.GetStringFromBinaryStream(255, false);
                var pcognome = currProtocol.cognome.GetStringFromBinaryStream(255, false);

                var pstatura = 0.0;
                var ppeso = 0.0;
                if (currProtocol.unit_format.Value == 0)
                {
                    if (currProtocol.statura.Value >= 100) currProtocol.statura.Value /= 10;

                    pstatura =
                        MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.cm,
                            currProtocol.statura.Value,
                            MeasureUnitCode.inch);
                    ppeso = MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.kg, currProtocol.peso.Value,
                        MeasureUnitCode.lb);
                }
                else
                {
                    pstatura = currProtocol.statura.Value;
                    ppeso = currProtocol.peso.Value;
                }

                currProtocol.PROGPRE.Value = currProtocol.GetIntValue(currArchive[currProtocol.PROGPRE.offset],
                    currArchive[currProtocol.PROGPRE.offset + 1], currEndianess);
                currProtocol.INFOREC.Value = currProtocol.GetIntValue(currArchive[currProtocol.INFOREC.offset],
                    currArchive[currProtocol.INFOREC.offset + 1], currEndianess);

                if (currProtocol.RecordType == RecordType.MainRecord)
                    // il record è una visita (main o post) non una sottoquota distaccata
                    preDose = currProtocol.PROGPRE.Value == 0
                        ? PrePostTrialCode.Pre
                        : PrePostTrialCode.Post;

                var pdateOfBirth = new DateTime(1900, 1, 1);

                try
                {
                    pdateOfBirth = new DateTime(currProtocol.DATA_NASC_a.Value, currProtocol.DATA_NASC_m.Value,
                        currProtocol.DATA_NASC_g.Value);
                }
                catch (Exception e)
                {
#if DEBUG
                    Debug.WriteLine(e.StackTrace);
#endif
            }

                GenderCode pgender;

                if (currProtocol.sesso.Value == 77)
                    pgender = GenderCode.Male;
                else
                    pgender = GenderCode.Female;

                var pethnicity = GetEthnicCode(ThisDevice.TypeId, currArchive[currProtocol.etnic_arc.offset],
                    currArchive[currProtocol.etnic_arc.offset + 1]);

                if (pdateOfBirth.Year == 1900 && currPatient != null)
                {
                    //utilizzo i dati del paziente selezionato in programma
                    pdateOfBirth = currPatient.DateOfBirth;
                    pgender = currPatient.Gender;
                    pstatura = currPatient.Height;
                    ppeso = currPatient.Weight;
                    pethnicity = currPatient.Ethnicity;
                    pnome = currPatient.FirstName;
                    pcognome = currPatient.LastName;
                }

                NewPatient = new Patient(pdateOfBirth, pgender, pstatura, ppeso, pethnicity, pnome, pcognome);
                NewPatient.CodIdFromDevice =
                    ParserUtils.GetPatientCodIdFromDevice(currProtocol.cod_ID, ThisDevice);

                if (currProtocol.FUMO.Value == 0)
                {
                    NewPatient.SmokingStatus = SmokingStatus.Non_Smoker;
                }
                else if (currProtocol.FUMO.Value == 1)
                {
                    NewPatient.SmokingStatus = SmokingStatus.Former_Smoker;
                    if (currProtocol.SIGARETTE.Value > 0)
                    {
                        NewPatient.CigarettesPerDay = currProtocol.SIGARETTE.Value;
                    }
                }

                if (currProtocol.RecordTestType == RecordTestType.Spirometry)
                {
                    // ******* Trial: FVC
                    if (ParserUtils.IsBitSetTo1(currProtocol.FLTEST.Value, 3))
                    {
                        NewTrial = new TrialSpiro();
                        NewTrial.DateAndTime = ParserUtils.CreateSafeDateTime(currProtocol.DATAVISIT_a.Value,
                            currProtocol.DATAVISIT_m.Value,
                            currProtocol.DATAVISIT_g.Value, currProtocol.ORE_TEST.Value,
                            currProtocol.MIN_TEST.Value,
                            currProtocol.SEC_TEST.Value);
                        NewTrial.Device = ThisDevice;
                        NewTrial.TempCelsius = currProtocol.temperature.Value;

                        NewTrial.TrialType = TrialTypeCode.FVC;
                        ((TrialSpiro)NewTrial).PrePostTrial = preDose;

                        NewTrial.ParametersCompressed = currProtocol.PAR_FVC.BinaryStream;
                        ((TrialSpiro)NewTrial).QualityIndex = currProtocol.QUALITY.Value;

                        //**** Creazione Curve Points Array
                        double STP;
                        bool fs_10000to20000;

                        if (ParserUtils.IsBitSetTo1(currProtocol.FLTEST.Value, 6))
                        {
                            STP = 20000;
                            fs_10000to20000 = true;
                        }
                        else
                        {
                            STP = 10000;
                            fs_10000to20000 = false;
                        }

                        var stepFV = (double)currProtocol.step_FV_base_A.Value / STP;
                        var ampli_Flu = (double)currProtocol.ampli_FLUSSO_A.Value / STP;

                        NewTrial.CurvePointsCompressed =
                            ParserUtils.GetFvcCompressedCurvePoints(1,
                                currProtocol.CURVE_FVC_EX.BinaryStream,
                                currProtocol.CURVE_FVC_IN.BinaryStream, currProtocol.CURVE_VT.BinaryStream, stepFV,
                                ampli_Flu, ParserUtils.AMPLI_VOLUME_SPIRODOC_FAMILY, fs_10000to20000);
                        // fine curve points array

                        var currSession =
                            (SessionSpiro?)archive.Sessions.Find(s =>
                            {
                                if (s.Patient == NewPatient)
                                    if (s.DateAndTime.Date == NewTrial.DateAndTime.Date)
                                        return s.SessionType == SessionType.Spirometry;

                                return false;
                            });

                        if (currSession == null)
                        {
                            currSession = new SessionSpiro(NewPatient, NewTrial.DateAndTime);
                            currSession.SessionType = SessionType.Spirometry;
                            currSession.SpirometryDetails.DevicePredictedProvider =
                                ParserUtils.GetPredictedProviderFromDevice(ThisDevice.TypeId,
                                    currProtocol.autore.Value);
                            archive.AddSession(currSession);
                        }

                        currSession.AddTrial(NewTrial);
                        currSession.FillSessionInfoFromPatient();
                    }

                    // ******* Trial: VC
                    if (ParserUtils.IsBitSetTo1(currProtocol.FLTEST.Value, 1))
                    {
                        NewTrial = new TrialSpiro();
                        NewTrial.DateAndTime = ParserUtils.CreateSafeDateTime(currProtocol.DATAVISIT_a.Value,
                            currProtocol.DATAVISIT_m.Value,
                            currProtocol.DATAVISIT_g.Value, currProtocol.ORE_TEST.Value,
                            currProtocol.MIN_TEST.Value,
                            currProtocol.SEC_TEST.Value);
                        NewTrial.Device = ThisDevice;
                        NewTrial.TempCelsius = currProtocol.temperature.Value;

                        NewTrial.TrialType = TrialTypeCode.VC;
                        ((TrialSpiro)NewTrial).PrePostTrial = preDose;

                        NewTrial.ParametersCompressed = currProtocol.PAR_VC.BinaryStream;

                        var currSession =
                            (SessionSpiro?)archive.Sessions.Find(s =>
                            {
                                if (s.Patient == NewPatient)
                                    if (s.DateAndTime.Date == NewTrial.DateAndTime.Date)
                                        return s.SessionType == SessionType.Spirometry;

                                return false;
                            });

                        if (currSession == null)
                        {
                            currSession = new SessionSpiro(NewPatient, NewTrial.DateAndTime);
                            currSession.SessionType = SessionType.Spirometry;
                            currSession.SpirometryDetails.DevicePredictedProvider =
                                ParserUtils.GetPredictedProviderFromDevice(ThisDevice.TypeId,
                                    currProtocol.autore.Value);
                            archive.AddSession(currSession);
                        }

                        currSession.AddTrial(NewTrial);
                        currSession.FillSessionInfoFromPatient();
                    }

                    // ******* Trial: MVV
                    if (ParserUtils.IsBitSetTo1(currProtocol.FLTEST.Value, 2))
                    {
                        NewTrial = new TrialSpiro();
                        NewTrial.DateAndTime = ParserUtils.CreateSafeDateTime(currProtocol.DATAVISIT_a.Value,
                            currProtocol.DATAVISIT_m.Value,
                            currProtocol.DATAVISIT_g.Value, currProtocol.ORE_TEST.Value,
                            currProtocol.MIN_TEST.Value,
                            currProtocol.SEC_TEST.Value);
                        NewTrial.Device = ThisDevice;
                        NewTrial.TempCelsius = currProtocol.temperature.Value;

                        NewTrial.TrialType = TrialTypeCode.MVV;
                        ((TrialSpiro)NewTrial).PrePostTrial = preDose;

                        NewTrial.ParametersCompressed = currProtocol.PAR_MVV.BinaryStream;

                        var currSession =
                            (SessionSpiro?)archive.Sessions.Find(s =>
                            {
                                if (s.Patient == NewPatient)
                                    if (s.DateAndTime.Date == NewTrial.DateAndTime.Date)
                                        return s.SessionType == SessionType.Spirometry;

                                return false;
                            });

                        if (currSession == null)
                        {
                            currSession = new SessionSpiro(NewPatient, NewTrial.DateAndTime);
                            currSession.SessionType = SessionType.Spirometry;
                            archive.AddSession(currSession);
                        }

                        currSession.AddTrial(NewTrial);
                        currSession.FillSessionInfoFromPatient();
                    }

                    ParserUtils.SetLastCalibrationCheck(NewTrial, currProtocol);
                }
                else if (currProtocol.RecordTestType == RecordTestType.Oximetry)
                {
                    if (currProtocol.NUM_OSS.Value <= 0)
                        continue;

                    NewTrial = new TrialOxi();
                    NewTrial.TrialType = TrialTypeCode.Oximetry;

                    NewTrial.DateAndTime = ParserUtils.CreateSafeDateTime(currProtocol.DATAVISIT_a.Value,
                        currProtocol.DATAVISIT_m.Value,
                        currProtocol.DATAVISIT_g.Value, currProtocol.ORE_TEST.Value,
                        currProtocol.MIN_TEST.Value,
                        currProtocol.SEC_TEST.Value);
                    NewTrial.Device = ThisDevice;

                    NewTrial.TrialSubType = ParserUtils.GetOximetryTrialSubType(currProtocol.FLTEST.Value);

                    if (currProtocol.CURVE_OSS.BinaryStream.Length != 0)
                    {
                        var StepT_secondi = (double)currProtocol.STEP_T_OSS.Value / 10;
                        ((TrialOxi)NewTrial).TimeStep_sec = (byte)StepT_secondi;

                        NewTrial.DateAndTime.AddSeconds(-StepT_secondi);

                        var testDateTime = NewTrial.DateAndTime;

                        if (currProtocol.StructureVersion == 2)
                        {
                            NewTrial.CurvePointsCompressed = ValneviaSpirobankIIDevice.ParseUsbArchiveOximetryRecord(currProtocol);
                        }
                        else
                        {
                            ((TrialOxi)NewTrial).Distance = currProtocol.MT_PERCORSI.Value;

                            if (currProtocol.DISPNEA.Value != 0)
                            {
                                ((TrialOxi)NewTrial).DyspneaStart = (int)currProtocol.DISPNEA.BinaryStream[0];
                                ((TrialOxi)NewTrial).DyspneaEnd = (int)currProtocol.DISPNEA.BinaryStream[1];
                            }

                            if (currProtocol.FATIGUE.Value != 0)
                            {
                                ((TrialOxi)NewTrial).FatigueStart = (int)currProtocol.FATIGUE.BinaryStream[0];
                                ((TrialOxi)NewTrial).FatigueEnd = (int)currProtocol.FATIGUE.BinaryStream[1];
                            }

                            ((TrialOxi)NewTrial).BloodPress_MIN_ini = currProtocol.BP_MINIMA_INIZIALE.Value;
                            ((TrialOxi)NewTrial).BloodPress_MIN_end = currProtocol.BP_MINIMA_FINALE.Value;
                            ((TrialOxi)NewTrial).BloodPress_MAX_ini = currProtocol.BP_MASSIMA_INIZIALE.Value;
                            ((TrialOxi)NewTrial).BloodPress_MAX_end = currProtocol.BP_MASSIMA_FINALE.Value;

                            var pdec1 = new List<byte>();
                            var pdec2 = new List<byte>();
                            var pdec3 = new List<byte>();
                            var pdec4 = new List<byte>();
                            var pdec5 = new List<byte>();
                            var pdec6 = new List<byte>();
                            var pdec78 = new List<byte>();
                            var pdec910 = new List<byte>();
                            var pdec1112 = new List<byte>();
                            var pdec17 = new List<byte>();
                            var pdec13 = new List<byte>();

                            var powerOff_num = 0;

                            for (var i = 0; i < currProtocol.CURVE_OSS.Length; i += 12)
                            {
                                if (i + 11 >= currProtocol.CURVE_OSS.BinaryStream.Length)
                                    //non ci sono abbastanza elementi nell'array
                                    break;

                                pdec13.Add(0);
                                pdec78.Add(0);
                                pdec910.Add(0);

                                pdec1.Add(currProtocol.CURVE_OSS.BinaryStream[i]);

                                if (currProtocol.CURVE_OSS.BinaryStream[i] == 0) powerOff_num++;

                                var _5byte = currProtocol.CURVE_OSS.BinaryStream[i + 2];
                                if ((_5byte & 0x80) == 0)
                                    //Bit7 == 0 --> bradicardia
                                    pdec2.Add(0);
                                else
                                    pdec2.Add(1);
                                pdec2.Add(currProtocol.CURVE_OSS.BinaryStream[i + 1]);

                                pdec3.Add(_5byte);

                                var _6byte = currProtocol.CURVE_OSS.BinaryStream[i + 3];
                                pdec4.Add((byte)(_6byte >> 4));

                                pdec5.Add((byte)(_6byte & 0x07));

                                pdec6.Add(currProtocol.CURVE_OSS.BinaryStream[i + 11]);

                                var analPhase1 = (_5byte & 0x20) != 0;
                                var analPhase0 = (_5byte & 0x10) != 0;
                                var analPhase = PhaseType.Baseline;

                                if (analPhase1 == false && analPhase0 == true) analPhase = PhaseType.Warm;

                                if (analPhase1 == true && analPhase0 == false) analPhase = PhaseType.Exercise;

                                if (analPhase1 == true && analPhase0 == true) analPhase = PhaseType.Recovery;

                                pdec1112.Add((byte)analPhase);
                            }

                            var _header = new List<byte>();

                            _header.Add(1);
                            _header.Add((byte)TrialTypeCode.Oximetry);
                            _header.Add(currArchive[currProtocol.STEP_T_OSS.offset]);
                            _header.Add(currArchive[currProtocol.STEP_T_OSS.offset + 1]);

                            _header.AddRange(ParserUtils.GetBytesForSize(10573, 2));
                            _header.AddRange(ParserUtils.GetBytesForSize(pdec1.Count, 3));

                            var offs_pdec1 = 60;
                            if (pdec1.Count > 0) _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec1, 3));
                            else _header.AddRange(ParserUtils.GetBytesForSize(0, 3));

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec2.Count, 3));

                            var offs_pdec2 = offs_pdec1 + pdec1.Count;
                            if (pdec2.Count > 0) _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec2, 3));
                            else _header.AddRange(ParserUtils.GetBytesForSize(0, 3));

                            // pdec3 non c è lo setto 3 byte a 0
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);

                            // pdec4 non c è lo setto 3 byte a 0
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec4.Count, 3));

                            var offs_pdec4 = offs_pdec1 + pdec1.Count + pdec2.Count;
                            _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec4, 3));

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec6.Count, 3));

                            var offs_pdec6 = offs_pdec1 + pdec1.Count + pdec2.Count + pdec4.Count;
                            _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec6, 3));

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec5.Count, 3));

                            var offs_pdec5 = offs_pdec1 + pdec1.Count + pdec2.Count + pdec4.Count + pdec6.Count;
                            _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec5, 3));

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec3.Count, 3));

                            var offs_pdec3 = offs_pdec1 + pdec1.Count + pdec2.Count + pdec4.Count + pdec6.Count +
                                pdec5.Count;
                            _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec3, 3));

                            _header.AddRange(ParserUtils.GetBytesForSize(pdec1112.Count, 3));

                            var offs_pdec1112 = offs_pdec1 + pdec1.Count + pdec2.Count + pdec4.Count + pdec6.Count +
                                pdec5.Count + pdec3.Count;
                            _header.AddRange(ParserUtils.GetBytesForSize(offs_pdec1112, 3));

                            // 6byte rimangono 0
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);
                            _header.Add(0);

                            _header.AddRange(pdec1);
                            _header.AddRange(pdec2);
                            _header.AddRange(pdec4);
                            _header.AddRange(pdec6);
                            _header.AddRange(pdec5);
                            _header.AddRange(pdec3);
                            _header.AddRange(pdec1112);

                            NewTrial.CurvePointsCompressed = _header.ToArray();

                            ((TrialOxi)NewTrial).Duration =
                                TimeSpan.FromSeconds((pdec1.Count - 1) * (currProtocol.STEP_T_OSS.Value / 10));
                            ((TrialOxi)NewTrial).Analysis_Points = pdec1.Count;
                            ((TrialOxi)NewTrial).AnalysisTime =
                                TimeSpan.FromSeconds((pdec1.Count - powerOff_num - 1) * (currProtocol.STEP_T_OSS.Value / 10));
                        }
                    }

                    // se la curva è vuota va creata anche la sessione e costruito l'archivio per tutti gli altri eventuali test
                    var currSession = new SessionOxi(NewPatient, NewTrial.DateAndTime);
                    currSession.SessionType = SessionType.Oximetry;
                    currSession.AddTrial(NewTrial);
                    currSession.FillSessionInfoFromPatient();
                    archive.AddSession(currSession);

                }
                var percentComplete = (int)((double)n / (double)ListOfRecordsOffset.Count * 100);
                try
                {
                    mContext.Send(Raise_OnParsingProgress, percentComplete);
                }
                catch (InvalidAsynchronousStateException e)
                {
                    //nothing to do here.

#if DEBUG
                    Debug.WriteLine(e.StackTrace);
#endif
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        mContext.Send(Raise_OnParsingProgress, 100);
        mContext.Send(Raise_OnArchiveParsingComplete, archive);
    }

    private void Raise_OnParsingProgress(object? state)
    {
        OnArchiveParsingProgress?.Invoke(this, new ArchiveParsingProgressArgs((int)state));
    }

    internal virtual void GetUsbArchiveRecordStructure(int recordOffset, byte[] Archive, Protocol currProtocol,
        Endianness currEndianess)
    {

        if (currProtocol.StructureVersion == 2)
        {
            ValneviaSpirobankIIDevice.GetUsbArchiveRecordStructure(recordOffset, Archive, currProtocol, currEndianess);
            return;
        }

        // INTESTAZIONE RECORD   082h byte
        currProtocol.NEXTREC = new ProtocolItem(recordOffset, 4); // ==> Offset alla Prossima Sequenza
        currProtocol.PROGREC = new ProtocolItem(4 + recordOffset, 2); // ==> Numero Progressivo del Record
        currProtocol.PROGPRE = new ProtocolItem(6 + recordOffset, 2); // ==> Numero Progressivo
        currProtocol.INFOREC = new ProtocolItem(8 + recordOffset, 2); // ==> Informazioni sul Record

        var recordType =
            currProtocol.GetRecordType(
                currProtocol.GetIntValue(Archive[currProtocol.INFOREC.offset],
                    Archive[currProtocol.INFOREC.offset + 1],
                    currEndianess), ThisDevice.Family, ThisDevice.TypeId);


        if (recordType == RecordType.MainRecord)
        {
            currProtocol.RecordType = RecordType.MainRecord;

            // ==> Informazioni della Visita   274 byte
            currProtocol.temperature = new ProtocolItem(10 + recordOffset, 2); // ==> Temperatura/Pressione Ambientale
            currProtocol.DATAVISIT_g = new ProtocolItem(12 + recordOffset, 2); // ==> Data della Visita (giorno)
            currProtocol.DATAVISIT_m = new ProtocolItem(14 + recordOffset, 2); // ==> Data della Visita (mese)
            currProtocol.DATAVISIT_a = new ProtocolItem(16 + recordOffset, 2); // ==> Data della Visita (anno)
            currProtocol.ORE_TEST = new ProtocolItem(18 + recordOffset, 2); // ==> Ora della Visita (ore)
            currProtocol.MIN_TEST = new ProtocolItem(20 + recordOffset, 2); // ==> Ora della Visita (minuti)
            currProtocol.SEC_TEST = new ProtocolItem(22 + recordOffset, 2); // ==> Ora della Visita (secondi)
            currProtocol.ETNIC_VAL = new ProtocolItem(26 + recordOffset, 2); // ==> valore etnico valido
            currProtocol.sesso = new ProtocolItem(28 + recordOffset, 2); // ==> Sesso del Paziente  M=77
            currProtocol.eta = new ProtocolItem(30 + recordOffset, 2); // ==> Eta del Paziente
            currProtocol.DATA_NASC_g = new ProtocolItem(32 + recordOffset, 2); // ==> Data di Nascita (giorno)
            currProtocol.DATA_NASC_m = new ProtocolItem(34 + recordOffset, 2); // ==> Data di Nascita (mese)
            currProtocol.DATA_NASC_a = new ProtocolItem(36 + recordOffset, 2); // ==> Data di Nascita (anno)
            currProtocol.statura = new ProtocolItem(38 + recordOffset, 2); // ==> Statura del Paziente
            currProtocol.peso = new ProtocolItem(40 + recordOffset, 2); // ==> Peso del Paziente
            currProtocol.etnic_arc = new ProtocolItem(42 + recordOffset, 2); // ==> Etnico [0-3](MSB)
            currProtocol.cod_ID = new ProtocolItem(44 + recordOffset, 2); // ==> Codice Identificativo Paziente
            currProtocol.flag_REC = new ProtocolItem(46 + recordOffset, 2); // ==> Flag Record Visita
            currProtocol.SINTOMI = new ProtocolItem(48 + recordOffset, 8); // ==> Sintomi
            currProtocol.RISPOSTE = new ProtocolItem(56 + recordOffset, 2); // ==> Risposte Sintomi
            currProtocol.MMRC_DISPNEA = new ProtocolItem(66 + recordOffset, 2); // ==> Dispnea Mmrc
            currProtocol.cognome = new ProtocolItem(68 + recordOffset, 20); // ==> Cognome del Paziente
            currProtocol.nome = new ProtocolItem(88 + recordOffset, 20); // ==> Nome del Paziente
            currProtocol.FUMO = new ProtocolItem(108 + recordOffset, 2); // ==> Fumo Paziente
            currProtocol.SIGARETTE = new ProtocolItem(112 + recordOffset, 2); // ==> Numero di Sigarette al Giorno
            currProtocol.FARMACO = new ProtocolItem(114 + recordOffset, 2);
            currProtocol.TIMEPOST = new ProtocolItem(118 + recordOffset, 2);
            currProtocol.unit_format = new ProtocolItem(120 + recordOffset, 2); // ==> (0)=Metrico; (1)=Anglo-Sassone
            currProtocol.autore = new ProtocolItem(122 + recordOffset, 2); // ==> Autore del Risultato del Test
            currProtocol.OXYGEN = new ProtocolItem(124 + recordOffset, 2); // ==> Ossigeno
            currProtocol.DISPNEA = new ProtocolItem(126 + recordOffset, 2); // ==> Dispnea unificato
            currProtocol.FATIGUE = new ProtocolItem(128 + recordOffset, 2); // ==> (Start, End)
            currProtocol.MT_PERCORSI = new ProtocolItem(130 + recordOffset, 2); // ==> Metri percorsi
            currProtocol.BP_MINIMA_INIZIALE =
                new ProtocolItem(132 + recordOffset, 2); // ==> Blood pressure: Minima iniziale
            currProtocol.BP_MINIMA_FINALE =
                new ProtocolItem(134 + recordOffset, 2); // ==> Blood pressure: Minima finale
            currProtocol.BP_MASSIMA_INIZIALE =
                new ProtocolItem(136 + recordOffset, 2); // ==> Blood pressure: Massima iniziale
            currProtocol.BP_MASSIMA_FINALE =
                new ProtocolItem(138 + recordOffset, 2); // ==> Blood pressure: Massima finale
            currProtocol.CORR_FVC = new ProtocolItem(140 + recordOffset, 2); // ==> Fattore di Correzione FVC
            currProtocol.CORR_FIVC = new ProtocolItem(142 + recordOffset, 2); // ==> Fattore di Correzione FIVC
            currProtocol.AAMMGG = new ProtocolItem(144 + recordOffset, 2); // ==> Data di registrazione o Ricalibrazione
            currProtocol.OOMM = new ProtocolItem(146 + recordOffset, 2);

            currProtocol.FLTEST = new ProtocolItem(148 + recordOffset, 2); // ==> Flag Test Eseguiti SP/VC/MVV
            currProtocol.FLTEST_2 = new ProtocolItem(150 + recordOffset, 2); // ==> Flag Test Eseguiti SP/VC/MVV
            currProtocol.QUALITY = new ProtocolItem(152 + recordOffset, 2); // ==> Campo Qualità Manovra
            currProtocol.VARIABILITY = new ProtocolItem(154 + recordOffset, 2); // ==> Campo Affidabilità Manovra

            if (currProtocol.isSpirometryRecord(
                    currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset],
                        Archive[currProtocol.FLTEST.offset + 1], currEndianess),
                    currProtocol))
            {
                currProtocol.RecordTestType = RecordTestType.Spirometry;

                // ==> Info su RIGA SPIROMETRICA
                currProtocol.PAR_FVC =
                    new ProtocolItem(156 + recordOffset, 70); // ==> Parametri FVC/SVC/MVV (Compressed Array)
                currProtocol.PAR_VC = new ProtocolItem(226 + recordOffset, 24); // ==> Parametri FVC/SVC/MVV (Compressed Array)
                currProtocol.PAR_MVV = new ProtocolItem(250 + recordOffset, 2); // ==> Parametri FVC/SVC/MVV (Compressed Array)

                currProtocol.FVC = new ProtocolItem(156 + recordOffset, 2); // ==> Volume totale forzato espirato
                currProtocol.FEV1 = new ProtocolItem(158 + recordOffset, 2); // ==> Volume espirato in 1 secondo
                currProtocol.PEF = new ProtocolItem(160 + recordOffset, 2); // ==> Flusso espiratorio di punta
                currProtocol.FET = new ProtocolItem(166 + recordOffset, 2); // ==> Tempo espiratorio forzato
                currProtocol.VEXT = new ProtocolItem(186 + recordOffset, 2); // ==> Volume estrapolato

                currProtocol.NUMVT = new ProtocolItem(254 + recordOffset, 2);
                currProtocol.NUMEXP = new ProtocolItem(258 + recordOffset, 2);
                currProtocol.NUMINS = new ProtocolItem(260 + recordOffset, 2);

                // ==> Curva FVC Espirazioni Maxime
                var num_bytesFVC = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMEXP.offset,
                    currProtocol.NUMEXP.Length, currEndianess);
                currProtocol.CURVE_FVC_EX = new ProtocolItem(262 + recordOffset,
                    GetAvailableLength(Archive, 262 + recordOffset, num_bytesFVC));

                // ==> Curva FVC Inspirazioni Maxime
                var num_bytesFV = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMINS.offset,
                    currProtocol.NUMINS.Length, currEndianess);
                var offsetFV = currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length;
                currProtocol.CURVE_FVC_IN = new ProtocolItem(offsetFV,
                    GetAvailableLength(Archive, offsetFV, num_bytesFV));

                // ==> Curva Volumetrica Compelta
                var num_bytesVT = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
                var offsetVT = currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length;
                currProtocol.CURVE_VT = new ProtocolItem(offsetVT, GetAvailableLength(Archive, offsetVT, num_bytesVT));
            }
            else
            {
                currProtocol.RecordTestType = RecordTestType.Oximetry;

                currProtocol.NUM_OSS = new ProtocolItem(156 + recordOffset, 4); // ==> Numero di Rilevazioni Oss.
                currProtocol.STEP_T_OSS = new ProtocolItem(160 + recordOffset, 2); // ==> Step Temporale Rilevazione Oss.
                currProtocol.FIBR_ATRIALE = new ProtocolItem(162 + recordOffset, 2);
                currProtocol.FREE1 = new ProtocolItem(164 + recordOffset, 2);
                currProtocol.INFO_OSSI = new ProtocolItem(166 + recordOffset, 2);
                currProtocol.PASSI = new ProtocolItem(168 + recordOffset, 2);
                currProtocol.DURATA_TEST = new ProtocolItem(170 + recordOffset, 4);
                currProtocol.TEMPO_ANALISI = new ProtocolItem(174 + recordOffset, 4);
                currProtocol.PAR_OXI = new ProtocolItem(178 + recordOffset, 32); // ==> Dati Chiave Ossimetria

                // ==> Curva di Ossimetria  000 - 65500
                var num_bytes_oss = 12 * currProtocol.GetIntValue(Archive, currProtocol.NUM_OSS.offset,
                    currProtocol.NUM_OSS.Length, currEndianess);
                currProtocol.CURVE_OSS = new ProtocolItem(218 + recordOffset,
                    GetAvailableLength(Archive, 218 + recordOffset, num_bytes_oss));
            }
        }
        else if (recordType == RecordType.SubRecord)
        {
            currProtocol.RecordType = RecordType.SubRecord;
            //------> LSB + MSB
            // ==> Informazioni della Visita   68 byte
            currProtocol.temperature = new ProtocolItem(10 + recordOffset, 2); // ==> Temperatura/Pressione Ambientale
            currProtocol.DATAVISIT_g = new ProtocolItem(12 + recordOffset, 2); // ==> Data della Visita (giorno)
            currProtocol.DATAVISIT_m = new ProtocolItem(14 + recordOffset, 2); // ==> Data della Visita (mese)
            currProtocol.DATAVISIT_a = new ProtocolItem(16 + recordOffset, 2); // ==> Data della Visita (anno)
            currProtocol.ORE_TEST = new ProtocolItem(18 + recordOffset, 2); // ==> Ora della Visita (ore)
            currProtocol.MIN_TEST = new ProtocolItem(20 + recordOffset, 2); // ==> Ora della Visita (minuti)
            currProtocol.SEC_TEST = new ProtocolItem(22 + recordOffset, 2); // ==> Ora della Visita (secondi)
            currProtocol.FARMACO = new ProtocolItem(24 + recordOffset, 2);
            currProtocol.TIMEPOST = new ProtocolItem(26 + recordOffset, 2);

            currProtocol.FLTEST = new ProtocolItem(28 + recordOffset, 2); // ==> Flag Test Eseguiti SP/VC/MVV
            currProtocol.FLTEST_2 = new ProtocolItem(30 + recordOffset, 2); // ==> Flag Test Eseguiti SP/VC/MVV
            currProtocol.QUALITY = new ProtocolItem(32 + recordOffset, 2); // ==> Campo Qualità Manovra
            currProtocol.VARIABILITY = new ProtocolItem(34 + recordOffset, 2); // ==> Campo Affidabilità Manovra

            if (currProtocol.isSpirometryRecord(
                    currProtocol.GetIntValue(Archive[currProtocol.FLTEST.offset],
                        Archive[currProtocol.FLTEST.offset + 1], currEndianess),
                    currProtocol))
            {
                currProtocol.RecordTestType = RecordTestType.Spirometry;

                // ==> Info su RIGA SPIROMETRICA   32 byte
                currProtocol.PAR_FVC =
                    new ProtocolItem(36 + recordOffset, 70); // ==> Parametri FVC/SVC/MVV (Compressed Array)
                currProtocol.PAR_VC = new ProtocolItem(72 + recordOffset, 24); // ==> Parametri FVC/SVC/MVV (Compressed Array)
                currProtocol.PAR_MVV = new ProtocolItem(96 + recordOffset, 2); // ==> Parametri FVC/SVC/MVV (Compressed Array)

                currProtocol.FVC = new ProtocolItem(36 + recordOffset, 2); // ==> Volume totale forzato espirato
                currProtocol.FEV1 = new ProtocolItem(38 + recordOffset, 2); // ==> Volume espirato in 1 secondo
                currProtocol.PEF = new ProtocolItem(40 + recordOffset, 2); // ==> Flusso espiratorio di punta
                currProtocol.FET = new ProtocolItem(46 + recordOffset, 2); // ==> Tempo espiratorio forzato
                currProtocol.VEXT = new ProtocolItem(66 + recordOffset, 2); // ==> Volume estrapolato

                currProtocol.NUMVT = new ProtocolItem(134 + recordOffset, 2);
                currProtocol.NUMEXP = new ProtocolItem(138 + recordOffset, 2);
                currProtocol.NUMINS = new ProtocolItem(140 + recordOffset, 2);

                // ==> Curva FVC Espirazioni Maxime   000/500 Punti
                // ==> (500 punti= 128 x (8 punti/secondo + 8 punti picco F.IN. + 8 punti interruzione FVC
                var num_bytesFVC = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMEXP.offset,
                    currProtocol.NUMEXP.Length, currEndianess);
                currProtocol.CURVE_FVC_EX = new ProtocolItem(142 + recordOffset,
                    GetAvailableLength(Archive, 142 + recordOffset, num_bytesFVC));

                // ==> Curva FVC Inspirazioni Maxime  000/500 Punti
                var num_bytesFV = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMINS.offset,
                    currProtocol.NUMINS.Length, currEndianess);
                var offsetFV = currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length;
                currProtocol.CURVE_FVC_IN = new ProtocolItem(offsetFV,
                    GetAvailableLength(Archive, offsetFV, num_bytesFV));

                // ==> Curva Volumetrica Compelta  Max Flussi  1000-2000
                var num_bytesVT = 2 * currProtocol.GetIntValue(Archive, currProtocol.NUMVT.offset, currProtocol.NUMVT.Length, currEndianess);
                var offsetVT = currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length;
                currProtocol.CURVE_VT = new ProtocolItem(offsetVT, GetAvailableLength(Archive, offsetVT, num_bytesVT));

                // IMPORTANTE: Per info supplementari su dati F.V.C. : C++ Libreria Protocol.h
            }
            else
            {
                currProtocol.RecordTestType = RecordTestType.Oximetry;

                currProtocol.NUM_OSS = new ProtocolItem(36 + recordOffset, 4); // ==> Numero di Rilevazioni Oss.
                currProtocol.STEP_T_OSS = new ProtocolItem(40 + recordOffset, 2); // ==> Step Temporale Rilevazione Oss.
                currProtocol.FIBR_ATRIALE = new ProtocolItem(42 + recordOffset, 2);
                currProtocol.FREE1 = new ProtocolItem(44 + recordOffset, 2);
                currProtocol.INFO_OSSI = new ProtocolItem(46 + recordOffset, 2);
                currProtocol.PASSI = new ProtocolItem(48 + recordOffset, 2);
                currProtocol.DURATA_TEST = new ProtocolItem(50 + recordOffset, 4);
                currProtocol.TEMPO_ANALISI = new ProtocolItem(54 + recordOffset, 4);
                currProtocol.PAR_OXI = new ProtocolItem(58 + recordOffset, 32); // ==> Dati Chiave Ossimetria

                // ==> Curva di Ossimetria  000 - 65500
                var num_bytes_oss = 12 * currProtocol.GetIntValue(Archive, currProtocol.NUM_OSS.offset,
                    currProtocol.NUM_OSS.Length, currEndianess);
                currProtocol.CURVE_OSS = new ProtocolItem(98 + recordOffset,
                    GetAvailableLength(Archive, 98 + recordOffset, num_bytes_oss));
            }
        }
        else
        {
            currProtocol.RecordType = recordType;
        }
    }

    internal virtual void GetUsbArchiveRawValues(byte[] currArchive, Protocol currProtocol, Endianness currEndianess)
    {
        if (currProtocol.StructureVersion == 2)
        {
            ValneviaSpirobankIIDevice.GetUsbArchiveRawValues(currArchive, currProtocol, currEndianess);
            return;
        }

        currProtocol.temperature.Value = currProtocol.GetIntValue(currArchive, currProtocol.temperature.offset,
            currProtocol.temperature.Length, currEndianess);
        currProtocol.DATAVISIT_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_g.offset,
            currProtocol.DATAVISIT_g.Length, currEndianess);
        currProtocol.DATAVISIT_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_m.offset,
            currProtocol.DATAVISIT_m.Length, currEndianess);
        currProtocol.DATAVISIT_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATAVISIT_a.offset,
            currProtocol.DATAVISIT_a.Length, currEndianess);
        currProtocol.ORE_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.ORE_TEST.offset,
            currProtocol.ORE_TEST.Length, currEndianess);
        currProtocol.MIN_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.MIN_TEST.offset,
            currProtocol.MIN_TEST.Length, currEndianess);
        currProtocol.SEC_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.SEC_TEST.offset,
            currProtocol.SEC_TEST.Length, currEndianess);

        if (currProtocol.RecordType == RecordType.MainRecord)
        {
            currProtocol.ETNIC_VAL.Value = currProtocol.GetIntValue(currArchive, currProtocol.ETNIC_VAL.offset,
                currProtocol.ETNIC_VAL.Length, currEndianess);
            currProtocol.sesso.Value = currProtocol.GetIntValue(currArchive, currProtocol.sesso.offset,
                currProtocol.sesso.Length, currEndianess);
            currProtocol.eta.Value = currProtocol.GetIntValue(currArchive, currProtocol.eta.offset,
                currProtocol.eta.Length, currEndianess);
            currProtocol.DATA_NASC_g.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_g.offset,
                currProtocol.DATA_NASC_g.Length, currEndianess);
            currProtocol.DATA_NASC_m.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_m.offset,
                currProtocol.DATA_NASC_m.Length, currEndianess);
            currProtocol.DATA_NASC_a.Value = currProtocol.GetIntValue(currArchive, currProtocol.DATA_NASC_a.offset,
                currProtocol.DATA_NASC_a.Length, currEndianess);

            var statura = currProtocol.GetIntValue(currArchive, currProtocol.statura.offset,
                currProtocol.statura.Length, currEndianess);
            currProtocol.statura.Value = statura == 0 ? 180 : statura;
            var peso = currProtocol.GetIntValue(currArchive, currProtocol.peso.offset, currProtocol.peso.Length,
                currEndianess);
            currProtocol.peso.Value = statura == 0 ? 70 : peso;
            currProtocol.etnic_arc.Value = currProtocol.GetIntValue(currArchive, currProtocol.etnic_arc.offset,
                currProtocol.etnic_arc.Length, currEndianess);
            currProtocol.cod_ID.Value = currProtocol.GetIntValue(currArchive, currProtocol.cod_ID.offset,
                currProtocol.cod_ID.Length, currEndianess);
            currProtocol.flag_REC.Value = currProtocol.GetIntValue(currArchive, currProtocol.flag_REC.offset,
                currProtocol.flag_REC.Length, currEndianess);
            currProtocol.SINTOMI.Value = currProtocol.GetIntValue(currArchive, currProtocol.SINTOMI.offset,
                currProtocol.SINTOMI.Length, currEndianess);
            currProtocol.RISPOSTE.Value = currProtocol.GetIntValue(currArchive, currProtocol.RISPOSTE.offset,
                currProtocol.RISPOSTE.Length, currEndianess);
            currProtocol.MMRC_DISPNEA.Value = currProtocol.GetIntValue(currArchive, currProtocol.MMRC_DISPNEA.offset,
                currProtocol.MMRC_DISPNEA.Length, currEndianess);

            currProtocol.cognome.BinaryStream = new byte[currProtocol.cognome.Length];
            Array.Copy(currArchive, currProtocol.cognome.offset, currProtocol.cognome.BinaryStream, 0,
                currProtocol.cognome.Length);
            currProtocol.nome.BinaryStream = new byte[currProtocol.nome.Length];
            Array.Copy(currArchive, currProtocol.nome.offset, currProtocol.nome.BinaryStream, 0,
                currProtocol.nome.Length);

            currProtocol.FUMO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FUMO.offset,
                currProtocol.FUMO.Length, currEndianess);
            currProtocol.SIGARETTE.Value = currProtocol.GetIntValue(currArchive, currProtocol.SIGARETTE.offset,
                currProtocol.SIGARETTE.Length, currEndianess);
        }

        currProtocol.FARMACO.Value = currProtocol.GetIntValue(currArchive, currProtocol.FARMACO.offset,
            currProtocol.FARMACO.Length, currEndianess);
        currProtocol.TIMEPOST.Value = currProtocol.GetIntValue(currArchive, currProtocol.TIMEPOST.offset,
            currProtocol.TIMEPOST.Length, currEndianess);

        if (currProtocol.RecordType == RecordType.MainRecord)
        {
            currProtocol.unit_format.Value = currProtocol.GetIntValue(currArchive, currProtocol.unit_format.offset,
                currProtocol.unit_format.Length, currEndianess);
            currProtocol.autore.Value = currProtocol.GetIntValue(currArchive, currProtocol.autore.offset,
                currProtocol.autore.Length, currEndianess);
            currProtocol.OXYGEN.Value = currProtocol.GetIntValue(currArchive, currProtocol.OXYGEN.offset,
                currProtocol.OXYGEN.Length, currEndianess);

            currProtocol.DISPNEA.Value = currProtocol.GetIntValue(currArchive, currProtocol.DISPNEA.offset,
                currProtocol.DISPNEA.Length, currEndianess);
            currProtocol.DISPNEA.BinaryStream = new byte[currProtocol.DISPNEA.Length];
            Array.Copy(currArchive, currProtocol.DISPNEA.offset, currProtocol.DISPNEA.BinaryStream, 0,
                currProtocol.DISPNEA.Length);

            currProtocol.FATIGUE.Value = currProtocol.GetIntValue(currArchive, currProtocol.FATIGUE.offset,
                currProtocol.FATIGUE.Length, currEndianess);
            currProtocol.FATIGUE.BinaryStream = new byte[currProtocol.FATIGUE.Length];
            Array.Copy(currArchive, currProtocol.FATIGUE.offset, currProtocol.FATIGUE.BinaryStream, 0,
                currProtocol.FATIGUE.Length);

            var offsetByteCorrectionMask = currEndianess == Endianness.LittleEndian ? currProtocol.MT_PERCORSI.offset + 1 : currProtocol.MT_PERCORSI.offset;
            currArchive[offsetByteCorrectionMask] = (byte)(currArchive[offsetByteCorrectionMask] & 0x7F); //eliminazione flag sul campo e riparazione valore

            currProtocol.MT_PERCORSI.Value = currProtocol.GetIntValue(currArchive, currProtocol.MT_PERCORSI.offset,
                currProtocol.MT_PERCORSI.Length, currEndianess);

            currProtocol.BP_MINIMA_INIZIALE.Value = currProtocol.GetIntValue(currArchive,
                currProtocol.BP_MINIMA_INIZIALE.offset,
                currProtocol.BP_MINIMA_INIZIALE.Length, currEndianess);
            currProtocol.BP_MINIMA_FINALE.Value = currProtocol.GetIntValue(currArchive,
                currProtocol.BP_MINIMA_FINALE.offset,
                currProtocol.BP_MINIMA_FINALE.Length, currEndianess);
            currProtocol.BP_MASSIMA_INIZIALE.Value = currProtocol.GetIntValue(currArchive,
                currProtocol.BP_MASSIMA_INIZIALE.offset,
                currProtocol.BP_MASSIMA_INIZIALE.Length, currEndianess);
            currProtocol.BP_MASSIMA_FINALE.Value = currProtocol.GetIntValue(currArchive,
                currProtocol.BP_MASSIMA_FINALE.offset,
                currProtocol.BP_MASSIMA_FINALE.Length, currEndianess);
            currProtocol.CORR_FVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FVC.offset,
                currProtocol.CORR_FVC.Length, currEndianess);
            currProtocol.CORR_FIVC.Value = currProtocol.GetIntValue(currArchive, currProtocol.CORR_FIVC.offset,
                currProtocol.CORR_FIVC.Length, currEndianess);
            currProtocol.AAMMGG.Value = currProtocol.GetIntValue(currArchive, currProtocol.AAMMGG.offset,
                currProtocol.AAMMGG.Length, currEndianess);
            currProtocol.OOMM.Value = currProtocol.GetIntValue(currArchive, currProtocol.OOMM.offset,
                currProtocol.OOMM.Length, currEndianess);
        }

        currProtocol.FLTEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST.offset,
            currProtocol.FLTEST.Length, currEndianess);

        currProtocol.FLTEST_2.Value = currProtocol.GetIntValue(currArchive, currProtocol.FLTEST_2.offset,
            currProtocol.FLTEST_2.Length, currEndianess);

        currProtocol.QUALITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.QUALITY.offset,
            currProtocol.QUALITY.Length, currEndianess);
        currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(currArchive, currProtocol.VARIABILITY.offset,
            currProtocol.VARIABILITY.Length, currEndianess);

        if (currProtocol.RecordTestType == RecordTestType.Spirometry)
        {
            currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_FVC.offset,
                currProtocol.PAR_FVC.Length,
                currEndianess, TrialTypeCode.FVC);
            currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_VC.offset,
                currProtocol.PAR_VC.Length, currEndianess,
                TrialTypeCode.VC);
            currProtocol.PAR_MVV.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_MVV.offset,
                currProtocol.PAR_MVV.Length,
                currEndianess, TrialTypeCode.MVV);

            currProtocol.NUMVT.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMVT.offset,
                currProtocol.NUMVT.Length, currEndianess);
            currProtocol.NUMEXP.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMEXP.offset,
                currProtocol.NUMEXP.Length, currEndianess);
            currProtocol.NUMINS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUMINS.offset,
                currProtocol.NUMINS.Length, currEndianess);

            if (currProtocol.CURVE_FVC_EX.Length > 0)
            {
                currProtocol.CURVE_FVC_EX.BinaryStream = new byte[currProtocol.CURVE_FVC_EX.Length];
                Array.Copy(currArchive, currProtocol.CURVE_FVC_EX.offset, currProtocol.CURVE_FVC_EX.BinaryStream, 0,
                    currProtocol.CURVE_FVC_EX.Length);
            }

            if (currProtocol.CURVE_FVC_IN.Length > 0)
            {
                currProtocol.CURVE_FVC_IN.BinaryStream = new byte[currProtocol.CURVE_FVC_IN.Length];
                Array.Copy(currArchive, currProtocol.CURVE_FVC_IN.offset, currProtocol.CURVE_FVC_IN.BinaryStream, 0,
                    currProtocol.CURVE_FVC_IN.Length);
            }

            if (currProtocol.CURVE_VT.Length > 0)
            {
                currProtocol.CURVE_VT.BinaryStream = new byte[currProtocol.CURVE_VT.Length];
                Array.Copy(currArchive, currProtocol.CURVE_VT.offset, currProtocol.CURVE_VT.BinaryStream, 0,
                    currProtocol.CURVE_VT.Length);
            }
        }

        if (currProtocol.RecordTestType == RecordTestType.Oximetry)
        {
            currProtocol.NUM_OSS.Value = currProtocol.GetIntValue(currArchive, currProtocol.NUM_OSS.offset,
                currProtocol.NUM_OSS.Length, currEndianess);
            currProtocol.STEP_T_OSS.Value = currProtocol.GetIntValue(currArchive, currProtocol.STEP_T_OSS.offset,
                currProtocol.STEP_T_OSS.Length, currEndianess);
            currProtocol.FIBR_ATRIALE.Value = currProtocol.GetIntValue(currArchive, currProtocol.FIBR_ATRIALE.offset,
                currProtocol.FIBR_ATRIALE.Length, currEndianess);
            currProtocol.FREE1.Value = currProtocol.GetIntValue(currArchive, currProtocol.FREE1.offset,
                currProtocol.FREE1.Length, currEndianess);
            currProtocol.INFO_OSSI.Value = currProtocol.GetIntValue(currArchive, currProtocol.INFO_OSSI.offset,
                currProtocol.INFO_OSSI.Length, currEndianess);
            currProtocol.PASSI.Value = currProtocol.GetIntValue(currArchive, currProtocol.PASSI.offset,
                currProtocol.PASSI.Length, currEndianess);
            currProtocol.DURATA_TEST.Value = currProtocol.GetIntValue(currArchive, currProtocol.DURATA_TEST.offset,
                currProtocol.DURATA_TEST.Length, currEndianess);
            currProtocol.TEMPO_ANALISI.Value = currProtocol.GetIntValue(currArchive, currProtocol.TEMPO_ANALISI.offset,
                currProtocol.TEMPO_ANALISI.Length, currEndianess);
            currProtocol.PAR_OXI.BinaryStream = GetFormattedParameterArray(1, currArchive, currProtocol.PAR_OXI.offset,
                currProtocol.PAR_OXI.Length,
                currEndianess, TrialTypeCode.Oximetry);

            if (currProtocol.CURVE_OSS.Length > 0)
            {
                currProtocol.CURVE_OSS.BinaryStream = new byte[currProtocol.CURVE_OSS.Length];
                Array.Copy(currArchive, currProtocol.CURVE_OSS.offset, currProtocol.CURVE_OSS.BinaryStream, 0,
                    currProtocol.CURVE_OSS.Length);
            }
            else
            {
                currProtocol.CURVE_OSS.BinaryStream = Array.Empty<byte>();
            }
        }
    }

    public override TrialOxi? ParseOximetryTest(byte[] realTimeTestResult, byte[] RealTimeCurvePoints)
    {
        if (CommunicationType == CommunicationType.BluetoothLowEnergy)
            OXI_TIME_STEP_SEC = 2;

        var num_zeri_analisi = 0;

        var currProtocol = new Protocol(ThisDevice.Protocol);

        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        TrialOxi? NewTrial = null;

        if (RealTimeCurvePoints.Length > 30)
        {
            NewTrial = new TrialOxi();
            NewTrial.TrialType = TrialTypeCode.Oximetry;
            NewTrial.Device = ThisDevice;
            NewTrial.TrialSubType = TrialSubTypeCode.OxiSleep;

            var pDec1 = new List<byte>();
            var pDec2 = new List<byte>();
            var pDec6 = new List<byte>();
            var pDec7 = new List<byte>();

            for (var n = 0; n + 2 < RealTimeCurvePoints.Length; n += 3)
                switch (RealTimeCurvePoints[n])
                {
                    case 0xED:
                        pDec1.Add(RealTimeCurvePoints[n + 2]);
                        if (RealTimeCurvePoints[n + 2] == 0) num_zeri_analisi++;
                        break;

                    case 0xEE:
                        pDec2.Add(RealTimeCurvePoints[n + 1]);
                        pDec2.Add(RealTimeCurvePoints[n + 2]);
                        break;

                    case 0xF1:
                    case 0xF2:
                    case 0xF3:
                    case 0xF4:
                    case 0xF5:
                    case 0xF6:
                    case 0xF7:
                    case 0xF8:
                        var numItem = RealTimeCurvePoints[n] - 0x0F;
                        pDec7.Add((byte)numItem);
                        break;
                    case 0xFB:
                    case 0xFC:
                        pDec7.Add(RealTimeCurvePoints[n + 1]);
                        break;
                }

            NewTrial.Duration = TimeSpan.FromSeconds((pDec1.Count - 1) * OXI_TIME_STEP_SEC);
            NewTrial.Analysis_Points = pDec1.Count;
            NewTrial.AnalysisTime = TimeSpan.FromSeconds((pDec1.Count - num_zeri_analisi - 1) * OXI_TIME_STEP_SEC);

            var testDateTime = DateTime.Now;
            testDateTime = testDateTime.AddSeconds(-1 * ((pDec1.Count - 1) * OXI_TIME_STEP_SEC));
            NewTrial.DateAndTime = testDateTime;

            var compressedPoints = new List<byte>();

            compressedPoints.Add(1); // protocol version
            compressedPoints.Add((byte)TrialTypeCode.Oximetry);
            compressedPoints.Add(0);
            if (CommunicationType == CommunicationType.BluetoothLowEnergy)
                compressedPoints.Add(20);
            else
                compressedPoints.Add(10);

            compressedPoints.AddRange(ParserUtils.GetBytesForSize(10573, 2));
            compressedPoints.AddRange(ParserUtils.GetBytesForSize(pDec1.Count, 3));

            var offs_pDec1 = 60;
            if (pDec1.Count > 0)
                compressedPoints.AddRange(ParserUtils.GetBytesForSize(offs_pDec1, 3));
            else
                compressedPoints.AddRange(ParserUtils.GetBytesForSize(0, 3));


            compressedPoints.AddRange(ParserUtils.GetBytesForSize(pDec2.Count, 3));
            var offs_pDec2 = offs_pDec1 + pDec1.Count;
            if (pDec2.Count > 0)
                compressedPoints.AddRange(ParserUtils.GetBytesForSize(offs_pDec2, 3));
            else
                compressedPoints.AddRange(ParserUtils.GetBytesForSize(0, 3));

            // pDec3 non c è lo setto 3 byte a 0
            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            // pDec4 non c è lo setto 3 byte a 0
            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.AddRange(ParserUtils.GetBytesForSize(pDec7.Count, 3));
            var offs_pDec7 = offs_pDec1 + pDec1.Count + pDec2.Count;
            compressedPoints.AddRange(ParserUtils.GetBytesForSize(offs_pDec7, 3));

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            compressedPoints.Add(0);
            compressedPoints.Add(0);
            compressedPoints.Add(0);

            // da qui lo voglio uguale a quello creato sul desktop
            compressedPoints.AddRange(pDec1);
            compressedPoints.AddRange(pDec2);
            compressedPoints.AddRange(pDec7);

            NewTrial.CurvePointsCompressed = compressedPoints.ToArray();

            return NewTrial;
        }

        return NewTrial;
    }

    //data structure
    internal override void GetUsbAreaLastStructure(Protocol currProtocol, byte[] archive, Endianness currEndianess)
    {
        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        if (currProtocol.StructureVersion == 2)
        {
            ValneviaSpirobankIIDevice.GetUsbAreaLastStructure(currProtocol, archive, currEndianess);
            return;
        }

        currProtocol.temperature = new ProtocolItem(0, 2);
        currProtocol.step_FV_base_A = new ProtocolItem(2, 2);
        currProtocol.ampli_FLUSSO_A = new ProtocolItem(4, 2);
        currProtocol.FLTEST = new ProtocolItem(6, 2);
        currProtocol.FLTEST_2 = new ProtocolItem(8, 2);
        currProtocol.QUALITY = new ProtocolItem(10, 2);
        currProtocol.VARIABILITY = new ProtocolItem(12, 2);
        currProtocol.PAR_FVC = new ProtocolItem(14, 70);
        currProtocol.FVC = new ProtocolItem(14, 2);
        currProtocol.FEV1 = new ProtocolItem(16, 2);
        currProtocol.PEF = new ProtocolItem(18, 2);
        currProtocol.FET = new ProtocolItem(24, 2);
        currProtocol.VEXT = new ProtocolItem(44, 2);
        currProtocol.PAR_VC = new ProtocolItem(84, 24);
        currProtocol.PAR_MVV = new ProtocolItem(108, 2);
        currProtocol.NUMVT = new ProtocolItem(112, 2);
        currProtocol.NUM_LOOP = new ProtocolItem(114, 2);
        currProtocol.NUMEXP = new ProtocolItem(116, 2);
        currProtocol.NUMINS = new ProtocolItem(118, 2);

        var num_bytesFVC = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMEXP.offset,
            currProtocol.NUMEXP.Length, currEndianess);
        currProtocol.CURVE_FVC_EX = new ProtocolItem(120, GetAvailableLength(archive, 120, num_bytesFVC));

        var num_bytesFV = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMINS.offset,
            currProtocol.NUMINS.Length, currEndianess);
        var offsetFV = currProtocol.CURVE_FVC_EX.offset + currProtocol.CURVE_FVC_EX.Length;
        currProtocol.CURVE_FVC_IN = new ProtocolItem(offsetFV,
            GetAvailableLength(archive, offsetFV, num_bytesFV));

        var num_bytesVT = 2 * currProtocol.GetIntValue(archive, currProtocol.NUMVT.offset,
            currProtocol.NUMVT.Length, currEndianess);
        var offsetVT = currProtocol.CURVE_FVC_IN.offset + currProtocol.CURVE_FVC_IN.Length;
        currProtocol.CURVE_VT = new ProtocolItem(offsetVT,
            GetAvailableLength(archive, offsetVT, num_bytesVT));
    }

    private static int GetAvailableLength(byte[] archive, int offset, int length)
    {
        if (length <= 0 || offset < 0 || offset >= archive.Length) return 0;
        return Math.Min(length, archive.Length - offset);
    }

    internal override void GetUsbAreaLastValues(byte[] buffer, Protocol currProtocol, Endianness currEndianess)
    {
        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        currProtocol.temperature.Value = currProtocol.GetIntValue(buffer[currProtocol.temperature.offset],
            buffer[currProtocol.temperature.offset + 1], currEndianess);
        currProtocol.step_FV_base_A.Value = currProtocol.GetIntValue(buffer[currProtocol.step_FV_base_A.offset],
            buffer[currProtocol.step_FV_base_A.offset + 1], currEndianess);
        currProtocol.ampli_FLUSSO_A.Value = currProtocol.GetIntValue(buffer[currProtocol.ampli_FLUSSO_A.offset],
            buffer[currProtocol.ampli_FLUSSO_A.offset + 1], currEndianess);
        currProtocol.FLTEST.Value = currProtocol.GetIntValue(buffer[currProtocol.FLTEST.offset],
            buffer[currProtocol.FLTEST.offset + 1], currEndianess);
        currProtocol.FLTEST_2.Value = currProtocol.GetIntValue(buffer[currProtocol.FLTEST_2.offset],
            buffer[currProtocol.FLTEST_2.offset + 1], currEndianess);
        currProtocol.QUALITY.Value = currProtocol.GetIntValue(buffer[currProtocol.QUALITY.offset],
            buffer[currProtocol.QUALITY.offset + 1], currEndianess);
        currProtocol.VARIABILITY.Value = currProtocol.GetIntValue(buffer[currProtocol.VARIABILITY.offset],
            buffer[currProtocol.VARIABILITY.offset + 1], currEndianess);

        if (currProtocol.StructureVersion == 2)
        {
            currProtocol.PAR_FVC.BinaryStream = ValneviaSpirobankIIDevice.GetFormattedParameterArray(1, buffer, currProtocol.PAR_FVC.offset,
                currProtocol.PAR_FVC.Length,
                currEndianess, TrialTypeCode.FVC, false);
            currProtocol.PAR_VC.BinaryStream = ValneviaSpirobankIIDevice.GetFormattedParameterArray(1, buffer, currProtocol.PAR_VC.offset,
                currProtocol.PAR_VC.Length, currEndianess,
                TrialTypeCode.VC, false);
            currProtocol.PAR_MVV.BinaryStream = ValneviaSpirobankIIDevice.GetFormattedParameterArray(1, buffer, currProtocol.PAR_MVV.offset,
                currProtocol.PAR_MVV.Length,
                currEndianess, TrialTypeCode.MVV, false);
        }
        else
        {
            currProtocol.PAR_FVC.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_FVC.offset, currProtocol.PAR_FVC.Length,
                currEndianess, TrialTypeCode.FVC);

            currProtocol.PAR_VC.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_VC.offset, currProtocol.PAR_VC.Length, currEndianess, TrialTypeCode.VC);

            currProtocol.PAR_MVV.BinaryStream = GetFormattedParameterArray(1, buffer, currProtocol.PAR_MVV.offset, currProtocol.PAR_MVV.Length,
                currEndianess, TrialTypeCode.MVV);
        }

        currProtocol.FVC.Value = currProtocol.GetIntValue(buffer[currProtocol.FVC.offset],
            buffer[currProtocol.FVC.offset + 1], currEndianess);
        currProtocol.FEV1.Value = currProtocol.GetIntValue(buffer[currProtocol.FEV1.offset],
            buffer[currProtocol.FEV1.offset + 1], currEndianess);
        currProtocol.PEF.Value = currProtocol.GetIntValue(buffer[currProtocol.PEF.offset],
            buffer[currProtocol.PEF.offset + 1], currEndianess);
        currProtocol.VEXT.Value = currProtocol.GetIntValue(buffer[currProtocol.VEXT.offset],
            buffer[currProtocol.VEXT.offset + 1], currEndianess);
        currProtocol.NUMVT.Value = currProtocol.GetIntValue(buffer[currProtocol.NUMVT.offset],
            buffer[currProtocol.NUMVT.offset + 1], currEndianess);
        currProtocol.NUM_LOOP.Value = currProtocol.GetIntValue(buffer[currProtocol.NUM_LOOP.offset],
            buffer[currProtocol.NUM_LOOP.offset + 1], currEndianess);
        currProtocol.NUMEXP.Value = currProtocol.GetIntValue(buffer[currProtocol.NUMEXP.offset],
            buffer[currProtocol.NUMEXP.offset + 1], currEndianess);
        currProtocol.NUMINS.Value = currProtocol.GetIntValue(buffer[currProtocol.NUMINS.offset],
            buffer[currProtocol.NUMINS.offset + 1], currEndianess);

        if (currProtocol.CURVE_FVC_EX.Length > 0)
        {
            var num_bytesFVC = 2 * currProtocol.GetIntValue(buffer, currProtocol.NUMEXP.offset,
                currProtocol.NUMEXP.Length, currEndianess);
            currProtocol.CURVE_FVC_EX.BinaryStream = new byte[num_bytesFVC];
            Array.Copy(buffer, currProtocol.CURVE_FVC_EX.offset, currProtocol.CURVE_FVC_EX.BinaryStream, 0,
                currProtocol.CURVE_FVC_EX.Length);
        }

        if (currProtocol.CURVE_FVC_IN.Length > 0)
        {
            currProtocol.CURVE_FVC_IN.BinaryStream = new byte[currProtocol.CURVE_FVC_IN.Length];
            Array.Copy(buffer, currProtocol.CURVE_FVC_IN.offset, currProtocol.CURVE_FVC_IN.BinaryStream, 0,
                currProtocol.CURVE_FVC_IN.Length);
        }

        if (currProtocol.CURVE_VT.Length > 0)
        {
            currProtocol.CURVE_VT.BinaryStream = new byte[currProtocol.CURVE_VT.Length];
            Array.Copy(buffer, currProtocol.CURVE_VT.offset, currProtocol.CURVE_VT.BinaryStream, 0,
                currProtocol.CURVE_VT.Length);
        }
    }

    internal override void GetBleAreaLastStructure(Protocol currProtocol, TestType testType)
    {
        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        ValneviaSpirobankIIDevice.GetBleAreaLastStructure(currProtocol, testType, ThisDevice);
    }

    internal override void GetBleAreaLastValues(byte[] bufferInfo, byte[] bufferPoints, Protocol currProtocol,
        Endianness currEndianess, TestType testType)
    {
        var protoVersion = currProtocol.Version;
        var structVersion = currProtocol.StructureVersion;

        ValneviaSpirobankIIDevice.GetBleAreaLastValue(bufferInfo, bufferPoints, currProtocol, currEndianess,
            testType);
    }

    private void Raise_OnArchiveParsingComplete(object? o)
    {
        if (OnArchiveParsingComplete != null)
            if (o == null)
                OnArchiveParsingComplete(this, new ArchiveParsingCompleteArgs(new Archive(), 0, null));
            else
                OnArchiveParsingComplete(this, new ArchiveParsingCompleteArgs((Archive)o, ArchiveLen, null));
    }

    #region Utilities

    private EthnicCode GetEthnicCode(DeviceType DevType, byte ETNICO_ARC_MSB, byte ETNICO_ARC_LSB)
    {
        switch (ETNICO_ARC_MSB)
        {
            case 0:
                switch (ETNICO_ARC_LSB & 0x0F)
                {
                    case 0x00:
                        return EthnicCode.Caucasian;
                    case 0x01:
                        return EthnicCode.AfricanDescent;
                    case 0x02:
                        return EthnicCode.Asian;
                    case 0x03:
                        return EthnicCode.SouthEastAsian;
                    case 0x04:
                        return EthnicCode.NorthEastAsian;
                    case 0x05:
                        return EthnicCode.MiddleEastern;
                    case 0x06:
                        return EthnicCode.LatinAmerican;
                    case 0x07:
                        return EthnicCode.MalagasyRepublic;
                    case 0x08:
                        return EthnicCode.PuertoRican;
                    case 0x09:
                        return EthnicCode.Bangladesh;
                    default:
                        return EthnicCode.NotSpecified;
                }
            case 0x10:
                switch ((ETNICO_ARC_LSB & 0xF0) >> 4)
                {
                    case 0x00:
                        return EthnicCode.AfricanDescent;
                    case 0x01:
                        return EthnicCode.Indian;
                    case 0x02:
                        return EthnicCode.Hawaiian;
                    case 0x03:
                        return EthnicCode.NotSpecified;
                    default:
                        return EthnicCode.NotSpecified;
                }
            case 0x20:
                return EthnicCode.NotSpecified; //etnico arc = 32
            default:
                return EthnicCode.Caucasian;
        }
    }

    protected byte[] GetFormattedParameterArray(byte CompressedParamsProtocolVersion, byte[] archive, int StartPosition,
        int ArrayLength, Endianness activeEndianess, TrialTypeCode trialType)
    {
        var compressedParams = new List<byte>();

        compressedParams.Add(CompressedParamsProtocolVersion);

        var positionInArray = 0;
        byte paramLength = 0;

        byte[] values;
        var readPosition = StartPosition;

        do
        {
            positionInArray++;
            var newCode = GetParameterCode(trialType, positionInArray, ref paramLength);

            // the compressed format holds a code in one byte: a code past it would stand for another parameter
            if (newCode != ParameterCode.Invalid && (int)newCode <= byte.MaxValue)
            {
                values = new byte[paramLength];
                Array.Copy(archive, readPosition, values, 0, paramLength);

                compressedParams.Add((byte)newCode);
                compressedParams.Add(0);
                compressedParams.Add(paramLength);

                if (activeEndianess == Endianness.BigEndian) Array.Reverse(values);
                compressedParams.AddRange(values);
            }

            readPosition += paramLength;
        } while (readPosition < StartPosition + ArrayLength);

        return compressedParams.ToArray();
    }

    protected virtual ParameterCode GetParameterCode(TrialTypeCode Ttype, int PositionInArray, ref byte ParameterLength)
    {
        switch (Ttype)
        {
            case TrialTypeCode.FVC:
                ParameterLength = 2;

                if (ThisDevice.TypeId == DeviceType.MinispirLight || ThisDevice.TypeId == DeviceType.ONEFLOW)
                    if (!CheckMinispirLightPostFvcParameters(PositionInArray))
                        return ParameterCode.Invalid;

                switch (PositionInArray)
                {
                    case 1:
                        return ParameterCode.FVC;
                    case 2:
                        return ParameterCode.FEV1;
                    case 3:
                        return ParameterCode.PEF;
                    case 4:
                        return ParameterCode.Invalid;
                    case 5:
                        return ParameterCode.REPRO;
                    case 6:
                        return ParameterCode.IER;
                    case 7:
                        return ParameterCode.BF;
                    case 8:
                        return ParameterCode.NBMNV;
                    case 9:
                        return ParameterCode.TI;
                    case 10:
                        return ParameterCode.TE;
                    case 11:
                        return ParameterCode.PIF;
                    case 12:
                        return ParameterCode.FEV2;
                    case 13:
                        return ParameterCode.Invalid;
                    // FIRMWARE v5.17 - PEO - PIR puo esserci o meno - se c è da problemi perché trova PEO al posto di BTZCorrect
                    case 14:
                        return ParameterCode.PEO;
                    case 15:
                        return ParameterCode.PIF_EEV;
                    case 16:
                        return ParameterCode.M75pREF;
                    case 17:
                        return ParameterCode.M25pREF;
                    case 18:
                        return ParameterCode.PIF_REF;
                    case 19:
                        return ParameterCode.VPEFREF;
                    case 20:
                        return ParameterCode.EEFVC;
                    case 21:
                        return ParameterCode.NUM_CONVALIDATI;
                    case 22:
                        return ParameterCode.FEV05;
                    case 23:
                        return ParameterCode.FEF_0200;
                    case 24:
                        return ParameterCode.FEF2575;
                    case 25:
                        return ParameterCode.EEV1050;
                    case 26:
                        return ParameterCode.FEF_025ZERO;
                    case 27:
                        return ParameterCode.PEF_SOTTO_1_SEC;
                    case 28:
                        return ParameterCode.DVMAX_EA;
                    case 29:
                        return ParameterCode.Invalid;
                    case 30:
                        return ParameterCode.FEV075;
                    case 31:
                        return ParameterCode.Invalid;
                    case 32:
                        return ParameterCode.Invalid;
                    case 33:
                        return ParameterCode.Invalid;
                    case 34:
                        return ParameterCode.Invalid;
                    case 35:
                        return ParameterCode.NU_EEP75;
                    case 36:
                        return ParameterCode.VC;
                    case 37:
                        return ParameterCode.ERV;
                    case 38:
                        return ParameterCode.IRV;
                    case 39:
                        return ParameterCode.IC;
                    case 40:
                        return ParameterCode.TV;
                    case 41:
                        return ParameterCode.RR;
                    case 42:
                        return ParameterCode.EEF_25;
                    case 43:
                        return ParameterCode.EEVEXTRA;
                    case 44:
                        return ParameterCode.NU_EEPEF;
                    case 45:
                        return ParameterCode.EEV_MAX;
                    case 46:
                        return ParameterCode.EEV_ULTIMO;
                    case 47:
                        return ParameterCode.FEV1FVC;
                    case 48:
                        return ParameterCode.MVV;
                    case 49:
                        return ParameterCode.Invalid;
                    default:
                        return ParameterCode.Invalid;
                }

                break;
            case TrialTypeCode.VC:
                ParameterLength = 2;

                if (ThisDevice.TypeId == DeviceType.MinispirLight || ThisDevice.TypeId == DeviceType.ONEFLOW)
                    if (!CheckMinispirLightPostSvcParameters(PositionInArray))
                        return ParameterCode.Invalid;

                switch (PositionInArray)
                {
                    case 1:
                        return ParameterCode.VC;
                    case 2:
                        return ParameterCode.ERV;
                    case 3:
                        return ParameterCode.IRV;
                    case 4:
                        return ParameterCode.IC;
                    case 5:
                        return ParameterCode.TV;
                    case 6:
                        return ParameterCode.RR;
                    case 7:
                        return ParameterCode.EEF_25;
                    case 8:
                        return ParameterCode.EEVEXTRA;
                    case 9:
                        return ParameterCode.NU_EEPEF;
                    case 10:
                        return ParameterCode.EEV_MAX;
                    case 11:
                        return ParameterCode.EEV_ULTIMO;
                    case 12:
                        return ParameterCode.FEV1FVC;
                    default:
                        return ParameterCode.Invalid;
                }

                break;

            case TrialTypeCode.MVV:
                ParameterLength = 2;

                switch (PositionInArray)
                {
                    case 1:
                        return ParameterCode.MVV;
                    default:
                        return ParameterCode.Invalid;
                }

                break;

            case TrialTypeCode.Oximetry:
                ParameterLength = 2;

                switch (PositionInArray)
                {
                    case 1:
                        return ParameterCode.NUM_OSSIMETRIE;
                    case 2:
                        return ParameterCode.FV;
                    case 3:
                        ParameterLength = 4;
                        return ParameterCode.SpO2min;
                    case 4:
                        ParameterLength = 4;
                        return ParameterCode.Pre_Post_Test_SpO2;
                    case 5:
                        ParameterLength = 4;
                        return ParameterCode.ODI;
                    case 6:
                        ParameterLength = 4;
                        return ParameterCode.CT90;
                    case 7:
                        ParameterLength = 4;
                        return ParameterCode.CT95;
                    case 8:
                        return ParameterCode.FC_data;
                    case 9:
                        return ParameterCode.FC_num;
                    case 10:
                        return ParameterCode.FC_analysis;
                    default:
                        return ParameterCode.Invalid;
                }

                break;
            default:
                return ParameterCode.Invalid;
        }
    }

    #endregion
}
