// Stand-in for JetBrains.Util's logging: a logger that writes each message, with its level and source, to standard error.
using System;

namespace JetBrains.Util
{
  public enum LoggingLevel
  {
    ERROR,
    WARN
  }

  public interface ILogger
  {
    void Error(string message);
    void LogMessage(LoggingLevel level, string format, params object[] args);
  }
}

namespace JetBrains.Util.Logging
{
  public static class Logger
  {
    public static ILogger GetLogger(Type type)
    {
      return new StandardErrorLogger(type.FullName);
    }

    private class StandardErrorLogger : ILogger
    {
      private readonly string myName;

      public StandardErrorLogger(string name)
      {
        myName = name;
      }

      public void Error(string message)
      {
        LogMessage(LoggingLevel.ERROR, "{0}", message);
      }

      public void LogMessage(LoggingLevel level, string format, params object[] args)
      {
        // This stub prints every message to standard error, with no level filtering, unlike the
        // library's configurable logging.
        Console.Error.WriteLine("{0} {1}: {2}", level, myName, string.Format(format, args));
      }
    }
  }
}
