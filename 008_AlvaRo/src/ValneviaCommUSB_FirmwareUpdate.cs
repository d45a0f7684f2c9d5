using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradeRio;
using CyreMex;
using AlvaRo.Utilities;

namespace AlvaRo
{
    public class ValneviaCommUSB_FirmwareUpdate
    {
        #region HidFrame

        private const byte ENDPOINT1 = 0x01;
        private const byte ENDPOINT2 = 0x02;

        private const byte cod_LOAD = 0x80;

        private const byte DFU_DNLOAD = 0x01;
        private const byte DFU_GETSTATUS = 0x03;

        private const byte Cod_READ_EXT = 0x0F;

        private const byte Cod_INIT = 0x1B;

        private const byte Cod_RXFLASH = 0xBA;

        private const byte Cod_FLASHEXT_ERASE = 0xC0;

        private const byte Cod_INTERNAL_PACKET = 0xC1; 

        private const byte Cod_SIGNATURE = 0xF1;

        private const byte ERASE_FLASH = 0xF2;

        private const byte ERASE_FLASH_PAGE = 0xF3;

        private const byte PROGRAM_FLASH = 0xF4;

        private const byte Cod_LOAD_EXT = 0xFA;

        private const byte cod_GRAFICA_ERASE = 0xE1;

        private const byte cod_GRAFICA_WRITE = 0xE2;

        private const byte cod_GRAFICA_VER_WR = 0xE4;

        private const byte cod_GET_GRAFICA_FLAG = 0xE5;

        private const byte cod_SET_GRAFICA_FLAG = 0xE3;
        #endregion


        // List of PID supported
        private static readonly ushort[] SupportedDevicesPid = { 100, 116, 101, 117, 102, 118, 110, 126, 21, 106, 122, 138, 105, 121, 108, 124, 140, 141, 137, 107, 123, 111, 127, 160, 161, 193, 194, 195, 196, 176 };

        // List of devices that use the minispir pid vendor
        private static readonly ushort[] minispirDevicesPID = { 100, 116, 101, 117, 102, 118, 110, 126, 160, 161 };

        // List of devices that use the spirodoc pid vendor
        private static readonly ushort[] spirodocDevicesPID = { 21, 106, 122, 138 };

        // List of devices that use the spirobank pid vendor
        private static readonly ushort[] spirobankDevicesPID = { 105, 121, 137, 108, 124, 140, 141 };

        // List of devices that use the spirolab pid vendor
        private static readonly ushort[] spirolabDevicesPID = { 176, 107, 123, 111, 127, 193, 194, 195, 196 };

        /// <summary>
        /// true = Firmware update is a test execution
        /// </summary>
        private bool _isTestExecution;

        /// <summary>
        /// Firmware update configuration
        /// </summary>
        private FirmwareUpdateConfiguration _updateConfiguration;

        /// <summary>
        /// Constructor
        /// </summary>
        public ValneviaCommUSB_FirmwareUpdate() { }

        public ValneviaCommUSB_FirmwareUpdate(FirmwareUpdateConfiguration updateConfiguration) 
        {
            _updateConfiguration = updateConfiguration;
        }

        internal static ushort[] GetMinispirPids() => minispirDevicesPID;

        internal static ushort[] GetSpirodocPids() => spirodocDevicesPID;

        internal static ushort[] GetSpirobankPids() => spirobankDevicesPID;

        internal static ushort[] GetSpirolabPids() => spirolabDevicesPID;

        internal static ushort[] GetSupportedPids() => SupportedDevicesPid;

        internal void SetTestEnvironment() => _isTestExecution = true;

        internal void SetFirmwareUpdateConfiguration(FirmwareUpdateConfiguration firmwareUpdateConfiguration)
        {
            _updateConfiguration = firmwareUpdateConfiguration;
        }

        /// <summary>
        /// Checking the feasibility of updating the firmware according to the device and firmware versions 
        /// to be updated (the complete firmware comprises a primary component and a secondary one)
        /// </summary>
        /// <param name="serialNumber">Device serial number</param>
        /// <param name="deviceStatusFirmware">Device firmware state</param>
        /// <param name="codProt">Available protocol on the device</param>
        /// <param name="tskFromFile">Byte-array containing firmware update instructions</param>
        /// <param name="progressDelegate">Management of firmware update progress</param>
        /// <param name="userStatus">Feasibility choice from the user</param>
        public void CheckUpdateFirmware(string serialNumber, FwUpdateDeviceStatus deviceStatusFirmware, int codProt, byte[] tskFromFile, UpdateFirmwareProgressDelegate progressDelegate, FwUpdateUserStatus userStatus)
        {
            progressDelegate?.Invoke(UpgradeFirmwareStatus.InfoDevice, 4, null);

            // Identify the device PID
            var core = new ValneviaUsbIspCore();
            if (!core.FindMyDevice())
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.PidDeviceNotDetected));
                return;
            }

            ContinueCheckUpdateFirmware(serialNumber, deviceStatusFirmware, codProt, tskFromFile, progressDelegate, userStatus, core.ActualPid);
        }


        /// <summary>
        /// Checking the feasibility of updating the firmware according to the device and firmware versions 
        /// to be updated (the complete firmware comprises a primary component and a secondary one)
        /// </summary>
        /// <param name="serialNumber">Device serial number</param>
        /// <param name="deviceStatusFirmware">Device firmware state</param>
        /// <param name="codProt">Available protocol on the device</param>
        /// <param name="tskFromFile">Byte-array containing firmware update instructions</param>
        /// <param name="progressDelegate">Management of firmware update progress</param>
        /// <param name="userStatus">Feasibility choice from the user</param>
        public void ContinueCheckUpdateFirmware(string serialNumber, FwUpdateDeviceStatus deviceStatusFirmware, int codProt, byte[] tskFromFile, UpdateFirmwareProgressDelegate progressDelegate, FwUpdateUserStatus userStatus, ushort actualPid)
        {
            if (!IsSupportedPID(actualPid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.VerifyFirmware, 4, null);

            FirmwareHeader? firmwareHeader = GetFirmwareHeader(tskFromFile);
            if (firmwareHeader == null)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileCorrupted));
                return;
            }

            if (!IsSupportedPID((ushort)firmwareHeader.Pid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible));
                return;
            }

            CheckFirmwareDevice(serialNumber, actualPid, codProt, firmwareHeader, deviceStatusFirmware, tskFromFile, progressDelegate, userStatus);
        }

        /// <summary>
        /// Provides procedure for updating minispir and spirodoc firmwares,
        /// it includes both secondary and primary components updates
        /// </summary>
        /// <param name="isInBoot">Device is it in boot mode</param>
        /// <param name="tskFromFile">Byte-array containing firmware update instructions</param>
        /// <param name="progressDelegate">Management of firmware update progress</param>
        private void StartUpdateFirmware(bool isInBoot, byte[] tskFromFile, UpdateFirmwareProgressDelegate progressDelegate)
        {
            if (_isTestExecution)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null);
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 5, null);

            var core = new ValneviaUsbIspCore();
            int timeOut = 0;
            bool wRes;
            if (!isInBoot)
            {
                wRes = core.FindMyDevice();

                // Send COD_LOAD to restart device in the bootloader
                wRes = core.SendCommand(cod_LOAD);

                if (wRes)
                {
                    //Attendiamo la discesa del device
                    do
                    {
                        Thread.Sleep(5000);
                        if (timeOut > 2)
                        {
                            progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.DeviceNotDetectedAfterCodLoad));
                            return;
                        }

                        timeOut++;

                    } while (!core.FindMyDevice());

                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 10, null);
                }
            }

            core.FindMyDevice();

            core = new ValneviaUsbIspCore();

            //IL device scende nella BOOT, attendiamo qualche secondo prima di ritrovare l'istanza USB del boot
            timeOut = 0;
            do
            {
                Thread.Sleep(1000);
                if (timeOut > 5)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.DeviceNotDetectedAfterCodLoad));
                    return;
                }

                timeOut++;

            } while (!core.FindMyDevice());

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 14, null);

            //Send initialization command
            if (core.SendCommand(ENDPOINT1))
            {
                //IL protocollo prevede di iniziare l'aggiornamento firmware con l'invio del comando Cod_Init
                byte[] wByteArray = [0x06, 0x03, 0x00, 0x00];

                //Inviare il comando di inizializzazione
                wRes = core.WriteData(ref wByteArray, (uint)wByteArray.Length);
                if (!wRes)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 15, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_EraseFlashError));
                    return;
                }

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 15, null);
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 15, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_EraseFlashError));
                return;
            }

            //IL protocollo prevede l'invio del comando Cod_ LOAD + BLOCK NUMBER H + BLOCK NUMBER L
            //Cancellazione di tutte le pagine Flash messe a disposizione per il firmware
            if (core.SendCommand(ENDPOINT1))
            {
                byte[] wByteArray = [0x04, 0x00, 0xFF];

                wRes = core.WriteData(ref wByteArray, (uint)wByteArray.Length);

                if (!wRes)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 18, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_EraseFlashError));
                    return;
                }

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 18, null);
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 18, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_EraseFlashError));
                return;
            }

            //Send get status command
            if (core.SendCommand(DFU_GETSTATUS))
            {
                //Inviamo il comando bmRequestType = 0xA1; bRequest = DFU_GETSTATUS; wValue = 0; wIndex = 0; wLength = 6;
                //Questo comando serve per sapere lo stato del device, la lunghezza della risposta devo essere 6 byte
                // byte[0] will be the device state
                // 0 -> The device is still inside the boot
                // 15 -> The device is erasing the flash
                // 255 -> The device is ready to receive new commands

                int wLeng = 6;
                var wByteArray = new byte[wLeng];

                timeOut = 0;
                do
                {
                    wRes = core.ReadData(ref wByteArray, (uint)wLeng);
                    Thread.Sleep(1000);
                    if (timeOut > 5)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_GetStatusError));
                        return;
                    }

                    timeOut++;

                } while (wByteArray[0] == 0x0F); //il device sta ancora cancellando la memoria flash

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Initializing, 19, null);
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 19, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_GetStatusError));
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 20, null);

            int i = 0;
            int wHeader = 0;
            for (int a = 0; a < tskFromFile.Length; a++)
            {
                wHeader = wHeader + 1;
                if (tskFromFile[a] == 0xCC)
                {
                    i = i + 1;
                }
                else
                {
                    i = 0;
                }

                if (i >= 8)
                {
                    break;
                }

            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 22, null);

            wHeader = wHeader + 2;
            if (wHeader > tskFromFile.Length)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 22, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileCorrupted));
                return;
            }

            var wFileArray = new byte[tskFromFile.Length - wHeader];
            Buffer.BlockCopy(tskFromFile, wHeader, wFileArray, 0, wFileArray.Length);

            string wFileArrayHEX = System.Text.Encoding.UTF8.GetString(wFileArray).Replace("\r\n", "");
            //Convertire la stringa esadecimale in array di byte
            byte[] wBinaryArray = StringToByteArray(wFileArrayHEX);


            //Creare un array di byte di lunghezza di un pagina flash atmel (0x800) tutto = 0xFF
            var wDataBlock = new byte[0x0800];
            for (i = 0; i < wDataBlock.Length; i++)
            {
                wDataBlock[i] = 0xFF;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Write, 25, null);

            //Mettere la copia del file da scrivere in una variabile
            byte pagina_flash = 0x00;
            ushort indirizzo = 0x0000;
            ushort indirizzo_finale = 0x0000;
            ushort indirizzo_iniziale = 0x0000;
            int wRecordNum = 0;

            // Scrittura del file hex nella flash, tutto il buffer fino a trovare 8 o più carattere 0xCC di fila che rappresentano la fine di un buffer.
            // I bioni dopo gli 0xCC sono CRC.

            double progressFactor = 60.0 / (wBinaryArray.Length);

            for (i = 0; i < wBinaryArray.Length; i += 0x0800) // 2048 lunghezza del buffer, 0x800 sta per 2048
            {
                //Scrittura dei file Hex nella flash
                if (!this.WriteATMELFrame(core, progressDelegate, ref wRes, wDataBlock, wBinaryArray, i, ref pagina_flash, ref indirizzo, ref indirizzo_iniziale, ref indirizzo_finale, ref wRecordNum))
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 19, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                    return;
                }

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Write, 25 + (int)(i * progressFactor), null);
            }

            try
            {
                //IL PC invia il comando RX_FLASH con i seguenti campi: 0xBA Byte_Num_0 Byte_Num_1 Byte_Num_2 Byte_Num_3.  Costruire la variabile := Byte_Num_3 + Byte_Num_2 + Byte_Num_1 + Byte_Num_0, 
                //questa variabile rappresenta il numero di byte da leggere nella memoria flash, la se variabile non e’ diviso 384 (0x0180) il processore pe' obbligo aggiunge la parte mancante numerica tutta 0xFF affinche' la lunghezza totale sia divisibile per 384 
                //(qualunque sia il protocollo dell'orologio). NOTA: eccezionalmente il dispository memorizza in formato Little Endian.

                wRecordNum = 0;
                pagina_flash = 0x00;
                indirizzo = 0x4000;
                int j = 0x08;

                var wBufferLetto = new byte[0x800];
                double ultimo = 10 / (double)(wBinaryArray.Length);

                for (i = 0x4000; i < wBinaryArray.Length; i += 0x0800)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Verify, 85 + (int)(i * ultimo), null);

                    //Raggiunti i 16 K predi la pagina successiva
                    if (j == 0x20)
                    {
                        j = 0;
                        pagina_flash = (byte)(pagina_flash + 1);
                        indirizzo = 0x0000;
                    }

                    ushort indirizzo2 = (ushort)(indirizzo + 0x7FF);
                    wRes = core.ReadATMEL(pagina_flash, indirizzo, indirizzo2, ref wBufferLetto);
                    int lenVerifica = Math.Min(0x800, wBinaryArray.Length - i);
                    if (!wRes || !wBufferLetto.AsSpan(0, lenVerifica).SequenceEqual(wBinaryArray.AsSpan(i, lenVerifica)))
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 85, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_VerifyError));
                        return;
                    }
                    indirizzo = (ushort)(indirizzo2 + 0x01);

                    j = j + 1;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Rilasciare la scheda
            // Inviare il comando di sblocco COD_LOAD (0x80) + 0x04 + 0x03 + 0x00 prolungare per almeno 200ms
            if (core.SendCommand(ENDPOINT1))
            {
                byte[] wByteArray = [0x04, 0x03, 0x00];

                //Inviare il comando di inizializzazione
                wRes = core.WriteData(ref wByteArray, (uint)wByteArray.Length);
                if (!wRes)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 99, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_StartAppError));
                    return;
                }

                //Issue the command further
                core.SendCommand(ENDPOINT1);
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 99, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_StartAppError));
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null);
        }

        /// <summary>
        /// Provides procedure for updating spirolab firmwares,
        /// it includes both secondary and primary components updates,
        /// you have to use on the new Protocol
        /// </summary>
        /// <param name="tskFromFile">Byte-array containing firmware update instructions</param>
        /// <param name="progressDelegate">Management of firmware update progress</param>
        public async Task UpdateSpirolabFirmware(byte[] tskFromFile, UpdateFirmwareProgressDelegate progressDelegate)
        {
            void SendProgress(UpgradeFirmwareStatus currentStatus, int currentProgressMaxValue, int currentProgress)
            {
                if (currentProgress == 0)
                {
                    progressDelegate?.Invoke(currentStatus, 0, null);
                    return;
                }

                int progressCompleted = 100 / (currentProgressMaxValue / currentProgress);
                progressDelegate?.Invoke(currentStatus, progressCompleted, null);
            }

            void SendError(string errorMessage)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(errorMessage));
            }

            if (_isTestExecution)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null);
                return;
            }

            if (AlvaRo.Utilities.FirmwareHeaderUtility.Parse(tskFromFile, out FirmwareHeader header) != 0)
            {
                SendError("TSK file couldn't be parsed.");
                return;
            }

            int indirizzo_frame = 0;
            byte primo_byte = 0x00;
            byte c;
            byte prossimo_frame = 0x00;
            byte ultimo_frame = 0x00;
            int numero_frame_applicativo = 0;
            int indice_buffer = 0;
            int len_header = header.Buffer.Length + 8;
            int num_byte_file = 0;
            int num_frame_file_grafica = 0;
            int indice_buffer_grafica = 0;
            byte e = 0;
            int currentProgressMaxValue = 1048576;

            byte[] memoria_micro = new byte[0x100001],
                memoria_grafica = new byte[0x400001],
                dfu_frame = new byte[0x800];

            // Caricamento buffer applicativo
            while (ultimo_frame == 0)
            {
                SendProgress(UpgradeFirmwareStatus.Parsing, currentProgressMaxValue, indice_buffer);

                if (prossimo_frame == 0)
                {
                    if (len_header >= tskFromFile.Length || indice_buffer >= memoria_micro.Length)
                    {
                        SendError("TSK file is corrupted.");
                        return;
                    }

                    primo_byte = tskFromFile[len_header];
                    len_header += 1;

                    memoria_micro[indice_buffer] = primo_byte;
                    indice_buffer += 1;
                }

                prossimo_frame = 0;
                e = (byte)(primo_byte + 5);

                if ((e + indirizzo_frame + 1) < 1998)
                {
                    dfu_frame[indirizzo_frame] = primo_byte;
                    indirizzo_frame = indirizzo_frame + 1;

                    for (int o = 0; o <= e - 2; o++)
                    {
                        if (len_header >= tskFromFile.Length || indice_buffer >= memoria_micro.Length)
                        {
                            SendError("TSK file is corrupted.");
                            return;
                        }

                        c = tskFromFile[len_header];
                        len_header += 1;

                        memoria_micro[indice_buffer] = c;
                        indice_buffer += 1;

                        if ((o == 2) && (c == 0x01))
                        {
                            ultimo_frame = 1;
                        }

                        dfu_frame[indirizzo_frame] = c;
                        indirizzo_frame += 1;
                    }
                }
                else
                {
                    numero_frame_applicativo++;
                    indirizzo_frame = 0;
                    prossimo_frame = 1;
                }


                if (ultimo_frame == 1)
                {
                    numero_frame_applicativo += 1;
                }
            }

            SendProgress(UpgradeFirmwareStatus.Parsing, currentProgressMaxValue, currentProgressMaxValue);
            await Task.Delay(50);

            currentProgressMaxValue = 0x400000;

            // Caricamento buffer grafica
            for (int k = len_header; k < tskFromFile.Length; k++)
            {
                if (indice_buffer_grafica >= memoria_grafica.Length)
                {
                    SendError("TSK file is corrupted.");
                    return;
                }

                primo_byte = tskFromFile[k];

                memoria_grafica[indice_buffer_grafica] = primo_byte;
                indice_buffer_grafica++;

                num_byte_file++;
                
                if (num_byte_file == 2048)
                {
                    SendProgress(UpgradeFirmwareStatus.Parsing, currentProgressMaxValue, indice_buffer_grafica);
                    num_frame_file_grafica++;
                    num_byte_file = 0;
                }
            }

            SendProgress(UpgradeFirmwareStatus.Parsing, currentProgressMaxValue, currentProgressMaxValue);
            await Task.Delay(50);

            byte[] dataBuffer = new byte[0x23];
            if (await WaitDeviceReboot(false, false) != 0)
            {
                SendError("Couldn't reboot the device");
                return;
            }

            var core = new ValneviaUsbIspCore();

            core.FindMyDevice();
            core.SendCommand(cod_SET_GRAFICA_FLAG);
            
            //IL PC da lo comando LOAD
            if (core.SendCommand(cod_LOAD))
            {
                {
                    // Attendiamo la discesa del device
                    if (await WaitDeviceReboot(true, true) != 0)
                    {
                        SendError("Couldn't reboot the device");
                        return;
                    }

                }
            }
            else if (await WaitDeviceReboot(false, true) != 0)
            {
                SendError("Couldn't reboot the device");
                return;
            }

            core.FindMyDevice();

            if (core.GetActualPid() <= 0)
            {
                SendError("Invalid PID from device");
                return;
            }

            await Task.Delay(50);

            dataBuffer = new byte[0x03];

            byte[] stato_erase = new byte[0x01];

            indirizzo_frame = 0;
            dfu_frame = new byte[0x0800];

            byte[] dfu_frame2 = new byte[0x0800];

            core = new ValneviaUsbIspCore();
            core.FindMyDevice();

            // Erase the flash and get the number of pages
            if (!core.GetCommand(ref dataBuffer, 0x01, ERASE_FLASH))
            {
                SendError("Couldn't erase FLASH from the device");
                return;
            }

            byte num_page = dataBuffer[0];
            currentProgressMaxValue = num_page;

            if (await WaitDeviceReboot(false, false) != 0)
            {
                SendError("Couldn't reboot the device");
                return;
            }

            core.FindMyDevice();

            for (byte count = 0; count <= num_page - 1; count++)
            {
                if (core.SendCommand(ERASE_FLASH_PAGE))
                {
                    byte[] pageBuffer = new byte[]{
                        count
                    };

                    core.WriteData(ref pageBuffer, 1);
                }
                else
                {
                    SendError("Error ERASE FLASH PAGE");
                    return;
                }

                bool deviceReady = false;
                while (!deviceReady)
                {
                    if (!core.GetCommand(ref stato_erase, 0x01, 0xFF)) continue;

                    byte state = stato_erase[0];

                    if (state == 0x80)
                    {
                        SendError("Error while erasing the flash");
                        return;
                    }

                    if (state == 0xFF)
                    {
                        await Task.Delay(5);
                        continue;
                    }

                    deviceReady = true;
                }

                SendProgress(UpgradeFirmwareStatus.Write, currentProgressMaxValue, count);
            }


            indirizzo_frame = 0;
            prossimo_frame = 0;
            ultimo_frame = 0;
            indice_buffer = 0;

            uint LEN_FRAME = 0x800;

            currentProgressMaxValue = numero_frame_applicativo + num_frame_file_grafica + 2;
            numero_frame_applicativo = 0;

            while (ultimo_frame == 0)
            {
                if (prossimo_frame == 0)
                {
                    primo_byte = memoria_micro[indice_buffer];
                    indice_buffer += 1;
                }

                prossimo_frame = 0;
                e = (byte)(primo_byte + 5);

                if (e + indirizzo_frame + 1 < 0x7CE)
                {
                    dfu_frame[indirizzo_frame] = primo_byte;
                    indirizzo_frame += 1;

                    for (int k = 0; k <= e - 2; k++)
                    {
                        c = memoria_micro[indice_buffer];
                        indice_buffer += 1;

                        if ((k == 2) && (c == 0x01))
                        {
                            ultimo_frame = 1;
                        }

                        dfu_frame[indirizzo_frame] = c;
                        indirizzo_frame += 1;
                    }
                }
                else
                {
                    numero_frame_applicativo += 1;
                    SendProgress(UpgradeFirmwareStatus.Write, currentProgressMaxValue, numero_frame_applicativo);

                    int len = indirizzo_frame;

                    dfu_frame2[0] = (byte)(len / 256);
                    dfu_frame2[1] = (byte)(len - (dfu_frame2[0] * 256));

                    for (int id = 0; id <= indirizzo_frame - 1; id++)
                    {
                        dfu_frame2[2 + id] = dfu_frame[id];
                    }

                    if (core.SendCommand(PROGRAM_FLASH))
                    {
                        //Send time
                        if (!core.WriteData(ref dfu_frame2, LEN_FRAME))
                        {
                            SendError("Error while erasing the flash");
                            return;
                        }
                    }
                    else
                    {
                        SendError("Error PROGRAM_FLASH");
                        return;
                    }

                    bool deviceReady = false;
                    while (!deviceReady)
                    {
                        if (core.GetCommand(ref stato_erase, 0x01, 0xFF))
                        {
                            byte state = stato_erase[0];
                            switch (state)
                            {
                                case 0x80:
                                    SendError("Checksum error");
                                    return;
                                case 0x81:
                                    SendError("Flash error");
                                    return;
                                default:
                                    if (state == 0xFF)
                                    {
                                        await Task.Delay(5);
                                    }
                                    else
                                    {
                                        deviceReady = true;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            SendError("Error while sending COD_PRONTO");
                            return;
                        }
                    }

                    indirizzo_frame = 0;
                    prossimo_frame = 1;
                }


                if (ultimo_frame == 1)
                {
                    numero_frame_applicativo++;
                    SendProgress(UpgradeFirmwareStatus.Write, currentProgressMaxValue, numero_frame_applicativo);

                    int len = indirizzo_frame;

                    dfu_frame2[0] = (byte)(len / 256);
                    dfu_frame2[1] = (byte)(len - (dfu_frame2[0] * 256));

                    for (int l = 0; l <= indirizzo_frame - 1; l++)
                    {
                        dfu_frame2[2 + l] = dfu_frame[l];
                    }

                    if (core.SendCommand(PROGRAM_FLASH))
                    {
                        //Send time
                        if (!core.WriteData(ref dfu_frame2, LEN_FRAME))
                        {
                            SendError("Error while sending COD_PRONTO");
                            return;
                        }
                    }
                    else
                    {
                        SendError("Error cod_record_write");
                        return;
                    }

                    bool deviceReady = false;
                    while (!deviceReady)
                    {
                        if (core.GetCommand(ref stato_erase, 0x01, 0xFF))
                        {
                            byte state = stato_erase[0];
                            switch (state)
                            {
                                case 0x80:
                                    SendError("Checksum error");
                                    return;
                                case 0x81:
                                    SendError("Flash error");
                                    return;
                                default:
                                    if (state == 0xFF)
                                    {
                                        await Task.Delay(5);
                                    }
                                    else
                                    {
                                        deviceReady = true;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            deviceReady = true;
                        }
                    }
                }
            }

            await WaitDeviceReboot(true, false);

            core = new ValneviaUsbIspCore();

            core.FindMyDevice();

            if (!core.SendCommand(cod_GRAFICA_ERASE))
            {
                SendError("Error while erasing graphic");
                return;
            }

            int indice_buffer_grafica_ori = indice_buffer_grafica;
            indice_buffer_grafica = 0;

            int num_frame_scaricati = 0;
            byte[] grafica_frame = new byte[0x0800];

            while (indice_buffer_grafica != indice_buffer_grafica_ori)
            {
                for (int index = 0; index < grafica_frame.Length; index++)
                {
                    grafica_frame[index] = 0xFF;
                }

                num_frame_scaricati = num_frame_scaricati + 1;

                SendProgress(UpgradeFirmwareStatus.Write, currentProgressMaxValue, num_frame_scaricati + numero_frame_applicativo);

                for (int kn = 0; kn <= 2047; kn++)
                {
                    if (indice_buffer_grafica == indice_buffer_grafica_ori)
                    {
                        break;
                    }

                    primo_byte = memoria_grafica[indice_buffer_grafica];
                    indice_buffer_grafica += 1;

                    grafica_frame[kn] = primo_byte;
                }

                if (!WriteGraphicFrame(core, ref grafica_frame))
                {
                    SendError("Error while writing the graphic frame");
                    return;
                }

                bool deviceReady = false;
                while (!deviceReady)
                {
                    if (core.GetCommand(ref stato_erase, 0x01, 0xFF))
                    {
                        byte state = stato_erase[0];

                        if (state == 0xFF)
                        {
                            await Task.Delay(5);
                        }
                        else
                        {
                            deviceReady = true;
                        }
                    }
                    else
                    {
                        SendError("Error while sending COD_PRONTO");
                        return;
                    }
                }
            }

            //IL programmatore PC tramite USB pro ottiene la richiesta e da ver_grafica + cod_grafica_ver_wr
            int tmp_num_frame = int.Parse(header.Graphics);
            dataBuffer[0] = (byte)(tmp_num_frame / 256);
            dataBuffer[1] = (byte)(tmp_num_frame - (dataBuffer[0] * 256));

            if (core.SendCommand(cod_GRAFICA_VER_WR))
            {
                if (!core.WriteData(ref dataBuffer, 0x02))
                {
                    SendError("od_GRAFICA_VER_WR KO");
                    return;
                }
            }
            else
            {
                SendError("od_GRAFICA_VER_WR KO");
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null);
        }

        /// <summary>
        /// Provides procedure for updating firmware STM32 processor powered devices,
        /// it includes both secondary and primary components updates
        /// </summary>
        /// <param name="isInBoot">Device is it in boot mode</param>
        /// <param name="tskFromFile">Byte-array containing firmware update instructions</param>
        /// <param name="progressDelegate">Management of firmware update progress</param>
        private async Task StartUpdateForSTM32processorFirmware(bool isInBoot, byte[] tskFromFile, UpdateFirmwareProgressDelegate progressDelegate, int devicePid)
        {
            ValneviaUsbIspCore valneviaUsbIspCore = null;
            int timeOut = 0;

            async Task<bool> ReconnectDevice()
            {
                valneviaUsbIspCore = new ValneviaUsbIspCore();
                timeOut = 0;
                do
                {
                    Thread.Sleep(1000);
                    if (timeOut > 5)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.DeviceNotDetectedAfterCodLoad));
                        return false;
                    }

                    timeOut++;

                } while (!valneviaUsbIspCore.FindMyDevice());

                await LogProgressInfo("USB instance re-attached");
                return true;
            }

            async Task WaitDeviceReady(int delay)
            {
                byte[] stato_erase = new byte[1];
                do
                {
                    await Task.Delay(delay);
                    if (!valneviaUsbIspCore.GetCommand(ref stato_erase, 1, 0xFF)) continue;

                    if (stato_erase[0] == 0xFF)
                    {
                        break;
                    }

                } while (true);
            }

            var start = DateTime.Now;

            byte[] bytes_read = new byte[2032];
            byte[] dfu_frame = new byte[2032];
            byte[] BufferDim = new byte[4];
            byte[] buffer_init = new byte[8];

            int terminationCharCount = 0;
            timeOut = 0;
            int num_frame = 0;
            int num_data = 0;

            if (_isTestExecution)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null);
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.VerifyFirmware, 5, null);

            //First reset the USB and find the device
            valneviaUsbIspCore = new ValneviaUsbIspCore();

            if (FirmwareHeaderUtility.Parse(tskFromFile, out FirmwareHeader header) != 0)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException("TSK file couldn't be parsed"));
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.VerifyFirmware, 10, null, "Sending device to boot and erasing internal flash");

            //First reset the USB and find the device
            valneviaUsbIspCore.FindMyDevice();

            //Here we will load the device in boot to prepare the flash to receive the firmware
            if (!isInBoot)
            {
                valneviaUsbIspCore.SendCommand(cod_LOAD);
                await LogProgressInfo("Cod_LOAD sent");

                Thread.Sleep(5000);

                while (true)
                {
                    try
                    {
                        Thread.Sleep(500);
                        if (!valneviaUsbIspCore.SendCommand(cod_LOAD))
                        {
                            if (!await ReconnectDevice()) return;
                            await LogProgressInfo("Secondary Cod_LOAD NOT Send (SendCommand = false)");
                            break;
                        }
                    }
                    catch (Exception exp)
                    {
                        if (!await ReconnectDevice()) return;
                        await LogProgressInfo($"Secondary Cod_LOAD NOT Send (catch triggered): {exp.Message}");
                        break;
                    }

                    await LogProgressInfo("Secondary Cod_LOAD sent");
                }
            }

            //The flash is now erased
            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 20, null, "Flashs erased, ready to write");

            int headerAndTerminationBytesCount = 0;
            while (headerAndTerminationBytesCount < tskFromFile.Length && terminationCharCount < 8)
            {
                if (tskFromFile[headerAndTerminationBytesCount] == 0xCC)
                {
                    terminationCharCount++;
                }
                else
                {
                    terminationCharCount = 0;
                }

                headerAndTerminationBytesCount++;
            }

            //Ignorring the CC 0xBB sequence 
            terminationCharCount = 0;
            int init_external_flash = headerAndTerminationBytesCount;
            while (init_external_flash < tskFromFile.Length && terminationCharCount < 4)
            {
                if (tskFromFile[init_external_flash] == 0xBB)
                {
                    terminationCharCount++;
                }
                else
                {
                    terminationCharCount = 0;
                }

                init_external_flash++;
            }
            int end_internal_flash = init_external_flash - 4;

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 22, null);

            // calcola il numero di pacchetti da 2032 dati nella flash segnaposto
            int datiEsterni = end_internal_flash - headerAndTerminationBytesCount;
            int num_frame_packet = datiEsterni / 2032;
            int resto = datiEsterni % 0x7F0;
            if (resto > 0)
            {
                num_frame_packet++; // se almeno 1 dato è rimasto 
            }

            // n.° di pezzetti da 2032 dati nella flash esterna
            int datiInterni = tskFromFile.Length - init_external_flash;
            int num_frame_packet_ext = datiInterni / 2032;
            int resto2 = datiInterni % 0x7F0;
            if (resto2 > 0)
            {
                num_frame_packet_ext++;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 25, null, "Initialize the device");

            //Send the init command
            //INIT Pezzo1 = num_pacc + Pezzo2 = resto + Pezzo3 = num_pacc ext + Pezzo4 = resto ext
            buffer_init[0] = (byte)(num_frame_packet & 0xFF);
            buffer_init[1] = (byte)((num_frame_packet >> 8) & 0xFF);
            buffer_init[2] = (byte)(resto & 0xFF);
            buffer_init[3] = (byte)((resto >> 8) & 0xFF);
            buffer_init[4] = (byte)(num_frame_packet_ext & 0xFF);
            buffer_init[5] = (byte)((num_frame_packet_ext >> 8) & 0xFF);
            buffer_init[6] = (byte)(resto2 & 0xFF);
            buffer_init[7] = (byte)((resto2 >> 8) & 0xFF);

            //and wait a little bit
            await Task.Delay(2000);

            //First reset the USB and find the device
            if (!valneviaUsbIspCore.FindMyDevice())
            {
                if (!await ReconnectDevice()) return;
            }

            //Here we send the command to initialize the flash with the buffer to know when to stop
            if (valneviaUsbIspCore.SendCommand(Cod_INIT))
            {
                await LogProgressInfo("Cod_INIT sent");

                await Task.Delay(100);

                if (valneviaUsbIspCore.WriteData(ref buffer_init, 8))
                {
                    await LogProgressInfo("Cod_INIT write data done");
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 25, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                    return;
                }
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 25, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Parsing, 30, null, "Erasing the external flash");

            await WaitDeviceReady(20);

            // Non faccio il cancella spirodoc a boot per spirodoc beta (PID 160 o 161)
            if (devicePid != 160 && devicePid != 161)
            {
                // prima di avviare un cancella perchè il dispositivo sta facendo di tutto primo di rispondere.
                do
                {
                    await Task.Delay(100);
                } while (!valneviaUsbIspCore.SendCommand(Cod_FLASHEXT_ERASE));
              
                await LogProgressInfo("Cod_FLASHEXT_ERASE sent");

                await WaitDeviceReady(20);
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Write, 40, null, "External Flash erased");

            // All the writes happen on EndPoint2, which is higher priority and can do PingPong on the other side
            await LogProgressInfo("Starting to write in the internal flash");

            double progressFactor = 60.0 / ((tskFromFile.Length - headerAndTerminationBytesCount) / 2032.0);
            //We Start to send the Buffer
            while ((headerAndTerminationBytesCount + num_data) < end_internal_flash)
            {
                //Writing the new data
                // Riempio un buffer da 2032 con i dati da mandare
                int buffer_frame_size = Math.Min(2032, end_internal_flash - (headerAndTerminationBytesCount + num_data));
                Array.Fill(dfu_frame, (byte)0xFF);

                Array.Copy(tskFromFile, headerAndTerminationBytesCount + num_data, dfu_frame, 0, buffer_frame_size);
                num_data += buffer_frame_size;

                if (valneviaUsbIspCore.SendCommand(Cod_INTERNAL_PACKET))
                {
                    if (!valneviaUsbIspCore.WriteData(ref dfu_frame, 0x07F0))
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                        return;
                    }
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                    return;
                }

                num_frame++;

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Write, 40 + (int)(num_frame * progressFactor), null, "Writing internal flash");

                await WaitDeviceReady(5);
            }

            await LogProgressInfo("Done to write in the internal flash");

            await LogProgressInfo("Starting to write in the external flash");

            //IL protocollo prevede prima di scrivere la falsh interna e poi quella esterna
            num_data = init_external_flash;

            // All the writes happen on EndPoint2, which is higher priority and can do PingPong on the other side
            while (num_data < tskFromFile.Length)
            {
                //Writing the new data
                int buffer_frame_size = Math.Min(2032, tskFromFile.Length - num_data);
                Array.Fill(dfu_frame, (byte)0xFF);

                Array.Copy(tskFromFile, num_data, dfu_frame, 0, buffer_frame_size);
                num_data += buffer_frame_size;

                if (valneviaUsbIspCore.SendCommand(Cod_LOAD_EXT))
                {
                    if (!valneviaUsbIspCore.WriteData(ref dfu_frame, 0x07F0))
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                        return;
                    }
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_WriteError));
                    return;
                }

                num_frame++;

                progressDelegate?.Invoke(UpgradeFirmwareStatus.Write, 40 + (int)(num_frame * progressFactor), null, "Writing external flash");

                await WaitDeviceReady(5);
            }

            await LogProgressInfo("Done to write in the external flash");

            // Verifico la scrittura
            if (_updateConfiguration?.Stm32UpdateOptions.MustVerifyFlash != false)
            {
                try
                {
                    num_frame = 0;
                    num_data = 0;
                    progressFactor = 100.0 / ((tskFromFile.Length - headerAndTerminationBytesCount) / 2032.0);
                    await LogProgressInfo("Starting to read in the internal flash");

                    //Verify the data beginning with the Flash of the device
                    // Avendo fatto il trasferimento con l'end point 2, 
                    // devo leggermi i dati con END POINT 1
                    for (int i = 0; i < num_frame_packet; i++)
                    {
                        await WaitDeviceReady(5);

                        // Leggo "Protocol" per sapere quanti byte mi manda il dispositivo
                        if (valneviaUsbIspCore.GetCommand(ref BufferDim, 4, Cod_RXFLASH))
                        {
                            uint bytes = (uint)BufferUtility.GetBufferLen(BufferDim);
                            if (bytes_read.Length != bytes)
                            {
                                bytes_read = new byte[bytes];
                            }

                            if (!valneviaUsbIspCore.ReadData(ref bytes_read, bytes))
                            {
                                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_ReadError, "Internal flash verify: packet read error"));
                                return;
                            }

                            for (int i2 = 0; i2 < bytes; i2++)
                            {
                                if (bytes_read[i2] == tskFromFile[headerAndTerminationBytesCount + num_data])
                                {
                                    num_data++;
                                }
                                else
                                {
                                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_VerifyError, "Internal flash verify: packet verify error"));
                                    return;
                                }
                            }
                        }
                        else
                        {
                            progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_ReadError, "Internal flash verify: packet read error"));
                            return;
                        }

                        num_frame++;

                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Verify, (int)(num_frame * progressFactor), null, "Reading internal flash");
                    }

                    await LogProgressInfo("Done to read in the internal flash");

                    await LogProgressInfo("Starting to read in the external flash");

                    //and now the flash external - os (0x40800000 - 0x408FFFFF)
                    num_data = init_external_flash;
                    for (int i = 0; i < num_frame_packet_ext; i++)
                    {
                        await WaitDeviceReady(5);

                        if (valneviaUsbIspCore.GetCommand(ref BufferDim, 4, Cod_READ_EXT))
                        {
                            uint bytes = (uint)BufferUtility.GetBufferLen(BufferDim);
                            if (bytes_read.Length != bytes)
                            {
                                bytes_read = new byte[bytes];
                            }

                            if (!valneviaUsbIspCore.ReadData(ref bytes_read, bytes))
                            {
                                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_ReadError, "External flash verify: packet read error"));
                                return;
                            }

                            for (int i2 = 0; i2 < bytes; i2++)
                            {
                                if (num_data >= tskFromFile.Length)
                                {
                                    break;
                                }

                                if (bytes_read[i2] == tskFromFile[num_data])
                                {
                                    num_data++;
                                }
                                else
                                {
                                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_VerifyError, "External flash verify: packet verify error"));
                                    return;
                                }
                            }
                        }
                        else
                        {
                            progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.FW_ReadError, "External flash verify: packet read error"));
                            return;
                        }

                        num_frame++;

                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Verify, (int)(num_frame * progressFactor), null, "Reading external flash");
                    }

                    await LogProgressInfo("Done to read in the external flash");
                }
                catch
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.GenericException, "Verify error"));
                    return;
                }
            }

            valneviaUsbIspCore.SendCommand(Cod_SIGNATURE);

            TimeSpan time_operation = DateTime.Now - start;
            
            await LogProgressInfo($" Update done after {(int)time_operation.TotalMinutes}:{time_operation.Seconds:D2}");

            progressDelegate?.Invoke(UpgradeFirmwareStatus.Complete, 100, null, "Operation completed");
        }

        private async Task<int> WaitDeviceReboot(bool securityTime, bool closeTheUSB)
        {
            try
            {
                if (securityTime)
                {
                    await Task.Delay(6000);
                }

                ValneviaWdmUsb wUsbDriver = new();

                if (closeTheUSB)
                {
                    wUsbDriver.FindMyDevice();
                    wUsbDriver.CloseUsb();
                }

                int maxTry = 60;
                for (int i = 0; i < maxTry; i++)
                {
                    await Task.Delay(100);
                    if (wUsbDriver.FindMyDevice())
                    {
                        return 0;
                    }
                }

                return -2;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes a frame of 2048 bytes of the primary component of the firmware in the ATMEL 
        /// format (minispir and spirodoc)
        /// </summary>
        /// <returns>True if the firmware write operation has successful</returns>
        private bool WriteATMELFrame(ValneviaUsbIspCore valneviaUsbIspCore, UpdateFirmwareProgressDelegate progressDelegate, ref bool wResult, byte[] wDataBlock, byte[] wFile, int i, ref byte pagina_flash, ref ushort indirizzo, ref ushort indirizzo_iniziale, ref ushort indirizzo_finale, ref int num_frame)
        {
            try
            {
                //Dopo 32 frame si passa alla pagina flash successiva
                if (num_frame == 32)
                {
                    num_frame = 0;
                    pagina_flash = (byte)(pagina_flash + 1);
                    indirizzo_iniziale = 0x0000;
                }

                indirizzo = indirizzo_iniziale;
                indirizzo_finale = (ushort)(indirizzo_iniziale + 0x7FF);
                indirizzo_iniziale = (ushort)(indirizzo_finale + 0x01);
                num_frame = num_frame + 1;

                int frameLength = 0x0800;
                if (i + 0x0800 > wFile.Length)
                {
                    frameLength = wFile.Length - i;
                    Array.Fill(wDataBlock, (byte)0xFF);
                }

                Buffer.BlockCopy(wFile, i, wDataBlock, 0, frameLength);

                wResult = valneviaUsbIspCore.WriteATMEL(pagina_flash, indirizzo, indirizzo_finale, ref wDataBlock);
                if (!wResult)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 85, new DeviceFirmwareUpdateException($"Error writing firmware page {pagina_flash}, starting address {indirizzo}, final address {indirizzo_finale}"));
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 50, new DeviceFirmwareUpdateException(e.Message));
                return false;
            }
        }

        /// <summary>
        /// It checks if the PID is a supported PID
        /// </summary>
        /// <returns>True if PID is supported.</returns>
        private static bool IsSupportedPID()
        {
            var core = new ValneviaWdmUsb();
            core.FindMyDevice();
            return IsSupportedPID(core.ActualPid);
        }

        /// <summary>
        /// It checks if the PID is a supported PID by received value
        /// </summary>
        /// <returns>True if PID is supported.</returns>
        private static bool IsSupportedPID(ushort TskPID)
        {
            return SupportedDevicesPid.Contains(TskPID);
        }

        private FirmwareHeader? GetFirmwareHeader(byte[] wFile)
        {
            if (AlvaRo.Utilities.FirmwareHeaderUtility.Parse(wFile, out FirmwareHeader header) != 0)
            {
                return null;
            }

            return header;
        }

        /// <summary>
        /// Identification of the firmware as valid ("IsValidTskFirmwareFile") and select firmware update modality
        /// </summary>
        /// <param name="wFile">Byte-array containing firmware  to update the device</param>
        /// <returns>true if the file is valid</returns>
        public bool IsValidTskFirmwareFile(byte[] wFile)
        {
            var core = new ValneviaWdmUsb();
            core.FindMyDevice();

            byte[] dst = new byte[wFile.Length];
            for (int x = 0; x < wFile.Length; x++)
            {
                uint bitsToRotate = (uint)((x + 1) % 8);
                uint a = wFile[x];
                uint res = 0xff;
                uint v = ((a << (int)bitsToRotate) | (a >> (int)(8 - bitsToRotate))) & res;
                dst[x] = (byte)v;
            }

            int wHeader = 0;

            int i = 0;
            for (int a = 0; a < dst.Length; a++)
            {
                wHeader = wHeader + 1;
                if (wFile[a] == 0xFF)
                {
                    i = i + 1;
                }
                else
                {
                    i = 0;
                }

                if (i == 2)
                {
                    break;
                }
            }

            UInt16 wIndex = 16;
            UInt16 wTSK_PID = 0;

            if (wHeader + wIndex + 3 >= dst.Length)
            {
                return false;
            }

            wTSK_PID = dst[wHeader + wIndex + 3];

            return (byte)wTSK_PID == core.ActualPid;
        }

        /// <summary>
        /// Convert a string introduced in hex in an array of bytes
        /// </summary>
        /// <param name="hex">String in hexadecimal</param>
        /// <returns>Array of bytes</returns>
        private static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        private void CheckFirmwareDevice(
            string serialNumber,
            int devicePID,
            int codProt,
            FirmwareHeader firmwareHeader,
            FwUpdateDeviceStatus deviceStatus,
            byte[] tskFromFile,
            UpdateFirmwareProgressDelegate progressDelegate,
            FwUpdateUserStatus userStatus)
        {
            // Esegue i controlli per i dispositivi di tipo Minispir
            if (minispirDevicesPID.Contains((ushort)devicePID))
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await CheckFirmwareDeviceMinispir(
                        devicePID,
                        codProt,
                        firmwareHeader,
                        deviceStatus,
                        tskFromFile,
                        progressDelegate,
                        userStatus);
                    }
                    catch (Exception ex)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(ex.Message));
                    }
                });

                return;
            }

            // Esegue i controlli per i dispositivi di tipo SpiroDoc
            if (spirodocDevicesPID.Contains((ushort)devicePID))
            {
                CheckFirmwareDeviceSpirodoc(
                    serialNumber,
                    devicePID,
                    codProt,
                    firmwareHeader,
                    deviceStatus,
                    tskFromFile,
                    progressDelegate,
                    userStatus);

                return;
            }

            // Esegue i controlli per i dispositivi di tipo SpiroBank
            if (spirobankDevicesPID.Contains((ushort)devicePID))
            {
                CheckFirmwareDeviceSpirobank(
                    devicePID,
                    codProt,
                    firmwareHeader,
                    deviceStatus,
                    tskFromFile,
                    progressDelegate,
                    userStatus);

                return;
            }

             // Esegue i controlli per i dispositivi di tipo SpiroLab
            if (spirolabDevicesPID.Contains((ushort)devicePID))
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await CheckFirmwareDeviceSpirolab(
                        devicePID,
                        codProt,
                        firmwareHeader,
                        deviceStatus,
                        tskFromFile,
                        progressDelegate,
                        userStatus);
                    }
                    catch (Exception ex)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 100, new DeviceFirmwareUpdateException(ex.Message));
                    }
                });

                return;
            }


            // Se il PID del dispositivo non corrisponde allora non è possibile fare l'aggiornamento del Firmware
            progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
        }

        /// <summary>
        /// Check firmware device for minispir
        /// </summary>
        /// <param name="devicePID">Device PID</param>
        /// <param name="codProt">Protocol byte value</param>
        /// <param name="firmwareHeader">Firmware Header</param>
        /// <param name="deviceStatus">Device status</param>
        /// <param name="tskFromFile">File from TSK</param>
        /// <param name="progressDelegate">Progress delegate</param>
        /// <param name="userStatus">UserStatus</param>
        private async Task CheckFirmwareDeviceMinispir(
            int devicePID,
            int codProt,
            FirmwareHeader firmwareHeader,
            FwUpdateDeviceStatus deviceStatus,
            byte[] tskFromFile,
            UpdateFirmwareProgressDelegate progressDelegate,
            FwUpdateUserStatus userStatus)
        {
            // Se il PID del firmware non è da minispir allora non è possibile fare l'aggiornamento del Firmware
            if (!minispirDevicesPID.Contains((ushort)firmwareHeader.Pid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible));
                return;
            }

            // Se il dispositivo non è in boot
            if (deviceStatus != FwUpdateDeviceStatus.IN_BOOT)
            {
                bool changeProtocol = codProt == firmwareHeader.CodProt;

                if (devicePID == firmwareHeader.Pid)
                {
                    // Aggiorno il processore STM32 ogni volta che lo strumento non è in boot
                    if (this.IsAnStm32Device(devicePID))
                    {
                        await this.StartUpdateForSTM32processorFirmware(false, tskFromFile, progressDelegate, devicePID);
                    }
                    else
                    {
                        this.StartUpdateFirmware(false, tskFromFile, progressDelegate);
                    }

                    return;
                }

                // Minispir with PIC -> Minispir with Atmel
                if ((devicePID == 100 && firmwareHeader.Pid == 116 &&
                        ((codProt == 2 && firmwareHeader.CodProt == 12) | changeProtocol)) ||
                    (devicePID == 101 && firmwareHeader.Pid == 117 &&
                        ((codProt == 1 && firmwareHeader.CodProt == 11) | changeProtocol)) ||
                    (devicePID == 102 && firmwareHeader.Pid == 118 &&
                        ((codProt == 3 && firmwareHeader.CodProt == 13) | changeProtocol)))
                {
                    // Go forward only if the user want to make the firmware update (inform him about the need of bluetooth converter update)
                    if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                    {
                        this.StartUpdateFirmware(false, tskFromFile, progressDelegate);
                    }
                    else
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                        return;
                    }
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                }

                return;
            }

            // Se il dispositivo è in boot

            // Se il PID del dispositivo corrisponde a quello del firmware uppdate
            if (devicePID == firmwareHeader.Pid)
            {
                if (this.IsAnStm32Device(devicePID))
                {
                    // Aggiorno il processore STM32 ogni volta che lo strumento è in boot
                    await this.StartUpdateForSTM32processorFirmware(true, tskFromFile, progressDelegate, devicePID);
                }
                else
                {
                    this.StartUpdateFirmware(true, tskFromFile, progressDelegate);
                }

                return;
            }

            // Minispir with PIC -> Minispir with Atmel
            if ((devicePID == 100 && firmwareHeader.Pid == 116) ||
                (devicePID == 101 && firmwareHeader.Pid == 117) ||
                (devicePID == 102 && firmwareHeader.Pid == 118))
            {
                // Go forward only if the user want to make the firmware update (inform him about the need of bluetooth converter update)
                if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                {
                    this.StartUpdateFirmware(true, tskFromFile, progressDelegate);
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                    return;
                }
            }
            else
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
            }
        }

        /// <summary>
        /// Check firmware device for spirodoc
        /// </summary>
        /// <param name="devicePID">Device PID</param>
        /// <param name="codProt">Protocol byte value</param>
        /// <param name="firmwareHeader">Firmware Header</param>
        /// <param name="deviceStatus">Device status</param>
        /// <param name="tskFromFile">File from TSK</param>
        /// <param name="progressDelegate">Progress delegate</param>
        /// <param name="userStatus">UserStatus</param>
        private void CheckFirmwareDeviceSpirodoc(
            string serialNumber,
            int devicePID,
            int codProt,
            FirmwareHeader firmwareHeader,
            FwUpdateDeviceStatus deviceStatus,
            byte[] tskFromFile,
            UpdateFirmwareProgressDelegate progressDelegate,
            FwUpdateUserStatus userStatus)
        {
            // Se il PID del firmware non è da spirodoc allora non è possibile fare l'aggiornamento del Firmware
            if (!spirodocDevicesPID.Contains((ushort)firmwareHeader.Pid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible));
                return;
            }

            if (deviceStatus != FwUpdateDeviceStatus.IN_BOOT)
            {
                // Spirodoc con lo stesso protocollo
                if (codProt == firmwareHeader.CodProt)
                {
                    // Tutti gli spirodoc NON in boot
                    if (devicePID == firmwareHeader.Pid ||
                        (devicePID == 106 && firmwareHeader.Pid == 138))
                    {
                        this.StartUpdateFirmware(false, tskFromFile, progressDelegate);
                        return;
                    }
                }

                // Spirodoc redwood
                if (devicePID == 21)
                {
                    if (firmwareHeader.Pid == 106 ||
                        firmwareHeader.Pid == 122 ||
                        firmwareHeader.Pid == 138)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                        return;
                    }
                }

                // Spirodoc a feedback 0xFF con protocollo 1
                // Spirodoc a feedback 0xFF con protocollo 2
                if (!((devicePID == 106 || devicePID == 138) &&
                      firmwareHeader.Pid == 122 &&
                      (((codProt == 1 || codProt == 11) && firmwareHeader.CodProt == 11) ||
                       ((codProt == 2 || codProt == 12) && firmwareHeader.CodProt == 12))))
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                    return;
                }

                if (deviceStatus == FwUpdateDeviceStatus.NO_ARCHIVE_SIZE_RETURNED)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveLengthUnavailable));
                    return;
                }

                if (deviceStatus == FwUpdateDeviceStatus.PIN_PROTECTED)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.PinProtected));
                    return;
                }

                if (deviceStatus == FwUpdateDeviceStatus.NOT_EMTPTY_ARCHIVE && codProt != firmwareHeader.CodProt)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveNotEmpty));
                    return;
                }

                if (userStatus == FwUpdateUserStatus.INCOMPATIBILITY_WITH_WINSPIROPRO)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                    return;
                }

                if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                {
                    this.StartUpdateFirmware(false, tskFromFile, progressDelegate);
                    return;
                }

                // +----------+-------------+
                // |  Serial  | Type        |  
                // +----------+-------------+
                // | 0901     | SpiroDoc NS |
                // | 0W09     | SpiroDoc BT |
                // +----------+-------------+
                DeviceFirmwareUpdateException.TypeException wWarning = string.Compare(serialNumber, "W09801", StringComparison.OrdinalIgnoreCase) < 0
                ? DeviceFirmwareUpdateException.TypeException.Warning_UpdateNS_NoStorage
                : DeviceFirmwareUpdateException.TypeException.Warning_UpdateBT_NoStorage;
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Warning, 10, new DeviceFirmwareUpdateException(wWarning));
            }
            else
            {
                // Spirodoc in boot e archivio vuoto
                if (userStatus == FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningArchiveBoot, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.WarningArchiveBoot));
                    return;
                }

                // Tutti gli spirodoc in boot
                if (devicePID == firmwareHeader.Pid ||
                    (devicePID == 106 && firmwareHeader.Pid == 138))
                {
                    this.StartUpdateFirmware(true, tskFromFile, progressDelegate);
                    return;
                }

                // Spirodoc redwood in boot
                if (devicePID == 21)
                {
                    if (firmwareHeader.Pid == 106 ||
                        firmwareHeader.Pid == 122 ||
                        firmwareHeader.Pid == 138)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                        return;
                    }
                }

                if ((devicePID == 106 || devicePID == 138) && firmwareHeader.Pid == 122)
                {
                    if (userStatus == FwUpdateUserStatus.INCOMPATIBILITY_WITH_WINSPIROPRO)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                        return;
                    }
                    else if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                    {
                        this.StartUpdateFirmware(true, tskFromFile, progressDelegate);
                        return;
                    }
                    else
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningBoot, 10, null);
                        return;
                    }
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                }
            }
        }

        private bool IsAnStm32Device(int devicePid)
        {
            bool isAnStm32Device =
                devicePid == 160 ||
                devicePid == 161 ||
                devicePid == 176 ||
                (devicePid >= 193 && devicePid <= 196);

            return isAnStm32Device;
        }

        /// <summary>
        /// Check firmware device for spirolab
        /// </summary>
        /// <param name="devicePID">Device PID</param>
        /// <param name="codProt">Protocol byte value</param>
        /// <param name="firmwareHeader">Firmware Header</param>
        /// <param name="deviceStatus">Device status</param>
        /// <param name="tskFromFile">File from TSK</param>
        /// <param name="progressDelegate">Progress delegate</param>
        /// <param name="userStatus">UserStatus</param>
        public async Task CheckFirmwareDeviceSpirolab(
            int devicePID,
            int codProt,
            FirmwareHeader firmwareHeader,
            FwUpdateDeviceStatus deviceStatus,
            byte[] tskFromFile,
            UpdateFirmwareProgressDelegate progressDelegate,
            FwUpdateUserStatus userStatus)
        {
            // Se il PID del firmware non è da spirolab allora non è possibile fare l'aggiornamento del Firmware
            if (!spirolabDevicesPID.Contains((ushort)firmwareHeader.Pid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible));
                return;
            }

            // Missing Update Service Configuration Object, no authentication or type checks can be done
            if (_updateConfiguration == null)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 0, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.Missing_Configuration));
                return;
            }

            // Authentication check can be done only if boot file is a spirolab file.
            if (this.IsCheckAuthenticationAllowed((DeviceType)firmwareHeader.InstrumentType, _updateConfiguration.TypeId, devicePID, deviceStatus))
            {
                // Missing Update Password, no authentication can be done
                if (string.IsNullOrEmpty(_updateConfiguration.Password))
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Password_Request, 0, new DeviceFirmwareUpdateException());
                    return;
                }

                // Wrong password, authentication can't be accepted
                if (!BufferUtility.ValidatePassword(_updateConfiguration.SerialNumber, _updateConfiguration.Password))
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 0, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.Wrong_Password));
                    return;
                }
            }

            if (deviceStatus != FwUpdateDeviceStatus.IN_BOOT)
            {
                if (devicePID == firmwareHeader.Pid)
                {
                    // Aggiorno il processore STM32SpirolabRevB ogni volta che lo strumento non è in boot
                    if (this.IsAnStm32Device(devicePID))
                    {
                        await this.StartUpdateForSTM32processorFirmware(
                            false,
                            tskFromFile,
                            progressDelegate,
                            devicePID);
                    }
                    else
                    {
                        // Spirolab a feedback 0xFF con protocollo  1
                        // Spirolab a feedback 0xFF con protocollo  2
                        // Spirolab a feedback 0xFF con protocollo MB
                        await this.UpdateSpirolabFirmware(tskFromFile, progressDelegate);
                    }

                    return;
                }

                // Spirolab a feedback 0xFF con protocollo 1
                else if (
                    (devicePID == 107 && firmwareHeader.Pid == 123) ||
                    (devicePID == 111 && firmwareHeader.Pid == 127))
                {
                    // Don't let the customer upgrade his Spirolab if the archive is not empty.
                    if (deviceStatus == FwUpdateDeviceStatus.NOT_EMTPTY_ARCHIVE)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveNotEmpty));
                    }
                    // Don't let the customer upgrade his Spirolab if there's a pin code set
                    else if (deviceStatus == FwUpdateDeviceStatus.PIN_PROTECTED)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.PinProtected));
                    }
                    else if (deviceStatus == FwUpdateDeviceStatus.NO_ARCHIVE_SIZE_RETURNED)
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveLengthUnavailable));
                    }
                    else if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                    {
                        await this.UpdateSpirolabFirmware(tskFromFile, progressDelegate);
                    }
                    else
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                    }
                }
                else
                {
                    // Spirolab NON supportato
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                }
            }
            else
            {
                // Spirolab in boot e archivio vuoto
                if (userStatus == FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningArchiveBoot, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.WarningArchiveBoot));
                    return;
                }

                // Spirolab in boot
                if (devicePID == firmwareHeader.Pid)
                {
                    // Aggiorno il processore STM32 ogni volta che lo strumento è in boot
                    if (this.IsAnStm32Device(devicePID))
                    {
                        await this.StartUpdateForSTM32processorFirmware(true, tskFromFile, progressDelegate, devicePID);
                        return;
                    }

                    await this.UpdateSpirolabFirmware(tskFromFile, progressDelegate);
                    return;
                }
                else if ((devicePID == 107 && firmwareHeader.Pid == 123) ||
                    (devicePID == 111 && firmwareHeader.Pid == 127))
                {
                    if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
                    {
                        await this.UpdateSpirolabFirmware(tskFromFile, progressDelegate);
                    }
                    else
                    {
                        progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
                    }
                }
                else
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                }
            }
        }

        /// <summary>
        /// Check firmware device for spirobank
        /// </summary>
        /// <param name="devicePID">Device PID</param>
        /// <param name="codProt">Protocol byte value</param>
        /// <param name="firmwareHeader">Firmware Header</param>
        /// <param name="deviceStatus">Device status</param>
        /// <param name="tskFromFile">File from TSK</param>
        /// <param name="progressDelegate">Progress delegate</param>
        /// <param name="userStatus">UserStatus</param>
        private void CheckFirmwareDeviceSpirobank(
            int devicePid,
            int codProt,
            FirmwareHeader firmwareHeader,
            FwUpdateDeviceStatus deviceStatus,
            byte[] tskFromFile,
            UpdateFirmwareProgressDelegate progressDelegate,
            FwUpdateUserStatus userStatus)
        {
            // Se il PID del firmware non è da spirobank allora non è possibile fare l'aggiornamento del Firmware
            if (!spirobankDevicesPID.Contains((ushort)firmwareHeader.Pid))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.TskFileNotCompatible));
                return;
            }

            bool protocolT2toT2 = devicePid == firmwareHeader.Pid ||
                (devicePid == 105 && firmwareHeader.Pid == 121) ||
                (devicePid == 108 && firmwareHeader.Pid == 124);

            // Se il dispositivo non è in boot 
            bool inBoot = false;
            if (protocolT2toT2 && deviceStatus == FwUpdateDeviceStatus.IN_BOOT)
            {
                if (userStatus == FwUpdateUserStatus.DEVICE_IN_BOOT_DOWNLOAD_ARCHIVE)
                {
                    progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningArchiveBoot, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.WarningArchiveBoot));
                    return;
                }

                inBoot = true;
            }

            if (protocolT2toT2)
            {
                // Tutti gli spirobank in boot
                this.StartUpdateFirmware(inBoot, tskFromFile, progressDelegate);
                return;
            }

            // Aggiorniamo il FW dagli spirobank con PID 105/121 verso lo spirobank con PID 137
            // Aggiorniamo il FW dagli spirobank con PID 108/124 verso lo spirobank con PID 140
            // Essendo una conversione da T2 a T3 devo controllare che l'archivio sia vuoto e che non ci sia un pin inserito.
            if (!((devicePid == 105 || devicePid == 121) && firmwareHeader.Pid == 137) &&
                !((devicePid == 108 || devicePid == 124) && firmwareHeader.Pid == 140))
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.UpdateNotSupported));
                return;
            }

            if (deviceStatus == FwUpdateDeviceStatus.NOT_EMTPTY_ARCHIVE && codProt != firmwareHeader.CodProt)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveNotEmpty));
                return;
            }

            if (deviceStatus == FwUpdateDeviceStatus.PIN_PROTECTED)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.PinProtected));
                return;
            }

            if (deviceStatus == FwUpdateDeviceStatus.NO_ARCHIVE_SIZE_RETURNED)
            {
                progressDelegate?.Invoke(UpgradeFirmwareStatus.Error, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.ArchiveLengthUnavailable));
                return;
            }

            if (userStatus == FwUpdateUserStatus.FREE_TO_PROCEED)
            {
                this.StartUpdateFirmware(inBoot, tskFromFile, progressDelegate);
                return;
            }

            progressDelegate?.Invoke(UpgradeFirmwareStatus.WarningNewAts, 10, new DeviceFirmwareUpdateException(DeviceFirmwareUpdateException.TypeException.NewATS));
            return;
        }

        // write a frame of 2048 bytes
        internal static bool WriteGraphicFrame(ValneviaUsbIspCore core, ref byte[] grafica_frame)
        {
            //PC send the req_grafica command
            if (core.SendCommand(cod_GRAFICA_WRITE))
            {
                //send time
                if (!core.WriteData(ref grafica_frame, 0x800))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method checks if this update process must validate the current user password before starting the update firmware proccess from a file (.tsk)
        /// </summary>
        /// <param name="tskTypeId">The Instrument type inside the firmware .tsk file</param>
        /// <param name="deviceTypeId">The Device or Instrument Type received from the update interface</param>
        /// <returns>Returns true if password verification must be done, false if it is not needed continous to update process</returns>
        private bool IsCheckAuthenticationAllowed(DeviceType tskTypeId, DeviceType deviceTypeId, int devicePId, FwUpdateDeviceStatus deviceStatus)
        {
            // Passwords are requested only when moving a device to a SpiroLab Beta firmware
            if (tskTypeId != DeviceType.SPIROLAB_BETA || deviceTypeId == DeviceType.SPIROLAB_BETA)
            {
                return false;
            }

            if (devicePId == 107)
            {
                return true;
            }

            // Standard SpiroLab not in boot mode
            if (deviceStatus != FwUpdateDeviceStatus.IN_BOOT && deviceTypeId == DeviceType.SPIROLAB && devicePId != 193)
            {
                return true;
            }

            return deviceStatus == FwUpdateDeviceStatus.IN_BOOT && devicePId == 123;
        }

        internal static async Task LogProgressInfo(string operation)
        {
        }

        /// <summary>
        /// It is a delegate for communicating the progress of the firmware upgrade process
        /// </summary>
        /// <param name="status">Update progress status</param>
        /// <param name="positionPercent">Percentage of progress0</param>
        /// <param name="ex">Exception</param>
        /// <param name="debugInfo">Debug info</param>
        public delegate void UpdateFirmwareProgressDelegate(UpgradeFirmwareStatus status, int positionPercent, DeviceFirmwareUpdateException? ex, string? debugInfo = null);
    }
}
