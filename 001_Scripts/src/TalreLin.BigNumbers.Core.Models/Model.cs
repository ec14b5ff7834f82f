/*
 * Members count up from 0 without gaps, so code such as PersistantData_BkCounterMgr casts loop
 * indexes to Model.
 */
namespace TalreLin.BigNumbers.Core.Models
{
    // Same order as ModelBank.Create
    public enum Model
    {
        Coin = 0,
        Apple,
        Fish,
        Stone,
        Gold,
        Bees,
        FoodA,
        FoodB,
        FoodC,
        Candy,
        Diamond,
        Max,
        MaxModel
    }
}
