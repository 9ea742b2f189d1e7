/*
 * Quest list a quest-trace event refers to (the first parameter of GEUpdateTrace); the values are
 * QuestManager list indices.
 */
public enum QuestTraceType
{
    AcceptedQuests = 0,
    ZhuXian,
    MaxTraceType,
}
