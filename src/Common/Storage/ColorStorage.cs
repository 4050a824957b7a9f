/*
 * Looks up a color row by id. When none exists, it logs an error through CardErrorMessage and
 * returns None.
 */
using Belretec.Card;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.Storage {
public class ColorStorage : BaseStorage<ColorStorage, ColorData> {

    public Option<ColorData> GetColorData(long colorId) {
        var colorData = ColorStorage.Instance.GetDataById(colorId);
        if (colorData.IsEmpty) {
            Debug.LogError(CardErrorMessage.CannotFindColorData(colorId));
            return new None<ColorData>();
        }
        var color = colorData.Get();
        return new Some<ColorData>(color);
    }
}
}
