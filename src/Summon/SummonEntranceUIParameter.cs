/*
 * Supplies the summon entrance screen's prefab path, title bar image and fixed Japanese subtitle,
 * and turns on the user status bar for it.
 */
namespace Belretec.Summon
{
    public class SummonEntranceUIParameter : Home.PlaneUIParameter
    {
        protected override string UIPath => "Prefabs/Summon/Canvas/SummonEntranceRootUI";
        public override bool ShowsUserStatusUI => true;
        public override string TitleImagePath => "Common/TitleBar/Summon";
        public override string SubTitleString => "対価を払うことによって武将を召喚することができます";
    }
}
