// Stand-in for JetBrains.Util's FileSystemPath: a file path compared by its text.
using System.IO;
using JetBrains.Annotations;

namespace JetBrains.Util
{
  public sealed class FileSystemPath
  {
    private static readonly FileSystemPath ourEmpty = new FileSystemPath("");

    private readonly string myPath;

    private FileSystemPath(string path)
    {
      myPath = path;
    }

    public bool IsEmpty
    {
      get { return myPath.Length == 0; }
    }

    [NotNull]
    public static FileSystemPath TryParse([CanBeNull] string path)
    {
      if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return ourEmpty;
      return new FileSystemPath(path);
    }

    public override bool Equals(object obj)
    {
      var other = obj as FileSystemPath;
      return other != null && other.myPath == myPath;
    }

    public override int GetHashCode()
    {
      return myPath.GetHashCode();
    }

    public override string ToString()
    {
      return myPath;
    }
  }
}
