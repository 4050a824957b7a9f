/*
 * Pillar part that also holds a gray-scale material, which the left-pillar controller puts on the
 * back button when asked.
 */
using UnityEngine;

namespace Belretec.Home
{
  public class LeftPillar : SimpleParts
  {
    [SerializeField]
    private Material grayScaleMaterial;
    public Material GrayScaleMaterial
    {
      get { return grayScaleMaterial; }
    }
  }
}
