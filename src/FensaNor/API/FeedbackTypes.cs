namespace FensaNor.API {
    /// <summary>
    /// Explicit values fix each member's integer; default(FeedbackTypes) is 0, matching no member.
    /// </summary>
    public enum FeedbackTypes {
        Feedback = 3,
        BugReport = 4,
        SupportRequest = 5,
    }
}
