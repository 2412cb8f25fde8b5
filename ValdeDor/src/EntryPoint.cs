/*
 * Starts the updater by passing the command-line arguments to the shared application instance.
 */
using System;

namespace ValdeDor
{
  static class EntryPoint
  {
    [STAThread]
    static void Main (string[] argv)
    {
      UpdaterApplication.Instance.Run(argv);
    }
  }
}
