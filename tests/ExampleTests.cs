/*
 * Feeds Program.Run scripted input and checks the captured console for one status line and the
 * errors for an unknown line and a malformed one.
 */
using System.IO;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void TheExampleBuildsTheLevelAndPlaysTypedLines()
    {
        var text = Game.Output(() => Program.Run(new StringReader("mouse 12 0\ndown d\nwait 2.2\nup d\nstatus\nfly away\nwait soon\n")));
        Assert.Contains("room 1 active=True complete=False camera=2 barrier=up key=hidden", text);
        Assert.Contains("error: unknown line: fly away", text);
        Assert.Contains("error: bad arguments: wait soon", text);
    }
}
