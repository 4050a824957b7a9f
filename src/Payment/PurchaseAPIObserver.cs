/*
 * Specializes the generic APIObserver with SimpleAPIErrorHandler, adding no members of its own.
 */
using UnityEngine;

using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Payment
{
    public class PurchaseAPIObserver : APIObserver<SimpleAPIErrorHandler>
    {

    }

}
