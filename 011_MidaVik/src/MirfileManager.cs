/*
 * Identifies a recorded test file by its extension and builds a ValneviaVirtualDevice from its
 * bytes. It fills in the device info and the raw archive, which GetArchive on that object later
 * parses. Callers pass the FileType from GetFileType into GetVirtualDeviceFromValneviaFile.
 */
using System;
using AlvaRo;
using BradeRio;
using SymeTro;

namespace MidaVik
{
    public class MirfileManager
    {
        public FileType GetFileType(String extension)
        {
            // Matching is exact, case-sensitive and includes the leading dot, so ".MIRX" or "mirx"
            // both give Unknown.
            switch (extension) {
                case ".valnevia":
                    return FileType.Legacy_Valnevia_file;
                case ".mirx":
                    return FileType.new_ValneviaX_file;
                default:
                    return FileType.Unknown;
            }                
        }

        public ValneviaVirtualDevice GetVirtualDeviceFromValneviaFile(byte[] fileContent, string fileName, FileType fileExtension) {
            ValneviaVirtualDevice virtualDeviceResult = null;
            switch (fileExtension) {
                case FileType.Legacy_Valnevia_file:
                    try {
                        // Legacy files take the device info from the file name, while the newer
                        // format reads it from the file content itself.
                        DeviceInfo deviceInfo = ParserFile.GetDeviceInfo(fileName);                    
                        virtualDeviceResult = new ValneviaVirtualDevice() {
                            DeviceInfoFromfile = deviceInfo,
                            RawArchiveFromFile = ParserFile.GetRawArchiveFromLegacyValneviaFile(fileContent)
                        };
                    }catch (Exception e){
                        throw;
                    }
                    
                    break;
                case FileType.new_ValneviaX_file:
                    try {
                        DeviceInfo deviceInfo = ParserFile.GetDeviceInfo(fileContent);
                        virtualDeviceResult = new ValneviaVirtualDevice() {
                            DeviceInfoFromfile = deviceInfo,
                            RawArchiveFromFile = ParserFile.GetRawArchiveFromValneviaXFile(fileContent)
                        };
                    } catch (Exception) {
                        throw;
                    }
                    
                    break;
            }
            // Stays null for FileType.Unknown, and parser exceptions reach the caller unchanged.
            return virtualDeviceResult;
        }
    }
}
