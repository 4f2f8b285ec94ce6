namespace Branelor.DigitalEventTool
{
    /// <summary>
    /// How the configured bits of one event definition are combined: OR fires on an edge of any
    /// bit, AND fires once when all bits reach their level.
    /// </summary>
    public enum enCombineMode
    {
        AND,
        OR
    }

    /// <summary>
    /// State of one bit in an event definition. Set and Unset are levels: high and low like
    /// RisingEdge and FallingEdge in AND mode.
    /// </summary>
    public enum enBitState
    {
        Ignore,
        RisingEdge,
        FallingEdge,
        Set,
        Unset
    }
}
