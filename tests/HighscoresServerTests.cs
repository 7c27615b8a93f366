/*
 * Tests two Highscores2 helpers that need no running game: a fixed-capacity hash set and a signal
 * that wakes a waiting thread.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace Poopocalypse.Tests
{
    public class HashSetTests
    {
        [Fact]
        public void AddRefusesRepeatAndKeepsMembers()
        {
            var set = new Highscores2.HashSet<string>(4);
            // new string gives an object distinct from, but equal in value to, a literal. The set
            // accepts it as a new member, so membership goes by reference and not by string
            // equality.
            string a = "a", b = new string('b', 1);
            Assert.True(set.Add(a));
            Assert.False(set.Add(a));
            Assert.True(set.Add(b));
            Assert.True(set.Member(a));
            Assert.False(set.Member(new string('a', 1)));
        }

        [Fact]
        public void EnumerationYieldsEveryElementOnceAndClearEmpties()
        {
            var set = new Highscores2.HashSet<object>(2);
            // Nine objects in a set made with capacity 2 must each still be enumerated exactly
            // once.
            var items = Enumerable.Range(0, 9).Select(i => new object()).ToList();
            foreach (var o in items) set.Add(o);
            var seen = set.ToList();
            Assert.Equal(items.Count, seen.Count);
            Assert.All(items, o => Assert.Contains(o, seen));
            set.Clear();
            Assert.Empty(set);
            Assert.False(set.Member(items[0]));
        }

        [Fact]
        public void CapacityNotAPowerOfTwoIsRefused()
        {
            // Capacities of 6 and 0 are refused; neither is a power of two.
            Assert.Throws<System.ArgumentException>(() => new Highscores2.HashSet<object>(6));
            Assert.Throws<System.ArgumentException>(() => new Highscores2.HashSet<object>(0));
        }
    }

    public class ThreadSyncTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WaitingThreadIsReleasedBySetOrClose(bool close)
        {
            var sync = new Highscores2.ThreadSync();
            bool released = false;
            var t = new Thread(() => { sync.WaitOne(); released = true; });
            t.Start();
            // The pause gives the thread time to block in WaitOne before checking that it has not
            // run on.
            Thread.Sleep(50);
            Assert.False(released);
            if (close) sync.Close(); else sync.Set();
            // Join is bounded, so a signal that never wakes the thread fails the test instead of
            // hanging it.
            Assert.True(t.Join(5000));
            Assert.True(released);
        }
    }
}
