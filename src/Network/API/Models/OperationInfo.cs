/*
 * Abstract base for operation models such as MoveInfo; it adds no fields, only a fixed ToString.
 */
namespace Belretec.Network.API.Models
{
    [InfoType("OperationInfo")]
    public abstract class OperationInfo : InfoBase
    {
        public OperationInfo()
        {
        }

        public override string ToString()
        {
            return $"OperationInfo ( )";
        }
    }
}
