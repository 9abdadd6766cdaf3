/*
 * Orders project-started events so that each one appears after the project that started it. Events
 * for the given real project files come first, in input order. Other events are then appended,
 * pass by pass, once their parent project instance ID belongs to an event already ordered.
 * Whatever cannot be linked is logged as one error with the full input and returned separately.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Util;
using Microsoft.Build.Framework;
using ILogger = JetBrains.Util.ILogger;

namespace JetBrains.Platform.MsBuild.Util
{
  public class BuildEventByIdSorter
  {
    [NotNull]
    public static SortedBuildEventResult Sort([NotNull] IList<FileSystemPath> realProjectsFilePaths, [NotNull] IList<ProjectStartedEventArgs> inputEvents, [NotNull] ILogger logger)
    {
      var sortedEvents = new List<ProjectStartedEventArgs>();
      var projectFilesHashSet = new JetHashSet<FileSystemPath>();
      var nonEmptyPaths = realProjectsFilePaths.Where(path => !path.IsEmpty);
      projectFilesHashSet.AddRange(nonEmptyPaths);

      var leftEvents = new List<ProjectStartedEventArgs>();
      foreach (var startedEventArgs in inputEvents)
      {
        var projectFile = FileSystemPath.TryParse(startedEventArgs.ProjectFile);
        if (projectFilesHashSet.Contains(projectFile))
          sortedEvents.Add(startedEventArgs);
        else
          leftEvents.Add(startedEventArgs);
      }

      // Each pass rebuilds the set of known IDs, then checks the leftovers against that fixed set,
      // so an event found in one pass lets its children join only in the next pass. The loop stops
      // after a pass that adds nothing. Example: real A has ID 1, and the leftovers are C (ID 3,
      // parent 2) then B (ID 2, parent 1). Pass one adds B, pass two adds C, pass three adds
      // nothing, giving A, B, C.
      var somethingWasAdded = true;
      while (somethingWasAdded)
      {
        somethingWasAdded = false;

        var knownProjectIds = new JetHashSet<int>();
        foreach (var sortedEventArgs in sortedEvents)
        {
          knownProjectIds.Add(sortedEventArgs.BuildEventContext.ProjectInstanceId);
        }

        var newLeftEvents = new List<ProjectStartedEventArgs>();
        foreach (var leftEvent in leftEvents)
        {
          // A leftover whose own instance ID is already known is kept in neither list, so repeat
          // events for an ordered instance neither appear twice nor count as leftovers.
          if (!knownProjectIds.Contains(leftEvent.BuildEventContext.ProjectInstanceId))
          {
            // known project.
            if (knownProjectIds.Contains(leftEvent.GetParentProjectInstanceId()))
            {
              sortedEvents.Add(leftEvent);
              somethingWasAdded = true;
            }
            else
            {
              // not found project.
              newLeftEvents.Add(leftEvent);
            }
          }
        }

        leftEvents = newLeftEvents;
      }

      if (leftEvents.Any())
      {
        var builder = new StringBuilder();
        builder.AppendLine("BuildEventByIdSorter. start");

        builder.AppendLine("BuildEventByIdSorter. realProjectsFilePaths start");
        foreach (var realProjectFilePath in realProjectsFilePaths)
        {
          builder.AppendLine("BuildEventByIdSorter. " + realProjectFilePath);
        }
        builder.AppendLine("BuildEventByIdSorter. realProjectsFilePaths stop");

        builder.AppendLine("BuildEventByIdSorter. inputEvents start");
        foreach (var startedEventArgs in inputEvents)
        {
          builder.AppendLine("BuildEventByIdSorter. " + BuildEventArgsToStringConverter.GetPresentableString(startedEventArgs));
        }
        builder.AppendLine("BuildEventByIdSorter. inputEvents stop");

        builder.AppendLine("BuildEventByIdSorter. sortedEvents start");
        foreach (var startedEventArgs in sortedEvents)
        {
          builder.AppendLine("BuildEventByIdSorter. " + BuildEventArgsToStringConverter.GetPresentableString(startedEventArgs));
        }
        builder.AppendLine("BuildEventByIdSorter. sortedEvents stop");

        builder.AppendLine("BuildEventByIdSorter. leftEvents start");
        foreach (var startedEventArgs in leftEvents)
        {
          builder.AppendLine("BuildEventByIdSorter. " + BuildEventArgsToStringConverter.GetPresentableString(startedEventArgs));
        }
        builder.AppendLine("BuildEventByIdSorter. leftEvents stop");

        builder.AppendLine("BuildEventByIdSorter. stop");

        logger.Error(builder.ToString());
      }

      // Both lists are returned even when leftovers exist; the error log is the only other sign of
      // a partial ordering.
      return new SortedBuildEventResult(sortedEvents, leftEvents);
    }
  }
}
