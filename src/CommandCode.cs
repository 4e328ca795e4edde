namespace DeviceService
{
    /// <summary>
    /// Which kind of reading a reply answers: multi-point bits, multi-point buffers (words) or a
    /// mixed list of points.
    /// </summary>
    enum CommandCode
    {
        MultiPointStateReading,
        MultiPointBufferStateReading,
        MixedReading
    }
}
