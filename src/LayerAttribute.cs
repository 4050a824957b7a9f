using UnityEngine;

/// <summary>
/// レイヤー選択インスペクタ表示を行うclass
/// </summary>
public class LayerAttribute : PropertyAttribute
{

}
