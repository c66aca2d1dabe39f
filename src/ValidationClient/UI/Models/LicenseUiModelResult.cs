namespace ValidationClient.UI.Models
{
  /// <summary>
  /// How the wizard ended: a validated standalone license, a switch to Cloud Zoo login, or neither.
  /// </summary>
  public enum LicenseUiModelResult
  {
    Undefined,
    Standalone,
    CloudZoo,
  }
}
