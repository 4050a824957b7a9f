/*
 * Binds the card scroll storekeeper base to the encyclopedia view and item types, and adds no
 * behaviour of its own.
 */
using UnityEngine;
using Belretec.Common.Cache;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Storage;
using Belretec.Network.API.Models.Responses;
using Belretec.Constants;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollStorekeeper : CardScrollStorekeeper<EncyclopediaScrollView, EncyclopediaScrollItem>
    {
    }
}
