/*
 * Keeps each object at most once, matched by reference, in buckets of chained links. Add and
 * Member mask the hash into a bucket index and walk that bucket's chain; enumeration visits
 * buckets in index order, each chain front to back.
 */
using System;
using System.Collections;
using System.Collections.Generic;


// set of objects compared by reference, with a
// power-of-two bucket array and chained links (server)

namespace Highscores2 {
public class HashSet <T> : IEnumerable <T> where T : class {

  class Link {
    internal int    hash;
    internal T      t;
    internal Link   next;
  }

  Link [] hashArray;

  public HashSet () : this (256) {}

  public HashSet (int cap) {
    // The mask then works as modulo: with 256, hash & 255 gives 0 to 255, even for a negative
    // hash.
    if (cap <= 0 || (cap & (cap - 1)) != 0)
      throw new ArgumentException ("Capacity must be a power of two");
    hashArray = new Link [cap];
  }

  public void Clear ()
    { hashArray = new Link [256]; }

  public bool Member (T t) {
    int hash = t.GetHashCode ();
    int index = hash & (hashArray.Length - 1);
    for (var l = hashArray [index]; l != null; l = l.next)
      if (l.hash == hash && l.t == t) return true;
    return false;
  }

  public bool Add (T t) {
    int hash = t.GetHashCode ();
    int index = hash & (hashArray.Length - 1);
    return MaybeInsert (ref hashArray [index], hash, t);
  }

  /// <summary>
  /// Recursing through ref slots writes the new link straight into the empty bucket or the last
  /// link's next field; a matching reference returns false instead.
  /// </summary>
  static bool MaybeInsert (ref Link l, int hc, T t) {
    if (l == null) {
      l = new Link ();
      l.hash = hc;
      l.t = t;
      return true;
    } else if (l.hash == hc && l.t == t)
      return false;
    else
      return MaybeInsert (ref l.next, hc, t);
  }

  public IEnumerator <T> GetEnumerator ()
    { return new ValueEnumerator (hashArray); }

  IEnumerator IEnumerable.GetEnumerator ()
    { return new ValueEnumerator (hashArray); }

  struct ValueEnumerator : IEnumerator <T> {

    Link [] ar;
    int n;
    Link l;

    internal ValueEnumerator (Link [] a) {
      ar = a;
      n = 0;
      l = null;
    }

    public T Current
      { get { return l.t; } }

    public void Dispose () {}

    object IEnumerator.Current
      { get { return l.t; } }

    public bool MoveNext () {
      // Moves along the current chain first, then scans forward to the next non-empty bucket.
      if (l != null) l = l.next;
      while (l == null && n < ar.Length) l = ar [n++];
      return l != null;
    }

    public void Reset ()
      { l = null; n = 0;}
  }

}

}
