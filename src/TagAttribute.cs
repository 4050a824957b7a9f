using UnityEngine;

/// <summary>
/// タグ選択インスペクタ表示を行うclass
/// </summary>
public class TagAttribute : PropertyAttribute
{

}
