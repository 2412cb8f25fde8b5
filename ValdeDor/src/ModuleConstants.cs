/*
 * Holds the fixed relative paths, file names, storage account name and remote base addresses that
 * the updater uses for a single module, all as compile-time constants. The relative paths are
 * rooted at the program's working folder, and each remote base address ends with a slash.
 */
namespace ValdeDor
{
    internal static class ModuleConstants
    {
        public const string BinSubdirectory = @"Modules\Gartefen_Battle_Time\Bin";
        public const string FileStoragePassword = @"";
        public const string FileStorageUsername = @"Gartefen_Battle_Time";
        public const string KeyFile = @"Gartefen_Battle_Time.key";
        /// <summary>
        /// Unlike the other paths, this one begins with a current-folder prefix and points at an
        /// executable inside BinSubdirectory.
        /// </summary>
        public const string LauncherExecutableFile = @".\Modules\Gartefen_Battle_Time\Bin\MbLauncher.exe";
        public const string ModuleConfigFile = @"Modules\Gartefen_Battle_Time\module.ini";
        /// <summary>
        /// Bare file names with no folder part, unlike the paths above.
        /// </summary>
        public const string ModuleStateDescriptionFilename = @"Gartefen_Battle_Time-State.xml";
        public const string ModuleStateSummaryFilename = @"Gartefen_Battle_Time-Summary.xml";
        public const string ModuleStringsFile = @"Modules\Gartefen_Battle_Time\strings.txt";
        public const string ModuleSubdirectory = @"Modules\Gartefen_Battle_Time";
        public const string StateFilesBaseAddress = @"ftp://ftp.modstore.example:2121/";
        /// <summary>
        /// An HTTP location kept alongside the FTP base addresses.
        /// </summary>
        public const string StateFilesBaseAddressHttp = @"http://www.modstore.example/battletime/";
        public const string UpdateBaseAddress = @"ftp://ftp.modstore.example:2121/Update/";
    }
}
