/*
 * Empty PropertyAttribute; Unity can match a PropertyDrawer to fields tagged with it.
 */
using UnityEngine;


namespace Belretec.Common.Sounds.CriWare
{
    public class ACBFileAttribute : PropertyAttribute
    {
    }
}
