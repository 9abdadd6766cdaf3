// Stand-in for JetBrains.Util's JetHashSet: a hash set that can add a sequence.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public class JetHashSet<T> : HashSet<T>
  {
    public JetHashSet()
    {
    }

    public JetHashSet(IEnumerable<T> items) : base(items)
    {
    }

    public void AddRange(IEnumerable<T> items)
    {
      UnionWith(items);
    }
  }
}
