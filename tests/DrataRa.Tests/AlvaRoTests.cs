using AlvaRo;
using AlvaRo.Utilities;
using Xunit;

namespace DrataRa.Tests;

public class AlvaRoTests
{
    // Firmware .tsk header: lines ended by FF FF, each byte stored rotated right by (running index + 1) % 8,
    // the header closed by eight 0xCC.
    private static byte[] EncodeHeader(params byte[][] lines)
    {
        var result = new List<byte>();
        int index = 0;
        foreach (var line in lines)
        {
            foreach (var b in line)
            {
                int k = (index + 1) % 8;
                index++;
                result.Add((byte)(((b >> k) | (b << (8 - k))) & 0xFF));
            }
            result.Add(0xFF); result.Add(0xFF);
            index += 2;
        }
        result.AddRange(Enumerable.Repeat((byte)0xCC, 8));
        result.AddRange(new byte[] { 0x10, 0x20, 0x30 });   // firmware body
        return result.ToArray();
    }

    private static byte[] Ascii(string s) => System.Text.Encoding.ASCII.GetBytes(s);

    private static byte[] Line1()
    {
        var l = new byte[41];
        Ascii("R:520  V.7").CopyTo(l, 0);
        l[14] = 0x01; l[15] = 0x2C;          // CodProt 300
        l[19] = 0x8B;                        // Pid 139
        l[24] = 0x00; l[25] = 0x40;          // InstrumentType 64
        l[30] = (byte)'3';                   // turbine type
        l[35] = 0x00; l[36] = 0xC8; l[37] = 0x2C; l[38] = 0x00; l[39] = 0xF8; l[40] = 0x2C;  // types 200, 248
        return l;
    }

    [Fact]
    public void FirmwareHeader_IsReadAndChecked()
    {
        var file = EncodeHeader(Ascii("mirapro-4"), Line1(), Ascii("LANGS:IT,EN,FR"), Ascii("G:HD1"));

        var result = FirmwareHeaderUtility.Parse(file, out var header);

        Assert.Equal(FirmwareHeaderParseResult.Success, result);
        Assert.Equal("mirapro-4", header.Name);
        Assert.Equal(520, header.ReleaseHardware);
        Assert.Equal("V.7", header.ReleaseSoftware);
        Assert.Equal(300, header.CodProt);
        Assert.Equal(139, header.Pid);
        Assert.Equal("8B", header.PidHex);
        Assert.Equal(64, header.InstrumentType);
        Assert.Equal(3, header.TurbineType);
        Assert.Equal(new[] { 200, 248 }, header.CompatibleTypes);
        Assert.Equal(new[] { "IT", "EN", "FR" }, header.SupportedLanguages);
        Assert.Equal("HD1", header.Graphics);
    }

    [Fact]
    public void FirmwareHeader_WithoutModelLine_HasNoGraphics()
    {
        var file = EncodeHeader(Ascii("mirapro-4"), Line1(), Ascii("LANGS:IT"));
        Assert.Equal(FirmwareHeaderParseResult.Success, FirmwareHeaderUtility.Parse(file, out var header));
        Assert.Null(header.Graphics);
    }

    [Fact]
    public void FirmwareFile_WithoutHeaderMark_IsNotFound()
    {
        Assert.Equal(FirmwareHeaderParseResult.Header_Not_Found, FirmwareHeaderUtility.Parse(new byte[] { 1, 2, 3, 0xCC, 0xCC }, out var header));
        Assert.Null(header);
    }

    [Fact]
    public void FirmwareHeader_Truncated_IsAParseError()
    {
        var file = EncodeHeader(Ascii("mirapro-4"), Ascii("R:52"));
        Assert.Equal(FirmwareHeaderParseResult.Error_While_Parsing, FirmwareHeaderUtility.Parse(file, out var header));
        Assert.Null(header);
    }

    [Theory]
    [InlineData("RFT2403-000123", "RFT2403", "000123", (short)24, (short)3)]
    [InlineData("RFT9912-7", "RFT9912", "7", (short)99, (short)12)]
    public void RfidTurbineSerial_GivesLotYearAndMonth(string serial, string lot, string number, short year, short month)
    {
        var info = new RfidTurbineInfo { SerialNumber = serial };
        Assert.Equal(lot, info.GetProductionLot());
        Assert.Equal(number, info.GetSerialNumberWithoutLot());
        Assert.Equal(year, info.GetProductionYear());
        Assert.Equal(month, info.GetProductionMonth());
    }

    [Theory]
    [InlineData("RF")]
    [InlineData("RFTAB12-1-2")]
    public void RfidTurbineSerial_Malformed_GivesNoDate(string serial)
    {
        var info = new RfidTurbineInfo { SerialNumber = serial };
        Assert.Null(info.GetProductionYear());
        Assert.Null(info.GetSerialNumberWithoutLot());
    }

    [Theory]
    [InlineData(new byte[] { 1, 2, 0xFF, 0xFF, 3 }, 2)]
    [InlineData(new byte[] { 1, 0xFF, 2 }, 1)]
    [InlineData(new byte[] { 0xFF, 0xFF }, 1)]
    public void BufferSplit_CutsOnSeparator(byte[] buffer, int pieces)
    {
        Assert.Equal(pieces, buffer.Split(0xFF, 0xFF).Count());
    }
}
