using System;
using System.Text;

namespace ValdeDor
{
  /// <summary>
  /// The messages of this run, one a line. Performers add to it from their worker threads, so
  /// every member locks.
  /// </summary>
  internal class Log
  {
    #region Class Methods

    public void AddMessage (string message)
    {
      lock (m_text)
      {
        m_text.AppendLine(message);
      }
    }

    #endregion

    #region Class Fields

    private readonly StringBuilder m_text = new StringBuilder();

    #endregion

    #region Class Properties

    public int Length
    {
      get { lock (m_text) return m_text.Length; }
    }

    public string Text
    {
      get { lock (m_text) return m_text.ToString(); }
    }

    #endregion
  }
}
