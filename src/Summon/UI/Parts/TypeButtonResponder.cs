/*
 * Tab click handler that asks the TypeButtonManager singleton to switch to the index it received
 * in Init.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Summon.UI.Parts
{
    /// <summary>
    /// タイプ切り替えボタンを押した際に、コンテンツを切り替えるためのコンポーネント。
    /// </summary>
    public class TypeButtonResponder : ButtonEventTrigger
    {
        int Id;

        public void Init(int id)
        {
            Id = id;
            // Clearing first leaves exactly one ChangeType handler after repeated Init calls.
            onClick.RemoveAllListeners();
            onClick.AddListener(ChangeType);
        }

        private void ChangeType()
        {
            TypeButtonManager.Instance.ChangeType(Id);
        }
    }
}
