/*
 * Reference-counted stopwatch: nested Start/Stop pairs keep it running until the outermost Stop,
 * and Reset zeroes both the count and the stopwatch.
 */
using System.Diagnostics;

class ProfTimer
{
	public Stopwatch watch;
	public int refCount;

	public ProfTimer()
	{
		watch = new Stopwatch();
		refCount = 0;
	}

	public void Start()
	{
		if(refCount++ == 0)
			watch.Start();
	}

	public void Stop()
	{
		if(--refCount == 0)
			watch.Stop();
	}

	public void Reset()
	{
		refCount = 0;
		watch.Reset();
	}
}
