/*
 * Empty marker attribute, allowed only on classes and structs, carrying no data.
 */
using System;
using Belretec.Constants;

namespace Belretec.Common.Sounds.CriWare
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class CriWareSoundConstantAttribute : Attribute { }
}
