/*
 * Cheat block for the Main scene; its name keys the menu's prefab lookup.
 */
namespace ValviNia.Cheats
{
    public class MainBlock : Block
    {
        public override string ParentScene
        {
            get { return "Main"; }
        }
    }
}
