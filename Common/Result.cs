namespace Common
{
    /// <summary>
    /// The server's answer: Status is "success" or "error".
    /// </summary>
    public class Result<T>
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
