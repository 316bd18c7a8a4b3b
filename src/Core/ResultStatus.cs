/*
 * Mutable value type that pairs a success flag with a message. Neither value is validated.
 */
namespace Core
{
  internal struct ResultStatus
  {
    private bool isSuccess;
    private string message;

    public bool IsSuccess
    {
      get => this.isSuccess;
      set => this.isSuccess = value;
    }

    public string Message
    {
      get => this.message;
      set => this.message = value;
    }
  }
}
