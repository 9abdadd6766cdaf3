/*
 * Attributes MSBuild project instance IDs to the real project files they were built for.
 * Project-started events are fed in one at a time. An event for a real project file records its
 * own ID, and an event for any other file takes the real project of its parent instance, which
 * must already be recorded. GetProject then looks an ID up, and Dump prints both maps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Build.Framework;
using ILogger = JetBrains.Util.ILogger;

namespace JetBrains.Platform.MsBuild.Util
{
  public class ProjectInstanceIdStorage
  {
    private readonly JetHashSet<FileSystemPath> myRealProjectsFileNames;
    /// <summary>
    /// Each real project file maps to every instance ID attributed to it, its own and its
    /// descendants', in arrival order; myIdsToRealProjects is the reverse lookup.
    /// </summary>
    private readonly IDictionary<FileSystemPath, List<int>> myRealProjectFilesToRelativeIds;
    private readonly IDictionary<int, FileSystemPath> myIdsToRealProjects;
    private readonly ILogger myLogger;

    public ProjectInstanceIdStorage(IEnumerable<FileSystemPath> realProjectsFilePaths)
    {
      myRealProjectsFileNames = new JetHashSet<FileSystemPath>(realProjectsFilePaths.Where(path => !path.IsEmpty));
      myRealProjectFilesToRelativeIds = new Dictionary<FileSystemPath, List<int>>();
      myIdsToRealProjects = new Dictionary<int, FileSystemPath>();
      myLogger = Logger.GetLogger(GetType());
    }

    public void AddBuildEvent([NotNull] BuildEventArgs args)
    {
      var projectStartedEvent = args as ProjectStartedEventArgs;
      if (projectStartedEvent == null)
        return;
      var context = projectStartedEvent.BuildEventContext;
      var parentContext = projectStartedEvent.GetParentContext();
      var projectFile = FileSystemPath.TryParse(projectStartedEvent.ProjectFile);

      // The first event for a real file creates its ID list, and later events for that file append
      // to it; IDs are not deduplicated.
      if (myRealProjectsFileNames.Contains(projectFile) && (!myRealProjectFilesToRelativeIds.ContainsKey(projectFile)))
      {
        var idList = new List<int> { context.ProjectInstanceId };
        myRealProjectFilesToRelativeIds[projectFile] = idList;

        myIdsToRealProjects[context.ProjectInstanceId] = projectFile;
      }
      else if (myRealProjectsFileNames.Contains(projectFile))
      {
        myRealProjectFilesToRelativeIds[projectFile].Add(context.ProjectInstanceId);
        myIdsToRealProjects[context.ProjectInstanceId] = projectFile;
      }

      if (myRealProjectsFileNames.Contains(projectFile))
        return;

      // A non-real project with no readable parent context is skipped without a warning.
      if (parentContext == null)
        return;

      // Example: real A starts with ID 1. Then B, with ID 5 and parent 1, joins A's list, and C,
      // with ID 7 and parent 5, is found there too, so GetProject(7) returns A. If C arrived
      // before B, it would only be warned about and stay unmapped.
      var found = false;
      foreach (var pair in myRealProjectFilesToRelativeIds)
      {
        foreach (var existInstanceId in pair.Value)
        {
          if (existInstanceId == parentContext.ProjectInstanceId)
          {
            pair.Value.Add(context.ProjectInstanceId);
            myIdsToRealProjects[context.ProjectInstanceId] = pair.Key;
            found = true;
            break;
          }
        }
        if (found)
          break;
      }

      if (!found)
        myLogger.LogMessage(LoggingLevel.WARN, "Can't find known project for project file: {0}", projectFile);
    }

    public string Dump()
    {
      var builder = new StringBuilder();
      builder.AppendLine("start dump 1");
      foreach (var pair in myRealProjectFilesToRelativeIds)
      {
        var text = string.Format("{0}: {1}", pair.Key, string.Join(", ", pair.Value));
        builder.AppendLine(text);
      }
      builder.AppendLine("finish dump 1");
      builder.AppendLine("start dump 2");
      foreach (var pair in myIdsToRealProjects)
      {
        var text = string.Format("{0}: {1}", pair.Key, pair.Value);
        builder.AppendLine(text);
      }
      builder.AppendLine("finish dump 2");

      return builder.ToString();
    }

    [CanBeNull]
    public FileSystemPath GetProject(int projectInstanceId)
    {
      FileSystemPath path;
      myIdsToRealProjects.TryGetValue(projectInstanceId, out path);
      return path;
    }
  }
}
