namespace IAStorCommon
{
    /// <summary>
    /// The result of a storage action. StorageActions unboxes the middleware's IsdiError as this
    /// type, so both keep the same underlying type and numbers.
    /// </summary>
    public enum SdiError
    {
        None = 0,
        InvalidHandle = 1,
    }
}
