namespace IAStorCommon
{
    /// <summary>
    /// Strip sizes; the number of each is its size in kB, as the middleware counts them.
    /// </summary>
    public enum StripSize
    {
        Strip_2kB = 2,
        Strip_4kB = 4,
        Strip_8kB = 8,
        Strip_16kB = 16,
        Strip_32kB = 32,
        Strip_64kB = 64,
        Strip_128kB = 128,
        Strip_256kB = 256,
        Strip_512kB = 512,
        Strip_1MB = 1024,
        Strip_2MB = 2048,
        Strip_4MB = 4096,
        Strip_8MB = 8192,
        Strip_16MB = 16384,
        Strip_32MB = 32768,
        Strip_64MB = 65536,
    }
}
