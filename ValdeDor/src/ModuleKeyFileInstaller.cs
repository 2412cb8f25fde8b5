/*
 * Writes the content of the key file under the application root into the module strings file, as
 * the value of its str_server_signature line. Nothing is changed if the key file is missing or
 * empty, if the strings file is empty or unreadable, or if the strings file can't be created.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ValdeDor
{
    internal class ModuleKeyFileInstaller
    {
        public void Start()
        {
            string keyFilePath = Path.Combine(UpdaterApplication.Instance.Root, ModuleConstants.KeyFile);

            if (!File.Exists(keyFilePath))
                return;

            string signature = ModuleIO.ModuleFileContent(keyFilePath);
            if (String.IsNullOrEmpty(signature))
                return;

            string stringsFilePath = Path.Combine(UpdaterApplication.Instance.Root, ModuleConstants.ModuleStringsFile);
            // The whole old content is held in memory, so the file can be recreated from that copy
            // below.
            string oldContent = ModuleIO.ModuleFileContent(stringsFilePath);

            if (String.IsNullOrEmpty(oldContent))
                return;

            FileStream stringsFileStream = ModuleIO.CreateModuleFile(stringsFilePath);
            if (stringsFileStream == null)
                return;

            StreamWriter stringsWriter = new StreamWriter(stringsFileStream, Encoding.GetEncoding(1254));
            StringReader oldStrings = new StringReader(oldContent);
            String line = null;
            while ((line = oldStrings.ReadLine()) != null)
            {
                // Every line is copied through, and only lines starting with "str_server_signature
                // " (including the space) are replaced. For example, "str_server_signature abc"
                // becomes that prefix plus the key file's content. No line is added if none
                // matches.
                if (Regex.IsMatch(line, "^str_server_signature "))
                    line = "str_server_signature " + signature;
                stringsWriter.WriteLine(line);
            }
            oldStrings.Close();
            stringsWriter.Flush();
            stringsWriter.Close();
        }
    }
}
