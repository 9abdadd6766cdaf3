/*
 * Turns an MSBuild build event into a one-line "Key=value; ..." text for logs. The public entry
 * point tests the event against a fixed list of event types and passes it to the private overload
 * for the first type that matches. Each overload prints the type name, sender and message, plus
 * the fields that belong to that kind of event. Events of any other type yield just their full
 * type name, and a null event yields a fixed marker string.
 */
using System;
using Microsoft.Build.Framework;

namespace JetBrains.Platform.MsBuild.Util
{
  public static class BuildEventArgsToStringConverter
  {
    /// <summary>
    /// The type tests run in the listed order and the first match wins. An event whose class
    /// derives from one of these types, such as a subclass of BuildMessageEventArgs, is therefore
    /// printed with that ancestor's format. A null argument fails every is test and reaches the
    /// final return.
    /// </summary>
    public static string GetPresentableString(BuildEventArgs e)
    {
      if (e is BuildFinishedEventArgs)
        return GetPresentableString((BuildFinishedEventArgs) e);
      if (e is BuildStartedEventArgs)
        return GetPresentableString((BuildStartedEventArgs) e);
      if (e is BuildErrorEventArgs)
        return GetPresentableString((BuildErrorEventArgs) e);
      if (e is ProjectFinishedEventArgs)
        return GetPresentableString((ProjectFinishedEventArgs) e);
      if (e is ProjectStartedEventArgs)
        return GetPresentableString((ProjectStartedEventArgs) e);
      if (e is BuildWarningEventArgs)
        return GetPresentableString((BuildWarningEventArgs) e);
      if (e is BuildMessageEventArgs)
        return GetPresentableString((BuildMessageEventArgs) e);
      if (e is TargetStartedEventArgs)
        return GetPresentableString((TargetStartedEventArgs) e);
      if (e is TargetFinishedEventArgs)
        return GetPresentableString((TargetFinishedEventArgs) e);
      if (e is TaskStartedEventArgs)
        return GetPresentableString((TaskStartedEventArgs) e);
      if (e is TaskFinishedEventArgs)
        return GetPresentableString((TaskFinishedEventArgs) e);

      // Reached for event kinds with no overload here; only the full name of the type is printed,
      // with no message.
      if (e != null)
        return e.GetType().FullName;

      return "NULL EVENT";
    }

    private static string GetPresentableString(BuildFinishedEventArgs e)
    {
      // The Type field prints the runtime type through Type.ToString. A subclass therefore shows
      // its own name, while the other fields are those of the matched base type.
      return string.Format("Type={0}; SenderName={1}; Succeded={2}; Message={3}",
        e.GetType(), e.SenderName, e.Succeeded, e.Message);
    }

    private static string GetPresentableString(BuildStartedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}",
        e.GetType(), e.SenderName, e.Message);
    }

    private static string GetPresentableString(BuildErrorEventArgs e)
    {
      // Error and warning events carry the same source-location fields, so their two overloads
      // share one format; line and column values are printed as the raw integers the event holds.
      return string.Format(
        "Type={0}; SenderName={1}; Message={2}; ProjectFile={3}; File={4}; Subcategory={5}; LineNumber={6}; EndLineNumber={7}; ColumnNumber={8}; EndColumnNumber={9}; Code={10}",
        e.GetType(), e.SenderName, e.Message, e.ProjectFile, e.File,
        e.Subcategory, e.LineNumber, e.EndLineNumber, e.ColumnNumber, e.EndColumnNumber,
        e.Code);
    }

    private static string GetPresentableString(ProjectFinishedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Succeded={2}; Message={3}; ProjectFile={4}",
        e.GetType(), e.SenderName, e.Succeeded, e.Message, e.ProjectFile);
    }

    private static string GetPresentableString(ProjectStartedEventArgs e)
    {
      // The context id is the event's own project instance ID. The parent id comes from the
      // extension method and is -1 when the parent context cannot be read or is absent, which lets
      // a log reader link child projects to their parents.
      int contextId = e.BuildEventContext.ProjectInstanceId;
      int parentContextId = e.GetParentProjectInstanceId();

      return string.Format("Type={0}; SenderName={1}; Message={2}; ProjectFile={3}; ContextId={4}; ParentContextId={5}",
        e.GetType(), e.SenderName, e.Message, e.ProjectFile, contextId, parentContextId);
    }

    private static string GetPresentableString(BuildWarningEventArgs e)
    {
      return string.Format(
        "Type={0}; SenderName={1}; Message={2}; ProjectFile={3}; File={4}; Subcategory={5}; LineNumber={6}; EndLineNumber={7}; ColumnNumber={8}; EndColumnNumber={9}; Code={10}",
        e.GetType(), e.SenderName, e.Message, e.ProjectFile, e.File,
        e.Subcategory, e.LineNumber, e.EndLineNumber, e.ColumnNumber, e.EndColumnNumber,
        e.Code);
    }

    private static string GetPresentableString(BuildMessageEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}; Importance={3}",
        e.GetType(), e.SenderName, e.Message, e.Importance);
    }

    private static string GetPresentableString(TargetStartedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}; TargetName={3}; ParentTarget={4}",
        e.GetType(), e.SenderName, e.Message, e.TargetName, e.ParentTarget);
    }

    private static string GetPresentableString(TargetFinishedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}; TargetName={3}; Succeeded={4}; ProjectFile={5}",
        e.GetType(), e.SenderName, e.Message, e.TargetName, e.Succeeded, e.ProjectFile);
    }

    private static string GetPresentableString(TaskStartedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}; TaskName={3}; ProjectFile={4}",
        e.GetType(), e.SenderName, e.Message, e.TaskName, e.ProjectFile);
    }

    private static string GetPresentableString(TaskFinishedEventArgs e)
    {
      return string.Format("Type={0}; SenderName={1}; Message={2}; TaskName={3}; Succeeded={4}; ProjectFile={5}",
        e.GetType(), e.SenderName, e.Message, e.TaskName, e.Succeeded, e.ProjectFile);
    }
  }
}
