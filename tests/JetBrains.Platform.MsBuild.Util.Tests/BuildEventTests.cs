/*
 * Unit tests for the event helpers: the converter that renders events as text, the parent-id
 * extensions, the sorter that splits started events into those reached from real project files and
 * the rest, and the storage that maps instance ids to real project files. Started builds each
 * event with one number serving as project id, instance id and context id, plus a parent context
 * that a negative parent id leaves out. RecordingLogger keeps only errors, so the tests can check
 * what the sorter reports.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using Microsoft.Build.Framework;
using Xunit;
using ILogger = JetBrains.Util.ILogger;

namespace JetBrains.Platform.MsBuild.Util.Tests
{
  public class BuildEventTests
  {
    private const string RealFile = "/src/Real.csproj";

    private static ProjectStartedEventArgs Started(int id, int parentId, string projectFile)
    {
      // The five-argument context takes node 0 and puts the id in both the instance and context
      // slots, so ProjectId, instance id and context id all equal id.
      var parentContext = parentId < 0 ? null : new BuildEventContext(0, parentId, parentId, 0, 0);
      return new ProjectStartedEventArgs(id, "started", null, projectFile, "Build", null, null, parentContext)
      {
        BuildEventContext = new BuildEventContext(0, id, id, 0, 0)
      };
    }

    /// <summary>
    /// Keeps each error message so a test can count them. Other log calls are dropped.
    /// </summary>
    private class RecordingLogger : ILogger
    {
      public readonly List<string> Errors = new List<string>();

      public void Error(string message)
      {
        Errors.Add(message);
      }

      public void LogMessage(LoggingLevel level, string format, params object[] args)
      {
      }
    }

    [Fact]
    public void PresentableStringOfProjectStartedCarriesFileAndContextIds()
    {
      var line = BuildEventArgsToStringConverter.GetPresentableString(Started(7, 3, RealFile));
      Assert.Contains("ProjectFile=" + RealFile + "; ContextId=7; ParentContextId=3", line);
    }

    [Fact]
    public void PresentableStringTakesTheBranchOfEachEventKind()
    {
      var events = new Dictionary<BuildEventArgs, string>
      {
        { new BuildFinishedEventArgs("done", null, true), "Succeded=True; Message=done" },
        { new BuildStartedEventArgs("begin", null), "SenderName=MSBuild; Message=begin" },
        { new BuildErrorEventArgs("sub", "CS1", "a.cs", 1, 2, 3, 4, "bad", null, "MSBuild"), "File=a.cs; Subcategory=sub; LineNumber=1; EndLineNumber=3; ColumnNumber=2; EndColumnNumber=4; Code=CS1" },
        { new ProjectFinishedEventArgs("end", null, RealFile, false), "Succeded=False; Message=end; ProjectFile=" + RealFile },
        { new BuildWarningEventArgs("sub", "CS2", "b.cs", 5, 6, 7, 8, "odd", null, "MSBuild"), "File=b.cs; Subcategory=sub; LineNumber=5; EndLineNumber=7; ColumnNumber=6; EndColumnNumber=8; Code=CS2" },
        { new BuildMessageEventArgs("note", null, "MSBuild", MessageImportance.High), "Message=note; Importance=High" },
        { new TargetStartedEventArgs("t", null, "Compile", RealFile, "t.targets", "Build", default), "TargetName=Compile; ParentTarget=Build" },
        { new TargetFinishedEventArgs("t", null, "Compile", RealFile, "t.targets", true), "TargetName=Compile; Succeeded=True; ProjectFile=" + RealFile },
        { new TaskStartedEventArgs("t", null, RealFile, "t.targets", "Csc"), "TaskName=Csc; ProjectFile=" + RealFile },
        { new TaskFinishedEventArgs("t", null, RealFile, "t.targets", "Csc", false), "TaskName=Csc; Succeeded=False; ProjectFile=" + RealFile }
      };
      foreach (var pair in events)
      {
        var line = BuildEventArgsToStringConverter.GetPresentableString(pair.Key);
        // Every presentable string opens with "Type=" and the event's runtime type, followed by
        // the fields for that kind.
        Assert.StartsWith("Type=" + pair.Key.GetType() + ";", line);
        Assert.Contains(pair.Value, line);
      }
      // A null event gets a fixed marker, and a kind with no branch of its own gets only its full
      // type name.
      Assert.Equal("NULL EVENT", BuildEventArgsToStringConverter.GetPresentableString(null));
      Assert.Equal(typeof(ProjectEvaluationStartedEventArgs).FullName,
        BuildEventArgsToStringConverter.GetPresentableString(new ProjectEvaluationStartedEventArgs("eval")));
    }

    [Fact]
    public void ParentProjectInstanceIdIsTheParentsOrMinusOne()
    {
      Assert.Equal(3, Started(7, 3, RealFile).GetParentProjectInstanceId());
      Assert.Equal(-1, Started(7, -1, RealFile).GetParentProjectInstanceId());
      Assert.Null(Started(7, -1, RealFile).GetParentContext());
    }

    [Fact]
    public void SortKeepsRealProjectsAndTheirDescendants()
    {
      var real = Started(1, -1, RealFile);
      var child = Started(2, 1, "/src/Child.csproj");
      var grandchild = Started(3, 2, "/src/Grandchild.csproj");
      var logger = new RecordingLogger();

      // The events arrive grandchild first, so the sorter has to link children to parents that
      // appear later in the input.
      var result = BuildEventByIdSorter.Sort(new[] { FileSystemPath.TryParse(RealFile) }, new[] { grandchild, child, real }, logger);

      // Both sides are ordered by ProjectId, so this checks membership and not the order the
      // sorter returns.
      Assert.Equal(new[] { real, grandchild, child }.OrderBy(e => e.ProjectId), result.SortedEvents.OrderBy(e => e.ProjectId));
      Assert.Empty(result.LeftEvents);
      Assert.Empty(logger.Errors);
    }

    [Fact]
    public void SortLeavesEventsWithoutKnownAncestorAndLogsDump()
    {
      var real = Started(1, -1, RealFile);
      var orphan = Started(5, 4, "/src/Orphan.csproj");
      var noFile = Started(6, -1, null);
      var logger = new RecordingLogger();
      // Id 5 names parent 4, which never started, and id 6 has no file and no parent. The empty
      // path in the list does not make id 6 real.
      var realPaths = new[] { FileSystemPath.TryParse(""), FileSystemPath.TryParse(RealFile) };

      var result = BuildEventByIdSorter.Sort(realPaths, new[] { real, orphan, noFile }, logger);

      Assert.Equal(new[] { real }, result.SortedEvents);
      // Left events keep their input order, and both of them end up in a single logged error.
      Assert.Equal(new[] { orphan, noFile }, result.LeftEvents);
      var dump = Assert.Single(logger.Errors);
      Assert.Contains("leftEvents start" + System.Environment.NewLine + "BuildEventByIdSorter. " +
        BuildEventArgsToStringConverter.GetPresentableString(orphan), dump);
    }

    [Fact]
    public void StorageMapsDescendantsToTheirRealProject()
    {
      var storage = new ProjectInstanceIdStorage(new[] { FileSystemPath.TryParse(RealFile), FileSystemPath.TryParse("") });
      storage.AddBuildEvent(Started(1, -1, RealFile));
      storage.AddBuildEvent(Started(2, 1, "/src/Child.csproj"));
      storage.AddBuildEvent(Started(3, 2, "/src/Grandchild.csproj"));
      // A second start of the real file, as id 4, maps to that file too, so one project can own
      // several instance trees.
      storage.AddBuildEvent(Started(4, -1, RealFile));
      storage.AddBuildEvent(Started(5, 4, "/src/Child.csproj"));
      storage.AddBuildEvent(Started(7, 6, "/src/Orphan.csproj"));
      storage.AddBuildEvent(Started(8, -1, null));
      var dump = storage.Dump();
      // This is added after the dump is taken, and the final Equal shows that a non-started event
      // leaves the dump unchanged.
      storage.AddBuildEvent(new BuildMessageEventArgs("note", null, "MSBuild", MessageImportance.High));

      foreach (var id in new[] { 1, 2, 3, 4, 5 })
        Assert.Equal(FileSystemPath.TryParse(RealFile), storage.GetProject(id));
      // The parent of 7 (id 6) never started and 8 has no file, so neither reaches a real project
      // and both map to null.
      Assert.Null(storage.GetProject(7));
      Assert.Null(storage.GetProject(8));
      // The dump reads both ways: the real file followed by its ids, and an id followed by its
      // file.
      Assert.Contains(RealFile + ": 1, 2, 3, 4, 5", dump);
      Assert.Contains("3: " + RealFile, dump);
      Assert.Equal(dump, storage.Dump());
    }
  }
}
