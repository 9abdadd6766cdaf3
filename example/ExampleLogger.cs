// An MSBuild logger that runs the library's jobs on a real build; its parameters are the real project files, separated by ';'.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Build.Framework;

namespace JetBrains.Platform.MsBuild.Util.Example
{
  /// <summary>
  /// MSBuild calls Initialize once before raising events and Shutdown once at the end, and Shutdown
  /// reads the fields that Initialize sets, so Initialize has to run first.
  /// </summary>
  public class ExampleLogger : Microsoft.Build.Framework.ILogger
  {
    /// <summary>
    /// Holds only project-started events, in the order they arrive, for Shutdown to pass to the
    /// sorter.
    /// </summary>
    private readonly List<ProjectStartedEventArgs> myStartedEvents = new List<ProjectStartedEventArgs>();
    private List<FileSystemPath> myRealProjects;
    private ProjectInstanceIdStorage myStorage;

    public LoggerVerbosity Verbosity { get; set; }
    public string Parameters { get; set; }

    public void Initialize(IEventSource eventSource)
    {
      // Each ';'-separated segment becomes one path. A missing Parameters string gives one
      // segment, parsed from an empty string.
      myRealProjects = (Parameters ?? "").Split(';').Select(FileSystemPath.TryParse).ToList();
      myStorage = new ProjectInstanceIdStorage(myRealProjects);
      eventSource.AnyEventRaised += (sender, e) =>
      {
        Console.WriteLine(BuildEventArgsToStringConverter.GetPresentableString(e));
        // Every event reaches the storage, whatever its kind. Only project starts are also kept
        // for sorting.
        myStorage.AddBuildEvent(e);
        var startedEvent = e as ProjectStartedEventArgs;
        if (startedEvent != null)
          myStartedEvents.Add(startedEvent);
      };
    }

    public void Shutdown()
    {
      // Events the sorter cannot tie to a real project come back in LeftEvents and are printed
      // with only their own file.
      var result = BuildEventByIdSorter.Sort(myRealProjects, myStartedEvents, Logger.GetLogger(GetType()));
      foreach (var e in result.SortedEvents)
      {
        var id = e.BuildEventContext.ProjectInstanceId;
        Console.WriteLine(string.Format("sorted: id={0}; parent={1}; {2} -> {3}", id, e.GetParentProjectInstanceId(), e.ProjectFile, myStorage.GetProject(id)));
      }
      foreach (var e in result.LeftEvents)
        Console.WriteLine(string.Format("left: id={0}; parent={1}; {2}", e.BuildEventContext.ProjectInstanceId, e.GetParentProjectInstanceId(), e.ProjectFile));
      Console.Write(myStorage.Dump());
    }
  }
}
