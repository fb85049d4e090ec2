/*
 * Serializable breakdown of CollectResponseData into success, fail, expired and limit_fail lists.
 * CollectCoinsResponse.data holds this type.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
  [Serializable]
  public struct SuccessFailExpireData
  {
    public List<CollectResponseData> success;
    public List<CollectResponseData> fail;
    public List<CollectResponseData> expired;
    public List<CollectResponseData> limit_fail;
  }
}
