using BradeRio;
using System.Buffers;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text.Json;
using DrataRa.Shared;
using DrataRa.Shared.Utils;
using BradeRio.Models.Devices.MicroLoop;
using System.Net.NetworkInformation;

namespace DrataRa.Services.HL7
{
    public class HL7WebSocketService : IHL7WebSocketService
    {
        public HL7WebSocketService()
        {
        }
    }

}
