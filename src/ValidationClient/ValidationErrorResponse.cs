namespace ValidationClient
{
  /// <summary>
  /// The error part of the validation server's answer.
  /// </summary>
  class ValidationErrorResponse
  {
    public int code { get; set; }
    public string description { get; set; }
    public string contact { get; set; }
    public string existing_device_name { get; set; }
  }
}
