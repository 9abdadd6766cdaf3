/*
 * Holds the two lists produced by BuildEventByIdSorter.Sort: events ordered after their parents,
 * and events that could not be linked.
 */
using System.Collections.Generic;
using Microsoft.Build.Framework;

namespace JetBrains.Platform.MsBuild.Util
{
  public class SortedBuildEventResult
  {
    public IList<ProjectStartedEventArgs> SortedEvents { get; private set; }
    public IList<ProjectStartedEventArgs> LeftEvents { get; private set; }

    public SortedBuildEventResult(IList<ProjectStartedEventArgs> sortedEvents, IList<ProjectStartedEventArgs> leftEvents)
    {
      SortedEvents = sortedEvents;
      LeftEvents = leftEvents;
    }
  }
}
