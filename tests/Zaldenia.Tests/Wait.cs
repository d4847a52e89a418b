namespace Zaldenia.Tests;

public static class Wait
{
    /// <summary>Polls until the value is there (work that the code starts without awaiting it).</summary>
    public static async Task<T> For<T>(Func<T> value, int seconds = 10) where T : class
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < until)
        {
            // A null result means "not yet", so conditions use null as the answer for not ready.
            if (value() is { } found)
                return found;
            // At 20 ms a poll, the default 10 seconds allows about 500 tries.
            await Task.Delay(20);
        }
        throw new TimeoutException("Nothing came in time");
    }
}
