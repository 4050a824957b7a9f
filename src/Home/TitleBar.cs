/*
 * Title bar part that only uses the show and hide behaviour of SimpleParts.
 */
using Belretec.Common;

namespace Belretec.Home
{
  public class TitleBar : SimpleParts
  {
  }
}
