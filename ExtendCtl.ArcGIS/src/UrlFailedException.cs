/*
 * Exception that TestUrl stores as the layer's InitializationFailure when WebSiteUrl is
 * unreachable.
 */
using System;

namespace ExtendCtl.ArcGIS
{
  public class UrlFailedException : Exception
  {
    public UrlFailedException(string message)
      :base(message)
    { }
  }
}
