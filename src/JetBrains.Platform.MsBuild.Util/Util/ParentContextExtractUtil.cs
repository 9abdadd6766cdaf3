/*
 * Reads an event's parent project context through a member that the loaded MSBuild assembly may
 * lack, returning null or -1 instead of failing.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Microsoft.Build.Framework;

namespace JetBrains.Platform.MsBuild.Util
{
  public static class ParentContextExtractUtil
  {
    /// <summary>
    /// Set after the first MissingMethodException; from then on every call returns null at once
    /// without trying again.
    /// </summary>
    private static bool ourMethodMissing;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [CanBeNull]
    public static BuildEventContext GetParentContext(this ProjectStartedEventArgs args)
    {
      if (ourMethodMissing)
        return null;
      try
      {
        return GetParentContextInternal(args);
      }
      catch (System.MissingMethodException)
      {
        ourMethodMissing = true;
        return null;
      }
    }

    /// <summary>
    /// Kept as a separate non-inlined method so that the missing member is resolved when this
    /// method is compiled, inside the caller's try block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static BuildEventContext GetParentContextInternal(ProjectStartedEventArgs args)
    {
      return args.ParentProjectBuildEventContext;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetParentProjectInstanceId(this ProjectStartedEventArgs args)
    {
      var context = GetParentContext(args);
      if (context == null)
        return -1;
      return context.ProjectInstanceId;
    }
  }
}
