/*
 * Carries one new name string, stored as given with no validation, and echoes it in ToString.
 */
namespace Belretec.Network.API.Models
{
    [InfoType("ModifyNameInfo")]
    public class ModifyNameInfo : InfoBase
    {
        // Extended variable
        public string newName;

        public ModifyNameInfo()
        {
        }

        public ModifyNameInfo(string newName)
        {
            this.newName = newName;
        }

        public override string ToString()
        {
            return $"ModifyNameInfo ( " +
                $"newName: {newName}"+
                ")";
        }
    }
}
