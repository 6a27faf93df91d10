/*
 * Cheat block for the Game scene; its name keys the menu's prefab lookup.
 */
namespace ValviNia.Cheats
{
    public class GameBlock : Block
    {
        public override string ParentScene
        {
            get { return "Game"; }
        }
    }
}
