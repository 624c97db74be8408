// Stand-in for Plugin.FilePicker: the file picked is the one named by the setting
// AUDITMANAGER_PICK_FILE; unset or missing means the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = File.ReadAllBytes(filePath);
        }

        public string FileName { get; }

        public string FilePath { get; }

        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    class FilePickerImplementation : IFilePicker
    {
        public Task<FileData> PickFile()
        {
            var picked = Environment.GetEnvironmentVariable("AUDITMANAGER_PICK_FILE");
            return Task.FromResult(string.IsNullOrEmpty(picked) || !File.Exists(picked) ? null : new FileData(picked));
        }
    }
}
