namespace FensaNor.Data
{
using System.Collections.Generic;

/// <summary>
/// The feedback form's inputs, as SaveForm keeps them and LoadForm gives them back.
/// </summary>
public class FeedbackFormData
{
    /// <summary>
    /// Set by SaveForm to the checksum of the saved form.
    /// </summary>
    public string Password { get; set; }

    public string SystemInformation { get; set; }

    public string Email { get; set; }

    public string UserName { get; set; }

    public string Description { get; set; }

    public int ReportType { get; set; }

    public int AppRating { get; set; }

    public List<string> Files { get; set; }

    public bool SendAnonymousInfo { get; set; }
}
}
