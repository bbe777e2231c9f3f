/// <summary>
/// Keys for profile data fields, from name, time and money to stars and the money box.
/// </summary>
public enum ProfileDataTypes
{
    ProfileName,
    ProfileTime,
    ProfileMoney,
    ProfileLevel,
    Quests,
    GameMode,
    ProfileTimeAward,
    ProfileLikes,
    ProfileMoneyChange,
    ProfileStars,
    ProfileStatisticMoney,
    ProfileMoneyBox,
}
