/// <summary>
/// Quest lifecycle notifications, plus notices for a lot being added or removed.
/// </summary>
public enum NotificationTypes { QuestInbox, QuestStarted, QuestCompleted, QuestBroken, QuestTimeout, QuestInboxTimeout, LotAdded, LotRemoved }
