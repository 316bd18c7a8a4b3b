namespace FensaNor.API
{
using System.Collections.Generic;

using FensaNor.API.Args;
using FensaNor.Data;

/// <summary>
/// Application feedback framework
/// </summary>
public class FeedbackFramework
{
    #region VARIABLES

    private Core.FeedbackService sender;

    #endregion

    #region CONSTRUCTOR

    /// <summary>
    /// Initializes a new instance of the <see cref="FeedbackFramework"/> class.
    /// </summary>
    public FeedbackFramework()
    {
        // Constructed once per framework; SendReport and CancelSendingFeedback both go through
        // this instance, so the cancel call reaches the send in progress.
        this.sender = new Core.FeedbackService();
        // The service's event is re-raised with this framework as sender, so subscribers never see
        // the inner service object.
        sender.SendCompleted += (o, ev) => this.RaiseSendReportCompleted(ev);
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// On report send completed event handler.
    /// </summary>
    public event System.EventHandler<SendFeedbackCompletedEventArgs> SendReportCompleted;

    #endregion

    #region EVENT RAISERS

    /// <summary>
    /// Event raiser: SendReportCompleted.
    /// </summary>
    /// <param name="e">The Event Arguments</param>
    protected virtual void RaiseSendReportCompleted(SendFeedbackCompletedEventArgs e)
    {
        // Copying the delegate first means a handler removed on another thread between the null
        // check and the call cannot cause a null invocation.
        var handler = this.SendReportCompleted;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    #endregion

    #region FUNCTIONS

    /// <summary>
    /// Sends user feedback
    /// </summary>
    /// <param name="userName">The user name of the sender</param>
    /// <param name="userEmail">The user email of the sender</param>
    /// <param name="description">The content of the message</param>
    /// <param name="reportType">The report type</param>
    /// <param name="appRating">The app rating</param>
    /// <param name="files">The attached files</param>
    /// <param name="sendAnonymousInfo">To send system info</param>
    public void SendReport(
        string userName,
        string userEmail,
        string description,
        int reportType,
        int appRating = 0,
        List<string> files = null,
        bool sendAnonymousInfo = true)
    {
        // Completion is reported only through SendReportCompleted, which is wired to this same
        // sender in the constructor.
        this.sender.SendFeedback(
            userName,
            userEmail,
            description,
            reportType,
            appRating,
            files,
            sendAnonymousInfo);
    }

    /// <summary>
    /// Loads system info
    /// </summary>
    /// <returns>The system info string</returns>
    public string LoadSystemInfo()
    {
        // A separate service instance is used here and in the other load and save methods, so
        // these calls do not touch the sender that handles sending and cancelling.
        var userDataCore = new Core.FeedbackService();
        return userDataCore.GetSystemInfo();
    }

    /// <summary>
    /// Loads saved user applications logs
    /// </summary>
    /// <returns>The logs string data</returns>
    public string LoadLogs()
    {
        var userDataCore = new Core.FeedbackService();
        return userDataCore.GetDisplayAdapterName();
    }

    /// <summary>
    /// Loads saved user application preferences
    /// </summary>
    /// <returns>The preferences string data</returns>
    public string LoadPreferences()
    {
        var userDataCore = new Core.FeedbackService();
        return userDataCore.SerializeMemoryStats();
    }

    /// <summary>
    /// Saves the Form to a file
    /// </summary>
    /// <param name="feedbackFormData">The FormData to save</param>
    public void SaveForm(FeedbackFormData feedbackFormData)
    {
        var userDataCore = new Core.FeedbackService();
        userDataCore.SaveFormData(feedbackFormData);
    }

    /// <summary>
    /// Loads the Form from a file
    /// </summary>
    /// <returns>The FormData</returns>
    public FeedbackFormData LoadForm()
    {
        var userDataCore = new Core.FeedbackService();
        return userDataCore.LoadFormData();
    }

    /// <summary>
    /// Cancels sending the feedback
    /// </summary>
    public void CancelSendingFeedback()
    {
        // Only a send started through this framework's sender can be cancelled here.
        this.sender.CancelSendingFeedback();
    }

    #endregion
}
}
