/*
 * Modal panel part that only uses the show and hide behaviour of SimpleParts.
 */
using UnityEngine;

namespace Belretec.Home.UI.Background
{
  public class ModalPanel : SimpleParts
  {
  }
}
