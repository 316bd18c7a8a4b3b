/*
 * Mutable value type that holds trial flags and a period length. Each property reads or writes its
 * own backing field without checks, so the flags can be set in any combination, including several
 * or none, and the period can take any long value, negative included.
 */
namespace Core
{
  internal struct LicenseTerms
  {
    private bool trialDay;
    private bool trialWeek;
    private bool trialTwoWeeks;
    private bool trialMonth;
    private bool custom;
    private long trialPeriod;

    public bool DMTrialDay
    {
      get => this.trialDay;
      set => this.trialDay = value;
    }

    public bool DMTrialWeek
    {
      get => this.trialWeek;
      set => this.trialWeek = value;
    }

    public bool DMTrialTwoWeeks
    {
      get => this.trialTwoWeeks;
      set => this.trialTwoWeeks = value;
    }

    public bool DMTrialMonth
    {
      get => this.trialMonth;
      set => this.trialMonth = value;
    }

    public bool DMCustom
    {
      get => this.custom;
      set => this.custom = value;
    }

    public long DMTrialPeriond
    {
      get => this.trialPeriod;
      set => this.trialPeriod = value;
    }
  }
}
