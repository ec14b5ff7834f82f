/*
 * Both enums are matched by name, so each member must be spelled exactly as its game object is
 * named; renaming one breaks that match.
 */
namespace TalreLin.BigNumbers.Core.House
{
    // The names of the houses' game objects
    public enum HouseName
    {
        House1,
        House2,
        House3,
        House5
    }

    // "<house>_<element>": the house's name and the name of the element's game object
    public enum HouseElementName
    {
        /// <summary>
        /// None is 0, which is the default(HouseElementName) that EnumUtility.Parse returns for a
        /// name the enum lacks.
        /// </summary>
        None,
        House1_Garland,
        House1_Cushion1,
        House1_Cushion2,
        House1_Cushion3,
        House1_Cushion4,
        House1_Periscope,
        House1_CuddlyToy,
        House2_Ladder,
        House2_Garland,
        House2_Flowers,
        House2_Drums,
        House2_Bed,
        House2_Banjo,
        House3_Chest,
        House3_PiggyBank1,
        House3_PiggyBank2,
        House3_PiggyBank3,
        House3_PiggyBank4,
        House3_PiggyBank5,
        House3_PiggyBank6,
        House3_Canvas2,
        House3_Diamond,
        House3_Throne,
        House3_Canvas1,
        House3_Crown,
        House5_Plant,
        House5_Fountain,
        House5_Stove,
        House5_Tea,
        House5_Hammock,
        House5_Gramophone
    }
}
