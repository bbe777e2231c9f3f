/*
 * Serializable model kinds, from plant and tool models to quest data, after None.
 */
using System;

[Serializable]
public enum ModelTypes
{
    None,
    BaseModel,
    PlantModel,
    SeedModel,
    ToolModel,
    DecorModel,
	FactoryModel,
	ShopItemModel,
    LiftDataModel,
    QuestDataModel,
    NeighborBoxDataModel
}
