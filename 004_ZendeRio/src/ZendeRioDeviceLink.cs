using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace ZendeRio;

/// <summary>
///     A Spirobank over Bluetooth Low Energy (Windows GATT): 18-byte command packets written to the device,
///     answers received by notification.
/// </summary>
public class ZendeRioDevice : IDisposable
{
    // Device Information service: firmware revision string
    private static readonly Guid DeviceInformationService = new("0000180a-0000-1000-8000-00805f9b34fb");
    private static readonly Guid FirmwareRevisionCharacteristic = new("00002a26-0000-1000-8000-00805f9b34fb");

    private BluetoothLEDevice _device;
    private GattCharacteristic _write;
    private GattCharacteristic _notify;

    public event EventHandler<BLEConnectionStatus> ConnectionStatusChanged;
    public event EventHandler<byte[]> PacketReceived;

    public List<DeviceService> Services { get; } = new();
    public string Name => _device?.Name ?? string.Empty;
    public string FirmwareVersion { get; private set; } = string.Empty;

    /// <summary>
    ///     Checksum of a command packet: the low byte of the sum of bytes 0..16.
    /// </summary>
    public static byte CalculateCheckSum(byte[] packet)
    {
        int sum = 0;
        for (int i = 0; i < 17 && i < packet.Length; i++)
            sum += packet[i];
        return (byte)sum;
    }

    /// <summary>
    ///     Connects to the device id found by discovery, finds its write and notify characteristics and reads
    ///     its firmware version.
    /// </summary>
    public async Task<bool> ConnectAsync(string deviceId)
    {
        _device = await BluetoothLEDevice.FromIdAsync(deviceId);
        if (_device == null) return false;
        _device.ConnectionStatusChanged += (s, e) =>
            ConnectionStatusChanged?.Invoke(this, new BLEConnectionStatus(s.ConnectionStatus == BluetoothConnectionStatus.Connected));

        var services = await _device.GetGattServicesAsync(BluetoothCacheMode.Uncached);
        if (services.Status != GattCommunicationStatus.Success) return false;
        foreach (var service in services.Services)
        {
            Services.Add(new DeviceService { UIID = service.Uuid.ToString(), GattDeviceService = service });
            var chars = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
            if (chars.Status != GattCommunicationStatus.Success) continue;
            foreach (var c in chars.Characteristics)
            {
                if (service.Uuid == DeviceInformationService)
                {
                    if (c.Uuid == FirmwareRevisionCharacteristic) FirmwareVersion = await ReadStringAsync(c);
                    continue;
                }
                var p = c.CharacteristicProperties;
                if (_write == null && (p.HasFlag(GattCharacteristicProperties.Write) || p.HasFlag(GattCharacteristicProperties.WriteWithoutResponse)))
                    _write = c;
                if (_notify == null && p.HasFlag(GattCharacteristicProperties.Notify))
                    _notify = c;
            }
        }
        if (_write == null || _notify == null) return false;

        _notify.ValueChanged += (s, e) =>
        {
            var data = new byte[e.CharacteristicValue.Length];
            DataReader.FromBuffer(e.CharacteristicValue).ReadBytes(data);
            PacketReceived?.Invoke(this, data);
        };
        var status = await _notify.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
        return status == GattCommunicationStatus.Success;
    }

    private static async Task<string> ReadStringAsync(GattCharacteristic c)
    {
        var result = await c.ReadValueAsync(BluetoothCacheMode.Uncached);
        if (result.Status != GattCommunicationStatus.Success) return string.Empty;
        var bytes = new byte[result.Value.Length];
        DataReader.FromBuffer(result.Value).ReadBytes(bytes);
        return System.Text.Encoding.ASCII.GetString(bytes).TrimEnd('\0');
    }

    /// <summary>
    ///     Writes a command packet to the device.
    /// </summary>
    public async Task<bool> WriteAsync(byte[] packet)
    {
        if (_write == null) return false;
        var writer = new DataWriter();
        writer.WriteBytes(packet);
        var status = await _write.WriteValueAsync(writer.DetachBuffer(),
            _write.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Write) ? GattWriteOption.WriteWithResponse : GattWriteOption.WriteWithoutResponse);
        return status == GattCommunicationStatus.Success;
    }

    /// <summary>
    ///     A command packet as the device families build them: [0] 0, [1] command, [2..3] FF FF, [4] data count,
    ///     [5..16] data, [17] checksum.
    /// </summary>
    public static byte[] BuildPacket(byte command, byte[] data = null)
    {
        var packet = new byte[18];
        packet[1] = command;
        packet[2] = packet[3] = 0xFF;
        int count = Math.Min(data?.Length ?? 0, 12);
        packet[4] = (byte)count;
        if (count > 0) Array.Copy(data, 0, packet, 5, count);
        packet[17] = CalculateCheckSum(packet);
        return packet;
    }

    /// <summary>
    ///     The data bytes of a received packet ([4] = count, data from [5]); empty when the packet is shorter.
    /// </summary>
    public static byte[] PacketData(byte[] packet)
    {
        if (packet == null || packet.Length < 5 || packet.Length < 5 + packet[4]) return Array.Empty<byte>();
        return packet.SubArray(5, packet[4]);
    }

    public void Dispose()
    {
        foreach (var s in Services) s.GattDeviceService?.Dispose();
        Services.Clear();
        _device?.Dispose();
        _device = null;
        _write = _notify = null;
    }
}
