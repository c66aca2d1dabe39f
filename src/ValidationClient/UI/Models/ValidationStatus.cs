namespace ValidationClient.UI.Models
{
  /// <summary>
  /// The outcome of a validation, returned as the process exit code: success, an answer that could
  /// not be used, or the error code the validation server sent.
  /// </summary>
  public enum ValidationStatus
  {
    Success = 0,
    InvalidResponse = 1,
    PRCERR_SRL_NEED_RHINO_BETA_KEY = 913,
    PRCERR_SRL_UPGDDLG_CDKEY_NOT_VALID = 914,
    PRCERR_SRL_E_EMAIL_REQUIRED = 916,
    PRCERR_SRL_UPGDDLG_EMAIL_NOT_VALID = 917,
    PRCERR_SRL_DUP_KEY = 920,
    PRCERR_SRL_NEED_VALID_ADDRESS = 922,
    PRCERR_SRL_OLDMIG_KEY_NOT_VALID = 925,
    PRCERR_SRL_UPGDDLG_EMAIL_HAS_MULTIPLE_ACCOUNTS = 928,
    PRCERR_SRL_E_EMAIL_PROHIBITED = 929,
    PRCERR_SRL_SEATTYPE_ZOO_PER_CORE = 932,
    PRCERR_SRL_CHECKOUT_TOKEN_IN_USE = 933,
    PRCERR_SRL_LICENSE_IN_USE_BY_CLASSIC_ZOO_NODE = 934,
  }
}
