using System.Threading;

// mono doesn't implement desktop Net WaitHandle

namespace Highscores2 {
public class ThreadSync {
  bool wakeUp;
  public void Set ()
    { wakeUp = true; }
  public void Close ()
    { wakeUp = true; }
  /// <summary>
  /// Polls the flag, yielding each pass; clearing it consumes one Set.
  /// </summary>
  public void WaitOne () {
    while (!wakeUp) Thread.Sleep (000);
    wakeUp = false;
  }
}

}
