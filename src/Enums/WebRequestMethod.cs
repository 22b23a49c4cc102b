namespace Common.Enums
{
    /// <summary>
    /// Predefined HTTP/HTTPS methods
    /// </summary>
    public enum WebRequestMethod
    {
        /// <summary>
        /// Undefined is 0, so an unassigned method is never mistaken for GET.
        /// </summary>
        Undefined = 0,
        GET,
        POST,
        PUT,
        DELETE
    }
}
