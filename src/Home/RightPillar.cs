/*
 * Right pillar part holding a gray-scale material assigned in the inspector.
 */
using UnityEngine;

namespace Belretec.Home
{
  public class RightPillar : SimpleParts
  {
    [SerializeField]
    private Material grayScaleMaterial;
    public Material GrayScaleMaterial
    {
      get { return grayScaleMaterial; }
    }
  }
}
