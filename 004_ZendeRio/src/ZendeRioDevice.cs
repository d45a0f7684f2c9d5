/*
 * Turns spirometry and oximetry requests into fixed-size command frames and pulls the payload
 * bytes out of device responses. ZendeRioParserFamily picks a device family from a model number
 * and passes every call on to that instance. Callers pass a byte array by ref, and the callee
 * replaces it with the finished frame or the extracted payload. In ZendeRioSpirobankDevice, each
 * request frame starts from emptyPacket and gets its command code and parameters. The checksum at
 * index 17 is always written last. Responses are read by offset and length, with some cases driven
 * by header bytes 2, 3 and 4.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Storage.Streams;

namespace ZendeRio;

/// <summary>
///     Simula la interfaz "BLEParserFamily" del dispositivo Spirobank
/// </summary>
internal class ZendeRioParserFamily
{
    /// <summary>
    /// The device family that every public method of the wrapper passes its call to; it is set once
    /// in the constructor and never changes.
    /// </summary>
    private readonly ZendeRioDeviceFamily _zendeRioDeviceFamily;

    /// <summary>
    /// Every model code, whether "c8", "f8", "f1" or any other string, ends up with a
    /// ZendeRioSpirobankDevice. A new model therefore behaves like a Spirobank unless a case that
    /// creates a different family is added here.
    /// </summary>
    public ZendeRioParserFamily(string modelNumber)
    {
        _zendeRioDeviceFamily = new ZendeRioDeviceFamily();
        switch (modelNumber)
        {
            case "c8":
            case "f8":
            case "f1":
                _zendeRioDeviceFamily = new ZendeRioSpirobankDevice();
                break;
            default:
                _zendeRioDeviceFamily = new ZendeRioSpirobankDevice();
                break;
        }
    }

    /// <summary>
    /// Turns the raw status integer into a BLEDeviceStatus using the chosen family's flag layout.
    /// </summary>
    public BLEDeviceStatus ParseStatus(int status)
    {
        return _zendeRioDeviceFamily.getDeviceStatus(status);
    }

    /// <summary>
    /// Each Send method hands the ref buffer straight to the family. The caller's array variable is
    /// replaced by the family's frame, so any array passed in is not written to.
    /// </summary>
    public void SendON(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_ON(ref outputBuffer);
    }

    public void SendFVC(bool turbineReusable, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_FVC(turbineReusable, ref outputBuffer);
    }

    public void SendVC(bool turbineReusable, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_VC(turbineReusable, ref outputBuffer);
    }

    public void SendMVV(bool turbineReusable, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_MVV(turbineReusable, ref outputBuffer);
    }

    public void SendOXY(bool plethysmographic, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_OXY(plethysmographic, ref outputBuffer);
    }

    public void SendCalibration(bool turbineReusable, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_Calibration(turbineReusable, ref outputBuffer);
    }

    public void SendTxCalibration(byte msb_Fvc, byte lsb_Fvc, byte msb_Fivc, byte lsb_Fivc, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_TX_Calibration(msb_Fvc, lsb_Fvc, msb_Fivc, lsb_Fivc, ref outputBuffer);
    }

    public void SendESC(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_ESC(ref outputBuffer);
    }

    public void SendGetRfidData(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendGetRfidData(ref outputBuffer);
    }

    public void SendINFO_FVC_LAST_RT(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_INFO_FVC_LAST_RT(ref outputBuffer);
    }

    /// <summary>
    /// Each Received method passes the raw notification and gets back, through the ref buffer, only
    /// the payload slice that the family picks out.
    /// </summary>
    public void ReceivedINFO_FVC_LAST_RT_1(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_1(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P1(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P1(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P2(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P2(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P3(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P3(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P4(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P4(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P5(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P5(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_INFO_FVC_LAST_RT_2_P6(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_INFO_FVC_LAST_RT_2_P6(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_SPIRO_LAST_RT_VT(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_SPIRO_LAST_RT_VT(inputBuffer, ref outputBuffer);
    }

    public void SendINFO_MVV_LAST_RT(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_INFO_MVV_LAST_RT(ref outputBuffer);
    }

    public void SendINFO_VC_LAST_RT(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_INFO_VC_LAST_RT(ref outputBuffer);
    }

    public void ReceivedCod_MVV_LAST_RT_P1(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_MVV_LAST_RT_P1(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_VC_LAST_RT_P1(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_VC_LAST_RT_P1(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_VC_LAST_RT_P2(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_VC_LAST_RT_P2(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_VC_LAST_RT_P3(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_VC_LAST_RT_P3(inputBuffer, ref outputBuffer);
    }

    public void SendINFO_OXY_RESULTS(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_OXY_RESULTS(ref outputBuffer);
    }

    public void ReceivedCod_OXY_RESULTS_BASE(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_OXY_RESULTS_BASE(inputBuffer, ref outputBuffer);
    }

    public void ReceivedCod_OXY_RESULTS_BASE2(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_OXY_RESULTS_BASE2(inputBuffer, ref outputBuffer);
    }

    //el segundo paquete no viene de la consutla iterativa
    public void ReceivedCod_OXY_RESULTS_CURVE(byte[] inputBuffer, ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.ReceivedCod_OXY_RESULTS_CURVE(inputBuffer, ref outputBuffer);
    }

    /// <summary>
    /// Goes to SendCod_Curve10ms, which in the Spirobank family writes a frame with command code
    /// 0xD8.
    /// </summary>
    public void SendGetHrPoints(ref byte[] outputBuffer)
    {
        _zendeRioDeviceFamily.SendCod_Curve10ms(ref outputBuffer);
    }

    /// <summary>
    /// Unlike the ref-based methods, this returns the payload directly. ZendeRioSpirobankDevice
    /// does not override it, so the base family's parsing applies.
    /// </summary>
    internal byte[] ReceivedCod_CURVE_10MS_VT_Response(byte[] inputBuffer)
    {
        return _zendeRioDeviceFamily.ReceivedCod_CURVE_10MS_VT_Response(inputBuffer);
    }

    /// <summary>
    /// Returns the extracted bytes plus a flag telling the caller whether the curve data is
    /// complete. It also uses the base family's version, since the Spirobank class does not
    /// override it.
    /// </summary>
    internal (byte[] DataBuffer, bool isDataCompleted) ReceivedCod_CURVE_10MS_FT_Response(byte[] inputBuffer)
    {
        return _zendeRioDeviceFamily.ReceivedCod_CURVE_10MS_FT_Response(inputBuffer);
    }
}

/// <summary>
///     SpiroBank G2
/// </summary>
internal class ZendeRioSpirobankDevice : ZendeRioDeviceFamily
{
    /// <summary>
    /// Starts from the base family's status and then overwrites seven flags. Each flag is read with
    /// its own power-of-two argument: 1, 4, 8, 16, 32, 64 and 128, with 2 not used here. For
    /// example, a status of 0x81 passes values 1 and 128 to the flag reads for IsDeviceEnabled and
    /// IsReady.
    /// </summary>
    public override BLEDeviceStatus getDeviceStatus(int status)
    {
        var deviceStatus = base.getDeviceStatus(status);
        deviceStatus.IsDeviceEnabled = BLEUtility.GetBooleanFromInt(status, 1);
        deviceStatus.IsSpo2Enabled = BLEUtility.GetBooleanFromInt(status, 4);
        deviceStatus.IsSpo2CardInstalled = BLEUtility.GetBooleanFromInt(status, 8);
        deviceStatus.IsRealTimeTestEnabled = BLEUtility.GetBooleanFromInt(status, 16);
        deviceStatus.IsDoctorMode = BLEUtility.GetBooleanFromInt(status, 32);
        deviceStatus.LastCommandSuccesfully = BLEUtility.GetBooleanFromInt(status, 64);
        deviceStatus.IsReady = BLEUtility.GetBooleanFromInt(status, 128);
        return deviceStatus;
    }

    #region "Send Commands"

    /// <summary>
    /// Frame layout shared by all requests here: index 1 holds the command code, indexes 2 and 3
    /// are set to 0xFF, and the checksum goes at 17. A request therefore needs at least 18 bytes.
    /// </summary>
    public override void SendCod_ON(ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x00;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    public override void SendCod_ESC(ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x1B;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    public override void SendGetRfidData(ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0xC0;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    /// <summary>
    /// Byte 5 is 0x01 by default and flips to 0x00 only when the turbine is reusable. VC, MVV and
    /// Calibration follow the same rule and differ only in the command code.
    /// </summary>
    public override void SendCod_FVC(bool turbineReusable, ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x08;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        // Index 4 matches the number of parameter bytes that follow: 0x01 here with one byte at
        // index 5, and 0x04 in SendCod_TX_Calibration with bytes at indexes 5 to 8.
        outputBuffer[4] = 0x01;
        outputBuffer[5] = 0x01;
        if (turbineReusable)
            outputBuffer[5] = 0x00;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    public override void SendCod_VC(bool turbineReusable, ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x02;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[4] = 0x01;
        outputBuffer[5] = 0x01;
        if (turbineReusable)
            outputBuffer[5] = 0x00;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    public override void SendCod_MVV(bool turbineReusable, ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x04;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[4] = 0x01;
        outputBuffer[5] = 0x01;
        if (turbineReusable)
            outputBuffer[5] = 0x00;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    /// <summary>
    /// The flag here is the reverse of the turbine commands: byte 5 stays 0x00 and becomes 0x01
    /// only when a plethysmographic curve is requested.
    /// </summary>
    public override void SendCod_OXY(bool plethysmographic, ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x20;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[4] = 0x01;
        outputBuffer[5] = 0x00;
        if (plethysmographic)
            outputBuffer[5] = 0x01;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    public override void SendCod_Calibration(bool turbineReusable, ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x86;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[4] = 0x01;
        outputBuffer[5] = 0x01;
        if (turbineReusable)
            outputBuffer[5] = 0x00;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    /// <summary>
    /// Each 16-bit value is sent high byte first. For example, an FVC value of 3000 (0x0BB8)
    /// arrives as msb_Fvc 0x0B at index 5 and lsb_Fvc 0xB8 at index 6, followed by the FIVC pair at
    /// indexes 7 and 8.
    /// </summary>
    public override void SendCod_TX_Calibration(byte msb_Fvc, byte lsb_Fvc, byte msb_Fivc, byte lsb_Fivc,
        ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0x85;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[4] = 0x04;
        outputBuffer[5] = msb_Fvc;
        outputBuffer[6] = lsb_Fvc;
        outputBuffer[7] = msb_Fivc;
        outputBuffer[8] = lsb_Fivc;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    /// <summary>
    /// The result queries carry no parameters, so index 4 and beyond keep whatever emptyPacket
    /// holds, apart from the checksum.
    /// </summary>
    public override void SendCod_INFO_FVC_LAST_RT(ref byte[] buffer)
    {
        buffer = emptyPacket;
        buffer[1] = 0xA2;
        buffer[2] = buffer[3] = 0xFF;
        buffer[17] = ZendeRioDevice.CalculateCheckSum(buffer);
    }

    public override void SendCod_INFO_MVV_LAST_RT(ref byte[] buffer)
    {
        buffer = emptyPacket;
        buffer[1] = 0xF3;
        buffer[2] = buffer[3] = 0xFF;
        buffer[17] = ZendeRioDevice.CalculateCheckSum(buffer);
    }

    public override void SendCod_INFO_VC_LAST_RT(ref byte[] buffer)
    {
        //info
        buffer = emptyPacket;
        buffer[1] = 0xF2;
        buffer[2] = buffer[3] = 0xFF;
        buffer[17] = ZendeRioDevice.CalculateCheckSum(buffer);
    }

    public override void SendCod_OXY_RESULTS(ref byte[] buffer)
    {
        //base oximetry
        buffer = emptyPacket;
        buffer[1] = 0xD0;
        buffer[2] = buffer[3] = 0xFF;
        buffer[17] = ZendeRioDevice.CalculateCheckSum(buffer);
    }

    public override void SendCod_Curve10ms(ref byte[] outputBuffer)
    {
        outputBuffer = emptyPacket;
        outputBuffer[1] = 0xD8;
        outputBuffer[2] = outputBuffer[3] = 0xFF;
        outputBuffer[17] = ZendeRioDevice.CalculateCheckSum(outputBuffer);
    }

    #endregion

    #region "Received Commands"

    /// <summary>
    /// The payload length comes from input[4]. When input[3] is 0x01, reading starts two bytes
    /// later and stops two bytes sooner. For example, with n = 10 it takes 8 bytes from index 7,
    /// instead of 10 bytes from index 5 for any other input[3].
    /// </summary>
    public override void ReceivedCod_SPIRO_LAST_RT_VT(byte[] input, ref byte[] buffer)
    {
        var l = new List<byte>();
        var n = input[4];
        // Only the exact value 0x01 selects the shorter slice; every other value at input[3] uses
        // the plain offset-5 read.
        if (input[3] != 0x01)
            l.AddRange(BLEUtility.GetBytesFromArray(input, 5, n));
        else
            l.AddRange(BLEUtility.GetBytesFromArray(input, 7,
                n - 2)); //como es FVC TEST-(0x39 0x26 0x12 0x7D 0x42 0x7D) quito los dos últimos bytes (éxito de medición)
        buffer = l.ToArray();
    }

    /// <summary>
    /// The single-part FVC result and each of the six numbered parts take the same fixed 12 bytes
    /// from offset 5, whatever length byte the response carries. So only the call order tells the
    /// parts apart.
    /// </summary>
    public override void ReceivedCod_INFO_FVC_LAST_RT_1(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P1(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P2(byte[] input, ref byte[] buffer)
    {
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P3(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P4(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P5(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_INFO_FVC_LAST_RT_2_P6(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_MVV_LAST_RT_P1(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_VC_LAST_RT_P1(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    public override void ReceivedCod_VC_LAST_RT_P2(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    /// <summary>
    /// The last VC part is shorter than the others and takes only 6 bytes from offset 5.
    /// </summary>
    public override void ReceivedCod_VC_LAST_RT_P3(byte[] input, ref byte[] buffer)
    {
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 6)); //doc.close2 ó doc.break2
        buffer = l.ToArray();
    }

    public override void ReceivedCod_OXY_RESULTS_BASE(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    /// <summary>
    /// The branch depends on byte 2 of the response. A value of 0xFF gives a 7-byte slice from
    /// offset 5, and any other value gives the usual 12 bytes.
    /// </summary>
    public override void ReceivedCod_OXY_RESULTS_BASE2(byte[] input, ref byte[] buffer)
    {
        //esto es del ultimo test
        var l = new List<byte>();
        if (input[2] == 0xFF)
            //En la repuesta de medicion Oxy no hay datos
            l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 7));
        else
            l.AddRange(BLEUtility.GetBytesFromArray(input, 5, 12));
        buffer = l.ToArray();
    }

    /// <summary>
    /// This mirrors SPIRO_LAST_RT_VT with a one-byte shift. When input[3] is 0x01 it skips to index
    /// 6 and reads n - 1 bytes. With n = 10 that gives 9 bytes from index 6, while other packets
    /// give 10 bytes from index 5.
    /// </summary>
    public override void ReceivedCod_OXY_RESULTS_CURVE(byte[] input, ref byte[] buffer)
    {
        //el segundo paquete no viene de la consutla iterativa
        var l = new List<byte>();
        var n = input[4];
        if (input[3] == 0x01)
            l.AddRange(BLEUtility.GetBytesFromArray(input, 6, n - 1)); //el ultimo test tiene un paquete menos!
        else
            l.AddRange(BLEUtility.GetBytesFromArray(input, 5, n));
        buffer = l.ToArray();
    }

    #endregion
}
