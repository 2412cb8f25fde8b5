// Stand-in for the game's loader, WSELoader.exe, which is part of the host game and is not rebuilt.
// Started as "WSELoader.exe -p <game executable> -m <module>", it checks that the game executable
// exists and that the module has a folder in the game's Modules, then records the launch (its folder and
// arguments) as a line in WSELoader.log beside itself; otherwise it says what is missing and exits with 1.
using System;
using System.IO;

static class WSELoader
{
    static int Main(string[] argv)
    {
        int gameIndex = Array.IndexOf(argv, "-p") + 1;
        int moduleIndex = Array.IndexOf(argv, "-m") + 1;
        if (gameIndex == 0 || gameIndex >= argv.Length || moduleIndex == 0 || moduleIndex >= argv.Length)
        {
            Console.Error.WriteLine("Usage: WSELoader.exe -p <game executable> -m <module>");
            return 1;
        }
        string game = argv[gameIndex];
        string module = Path.Combine(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(game)), "Modules"), argv[moduleIndex]);
        string missing = !File.Exists(game) ? game : !Directory.Exists(module) ? module : null;
        if (missing != null)
        {
            Console.Error.WriteLine("Not found: {0}", missing);
            return 1;
        }
        string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WSELoader.log");
        File.AppendAllText(record, string.Format("{0}: -p \"{1}\" -m \"{2}\"{3}", Environment.CurrentDirectory, game, argv[moduleIndex], Environment.NewLine));
        return 0;
    }
}
