// The customization file (ValneviaFilePaths.ValneviaSpiroConfigurationFilePath) a distributor's web configuration
// provides: the functions to hide and the devices allowed; screens listen to CustomFileObjectChanged.
using System.IO;
using Newtonsoft.Json;
using DrataRa.Enums;
using DrataRa.Models.Customization;
using SeltaVel;
using ValneviaUtilities;

namespace DrataRa.Services.Customization;

public class CustomizationService
{
    /// <summary>
    /// Lazy&lt;T&gt; with its default mode builds the single instance once, even when threads ask
    /// for it at the same time.
    /// </summary>
    private static readonly Lazy<CustomizationService> _instance = new(() => new CustomizationService());
    public static CustomizationService Instance => _instance.Value;

    /// <summary>
    /// Static, so a listener registered on any path hears every reload; SetItemsToHide raises it
    /// with the instance as sender.
    /// </summary>
    public static event EventHandler CustomFileObjectChanged;

    /// <summary>
    /// The lock on this set also guards _allowedSerialNumbers and the assignment of
    /// CustomFileObject.
    /// </summary>
    private readonly HashSet<CustomizationItem> _hiddenItems = [];
    private readonly List<AllowedSerialNumbers> _allowedSerialNumbers = [];

    public CustomizationFile CustomFileObject { get; private set; }

    public async Task CreateFileFromContentBase64(string contentBase64)
    {
        var path = ValneviaFilePaths.ValneviaSpiroConfigurationFilePath;
        // Creates any missing folders of the path and does nothing when they already exist.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Convert.FromBase64String throws FormatException on text that is not base64, before
        // anything is written, so the file on disk stays as it was.
        await File.WriteAllBytesAsync(path, Convert.FromBase64String(contentBase64));
        await SetItemsToHide();
    }

    public async Task SetItemsToHide()
    {
        CustomizationFile file = null;
        var path = ValneviaFilePaths.ValneviaSpiroConfigurationFilePath;
        if (File.Exists(path))
        {
            try
            {
                file = JsonConvert.DeserializeObject<CustomizationFile>(await File.ReadAllTextAsync(path));
            }
            catch (Exception e)
            {
                // An unreadable or malformed file is logged and file stays null, so the hidden set
                // ends up empty and CustomFileObject becomes null.
                ValneviaLogger.WriteErrorLog(e);
            }
        }

        lock (_hiddenItems)
        {
            CustomFileObject = file;
            _hiddenItems.Clear();
            // Names are matched ignoring case, and a name that does not parse is dropped.
            // Enum.TryParse also accepts a numeric string, even one that matches no member.
            foreach (var raw in file?.RawHidden ?? [])
            {
                if (Enum.TryParse(raw, true, out CustomizationItem item))
                    _hiddenItems.Add(item);
            }
            // The file's allowed devices are appended to the entries the list already holds.
            if (file?.Restrictions?.AllowedSerialNumbers != null)
                _allowedSerialNumbers.AddRange(file.Restrictions.AllowedSerialNumbers);
        }
        // Raised outside the lock, after every reload, even when the file was missing or
        // unreadable.
        CustomFileObjectChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool MustBeHidden(CustomizationItem item)
    {
        lock (_hiddenItems) return _hiddenItems.Contains(item);
    }

    public void AddAllowedDeviceSerialNumbers(IEnumerable<AllowedSerialNumbers> serialNumbers)
    {
        // Appends without removing duplicates; a duplicate does not change the answer of
        // IsDeviceSerialNumberAllowed.
        lock (_hiddenItems) _allowedSerialNumbers.AddRange(serialNumbers);
    }

    /// <summary>Every device is allowed unless the customization restricts them.</summary>
    public bool IsDeviceSerialNumberAllowed(int? pid, string serialNumber)
    {
        lock (_hiddenItems)
        {
            // An empty list means no restriction. Otherwise both values must match one entry
            // exactly: with an entry (3, "A1"), the call (3, "A1") gives true and (3, "a1") false,
            // because string == is case-sensitive.
            return _allowedSerialNumbers.Count == 0
                   || _allowedSerialNumbers.Any(a => a.Pid == pid && a.SerialNumber == serialNumber);
        }
    }
}
