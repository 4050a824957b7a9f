/*
 * Empty MonoBehaviour in the tutorial tools namespace; it has no members.
 */
using UnityEngine;

namespace Belretec.Battle.Tutorial.Tools
{
    public class MobParameterCalculator : MonoBehaviour
    {
    }
}
