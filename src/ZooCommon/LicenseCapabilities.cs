using System;

namespace ZooCommon
{
  /// <summary>
  /// The capabilities a Zoo license keeps, copied flag by flag from the plug-in's capabilities.
  /// </summary>
  [Flags]
  public enum LicenseCapabilities
  {
    NoCapabilities = 0,
    CanBePurchased = 1,
    CanBeSpecified = 2,
    CanBeEvaluated = 4,
    EvaluationIsExpired = 8,
    SupportsStandalone = 16,
    SupportsZooPerUser = 32,
    SupportsZooPerCore = 64,
  }
}
