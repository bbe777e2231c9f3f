/*
 * Achievement kinds in the Service namespace: counted gathering and watering goals, row and
 * plant-count goals, per-roof goals, all roofs, and a money goal.
 */
namespace Service
{
    public enum AchievementTypes
    {
        None,
        Gather_X_Vegetables,
        Watering_X_Times,
        Gather_X_Fruits,
        Gather_X_Flowers,
        Gather_X_Mushrooms,
        Buy_All_Factories,
        Gather_X_The_Same_Row,
        Row_Length_X,
        Simultaneous_X_Plants,
        American_Roof,
        Italian_Roof,
        Asian_Roof,
        Mexican_Roof,
        All_Roofs,
        Earn_X_Money
    }
}
