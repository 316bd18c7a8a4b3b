namespace FensaNor.Data
{
/// <summary>
/// The fields of a feedback upload, serialized to JSON before they are compressed and sent.
/// </summary>
internal class FormFieldSet
{
    public string MachineName { get; set; }

    public string ProductName { get; set; }

    public string ProductVersion { get; set; }

    public string AdditionalData { get; set; }

    public string Email { get; set; }

    public string Message { get; set; }

    public string Type { get; set; }

    public string Data { get; set; }

    public string BugLevel { get; set; }

    public string LoggedInUser { get; set; }

    public string SystemInfo { get; set; }

    public string FormData { get; set; }

    public string Timestamp { get; set; }
}
}
