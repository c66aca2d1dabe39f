using System.Collections.Generic;

namespace ValidationClient.Web
{
  /// <summary>
  /// The validation server's JSON answer: either an error or a success.
  /// </summary>
  class ValidationResponse
  {
    public ValidationErrorResponse error { get; set; }
    public ValidationSuccessResponse success { get; set; }
  }

  class ValidationSuccessResponse
  {
    public string validation_code { get; set; }
    public List<string> cluster_serial_numbers { get; set; }
  }
}
