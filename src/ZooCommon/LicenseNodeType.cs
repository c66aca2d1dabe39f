/*
 * Two kinds of license node, held in ZooLicense.NodeType.
 */
namespace ZooCommon
{
  public enum LicenseNodeType
  {
    Standalone,
    CloudZoo,
  }
}
