// Stand-in for SRDebugger's entry point: no debug panel; Init is recorded.
public static class SRDebug
{
    /// <summary>How many times Init was called.</summary>
    public static int initCount;
    public static void Init() => initCount++;
}
